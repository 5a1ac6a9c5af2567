using System;

/// <summary>
/// 微信接口返回的凭证
/// </summary>
[Serializable]
public class AccessToken
{
    public string access_token;
}
