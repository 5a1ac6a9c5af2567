/*
 * Clickable character tile for a game where the player must find the right character. Init gives
 * the tile a name and texture and shows its flag objects. OnPointerDown compares the name with
 * GameManage.instance.RightCharacter and starts either the right or the wrong feedback. Wait,
 * Close and Hide report the right choice and swap flag objects. The static Responding and IsPlay
 * are shared by every tile, so one closed gate or one running click blocks input on all of them.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class Character : MonoBehaviour, IPointerDownHandler
{
    public Texture normalSprite;

    public string thisCharacter;
    
    private RawImage thisImage;

    public List<GameObject> flag = new List<GameObject>();
    public List<GameObject> flag_end = new List<GameObject>();
    public List<GameObject> flag_end_show = new List<GameObject>();

    public bool isTatgetPosition;

    public bool isImmediately;
    /// <summary>
    /// Set by a click and checked before any other click is accepted; nothing in this class clears
    /// it.
    /// </summary>
    public static bool IsPlay;

    public int index;

    /// <summary>
    /// While this is false every click is ignored with a log message.
    /// </summary>
    public static bool Responding;

    public void Init(string thisCharacter, Texture normalSprite)
    {
        this.thisCharacter = thisCharacter;

        this.normalSprite = normalSprite;

        thisImage.texture = normalSprite;

        flag_end_show.ForEach((GameObject e) =>
        {
            e.SetActive(false);
        });

        flag.ForEach((GameObject e) =>
        {
            e.SetActive(true);
        });

        // Projects the centre of flag[0]'s mesh bounds through the main camera to place the tile
        // over it; flag[0] needs a MeshRenderer.
        if (isTatgetPosition)
        {
            this.gameObject.transform.position = Camera.main.WorldToScreenPoint(flag[0].GetComponent<MeshRenderer>().bounds.center);
        }

    }

    // Start is called before the first frame update
    void Awake()
    {
        // Init reads thisImage, so Init must not run before Awake has cached it here.
        thisImage = GetComponent<RawImage>();

    }
    public void Close()
    {
        GetLuaClick1();
        flag.ForEach((GameObject e) =>
        {
            e.SetActive(false);
        });
        this.gameObject.SetActive(false);
    }
    public void Hide()
    {
        GetLuaClick2();
        flag_end_show.ForEach((GameObject e) =>
        {
            e.SetActive(true);
        });

        flag_end.ForEach((GameObject e) =>
        {
            e.SetActive(false);
        });
    }

    

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!Responding)
        {
            print("正在播放读音中!");
            return;
        }
        // The right branch needs a matching name, the player Animator's SetAnim at 0 and no click
        // in progress. A matching tile clicked while busy falls into the else branch, whose idle
        // check also fails, so nothing happens.
        if (thisCharacter == GameManage.instance.RightCharacter && GameManage.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
        {
            IsPlay = true;

            flag_end.ForEach((GameObject e) =>
            {
                e.SetActive(true);
            });

            GetLuaClick3();

            GameManage.instance.PlayAudioClip(GameManage.instance.AudioClips["anjian"]);
            
            // The right feedback restarts the DOTweenAnimation with id "1" on the tile itself.
            GetComponent<DG.Tweening.DOTweenAnimation>().DORestartById("1");
        }
        else
        {
            if (GameManage.instance.player.GetInteger("SetAnim") == 0 && !IsPlay)
            {
                IsPlay = true;

                // The wrong feedback restarts the tween with id "1" on the first child instead,
                // and passes this tile's index to DoWrongCheck.
                transform.GetChild(0).GetComponent<DG.Tweening.DOTweenAnimation>().DORestartById("1");

                GameManage.instance.PlayAudioClip(GameManage.instance.AudioClips["wrong"]);

                GameManage.instance.DoWrongCheck(index);
            }
        }
    }

    public void Wait()
    {
        // With isImmediately the flag objects stay visible here and are only hidden later by
        // Close.
        if (!isImmediately)
        {
            flag.ForEach((GameObject e) =>
            {
                e.SetActive(false);
            });
        }
        GameManage.instance.DoRightCheck(this);
    }

    /// <summary>
    /// Each GetLuaClickN looks up a LuaBehaviour on this object and does nothing when there is
    /// none.
    /// </summary>
    public void GetLuaClick1()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick1.Invoke();
        }
    }

    public void GetLuaClick2()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick2.Invoke();
        }
    }

    public void GetLuaClick3()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick3.Invoke();
        }
    }

    public void GetLuaClick4()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick4.Invoke();
        }
    }

    public void GetLuaClick5()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick5.Invoke();
        }
    }

    public void GetLuaClick6()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick6.Invoke();
        }
    }

    public void GetLuaClick7()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick7.Invoke();
        }
    }

    public void GetLuaClick8()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick8.Invoke();
        }
    }

    public void GetLuaClick9()
    {
        if (GetComponent<LuaTest.LuaBehaviour>() != null)
        {
            GetComponent<LuaTest.LuaBehaviour>().OnClick9.Invoke();
        }
    }
}
