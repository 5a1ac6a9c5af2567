/*
 * Lets a picture tile react to presses. A press on the tile whose thisCharacter equals the
 * manager's RightCharacter plays the "anjian" clip and restarts this tile's tween "1". Any other
 * press plays "wrong", restarts the child's tween "1" and calls DoWrongCheck. A press counts only
 * while the static Responding is true, the static IsPlay is false and the manager's animator has
 * SetAnim at 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class Character_TaiYang : MonoBehaviour, IPointerDownHandler
{
    public Texture normalSprite;//正常模式
    public string thisCharacter;//标记当前角色

    private RawImage thisImage;
    /// <summary>
    /// Shared by every tile. The first accepted press sets it, which locks out all tiles, and
    /// nothing in this class clears it.
    /// </summary>
    public static bool IsPlay;

    /// <summary>
    /// Relies on Awake having cached thisImage. On a tile that has never been active, thisImage is
    /// still null here.
    /// </summary>
    public void Init(string thisCharacter, Texture normalSprite)
    {
        this.thisCharacter = thisCharacter;
        this.normalSprite = normalSprite;
        this.thisImage.texture = normalSprite;
    }
    private void Awake()
    {
        thisImage = GetComponent<RawImage>();
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void Hide()
    {
    }

    /// <summary>
    /// Shared by all tiles. While it is false, every press only logs a message and is dropped.
    /// </summary>
    public static bool Responding;
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        //返回的情况
        if (!Responding)
        {
            print("正在播放读音中!");
            return;
        }


        if (this.thisCharacter == GameManage_TaiYang.instance.RightCharacter &&
            GameManage_TaiYang.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            GameManage_TaiYang.instance.PlayAudioClip(GameManage_TaiYang.instance.AudioClips["anjian"]);
            this.GetComponent<DOTweenAnimation>().DORestartById("1");
        }
        else if (GameManage_TaiYang.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestartById("1");
            GameManage_TaiYang.instance.PlayAudioClip(GameManage_TaiYang.instance.AudioClips["wrong"]);
            GameManage_TaiYang.instance.DoWrongCheck();
        }
    }

    /// <summary>
    /// Passes this tile to GameManage_TaiYang.DoRightCheck.
    /// </summary>
    public void Wait()
    {
        GameManage_TaiYang.instance.DoRightCheck(this);
    }
}
