/*
 * Runs the password-reset form: a phone number gets an SMS code, and once the code is accepted the
 * new password is sent to the server. Start must run first, because it installs the SMSManager
 * callback that makes the reset request. Submit only validates the fields and asks SMSManager to
 * check the code. Sending codes is throttled by the static Login.IsSend flag, which GetSecond sets
 * back when the 30-second countdown ends. OnEnable clears all four fields each time the panel
 * opens.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using Web;
using UnityEngine.Networking;

public class Forget : MonoBehaviour
{

    public InputField InputField_User;
    public InputField InputField_YZM;
    public Button Button_GetYZM;
    public Button Button_Submit;

    public InputField InputField_OldPassWord;
    public InputField InputField_NewPassWord;

    public GameObject UI_Register;
    public GameObject ztG;
    public Transform BgPoint;
    public Transform point1;
    public Transform point2;
    public GameObject LoginBgPoint;

    private void Awake()
    {
    }

    private void OnEnable()
    {
        InputField_User.text = "";
        InputField_YZM.text = "";
        InputField_OldPassWord.text = "";
        InputField_NewPassWord.text = "";
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Assigning replaces any earlier callback. The field values are read when the callback
        // runs, not when it is set.
        SMSManager.Instance.CommitVerificationCallBackFind = () =>
        {
            List<IMultipartFormSection> muti = new List<IMultipartFormSection>()
            {
                new MultipartFormDataSection("PhoneNumber", InputField_User.text),
                new MultipartFormDataSection("NewOne", EncryptWithMD5(InputField_NewPassWord.text))
            };
            // The posted password is the MD5 hex of the new password, not the typed text.
            WebFileManage.Instance.GetStringFunc(Config.FindPasswd, muti, (s) =>
            {
                ReturnState returnState = JsonUtility.FromJson<ReturnState>(s);
                switch (returnState.State)
                {
                    // Gen closes this panel and shows the login background. Err only shows the
                    // server's message, and the panel stays open.
                    case "Gen":
                        Alert.instance.ShowAlert2(returnState.Info);
                        gameObject.SetActive(false);
                        LoginBgPoint.SetActive(true);
                        break;

                    case "Err":
                        Alert.instance.ShowAlert2(returnState.Info);
                        break;
                }
            });
        };

        Button_GetYZM.onClick.AddListener(() =>
        {
            GetYZM();
        });

        Button_Submit.onClick.AddListener(() =>
        {
            Submit();
        });
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void GetYZM()
    {
        Regex rg_User = new Regex(Config.PhoneNumRegex);
        string user = InputField_User.text;
        if (!rg_User.IsMatch(user))
        {
            Alert.instance.ShowAlert2("请输入有效的手机号！");
            return;
        }
        // Login.IsSend is static, so a countdown started from another panel also blocks sending
        // here. A press while the flag is false does nothing and shows no alert.
        if (Login.IsSend)
        {
            Login.IsSend = false;
            SMSManager.Instance.SendVerificationCode(InputField_User.text);
            StartCoroutine(Timer.Instance.CountDown(30, UI_Register.GetComponent<Register>().GetSecond, GetSecond));
        }
    }

    private void Submit()
    {
        Regex rg_User = new Regex(Config.PhoneNumRegex);
        Regex rg_MiMa = new Regex(Config.MiMa);
        if (!rg_User.IsMatch(InputField_User.text))
        {
            Alert.instance.ShowAlert2("请输入有效的手机号");
            return;
        }
        if (string.IsNullOrWhiteSpace(InputField_YZM.text))
        {
            Alert.instance.ShowAlert2("验证码为空或者含有非法字符");
            return;
        }
        if (string.IsNullOrWhiteSpace(InputField_OldPassWord.text))
        {
            Alert.instance.ShowAlert2("新密码为空或者含有非法字符");
            return;
        }
        // InputField_OldPassWord acts as the first entry of the new password. Both fields must
        // match Config.MiMa and equal each other.
        if(!rg_MiMa.IsMatch(InputField_OldPassWord.text))
        {
            Alert.instance.ShowAlert2("密码格式为6-16位数字和字母的组合");
            return;
        }
        if (string.IsNullOrWhiteSpace(InputField_NewPassWord.text))
        {
            Alert.instance.ShowAlert2("新密码为空或者含有非法字符");
            return;
        }
        if (!rg_MiMa.IsMatch(InputField_NewPassWord.text))
        {
            Alert.instance.ShowAlert2("密码格式为6-16位数字和字母的组合");
            return;
        }
        if (InputField_OldPassWord.text != InputField_NewPassWord.text)
        {
            Alert.instance.ShowAlert2("两次密码不一致");
            return;
        }

        SMSManager.Instance.CommitVerificationCodeFind(InputField_User.text, InputField_YZM.text);
    }

    public void GetSecond(int i)
    {
        // -1 marks the end of the countdown: the label goes back to its default text and sending
        // is allowed again.
        if (i != -1)
        {
            Button_GetYZM.transform.GetChild(0).GetComponent<Text>().text = i + "秒后可发送";
        }
        else
        {
            Button_GetYZM.transform.GetChild(0).GetComponent<Text>().text = "获取验证码";
            Login.IsSend = true;
        }
    }

    //md5加密
    private string EncryptWithMD5(string source)
    {
        // The 16 MD5 bytes become 32 lowercase hex characters, two per byte through the x2 format.
        byte[] sor = Encoding.UTF8.GetBytes(source);
        MD5 md5 = MD5.Create();
        byte[] result = md5.ComputeHash(sor);
        StringBuilder strbul = new StringBuilder(40);
        for (int i = 0; i < result.Length; i++)
        {
            strbul.Append(result[i].ToString("x2"));
        }

        return strbul.ToString();
    }

    public void ChangeBg()
    {
        print("1");
        ztG.SetActive(true);
        // Raises BgPoint by half the distance between point1 and point2; for points 300 apart, it
        // moves up 150.
        BgPoint.localPosition = Vector3.up * Vector3.Distance(point1.localPosition, point2.localPosition) / 2;
    }

    public void EndChangeBg()
    {
        print("2");
        ztG.SetActive(false);
        // Puts BgPoint back at zero, undoing ChangeBg.
        BgPoint.localPosition = Vector3.zero;
    }
}
