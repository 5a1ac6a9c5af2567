using System;
using System.IO;
using System.Linq;
using cn.SMSSDK.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// Path prefixes for the login, register, forgotten-password, address-picker and user-centre
    /// screens; X is the password-change panel inside the user centre.
    /// </summary>
    const string L = "Canvas/Login/Bg/", R = "Canvas/Register/Bg/", F = "Canvas/Forget/Bg/", P = "Canvas/Address/Picker/",
        U = "Canvas/Main/UserCenter/", X = U + "xiugai_UI/";

    static string Server(string path, params string[] kv) => App.Server(path, kv);
    static string Md5(string s) => App.Md5(s);
    /// <summary>
    /// Every account made here has the password abc123 and this address, which the user-centre test
    /// expects to see.
    /// </summary>
    static void Account(string phone) => Server("register", "PhoneNumber", phone, "PassWord", Md5("abc123"),
        "Province", "河北省", "City", "石家庄市", "County", "长安区");
    /// <summary>
    /// A login counts as accepted when the server's answer contains "Gen"; the answer is not parsed
    /// further.
    /// </summary>
    static bool CanLogIn(string phone, string pw) => Server("login", "PhoneNumber", phone, "PassWord", Md5(pw)).Contains("Gen");

    static bool Covers => GameObject.Find("Canvas/Main/Bookcity/Shelf") is GameObject s && s.GetComponentsInChildren<RawImage>().Count(r => r.texture != null) == 5; // every volume of the catalogue
    static bool MainOpen => GameObject.Find("Canvas/Main") != null;
    static bool LoginOpen => GameObject.Find(L + "Button_Login") != null;
    /// <summary>
    /// Reads a label's Text, or the InputField's text when the object has no Text; App.Find throws
    /// when the path is not active.
    /// </summary>
    static string Text(string path) => App.Find(path).GetComponent<Text>()?.text ?? App.Find(path).GetComponent<InputField>().text;
    /// <summary>
    /// keepData keeps the app's stored data as a restart does; offline switches the network off
    /// right after the start, before the wait, so the app's first requests find no network.
    /// </summary>
    static void Open(bool keepData = false, bool offline = false)
    {
        App.Start(keepData);
        if (offline) App.Do("net off");
        Assert.True(App.Until(() => LoginOpen || MainOpen));
    }
    /// <summary>
    /// Each entry is an object name and a value after the prefix: Type(L, "InputUser 13800000001")
    /// sends "type Canvas/Login/Bg/InputUser 13800000001".
    /// </summary>
    static void Type(string path, params string[] texts) { foreach (var t in texts) App.Do("type " + path + t); }
    /// <summary>
    /// With an expected alert the login is meant to fail, so only the alert is checked and the
    /// login screen stays open.
    /// </summary>
    static void LogIn(string phone, string pw, string alert = null)
    {
        Type(L, "InputUser " + phone, "InputPasswd " + pw);
        Click(L + "Button_Login", alert);
        if (alert == null) Assert.True(App.Until(() => MainOpen));
    }
    static void LogOut()
    {
        Click("Canvas/Main/Bookcity/XiaLa");
        Click("Canvas/Main/Bookcity/Menu/UserCenter");
        Click(U + "logout");
        Assert.True(App.Until(() => LoginOpen && !MainOpen));
    }
    /// <summary>
    /// Waits up to 30 seconds for exactly this alert text; a failing assertion reports the text
    /// actually shown, or null when the alert is closed.
    /// </summary>
    static void Click(string path, string alert = null)
    {
        App.Do("click " + path);
        if (alert != null) Assert.True(App.Until(() => App.AlertText == alert), App.AlertText);
    }

    [Fact]
    public void LoginShowsTheServersAnswerOpensTheMainUiAndIsFilledInOnTheNextStart()
    {
        Account("13800000001");
        Open();
        LogIn("13800000001", "abc999", "密码错误");
        App.Do("net off");
        LogIn("13800000001", "abc123", "当前没有网络");
        App.Do("net on");
        // Turns saving the password on before the next login; the second click further down turns
        // it off again.
        Click(L + "Toggle_SavePasswd");
        LogIn("13800000001", "abc123");
        Assert.False(LoginOpen);
        // A restart that keeps the stored data, so the saved phone and password should be filled
        // in.
        Open(true);
        Assert.Equal(("13800000001", "abc123"), (Text(L + "InputUser"), Text(L + "InputPasswd")));
        Click(L + "Toggle_SavePasswd");
        LogIn("13800000001", "abc123");
        Open(true);
        Assert.Equal(("13800000001", ""), (Text(L + "InputUser"), Text(L + "InputPasswd")));
        Assert.Equal("", PlayerPrefs.GetString("PassWord")); // nor kept on the device
    }

    [Fact]
    public void RegisterWithTheSmsCodeThenYesLogsStraightIn()
    {
        Open();
        Click(L + "Button_Register");
        Type(R, "InputField_User 13800000002");
        Click(R + "Button_GetYZM");
        // Sending a code starts a 30-second countdown on the button.
        Assert.Equal("30秒后可发送", Text(R + "Button_GetYZM/Text"));
        Click(R + "Text_Location");
        Click(P + "UI_Sheng/Content/北京市"); // one city: its districts come straight away
        Click(P + "UI_Shi/Content/东城区");
        Assert.Equal("北京市东城区", Text(R + "Text_Location"));
        // The code sent to this number is read back from SMSSDK.SentCodes.
        Type(R, "InputField_YZM " + SMSSDK.SentCodes["13800000002"], "InputField_PassWord abc123", "InputField_PassWord_two abc123");
        Click(R + "UI_useragreement");
        Click(R + "Button_Register", "注册成功");
        // Yes on the success alert enters the main UI without a separate login.
        Click("Alert/bg_C/Yes");
        Assert.True(App.Until(() => MainOpen));
        Assert.True(CanLogIn("13800000002", "abc123"));
    }

    [Fact]
    public void RegisterChecksThePhoneThePasswordsTheAddressTheAgreementAndTheCode()
    {
        Account("13800000013");
        Open();
        Click(L + "Button_Register");
        Type(R, "InputField_User 1380000000");
        Click(R + "Button_GetYZM", "请输入有效的手机号");
        Type(R, "InputField_User 13800000003");
        Click(R + "Button_GetYZM");
        // Waits 32 seconds, just over the 30-second countdown, until a code can be asked for
        // again.
        Assert.True(App.Until(() => Text(R + "Button_GetYZM/Text") == "获取验证码", 32));
        // 0000 is a wrong code and 123456 has no letters; the checks that follow show their order:
        // format, match, address, agreement, then the code.
        Type(R, "InputField_YZM 0000", "InputField_PassWord 123456", "InputField_PassWord_two 123456");
        Click(R + "Button_Register", "密码格式为6-16位数字和字母的组合");
        Type(R, "InputField_PassWord abc123", "InputField_PassWord_two abc124");
        Click(R + "Button_Register", "两次密码不一致");
        Type(R, "InputField_PassWord_two abc123");
        Click(R + "Button_Register", "地址为空");
        Click(R + "Text_Location");
        Click(P + "UI_Sheng/Content/河北省");
        Click(P + "UI_Shi/Content/石家庄市");
        Click(P + "UI_Qu/Content/长安区");
        Assert.Equal("河北省石家庄市长安区", Text(R + "Text_Location"));
        Click(R + "Button_Register", "用户服务协议未同意");
        Click(R + "UI_useragreement");
        Click(R + "Button_Register", "验证码有误");
        // After a logout, the next scene's registration does not bring in this unverified number.
        Click("Canvas/Register/Back");
        LogIn("13800000013", "abc123");
        LogOut();
        Click(L + "Button_Register");
        Type(R, "InputField_User 13800000023");
        Click(R + "Button_GetYZM");
        Type(R, "InputField_YZM " + SMSSDK.SentCodes["13800000023"], "InputField_PassWord abc123", "InputField_PassWord_two abc123");
        Click(R + "Text_Location");
        Click(P + "UI_Sheng/Content/北京市");
        Click(P + "UI_Shi/Content/东城区");
        Click(R + "UI_useragreement");
        Click(R + "Button_Register", "注册成功");
        // The number whose code failed earlier must still not be registered after this scene's
        // successful registration.
        Assert.False(CanLogIn("13800000003", "abc123"));
    }

    [Fact]
    public void ForgottenPasswordIsResetWithTheSmsCodeAndTheNewOneLogsIn()
    {
        Account("13800000004");
        Open();
        Click(L + "Button_ForgetPasswd");
        Type(F, "InputField_User 13800000004");
        Click(F + "Button_GetYZM");
        // The Old and New fields hold the new password and its repeat, so xyz789 and xyz788 must
        // fail as different.
        Type(F, "InputField_YZM 0000", "InputField_OldPassWord xyz789", "InputField_NewPassWord xyz788");
        Click(F + "Button_Submit", "两次密码不一致");
        Type(F, "InputField_NewPassWord xyz789");
        Click(F + "Button_Submit", "验证码有误");
        Type(F, "InputField_YZM " + SMSSDK.SentCodes["13800000004"]);
        Click(F + "Button_Submit", "密码修改成功");
        Assert.Null(GameObject.Find("Canvas/Forget"));
        LogIn("13800000004", "xyz789");
        // Logged out within the code's 30 seconds: the next scene's form sends a code, and only it answers.
        LogOut();
        // Setting 13800000004's password on the server after its reset lets the last assertion
        // show that the second form changed only 13800000014.
        Server("changepw", "PhoneNumber", "13800000004", "NewOne", Md5("abc777"));
        Account("13800000014");
        Click(L + "Button_ForgetPasswd");
        Type(F, "InputField_User 13800000014");
        Click(F + "Button_GetYZM");
        Type(F, "InputField_YZM " + SMSSDK.SentCodes["13800000014"], "InputField_OldPassWord xyz780", "InputField_NewPassWord xyz780");
        Click(F + "Button_Submit", "密码修改成功");
        Assert.True(CanLogIn("13800000014", "xyz780") && CanLogIn("13800000004", "abc777"));
    }

    [Fact]
    public void UserCentreShowsTheRegionChangesThePasswordAndLogsOut()
    {
        Account("13800000005");
        Open();
        LogIn("13800000005", "abc123");
        Click("Canvas/Main/Bookcity/XiaLa");
        Click("Canvas/Main/Bookcity/Menu/UserCenter");
        // The region comes from the address Account registered, followed by the phone number.
        Assert.True(App.Until(() => Text(U + "userMessage") == "*河北省*石家庄市*长安区   13800000005"));
        Click(U + "ChangePassword");
        Type(X, "oldMiMa abc999", "newMiMa new456", "ensureMiMa new456");
        Click(X + "ensureChange", "旧密码不正确");
        // Changed meanwhile on another device: the server refuses the old one.
        Server("changepw", "PhoneNumber", "13800000005", "NewOne", Md5("other1"));
        Type(X, "oldMiMa abc123");
        // The old password the app knew is now refused too, and the server keeps other1.
        Click(X + "ensureChange", "旧密码不正确");
        Assert.True(CanLogIn("13800000005", "other1"));
        // Restoring abc123 on the server lets the same input succeed.
        Server("changepw", "PhoneNumber", "13800000005", "NewOne", Md5("abc123"));
        Click(X + "ensureChange", "密码修改成功");
        Assert.True(CanLogIn("13800000005", "new456"));
        Assert.Equal("", PlayerPrefs.GetString("PassWord")); // 记住密码 is off
        Assert.Null(GameObject.Find(X));
        Click(U + "logout");
        Assert.True(App.Until(() => LoginOpen && !MainOpen));
    }

    [Fact]
    public void ALoginOnASecondDeviceSendsTheFirstOneOut()
    {
        Account("13800000006");
        Open();
        LogIn("13800000006", "abc123");
        string session = Path.Combine(App.Temp, "server", "users", "13800000006.json");
        Assert.True(App.Until(() => File.ReadAllText(session).Contains("device-1")));
        // Records a login by another device on the server; the app may take up to 61 seconds to
        // notice.
        Server("overridelogincheck", "PhoneNumber", "13800000006", "LoginChars", "device-2", "OverrideDate", "false");
        Assert.True(App.Until(() => App.AlertText == "账号在其他设备登录，3秒后退出", 61));
        Assert.False(Loop.Quit);
        // Until never succeeds on false, so this runs 4 seconds, past the 3 the alert announces,
        // before quitting is checked.
        Assert.False(App.Until(() => false, 4));
        Assert.True(Loop.Quit);
    }

    [Fact]
    public void NoNetworkOverlayShowsWhileTheNetworkIsOff()
    {
        Open();
        // The canvas is taken while the network is on and the overlay is hidden.
        var canvas = App.Find("ConnectWIFI").GetComponent<Canvas>();
        App.Do("net off");
        Assert.True(canvas.enabled && GameObject.Find("ConnectWIFI/Black") != null, App.AlertText);
        App.Do("net on");
        Assert.False(canvas.enabled || GameObject.Find("ConnectWIFI/Black") != null);
        Click(L + "Button_Login", "请输入有效的手机号");
        App.Do("net off"); // over an open alert: no black backdrop
        Assert.True(canvas.enabled && GameObject.Find("ConnectWIFI/Black") == null);
    }

    [Fact]
    public void OfflineStartAfterALoginShowsTheLocalBooksUntilTwelveHoursPass()
    {
        const string limit = "离线登录时间超过12小时,请点击确定跳转界面重新登录";
        Account("13800000007");
        Open(offline: true);
        Assert.False(MainOpen);
        App.Do("net on");
        LogIn("13800000007", "abc123");
        Assert.True(App.Until(() => Covers));
        // 43190 seconds is 10 short of 12 hours (43200), so the limit is crossed during the
        // 15-second wait below.
        PlayerPrefs.SetFloat("离线时间", 43190);
        Open(true, true);
        Assert.True(App.Until(() => Covers));
        Assert.True(App.Until(() => App.AlertText == limit, 15));
        Open(true, true); // the limit holds at the next start
        // At the next start the alert comes at once, within 1 second.
        Assert.True(App.Until(() => App.AlertText == limit, 1));
        Click("Alert/bg_C/Yes");
        Assert.True(App.Until(() => LoginOpen && !MainOpen));
        Open(true, true);
        // After confirming, an offline start no longer opens the main UI.
        Assert.False(App.Until(() => MainOpen, 3));
    }
}
