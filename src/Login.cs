/*
 * Drives the phone-number login screen and decides which panel the user sees next. Awake fills the
 * form from PlayerPrefs. The user or a caller then goes through a Login_Function overload, which
 * checks the input and passes a LoginMsg to ToLogin. ToLogin posts the phone number and an MD5 hex
 * digest of the password as multipart form data. A "Gen" reply saves the credentials, turns the
 * screen to landscape and opens the main UI. Start can skip the form entirely when an earlier
 * login succeeded and the device is offline, and both orientations retune the parent CanvasScaler
 * by aspect ratio.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Web;

public class Login : MonoBehaviour
{
    public InputField InputUser;
    public InputField InputPasswd;
    public Button Button_Login;
    public Button Button_Register;
    public Toggle Toggle_SavePasswd; //保存密码
    public Button Button_ForgetPasswd; //忘记密码
    public GameObject UI_ForgetPasswd;
    public GameObject UI_Register;
    public GameObject UI_BookCity;
    public GameObject UI_Loading;
    public GameObject UI_main;

    public static bool IsSend = true;
    private void OnEnable()
    {
        Screen.orientation = ScreenOrientation.Portrait;

        // Long side over short side gives an orientation-independent ratio: 1080x1920 gives 1.78
        // and matches width only, while a 1536x2048 screen gives 1.33, below 1.4, so it blends 0.4
        // toward height.
        if ((Screen.width > Screen.height ? (float)Screen.width / Screen.height : (float)Screen.height / Screen.width) < 1.4f)
        {
            transform.parent.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 0.4f;
        }
        else
        {
            transform.parent.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        }
    }
    // Use this for initialization
    private void Awake()
    {
        IsSend = true; //上一场景的验证码倒计时已随场景销毁
        // PlayerPrefs.GetString returns an empty string for a missing key, so on first run the
        // field keeps its default.
        if (PlayerPrefs.GetString("UserName") != "")
        {
            InputUser.text = PlayerPrefs.GetString("UserName");
        }


        // GetInt returns 0 for a missing key, so the toggle starts off until a login with it
        // checked saves 1.
        if (PlayerPrefs.GetInt("IsOn") == 1)
        {
            Toggle_SavePasswd.isOn = true;

        }
        else
        {
            Toggle_SavePasswd.isOn = false;
        }


        // A password is restored only when the toggle was saved on; otherwise LoginSuccessFunc
        // stored an empty string.
        if (Toggle_SavePasswd.isOn)
        {
            InputPasswd.text = PlayerPrefs.GetString("PassWord");
        }

        Button_Login.onClick.AddListener(() =>
        {
            Login_Function();
        });

        Button_ForgetPasswd.onClick.AddListener(() =>
        {
            UI_ForgetPasswd.SetActive(true);
            BgPoint.gameObject.SetActive(false);
        });
        Button_Register.onClick.AddListener(() =>
        {
            UI_Register.SetActive(true);
            BgPoint.gameObject.SetActive(false);
        });

    }

    /// <summary>
    /// The phone regex is checked before the password, and each failure alerts and returns before
    /// any network work.
    /// </summary>
    public void Login_Function()
    {
        bool IsTrue = new Regex(Config.PhoneNumRegex).IsMatch(InputUser.text);
        if (IsTrue == false)
        {
            Alert.instance.ShowAlert2("请输入有效的手机号");
            return;
        }

        if (string.IsNullOrWhiteSpace(InputPasswd.text))
        {
            Alert.instance.ShowAlert2("密码为空或者含有非法字符");
            return;
        }

        LoginMsg sendMsg = new LoginMsg(InputUser.text, InputPasswd.text);

        ToLogin(sendMsg);
    }

    /// <summary>
    /// The fields are written first so that validation and LoginSuccessFunc, which reads the input
    /// fields, use the passed values.
    /// </summary>
    public void Login_Function(string name, string password)
    {
        InputUser.text = name;
        InputPasswd.text = password;
        bool IsTrue = new Regex(Config.PhoneNumRegex).IsMatch(InputUser.text);
        if (IsTrue == false)
        {
            Alert.instance.ShowAlert2("请输入有效的手机号");
            return;
        }

        if (String.IsNullOrWhiteSpace(InputPasswd.text))
        {
            Alert.instance.ShowAlert2("密码为空或者含有非法字符");
            return;
        }

        LoginMsg sendMsg = new LoginMsg(InputUser.text, InputPasswd.text);

        ToLogin(sendMsg);
    }

    /// <summary>
    /// The "成功登录" flag is written only by LoginSuccessFunc and is never cleared in this class, so
    /// once any login succeeds, every later offline launch goes straight to the main UI.
    /// </summary>
    void Start()
    {
        //离线登录：上次登录成功且当前没有网络，直接进入主界面并开始计算离线时间
        if (PlayerPrefs.GetString("成功登录") == "是" && Application.internetReachability == NetworkReachability.NotReachable)
        {
            UI_main.SetActive(true);
            gameObject.SetActive(false);
            Timer.Instance.StartCounting();
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    //使用MD5加密
    private string EncryptWithMD5(string source)
    {
        // The 16-byte digest becomes 32 lowercase hex characters, two per byte, which fits the
        // builder's capacity of 40.
        byte[] sor = Encoding.UTF8.GetBytes(source);
        var md5 = System.Security.Cryptography.MD5.Create();
        byte[] result = md5.ComputeHash(sor);
        var strbul = new StringBuilder(40);
        for (var i = 0; i < result.Length; i++)
        {
            //加密结果"x2"结果为32位,"x3"结果为48位,"x4"结果为64位
            strbul.Append(result[i].ToString("x2"));
        }
        return strbul.ToString();
    }

    private void ToLogin(LoginMsg loginMsg)
    {
        // No form is built or sent while offline.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("当前没有网络");
            Alert.instance.ShowAlert2("当前没有网络");
            return;
        }

        // The server receives the raw phone number but only the hashed password, under the field
        // names PhoneNumber and PassWord.
        List<IMultipartFormSection> wwwform = new List<IMultipartFormSection>
        {
            new MultipartFormDataSection("PhoneNumber",loginMsg.UserName),
             new MultipartFormDataSection("PassWord",EncryptWithMD5(loginMsg.Password)),
        };

        Web.WebFileManage.Instance.GetStringFunc(Config.LoginServerAddress, wwwform, s =>
        {
            // An empty response is treated as a network failure.
            if (s == "")
            {
                Alert.instance.ShowAlert2("请检查网络状况");
                return;
            }

            // A state other than "Gen" or "Err" matches no case and the user sees nothing.
            ReturnState rs = JsonUtility.FromJson<ReturnState>(s);
            string state = rs.State;

            switch (state)
            {
                case "Gen":
                    LoginSuccessFunc();
                    break;
                case "Err":
                    LoginFailedFunc(rs);
                    break;
            }


        });
    }

    void LoginSuccessFunc()
    {
        // The phone number is always remembered. The password and IsOn are written as a pair so
        // the next Awake restores both or neither.
        PlayerPrefs.SetString("UserName", InputUser.text);

        if (Toggle_SavePasswd.isOn)
        {
            PlayerPrefs.SetString("PassWord", InputPasswd.text);
            PlayerPrefs.SetInt("IsOn", 1);
        }
        else
        {
            PlayerPrefs.SetString("PassWord", "");
            PlayerPrefs.SetInt("IsOn", 0);
        }

        // Resets the offline time and sets the flag that enables Start's offline shortcut.
        PlayerPrefs.SetFloat("离线时间", 0);
        PlayerPrefs.SetString("成功登录", "是");
        Screen.orientation = ScreenOrientation.LandscapeLeft;



        // The same ratio test as OnEnable, but against a landscape reference; wide screens match
        // height fully (1), squarer ones blend at 0.4.
        if ((Screen.width > Screen.height
             ? (float)Screen.width / Screen.height
             : (float)Screen.height / Screen.width) < 1.4f)
        {
            transform.parent.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
            transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 0.4f;
        }
        else
        {
            transform.parent.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
            transform.parent.GetComponent<CanvasScaler>().matchWidthOrHeight = 1;
        }
        UI_main.SetActive(true);
        gameObject.SetActive(false);
    }

    void LoginFailedFunc(ReturnState rs)
    {
        Alert.instance.ShowAlert2(rs.Info);
    }


    public GameObject ztG;
    public Transform BgPoint;
    public Transform point1;
    public Transform point2;
    public void ChangeBg()
    {
        print("1");
        ztG.SetActive(true);
        // Raises BgPoint by half the distance between point1 and point2; points 600 units apart
        // lift it by 300. EndChangeBg puts it back at the origin.
        BgPoint.localPosition = Vector3.up * Vector3.Distance(point1.localPosition, point2.localPosition) / 2;
    }

    public void EndChangeBg()
    {
        print("2");
        ztG.SetActive(false);
        BgPoint.localPosition = Vector3.zero;
    }
}

/// <summary>
/// An immutable phone and password pair that carries validated input from Login_Function to
/// ToLogin.
/// </summary>
public class LoginMsg
{
    private readonly string _userName;
    private readonly string _password;

    public LoginMsg(string userName, string password)
    {
        this._userName = userName;
        this._password = password;
    }

    public string UserName
    {
        get { return _userName; }
    }

    public string Password
    {
        get { return _password; }
    }
}
