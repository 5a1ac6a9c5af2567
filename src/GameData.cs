/*
 * Asset holding each character's name, texture and spoken clip, plus named game clips. Odin's
 * SerializedScriptableObject lets the Dictionary field be saved.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "GameData.asset", menuName = "游戏数据")]
public class GameData : SerializedScriptableObject
{
    public CharacterData[] Characters;
    public Dictionary<string, AudioClip> GameAudioClips;
}

[Serializable]
public class CharacterData
{
    public string CharacterName;
    /// <summary>
    /// Holds the texture itself, not a path.
    /// </summary>
    public Texture2D NormalSpritePath;
    public AudioClip CharAudio;
}
