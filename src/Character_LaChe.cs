/*
 * Turns a RawImage into a clickable pinyin answer that reports to the GameManage_LaChe singleton.
 * It keeps the same press rules as the other Character_ tiles: Responding must be true, IsPlay
 * false, and a press counts as right only on a RightCharacter match while the player's SetAnim is
 * 0. Its scene objects come in four inspector arrays. Init shows flag and hides startEnd, a right
 * press shows flag_end, Hide swaps flag_end for flag_end_show, and Close and Wait hide flag. Init
 * does not reposition the tile.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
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
public class Character_LaChe : SerializedMonoBehaviour, IPointerDownHandler
{
    //小动物的正常照片
    public Texture normalSprite;

    //这个小动物代表的拼音
    public string thisCharacter;

    public GameObject[] startEnd;
    public GameObject[] flag;
    public GameObject[] flag_end;
    public GameObject[] flag_end_show;

    //挂载了RawImage的游戏体
    private RawImage thisImage;
    public static bool IsPlay;
    /// <summary>
    /// Holds the index passed to Init; it is only stored here.
    /// </summary>
    public int _currentStep;

    /// <summary>
    /// Deactivates every flag_end_show entry, undoing the reveal that Hide makes.
    /// </summary>
    public void flag_end_show_Hide()
    {
        for (int i = 0; i < flag_end_show.Length; i++)
        {
            for (int j = 0; j < flag_end_show.Length; j++)
            {
                flag_end_show[i].SetActive(false);
            }
        }
    }

    //开始游戏的时候，需要对小动物进行初始化
    //代表的拼音
    // 小动物的正常图片
    public void Init(string thisCharacter, Texture normalSprite, int index)
    {
        this.thisCharacter = thisCharacter;
        this.normalSprite = normalSprite;
        _currentStep = index;
        thisImage.texture = normalSprite;
        for (int i = 0; i < flag.Length; i++)
        {
            flag[i].SetActive(true);
        }

        for (int i = 0; i < startEnd.Length; i++)
        {
            startEnd[i].SetActive(false);
        }
    }

    private void Awake()
    {
        //获得挂载的RawImage
        thisImage = GetComponent<RawImage>();
    }

    //主体关闭
    public void Close()
    {
        // Hides flag before deactivating the tile. Wait hides them the same way but keeps the tile
        // active and reports to DoRightCheck.
        for (int i = 0; i < flag.Length; i++)
        {
            flag[i].SetActive(false);
        }

        gameObject.SetActive(false);
    }

    public void Hide()
    {
        for (int i = 0; i < flag_end.Length; i++)
        {
            flag_end[i].SetActive(false);
        }

        for (int i = 0; i < flag_end_show.Length; i++)
        {
            flag_end_show[i].SetActive(true);
        }
    }


    public static bool Responding;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!Responding)
        {
            print("正在播放读音中!");
            return;
        }

        // IsPlay and Responding share their names with the other tiles, but as statics of this
        // class they are separate values. Setting Character_Dog.IsPlay does not block these
        // presses.
        if (thisCharacter == GameManage_LaChe.instance.RightCharacter &&
            (GameManage_LaChe.instance.player.GetInteger("SetAnim") == 0 && !IsPlay))
        {
            IsPlay = true;
            for (int i = 0; i < flag_end.Length; i++)
            {
                flag_end[i].SetActive(true);
            }

            GameManage_LaChe.instance.PlayAudioClip(GameManage_LaChe.instance.AudioClips["anjian"]);
            GetComponent<DOTweenAnimation>().DORestartById("1");
        }
        else if ((GameManage_LaChe.instance.player.GetInteger("SetAnim") == 0 && !IsPlay))
        {
            IsPlay = true;
            transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestartById("1");
            GameManage_LaChe.instance.PlayAudioClip(GameManage_LaChe.instance.AudioClips["wrong"]);
            GameManage_LaChe.instance.DoWrongCheck();
        }
    }

    public void Wait()
    {
        for (int i = 0; i < flag.Length; i++)
        {
            flag[i].SetActive(false);
        }

        GameManage_LaChe.instance.DoRightCheck(this);
    }
}
