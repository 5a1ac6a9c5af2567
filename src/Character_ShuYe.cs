/*
 * Turns a RawImage into a clickable pinyin answer tile that reports to the GameManage_ShuYe
 * singleton, following Character_Dog step for step with its own statics. Init runs after Awake has
 * cached the RawImage. It sets the pinyin and texture, shows flag and moves the tile over the
 * first flag's mesh centre. Presses are ignored unless Responding is true and IsPlay is false, and
 * each accepted press sets IsPlay.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
///   这个脚本需要挂载在所有小动物身上。
///   包括Dog，Cat，Frog，Hippo，Mouse
///   使用的时候需要挂载到一个RawImage身上
///   然后在游戏开始的时候需要调用Init方法
/// </summary>
[RequireComponent(typeof(RawImage))]
public class Character_ShuYe : MonoBehaviour, IPointerDownHandler
{
    public List<GameObject> flag = new List<GameObject>();
    public List<GameObject> flag_end = new List<GameObject>();

    //小动物的正常照片
    public Texture normalSprite;

    //这个小动物代表的拼音
    public string thisCharacter;

    //挂载了RawImage的游戏体
    private RawImage thisImage;
    public static bool IsPlay;

    //开始游戏的时候，需要对小动物进行初始化
    //代表的拼音
    // 小动物的正常图片
    public void Init(string thisCharacter, Texture normalSprite)
    {
        this.thisCharacter = thisCharacter;
        this.normalSprite = normalSprite;
        thisImage.texture = normalSprite;
        flag.ForEach(e => { e.SetActive(true); });

        // Needs at least one flag with a MeshRenderer. The main camera converts that renderer's
        // world bounds centre into screen coordinates, which become this object's position.
        gameObject.transform.position =
            Camera.main.WorldToScreenPoint(flag[0].GetComponent<MeshRenderer>().bounds.center);
    }

    private void Awake()
    {
        //获得挂载的RawImage
        thisImage = GetComponent<RawImage>();
    }

    //主体关闭
    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void Hide()
    {
        flag_end.ForEach(e => { e.SetActive(false); });
    }


    public static bool Responding;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!Responding)
        {
            print("正在播放读音中!");
            return;
        }

        // A press is right only if the pinyin equals RightCharacter while the player's SetAnim
        // animator integer is 0. The else branch checks the same animator condition, so a press
        // during another animation is dropped silently.
        if (thisCharacter == GameManage_ShuYe.instance.RightCharacter &&
            (GameManage_ShuYe.instance.player.GetInteger("SetAnim") == 0 && !IsPlay))
        {
            IsPlay = true;
            flag_end.ForEach(e => { e.SetActive(true); });

            GameManage_ShuYe.instance.PlayAudioClip(GameManage_ShuYe.instance.AudioClips["anjian"]);
            GetComponent<DOTweenAnimation>().DORestartById("1");
        }
        else if ((GameManage_ShuYe.instance.player.GetInteger("SetAnim") == 0 && !IsPlay))
        {
            IsPlay = true;
            transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestartById("1");
            GameManage_ShuYe.instance.PlayAudioClip(GameManage_ShuYe.instance.AudioClips["wrong"]);
            GameManage_ShuYe.instance.DoWrongCheck();
        }
    }

    public void Wait()
    {
        flag.ForEach(e => { e.SetActive(false); });

        GameManage_ShuYe.instance.DoRightCheck(this);
    }
}
