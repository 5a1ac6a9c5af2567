/*
 * Starts the app and checks the login form's alerts for an invalid phone number and for a password
 * made only of spaces.
 */
using UnityEngine;
using Xunit;

public class LoginTests
{
    const string Login = "Canvas/Login/Bg/";

    [Fact]
    public void LoginRefusesAnInvalidPhoneNumberAndAnEmptyPassword()
    {
        App.Start();
        Assert.True(App.Until(() => GameObject.Find(Login + "Button_Login") != null));
        App.Do("type " + Login + "InputUser 12345678901");
        App.Do("click " + Login + "Button_Login");
        Assert.Equal("请输入有效的手机号", App.AlertText);
        App.Do("type " + Login + "InputUser 13812345678");
        // A password of spaces only is refused as empty.
        App.Do("type " + Login + "InputPasswd    ");
        App.Do("click " + Login + "Button_Login");
        Assert.Equal("密码为空或者含有非法字符", App.AlertText);
    }
}
