/*
 * Polls network reachability every frame to show or hide a no-network canvas, and runs a repeating
 * check that quits the app when the server reports the account logged in on another device.
 * OverrideLoginCheck posts this device's id with OverrideDate "false", then starts Logincheck.
 * Logincheck posts the user name and device id. Each reply either schedules another check after 60
 * seconds or, for state "Err", shows an alert and quits after 3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class ConnectWIFI : MonoBehaviour
{

    public Canvas ConnectWIFI_UI;
    public GameObject Black_UI;
    public Canvas Alert_UI;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The enabled checks make each change happen once per transition, not on every frame.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (!ConnectWIFI_UI.enabled)
            {

                // The black backdrop stays hidden when the alert canvas is already showing.
                if (Alert_UI.enabled)
                {
                    Black_UI.SetActive(false);
                }
                else
                {
                    Black_UI.SetActive(true);
                }

                ConnectWIFI_UI.enabled = true;
            }


        }
        else
        {
            if (ConnectWIFI_UI.enabled)
            {
                Black_UI.SetActive(false);
                ConnectWIFI_UI.enabled = false;
            }
        }
    }






    #region 突发 双设备登录 处理



    /// <summary>
    /// 修改 OverrideDate的值
    /// </summary>
    public void OverrideLoginCheck()
    {
        List<IMultipartFormSection> form = new List<IMultipartFormSection>();

        form.Add(new MultipartFormDataSection("PhoneNumber", PlayerPrefs.GetString("UserName")));
        form.Add(new MultipartFormDataSection("LoginChars", SystemInfo.deviceUniqueIdentifier));
        form.Add(new MultipartFormDataSection("OverrideDate", "false"));

        Web.WebFileManage.Instance.GetStringFunc(Config.OverrideLoginCheck, form, (string s) =>
        {
            Debug.Log("修改完成" + s);


            Logincheck();
        });



    }



    public void Logincheck()
    {
        Debug.Log(PlayerPrefs.GetString("UserName") + "---" + SystemInfo.deviceUniqueIdentifier);

        List<IMultipartFormSection> form = new List<IMultipartFormSection>();
        form.Add(new MultipartFormDataSection("PhoneNumber", PlayerPrefs.GetString("UserName")));
        form.Add(new MultipartFormDataSection("LoginChars", SystemInfo.deviceUniqueIdentifier));


        Web.WebFileManage.Instance.GetStringFunc(Config.DualLoginCheck, form, (string ss) =>
        {

            // An empty reply is treated like a normal state, and the check retries in 60 seconds.
            if (ss == "")
            {
                Debug.Log("返回值为空");
                StartCoroutine(Interval60Second());
                return;
            }

            Debug.Log("结果" + ss);


            string State = JsonUtility.FromJson<Web.ReturnState>(ss).State;

            // Only "Err" ends the loop; "Gen" and any other state keep it running.
            switch (State)
            {

                case "Gen":
                    StartCoroutine(Interval60Second());
                    break;

                case "Err":

                    Alert.instance.ShowAlert2("账号在其他设备登录，3秒后退出");
                    StartCoroutine(QUIT());


                    break;

                default:
                    StartCoroutine(Interval60Second());
                    break;

            }




        });



    }


    /// <summary>
    /// Each wait ends in one more Logincheck, so the chain continues while the coroutine's object
    /// stays active.
    /// </summary>
    IEnumerator Interval60Second()
    {

        yield return new WaitForSeconds(60);
        Logincheck();
    }

    IEnumerator QUIT()
    {
        yield return new WaitForSeconds(3);
        Application.Quit();
    }

    #endregion
}
