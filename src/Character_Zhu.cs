/*
 * Places a picture tile on screen over a 3D marker and handles presses for the GameManage_Zhu
 * round. Init moves the tile to where flag[0]'s mesh appears to the main camera and shows the flag
 * markers. A correct press shows flag_end, plays "anjian" and this tile's tween. Wait hides flag
 * and calls DoRightCheck, and Hide turns flag_end off. A wrong press runs the child tween, plays
 * "wrong" and calls DoWrongCheck, and the static Responding and IsPlay flags gate all presses.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class Character_Zhu : MonoBehaviour, IPointerDownHandler
{
    public Texture normalSprite;//正常模式
    public string thisCharacter;//标记当前角色
    public List<GameObject> flag = new List<GameObject>();
    public List<GameObject> flag_end = new List<GameObject>();

    private RawImage thisImage;
    public static bool IsPlay;
    /// <summary>
    /// Needs thisImage from Awake, at least one flag entry, and a MeshRenderer on flag[0].
    /// </summary>
    public void Init(string thisCharacter, Texture normalSprite)
    {
        this.thisCharacter = thisCharacter;
        this.normalSprite = normalSprite;
        this.thisImage.texture = normalSprite;
        flag.ForEach(e => e.SetActive(true));
        // Projects the centre of flag[0]'s mesh bounds to screen pixels via Camera.main, which
        // must exist. The pixel point lines the tile up with the mesh when its canvas uses
        // screen-space overlay coordinates.
        this.gameObject.transform.position = Camera.main.WorldToScreenPoint(flag[0].GetComponent<MeshRenderer>().bounds.center);
    }
    private void Awake()
    {
        thisImage = GetComponent<RawImage>();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides flag_end only. The flag markers are already off after Wait.
    /// </summary>
    public void Hide()
    {
        flag_end.ForEach(e => e.SetActive(false));
    }

    public static bool Responding;
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        //返回的情况
        if (!Responding)
        {
            print("正在播放读音中!");
            return;
        }
        if (this.thisCharacter == GameManage_Zhu.instance.RightCharacter
           && GameManage_Zhu.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            flag_end.ForEach(e => e.SetActive(true));
            GameManage_Zhu.instance.PlayAudioClip(GameManage_Zhu.instance.AudioClips["anjian"]);
            this.GetComponent<DOTweenAnimation>().DORestartById("1");
        }
        else if (GameManage_Zhu.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestartById("1");
            GameManage_Zhu.instance.PlayAudioClip(GameManage_Zhu.instance.AudioClips["wrong"]);
            GameManage_Zhu.instance.DoWrongCheck();
        }
    }

    /// <summary>
    /// Hiding flag first means the markers are gone when DoRightCheck runs.
    /// </summary>
    public void Wait()
    {
        flag.ForEach(e => e.SetActive(false));
        GameManage_Zhu.instance.DoRightCheck(this);
    }
}
