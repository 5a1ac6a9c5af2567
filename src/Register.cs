/*
 * Runs a phone-number sign-up panel. The register button checks the phone number, code, passwords,
 * location label and agreement toggle, then asks SMSManager to confirm the code. SMSManager's
 * confirmation callback posts the account as a multipart form to Config.LogupServerAddress and
 * reacts to the JSON reply. The static Login.IsSend flag gates code requests, and a 30-second
 * countdown updates both this panel and the Forget panel.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Web;

public class Register : MonoBehaviour
{
    public Login UI_Login;

    public InputField InputField_User;
    public InputField InputField_YZM;
    public Button Button_GetYZM;
    public InputField InputField_PassWord;
    public InputField InputField_PassWord_two;
    public Text Text_Location;
    public Button Button_Register;
    public GameObject UI_Address;
    public GameObject UI_ForgetPasswd;
    public Toggle UI_useragreement;

    public GameObject ztG;

    public string sheng;
    public string shi;
    public string qu;
    public Transform BgPoint;
    public Transform point1;
    public Transform point2;


    public string dis;

    private void Awake()
    {
    }

    private void OnEnable()
    {

        // The read is asynchronous, so dis holds its earlier value until Distributor.txt has been
        // loaded.
        StartCoroutine(ReadData(Application.streamingAssetsPath + "/Distributor.txt"));
       
        InputField_User.text = "";
        InputField_YZM.text = "";
        InputField_PassWord.text = "";
        InputField_PassWord_two.text = "";
        Text_Location.text = "选择地区";

    }

    IEnumerator ReadData(string path)
    {
        WWW www = new WWW(path);
        yield return www;
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        string distributor = www.text;
        www.Dispose();
        print("经销商" + distributor);
        print("经销商长度" + distributor.Length);
        dis = distributor;
        print("读取后经销商长度" + dis.Length);
    }

    // Start is called before the first frame update
    void Start()
    {
        //获取验证码
        Button_GetYZM.onClick.AddListener(() =>
        {
            GetYZM();
        });

        //验证码成功后回传
        SMSManager sms_M = SMSManager.Instance;
        // Plain assignment replaces any callback set before, so whichever script assigns last
        // receives the confirmation.
        sms_M.CommitVerificationCallBack = () =>
        {
            print("验证码成功后的账号" + InputField_User.text + "省市区" + sheng + shi + qu + "经销商" + dis);

            List<IMultipartFormSection> body = new List<IMultipartFormSection>()
        {
            new MultipartFormDataSection("PhoneNumber",InputField_User.text),
            new MultipartFormDataSection("PassWord",EncryptWithMD5(InputField_PassWord.text)),
             new MultipartFormDataSection("Province",sheng),
            new MultipartFormDataSection("City",shi),
            new MultipartFormDataSection("County",qu),

        };

            // An empty dis, for example from an empty Distributor.txt, leaves the Distributor
            // field out of the form.
            if (dis=="")
            {
                print("空");
            }
            else
            {
                print("非空");
                body.Add(( new MultipartFormDataSection("Distributor", dis)));
            }

         



            WebFileManage.Instance.GetStringFunc(Config.LogupServerAddress, body, (string s) =>
            {
                print("---"+s);
                ReturnState state = JsonUtility.FromJson<ReturnState>(s);
                // Only the states Gen and Err are handled; a reply with any other State gives no
                // feedback.
                switch (state.State)
                {
                    case "Gen":
                        // Clearing first keeps repeated sign-ups from stacking several login calls
                        // on the shared Alert Yes button.
                        Alert.instance.Yes.onClick.RemoveAllListeners();
                        Alert.instance.ClickYes = Yes;
                        Alert.instance.Yes.onClick.AddListener(() => { Alert.instance.ClickYes(); });
                        Alert.instance.ShowAlert("注册成功");
                        // Hiding the panel keeps the fields, because only OnEnable clears them, so
                        // Yes can still read the phone number and password.
                        gameObject.SetActive(false);
                        // The key is the phone number plus a fixed suffix, and the value joins the
                        // three parts with leading asterisks, e.g. A, B and C give *A*B*C.
                        PlayerPrefs.SetString(InputField_User.text + "地址", "*" + sheng + "*" + shi + "*" + qu);
                        break;
                    case "Err":
                        Alert.instance.ShowAlert2(state.Info);
                        break;
                }
            });
        };

        //注册
        Button_Register.onClick.AddListener(() =>
        {
            Regex PhoneRegex = new Regex(Config.PhoneNumRegex);
            Regex PassWordRegex = new Regex(Config.MiMa);

            // Checks stop at the first failure, so each click shows at most one alert, and the
            // code is submitted only when all checks pass.
            if (!PhoneRegex.IsMatch(InputField_User.text))
            {
                Alert.instance.ShowAlert2("请输入有效的手机号");
                return;
            }

            if (string.IsNullOrWhiteSpace(InputField_YZM.text))
            {
                Alert.instance.ShowAlert2("验证码为空或者含有非法字符");
                return;
            }

            if (!PassWordRegex.IsMatch(InputField_PassWord.text))
            {
                Alert.instance.ShowAlert2("密码格式为6-16位数字和字母的组合");
                return;
            }
            if (!PassWordRegex.IsMatch(InputField_PassWord_two.text))
            {
                Alert.instance.ShowAlert2("密码格式为6-16位数字和字母的组合");
                return;
            }

            if (InputField_PassWord.text != InputField_PassWord_two.text)
            {
                Alert.instance.ShowAlert2("两次密码不一致");
                return;
            }

            print(Text_Location.text);
            // The placeholder set in OnEnable counts as no location chosen.
            if (string.IsNullOrWhiteSpace(Text_Location.text) || Text_Location.text == "选择地区")
   
            {
                Alert.instance.ShowAlert2("地址为空");
                return;
            }
            if (!UI_useragreement.isOn)
            {
                Alert.instance.ShowAlert2("用户服务协议未同意");
                return;
            }

            SMSManager.Instance.CommitVerificationCode(InputField_User.text, InputField_YZM.text);
        });

        //点击地址
        Text_Location.GetComponent<Button>().onClick.AddListener(() =>
        {
            UI_Address.SetActive(true);
            UI_Address.transform.GetChild(0).GetComponent<SelectAddress>().Loading();
        });
    }

    public void Yes()
    {
        // Passes the plain typed password, while the sign-up form sent its MD5 digest.
        UI_Login.Login_Function(InputField_User.text, InputField_PassWord.text);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 变更位置
    /// </summary>
    public void ChangeAddress()
    {
        string s = sheng+shi+qu;
        // Spaces are stripped from the joined parts, e.g. "A ", "B" and " C" become ABC.
        Text_Location.text = s.Replace(" ", "");
    }

    public void Back()
    {

    }

    private void GetYZM()//获取验证码
    {
        Regex PhoneRegex = new Regex(Config.PhoneNumRegex);

        if (!PhoneRegex.IsMatch(InputField_User.text))
        {
            Alert.instance.ShowAlert2("请输入有效的手机号");
            return;
        }

        // While the shared flag is false a countdown is running, and clicks are ignored without an
        // alert.
        if (!Login.IsSend)
        {
            return;
        }

        Login.IsSend = false;

        SMSManager.Instance.SendVerificationCode(InputField_User.text);

        // Each tick reaches this panel's and the Forget panel's GetSecond, so both buttons show
        // the same wait.
        StartCoroutine(Timer.Instance.CountDown(30, GetSecond,UI_ForgetPasswd.GetComponent<Forget>().GetSecond));
    }

    #region"获取验证码的倒计时"
    /// <summary>
    /// md5
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    private string EncryptWithMD5(string source)
    {
        byte[] sor = Encoding.UTF8.GetBytes(source);
        MD5 md5 = MD5.Create();
        byte[] result = md5.ComputeHash(sor);
        StringBuilder strbul = new StringBuilder(40);
        for (int i = 0; i < result.Length; i++)
        {
            // Each of the 16 digest bytes becomes two hex digits, giving 32 characters.
            strbul.Append(result[i].ToString("x2"));//加密结果"x2"结果为32位,"x3"结果为48位,"x4"结果为64位
        }
        return strbul.ToString();
    }

    public void GetSecond(int i)
    {
        // A value of -1 marks the end of the countdown; this is the only place in this class that
        // sets Login.IsSend back to true.
        if (i == -1)
        {
            Button_GetYZM.transform.GetChild(0).GetComponent<Text>().text = "获取验证码";
            Login.IsSend = true;
        }
        else
        {
            Button_GetYZM.transform.GetChild(0).GetComponent<Text>().text = i + "秒后可发送";
        }
    }
    #endregion

    /// <summary>
    /// 需要显示背景
    /// </summary>
    public void ChangeBg()
    {
        print("1");
        ztG.SetActive(true);
        // Moves BgPoint up by half the distance between point1 and point2; points at (0,0,0) and
        // (0,300,0) place it at (0,150,0).
        BgPoint.localPosition = ( Vector3.up * Vector3.Distance(point1.localPosition,point2.localPosition)) / 2;
    }

    public void EndChangeBg()
    {
        print("2");
        ztG.SetActive(false);
        BgPoint.localPosition = Vector3.zero;
    }
}

/// <summary>
/// JsonUtility shapes: an SSQ holds ShiJi entries, each holds ShengJi entries, and ShengJi holds a
/// string list; JSON keys must match the field names, including SSQ's array field called name.
/// </summary>
[Serializable]
public class SSQ
{
    public ShiJi[] name;
}

[Serializable]
public class ShiJi
{
    public string name;
    public ShengJi[] city;
}

[Serializable]
public class ShengJi
{
    public string name;
    public string[] area;
}
