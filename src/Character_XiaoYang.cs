/*
 * Runs an answer tile whose marker sets change with the step. flag, flag_end and flag_end_show are
 * arrays of rows, and _currentStep chosen in Init picks the row used. Init hides every end-show
 * row and shows the current flag row. A correct press plays "anjian" and this tile's tween. Wait
 * then shows the current flag_end row, hides the flag row and calls DoRightCheck, and Hide finally
 * shows flag_end_show and hides flag_end. A wrong press plays "wrong" and starts the manager's
 * DoWrongCheck coroutine.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class Character_XiaoYang : Sirenix.OdinInspector.SerializedMonoBehaviour, IPointerDownHandler
{
    public Texture normalSprite;//正常模式
    public string thisCharacter;//标记当前角色
    public GameObject[] location;
    /// <summary>
    /// Unity's own serializer does not store jagged arrays. The Odin SerializedMonoBehaviour base
    /// lets these rows be filled in the inspector.
    /// </summary>
    public GameObject[][] flag;
    public GameObject[][] flag_end;
    public GameObject[][] flag_end_show;

    private RawImage thisImage;
    public static bool IsPlay;
    public int _currentStep = 0;

    /// <summary>
    /// index must be a valid row of flag, flag_end and flag_end_show, or the row lookups here and
    /// in Hide and Wait throw. For example, with three rows, index 2 is the last valid step.
    /// </summary>
    public void Init(string thisCharacter, Texture normalSprite, int index)
    {
        this.thisCharacter = thisCharacter;
        this.normalSprite = normalSprite;
        _currentStep = index;
        this.thisImage.texture = normalSprite;
        // Clears end-show markers of every row, not just the current one, so leftovers from
        // earlier steps disappear.
        for (int i = 0; i < flag_end_show.Length; i++)
        {
            for (int j = 0; j < flag_end_show[i].Length; j++)
            {
                flag_end_show[i][j].SetActive(false);
            }
        }
        for (int i = 0; i < flag[_currentStep].Length; i++)
        {
            flag[_currentStep][i].SetActive(true);
        }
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
    /// Order within Hide does not matter because the two rows are separate objects.
    /// </summary>
    public void Hide()
    {
        for (int i = 0; i < flag_end_show[_currentStep].Length; i++)
        {
            flag_end_show[_currentStep][i].SetActive(true);
        }
        for (int i = 0; i < flag_end[_currentStep].Length; i++)
        {
            flag_end[_currentStep][i].SetActive(false);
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

        if (this.thisCharacter == GameManage_XiaoyYang.instance.RightCharacter &&
            GameManage_XiaoyYang.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            GameManage_XiaoyYang.instance.PlayAudioClip(GameManage_XiaoyYang.instance.AudioClips["anjian"]);
            this.GetComponent<DOTweenAnimation>().DORestartById("1");
        }
        else if (GameManage_XiaoyYang.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;
            transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestartById("1");
            GameManage_XiaoyYang.instance.PlayAudioClip(GameManage_XiaoyYang.instance.AudioClips["wrong"]);
            // The coroutine runs on this tile, so deactivating the tile while it runs stops it.
            StartCoroutine(GameManage_XiaoyYang.instance.DoWrongCheck());
        }
    }

    /// <summary>
    /// Swaps the current step's markers before DoRightCheck, so the manager already sees flag_end
    /// shown and flag hidden.
    /// </summary>
    public void Wait()
    {
        for (int i = 0; i < flag_end[_currentStep].Length; i++)
        {
            flag_end[_currentStep][i].SetActive(true);
        }
        for (int i = 0; i < flag[_currentStep].Length; i++)
        {
            flag[_currentStep][i].SetActive(false);
        }
        GameManage_XiaoyYang.instance.DoRightCheck(this);
    }
}
