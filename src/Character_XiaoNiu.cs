/*
 * Drives one answer tile plus marker objects for the GameManage_XiaoNiu round. Init shows every
 * flag marker and hides every flag_end_show marker. A correct press shows the flag_end markers,
 * plays "anjian" and restarts this tile's tween. Hide later swaps flag_end off and flag_end_show
 * on. A wrong press restarts the child tween, plays "wrong" and puts the animator straight into
 * SetAnim 99. The static Responding and IsPlay flags, shared by all tiles, gate presses as in the
 * other tiles.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class Character_XiaoNiu : Sirenix.OdinInspector.SerializedMonoBehaviour, IPointerDownHandler
{
    public Texture normalSprite;//正常模式
    public string thisCharacter;//标记当前角色
    /// <summary>
    /// The object that Close hides together with this tile.
    /// </summary>
    public GameObject pai;
    public GameObject[] flag;
    public GameObject[] flag_end;
    public GameObject[] flag_end_show;
    private RawImage thisImage;
    public static bool IsPlay;
    /// <summary>
    /// Set by Init. No other member of this class reads it.
    /// </summary>
    public int _currentStep = 0;
    /// <summary>
    /// thisImage comes from Awake, so the tile must have been active once before Init is called.
    /// </summary>
    public void Init(string thisCharacter, Texture normalSprite, int index)
    {
        this.thisCharacter = thisCharacter;
        this.normalSprite = normalSprite;
        _currentStep = index;
        this.thisImage.texture = normalSprite;
        // Starts the round with every end-show marker hidden. The inner loop repeats the same
        // call, so the outcome equals a single pass.
        for (int i = 0; i < flag_end_show.Length; i++)
        {
            for (int j = 0; j < flag_end_show.Length; j++)
            {
                flag_end_show[i].SetActive(false);
            }
        }
        // Shows the starting markers that paiziHide later turns off.
        for (int i = 0; i < flag.Length; i++)
        {
            flag[i].SetActive(true);
        }
    }
    private void Awake()
    {
        thisImage = GetComponent<RawImage>();
    }

    public void Close()
    {
        pai.SetActive(false);
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces the flag_end markers shown on a correct press with the flag_end_show markers.
    /// </summary>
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
    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        //返回的情况
        if (!Responding)
        {
            print("正在播放读音中!");
            return;
        }
        if (GameManage_XiaoNiu.instance.wujiuwujiujiu) { return; }
        if (this.thisCharacter == GameManage_XiaoNiu.instance.RightCharacter &&
            GameManage_XiaoNiu.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            // The flag_end markers become visible as soon as the correct press is accepted, before
            // the tween or any later step.
            for (int i = 0; i < flag_end.Length; i++)
            {
                flag_end[i].SetActive(true);
            }
            GameManage_XiaoNiu.instance.PlayAudioClip(GameManage_XiaoNiu.instance.AudioClips["anjian"]);
            this.GetComponent<DOTweenAnimation>().DORestartById("1");
        }
        else if (GameManage_XiaoNiu.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestartById("1");
            GameManage_XiaoNiu.instance.PlayAudioClip(GameManage_XiaoNiu.instance.AudioClips["wrong"]);
            // Sets the wrong-answer animator state itself instead of going through the manager.
            // Because SetAnim is then non-zero, further presses fail both branches until it
            // returns to 0.
            GameManage_XiaoNiu.instance.player.SetInteger("SetAnim", 99);
        }
    }

    public void Wait()
    {
        GameManage_XiaoNiu.instance.DoRightCheck(this);
    }

    /// <summary>
    /// Hides only the flag markers that Init showed. flag_end and flag_end_show are left alone.
    /// </summary>
    public void paiziHide()
    {
        for (int i = 0; i < flag.Length; i++)
        {
            flag[i].SetActive(false);
        }
    }
}
