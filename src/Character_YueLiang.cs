/*
 * Lets a picture tile answer presses for the GameManage_YueLiang round. Init shows the flag
 * markers. A correct press also shows pai and the flag_end markers, plays "anjian" and restarts
 * this tile's tween "1". Wait hides flag and hands the tile to DoRightCheck, Hide turns flag_end
 * off, and Close hides pai and the tile. A wrong press restarts the child tween, plays "wrong" and
 * calls DoWrongCheck, and the static Responding and IsPlay flags gate every press.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class Character_YueLiang : MonoBehaviour, IPointerDownHandler
{
    public Texture normalSprite;//正常模式
    public string thisCharacter;//标记当前角色
    public GameObject pai;
    /// <summary>
    /// Lists walked with ForEach, so a null entry throws on the first SetActive call.
    /// </summary>
    public List<GameObject> flag = new List<GameObject>();
    public List<GameObject> flag_end = new List<GameObject>();

    private RawImage thisImage;
    public static bool IsPlay;
    /// <summary>
    /// Needs thisImage from Awake. It shows the flag markers and leaves pai and flag_end as they
    /// are.
    /// </summary>
    public void Init(string thisCharacter, Texture normalSprite)
    {
        this.thisCharacter = thisCharacter;
        this.normalSprite = normalSprite;
        this.thisImage.texture = normalSprite;
        flag.ForEach(e => e.SetActive(true));
    }
    private void Awake()
    {
        thisImage = GetComponent<RawImage>();
    }

    public void Close()
    {
        pai.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides flag_end only. pai stays visible until Close.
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
        if (this.thisCharacter == GameManage_YueLiang.instance.RightCharacter &&
            GameManage_YueLiang.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            // pai is shown on the correct press and hidden again only by Close.
            pai.gameObject.SetActive(true);
            flag_end.ForEach(e => e.SetActive(true));
            GameManage_YueLiang.instance.PlayAudioClip(GameManage_YueLiang.instance.AudioClips["anjian"]);
            this.GetComponent<DOTweenAnimation>().DORestartById("1");
        }
        else if (GameManage_YueLiang.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestartById("1");
            GameManage_YueLiang.instance.PlayAudioClip(GameManage_YueLiang.instance.AudioClips["wrong"]);
            GameManage_YueLiang.instance.DoWrongCheck();
        }
    }

    /// <summary>
    /// Markers are hidden before DoRightCheck runs.
    /// </summary>
    public void Wait()
    {
        flag.ForEach(e => e.SetActive(false));
        GameManage_YueLiang.instance.DoRightCheck(this);
    }
}
