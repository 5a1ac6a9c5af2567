/*
 * Tracks time spent offline in PlayerPrefs, and after 12 hours without a network connection shows
 * an alert whose confirm button logs out and reloads the login scene. StartCounting resumes the
 * saved total and starts RealCounting. The singleton reference is set in Awake, and CountDown also
 * restarts itself through that reference. CountDown is a separate one-second countdown helper that
 * reports each value to two callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Timer : MonoBehaviour
{
    private static Timer timer;
    public static Timer Instance
    {
        get { return timer; }
    }
    private void Awake()
    {
        timer = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    float _addTime = 0;
    public void StartCounting()
    {
        // The total is kept across runs, so the 12-hour limit adds up over sessions until Yes
        // resets it.
        _addTime = PlayerPrefs.GetFloat("离线时间");
        StartCoroutine(RealCounting());
    }

    public IEnumerator RealCounting()
    {

        while (true)
        {
            // 12 hours is 43200 seconds; a saved 43195 reaches the limit after one more 5-second
            // tick.
            if (_addTime/3600 >= 12)
            {
                break;
            }
            // The loop ends as soon as any connection is available, leaving the saved total as it
            // is.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                break;
            }

            yield return new WaitForSeconds(5);

            _addTime += 5;
            PlayerPrefs.SetFloat("离线时间", _addTime);
            //离线时间
        }
        // The alert appears only if the loop ended by reaching the limit while still offline.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Clearing the listeners first keeps Yes from being attached more than once.
            Alert.instance.Yes.onClick.RemoveAllListeners();
            Alert.instance.ClickYes = Yes;
            Alert.instance.Yes.onClick.AddListener(() => {
                Alert.instance.ClickYes();
            });
            Alert.instance.ShowAlert("离线登录时间超过12小时,请点击确定跳转界面重新登录");

        }

    }
    public void Yes()
    {
        PlayerPrefs.SetString("成功登录", "否");
        _addTime = 0;
        PlayerPrefs.SetFloat("离线时间", 0);
        SceneManager.LoadScene("SampleScene");

    }



    /// <summary>
    /// Each pass calls both callbacks, waits one second, then starts a new copy with count - 1;
    /// count 3 gives calls with 3, 2, 1, 0 and -1.
    /// </summary>
    public IEnumerator CountDown(int count, System.Action<int> fun1, System.Action<int> fun2)
    //倒计时秒数  倒计数     倒计时0
    {
        if (count >= -1)
        {
            fun1(count);
            fun2(count);
            count--;

            yield return new WaitForSeconds(1);

            StartCoroutine(Instance.CountDown(count, fun1, fun2));
        }

    }
}
