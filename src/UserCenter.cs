/*
 * Runs the account panel: it shows the user's region and account, handles logout and changes the
 * password. Start wires up the filters on the three password fields, the logout button, the region
 * label and the change button. When a network is reachable, the region comes from a server lookup
 * and is cached in PlayerPrefs under the user name plus a suffix; offline sessions show that
 * cached text. A password change is checked locally first. Then the MD5 hashes of the old and new
 * passwords go to the same FindPasswd endpoint that the reset form uses.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Web;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class UserCenter : MonoBehaviour
{
    public Text userMessage;//所属地区登录账号
    public InputField oldMiMa, newMiMa, ensureMiMa;
    public Button ensureChange, logout;
    public GameObject xiugai_UI;


    public void initXiuGai()
    {
        oldMiMa.text = "";
        newMiMa.text = "";
        ensureMiMa.text = "";
    }

    private void Start()
    {
        //限制账号和密码输入信息
        oldMiMa.onValueChanged.AddListener(delegate (string t)
        {
            // Any character outside 0-9, A-Z and a-z empties the whole field rather than dropping
            // that character: typing abc! leaves an empty field.
            for (int i = 0; i < t.Length; i++)
            {
                if ((t[i] < '0' || t[i] > '9') && (t[i] < 'A' || t[i] > 'Z') && (t[i] < 'a' || t[i] > 'z')) oldMiMa.text = "";
            }
        });
        newMiMa.onValueChanged.AddListener(delegate (string t)
        {
            for (int i = 0; i < t.Length; i++)
            {
                if ((t[i] < '0' || t[i] > '9') && (t[i] < 'A' || t[i] > 'Z') && (t[i] < 'a' || t[i] > 'z')) newMiMa.text = "";
            }
        });
        ensureMiMa.onValueChanged.AddListener(delegate (string t)
        {
            for (int i = 0; i < t.Length; i++)
            {
                if ((t[i] < '0' || t[i] > '9') && (t[i] < 'A' || t[i] > 'Z') && (t[i] < 'a' || t[i] > 'z')) ensureMiMa.text = "";
            }
        });

        logout.onClick.AddListener(() =>
        {
            //清除登录记录
            PlayerPrefs.SetString("成功登录", "否");

            //停止下载
            WebFileManage.Instance.StopDown();

            //重载场景
            SceneManager.LoadScene("SampleScene");
        });

        string user = PlayerPrefs.GetString("UserName");
        string st = PlayerPrefs.GetString(user + "地址");
        // Offline, the cached region string is shown, or the bare user name when nothing has been
        // cached.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (st == "")
            {
                userMessage.text = user;
            }
            else
            {
                userMessage.text = st;
            }
        }
        else
        {
            List<IMultipartFormSection> muti = new List<IMultipartFormSection>()
            {
                new MultipartFormDataSection("PhoneNumber", PlayerPrefs.GetString("UserName")),
            };
            WebFileManage.Instance.GetStringFunc(Config.GetServerAddressInfo, muti, (s) =>
            {
                SiteMessage sm;
                sm = JsonUtility.FromJson<SiteMessage>(s);
                // A County of a single space means there is no county, so that segment is left
                // out. For Province P, City C and user u, the label reads *P*C   u.
                if (sm.County == " ")
                {
                    userMessage.text = "*" + sm.Province + "*" + sm.City +"   " + user;
                }
                else
                {
                    userMessage.text = "*" + sm.Province + "*" + sm.City + "*" + sm.County +"   " + user;
                }

                // The offline branch reads this cached text the next time the panel starts.
                PlayerPrefs.SetString(user + "地址", userMessage.text);
            });
        }

        Regex rg_MiMa = new Regex(Config.MiMa);
        ensureChange.onClick.AddListener(() =>
        {
            if (string.IsNullOrWhiteSpace(oldMiMa.text))
            {
                Alert.instance.ShowAlert2("旧密码为空");
                return;
            }
            if (string.IsNullOrWhiteSpace(newMiMa.text) || string.IsNullOrWhiteSpace(ensureMiMa.text))
            {
                Alert.instance.ShowAlert2("新密码为空");
                return;
            }
            //未保存密码时由服务器核对旧密码
            if (PlayerPrefs.GetString("PassWord") != "" && oldMiMa.text != PlayerPrefs.GetString("PassWord"))
            {
                Alert.instance.ShowAlert2("旧密码不正确");
                return;
            }
            // Only the new and confirm fields are matched against Config.MiMa; the old password
            // just has to be non-empty.
            if(!rg_MiMa.IsMatch(newMiMa.text) || !rg_MiMa.IsMatch(ensureMiMa.text))
            {
                Alert.instance.ShowAlert2("密码格式为6-16位数字和字母的组合");
                return;
            }
            if (newMiMa.text != ensureMiMa.text)
            {
                Alert.instance.ShowAlert2("两次新密码不一致");
                return;
            }
            List<IMultipartFormSection> muti = new List<IMultipartFormSection>()
            {
                new MultipartFormDataSection("PhoneNumber", user),
                new MultipartFormDataSection("OldOne", EncryptWithMD5(oldMiMa.text)),
                new MultipartFormDataSection("NewOne", EncryptWithMD5(ensureMiMa.text))
            };
            WebFileManage.Instance.GetStringFunc(Config.FindPasswd, muti, (s) =>
            {
                ReturnState returnState = JsonUtility.FromJson<ReturnState>(s);
                switch (returnState.State)
                {
                    case "Gen":
                        Alert.instance.ShowAlert2(returnState.Info);
                        // The stored PassWord is replaced only when IsOn is 1, which keeps later
                        // local checks in step with the new password. It is saved as typed, not
                        // hashed.
                        if (PlayerPrefs.GetInt("IsOn") == 1)
                        {
                            PlayerPrefs.SetString("PassWord", ensureMiMa.text);
                        }
                        xiugai_UI.SetActive(false);
                        break;

                    case "Err":
                        Alert.instance.ShowAlert2(returnState.Info);
                        break;
                }
            });
        });
    }

    void Update()
    {

    }

    //md5加密
    private string EncryptWithMD5(string source)
    {
        byte[] sor = Encoding.UTF8.GetBytes(source);
        MD5 md5 = MD5.Create();
        byte[] result = md5.ComputeHash(sor);
        StringBuilder strbul = new StringBuilder(40);
        for (int i = 0; i < result.Length; i++)
        {
            strbul.Append(result[i].ToString("x2"));//加密结果"x2"结果为32位,"x3"结果为48位,"x4"结果为64位
        }

        return strbul.ToString();
    }
}

//返回服务器地址信息
public class SiteMessage
{
    /// <summary>
    /// JsonUtility fills these fields by matching their names to the JSON keys.
    /// </summary>
    public string Province, City, County;
}
