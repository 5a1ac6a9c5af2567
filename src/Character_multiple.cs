/*
 * Drives one clickable RawImage character tile in a multi-step picking game. Init puts the tile
 * into the state for one step: it shows the texture, turns on that step's flag objects and can
 * move the tile over them on screen. A press on the tile is taken only when the static Responding
 * flag is set. It then checks the tile against GameManage_multiple.instance.RightCharacter, but
 * only while that manager's animator "SetAnim" is 0 and no tile has set the shared IsPlay lock. A
 * right pick plays the reveal and a wrong pick reports this tile's index. Wait, Hide and Close
 * switch the step's object groups, and the GetLuaClickN helpers forward to an attached
 * LuaBehaviour when there is one.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;

[RequireComponent(typeof(RawImage))]
public class Character_multiple : SerializedMonoBehaviour, IPointerDownHandler
{
    public Texture normalSprite;
    public string thisCharacter;
    /// <summary>
    /// Each of these jagged arrays is indexed [step][object], and currentStep picks the row that
    /// every method switches on or off.
    /// </summary>
    public GameObject[][] flag;
    public GameObject[][] flag_end;
    public GameObject[][] flag_end_show;

    private RawImage thisImage;
    public bool isTatgetPosition;
    public bool isImmediately;
    /// <summary>
    /// Static, so one flag is shared by every tile. OnPointerDown sets it before reacting, so a
    /// second press on any tile is ignored until it is cleared again.
    /// </summary>
    public static bool IsPlay = false;
    public int index;
    /// <summary>
    /// This value is used as the row index into flag, flag_end and flag_end_show, so each of those
    /// arrays needs a row at this index.
    /// </summary>
    public int currentStep;
    /// <summary>
    /// 读音是否加载完成，可以响应读音
    /// </summary>
    public static bool Responding = false;

    /// <summary>
    /// 初始化字符，主要有三种状态：文字背景，文字显示，文字被击中显示
    /// </summary>
    public void Init(string thisCharacter, Texture normalSprite, int currentStep)
    {
        this.thisCharacter = thisCharacter;
        this.normalSprite = normalSprite;
        this.currentStep = currentStep;
        //正常状态是文字
        thisImage.texture = normalSprite;
        //没有结束状态是关闭的
        if (this.flag_end_show.Length != 0)
        {
            for (int i = 0; i < flag_end_show[this.currentStep].Length; i++)
            {
                flag_end_show[this.currentStep][i].SetActive(false);
            }
        }

        for (int i = 0; i < flag[this.currentStep].Length; i++)
        {
            flag[this.currentStep][i].SetActive(true);
        }  

        //判断是否需要移动到背景所在的屏幕位置
        if (isTatgetPosition)
        {
            // Turns the world-space center of the first flag object's mesh bounds into screen
            // coordinates through the main camera and uses them as this element's position. This
            // needs at least one flag object in the row, and it must have a MeshRenderer.
            gameObject.transform.position = Camera.main.WorldToScreenPoint(flag[this.currentStep][0].GetComponent<MeshRenderer>().bounds.center);
        }
    }
    /// <summary>
    /// Awake runs before Init, so it hides the end-show objects for the serialized currentStep. It
    /// also caches the RawImage that Init writes the texture into.
    /// </summary>
    private void Awake()
    {
        if (this.flag_end_show.Length != 0)
        {
            for (int i = 0; i < flag_end_show[currentStep].Length; i++)
            {
                flag_end_show[currentStep][i].SetActive(false);
            }
        }

        thisImage = GetComponent<RawImage>();
    }

    /// <summary>
    /// 关闭当前Character
    /// </summary>
    public void Close()
    {
        // Lua hook 1 runs first, while the tile is still active. The step's background flags are
        // then hidden along with the tile.
        GetLuaClick1();
        for (int i = 0; i < flag[this.currentStep].Length; i++)
        {
            flag[this.currentStep][i].SetActive(false);
        }
        gameObject.SetActive(false);

    }

    /// <summary>
    /// 改变状态显示被击中的字符
    /// </summary>
    public void Hide()
    {
        // Shows the step's end-show objects and hides the flag_end objects that a right pick
        // turned on in OnPointerDown.
        GetLuaClick2();
        if (this.flag_end_show.Length != 0)
        {
            for (int i = 0; i < flag_end_show[currentStep].Length; i++)
            {
                flag_end_show[currentStep][i].SetActive(true);
            }
        }
 

        for (int i = 0; i < flag_end[currentStep].Length; i++)
        {
            flag_end[currentStep][i].SetActive(false);
        }
    }

    /// <summary>
    /// 鼠标按下时会触发的事件
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Until Responding is set, every press is only logged and dropped.
        if (!Responding)
        {
            print("正在播放读音中!");
            return;
        }

        //点中了文本，且允许点击（此时没有其他动画在播放）且没有其他文字正在播放
        if (thisCharacter == GameManage_multiple.instance.RightCharacter && GameManage_multiple.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            // A right pick is a matching text while the animator is idle (SetAnim 0) and no tile
            // holds the lock. The lock is set first, so later presses fall through both branches.
            IsPlay = true;
            //展示文字
            for (int i = 0; i < flag_end[currentStep].Length; i++)
            {
                flag_end[currentStep][i].SetActive(true);
            }
            GetLuaClick3();

            GameManage_multiple.instance.PlayAudioClip(GameManage_multiple.instance.AudioClips["anjian"]);
            // The right pick restarts tween id "1" on this object, while a wrong pick restarts the
            // same id on child 0.
            GetComponent<DOTweenAnimation>().DORestartById("1");
            return;
        }

        //点中其他文本，允许点击
        if (GameManage_multiple.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            // Reached on a mismatch under the same idle and unlocked conditions. If either
            // condition fails, the press does nothing.
            IsPlay = true;
            //执行放大缩小动画
            transform.GetChild(0).GetComponent<DOTweenAnimation>().DORestartById("1");
            //播放“噢噢~”
            GameManage_multiple.instance.PlayAudioClip(GameManage_multiple.instance.AudioClips["wrong"]);
            // Passes this tile's index so the manager knows which slot was wrong.
            GameManage_multiple.instance.DoWrongCheck(index);
        }
    }
    /// <summary>
    /// 说话完成自动触发，隐藏显示的背景，显示文字
    /// </summary>
    public void Wait()
    {
        // When isImmediately is true, the background flags stay visible. Either way the tile is
        // handed to DoRightCheck.
        if (!isImmediately)
        {
            //隐藏显示的背景
            for (int i = 0; i < flag[currentStep].Length; i++)
            {
                flag[currentStep][i].SetActive(false);
            }
        }

        GameManage_multiple.instance.DoRightCheck(this);
    }

    /// <summary>
    /// Each GetLuaClickN does nothing when no LuaBehaviour is attached. Otherwise it invokes the
    /// matching OnClickN event.
    /// </summary>
    public void GetLuaClick1()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick1.Invoke();
        }
    }

    public void GetLuaClick2()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick2.Invoke();
        }
    }

    public void GetLuaClick3()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick3.Invoke();
        }
    }

    public void GetLuaClick4()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick4.Invoke();
        }
    }

    public void GetLuaClick5()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick5.Invoke();
        }
    }

    public void GetLuaClick6()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick6.Invoke();
        }
    }

    public void GetLuaClick7()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick7.Invoke();
        }
    }

    public void GetLuaClick8()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick8.Invoke();
        }
    }

    public void GetLuaClick9()
    {
        if (this.GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            this.GetComponent<LuaTest.LuaBehaviour>().OnClick9.Invoke();
        }
    }
}
