/*
 * Bridges the game to Android payment code and to WeChat messaging. func_Buy hands a payment
 * request to the current Android activity and stores the success and fail actions in static
 * fields. When the Android side later reports "SUCCESS" or "FAILURE" through callback_Pay, the
 * matching stored action runs. GetOpenID fetches a WeChat access token, builds a subscribe-message
 * body from DataData, DataContent and ValueColor, and posts it with the HttpPost coroutine.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.Collections;
using System.Text;
using UnityEngine.UI;
using Web;//判断是服務器否有json
using System;//调用系统工具类

public class AndroidBuy : MonoBehaviour
{
    // 定义安卓调Unity方法的静态变量
    static AndroidJavaClass jc; static AndroidJavaObject jo;

    //缓存调用的sdk路径  缓存访问的app的路径
    static AndroidJavaObject Jo { get { if (jo == null) { jo = Jc.GetStatic<AndroidJavaObject>("currentActivity"); } return jo; } }
    /// <summary>
    /// Jo depends on this property: the first read of Jo builds the UnityPlayer class here, then
    /// fetches its static currentActivity. Both objects stay cached in static fields afterwards.
    /// </summary>
    static AndroidJavaClass Jc { get { if (jc == null) { jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); } return jc; } }

    #region 支付
    // 支付宝微信和支付服务器地址
    static readonly string payServerAddress = "http://kidsclass.example:8080";//用于运行服务器

    /// <summary>
    /// 用于在unity端调用android支付功能
    /// </summary>
    /// <param name="payType">支付类型</param>
    /// <param name="id">用户id</param>
    /// <param name="payInfo">支付Id</param>
    /// <param name="price">支付金额</param>
    /// <param name="successAction">支付成功回调</param>
    /// <param name="failAction">支付失败回调</param>
    public static void func_Buy(PayType payType, string id, string payInfo, string price, UnityAction successAction, UnityAction failAction)
    {//成功动作和失败动作
        // 第一步 根据支付类型 调用android中的java方法
        string methodName;
        // Each known type calls a differently named Java method with the same four strings: user
        // id, payment info, price, and an endpoint made from payServerAddress plus a type-specific
        // path. Any other type calls nothing.
        switch (payType)//调用支付宝 微信 支付服务器地址
        {
            case PayType.ali:
                    methodName = "toAliPay";
                    Jo.Call(methodName, new object[] { id, payInfo, price.ToString(), payServerAddress + "/kemingpay/km/ali/pay/order/goods" });
                break;
            case PayType.wx:
                    methodName = "toWxPay";
                    Jo.Call(methodName, new object[] { id, payInfo, price.ToString(), payServerAddress + "/kemingpay/km/wx/pay/order/goods" });
                break;
            default:
                methodName = "";
                break;
        }
        // 第二步 添加callback
        paySuccessAction = successAction;
        // These are stored after the Java call and for every type, including types that call
        // nothing. Each call replaces the previous pair, so only the actions from the latest
        // func_Buy run when a result arrives.
        payFailAction = failAction;
    }

    /// <summary>
    /// android加载回调方法
    /// callback.aar中回调
    /// </summary>
    /// <param name="str"></param>
    private void callback_Loading(string str)
    {
        // This only logs the two known results; any other string is ignored.
        switch (str)
        {
            case "SUCCESS":
                Debug.Log("SUCCESS");
                break;
            case "FAILURE":
                Debug.Log("Failure");
                break;
            default:
                break;
        }

    }

    private static UnityAction paySuccessAction;//支付成功 回调
    private static UnityAction payFailAction;//支付失败回调
    /// <summary>
    /// 安卓sdk
    /// PaySDK-release.arr 中回调
    /// callback_Pay
    /// </summary>
    /// <param name="str"></param>
    private   void callback_Pay(string str)
    {
        // Reached by name with a single status string. "SUCCESS" runs the success action stored by
        // the latest func_Buy, "FAILURE" runs its fail action, and any other string does nothing.
        switch (str)
        {
            case "SUCCESS":
                    paySuccessAction.Invoke();
                break;
            case "FAILURE":
                payFailAction.Invoke();
                break;
            default:
                break;
        }
    }
    #endregion
    //在Unity中获取idea打印出来的情况不显示
    void DebugForPay(string str)
    {
        Debug.Log("收到消息" + str);
    }


    private void GetOpenID(string id)
    {
        Debug.Log("收到回调的ID为" + id);
        //发送请求的地址
        string url = "https://api.weixin.qq.com/cgi-bin/token?grant_type=client_credential&appid=YOUR_APP_ID&secret=YOUR_APP_SECRET";
        // Everything in this callback runs only after the token request returns. The reply is
        // parsed into AccessToken, and its access_token is appended to the message URL as a query
        // value.
        Web.WebFileManage.Instance.GetStringFunc(url, (str) =>
        {
            Debug.Log("收到凭证");
            //换成json格式的凭证
            AccessToken json = JsonUtility.FromJson<AccessToken>(str);
            Debug.Log("换成json格式的凭证");
            //拼接请求的字符串
            string sendUrl = "https://api.weixin.qq.com/cgi-bin/message/template/subscribe?access_token=" + json.access_token;
            Debug.Log("请求地址已拼接");
            //发送子信息的 实体类
            ValueColor valueColor1 = new ValueColor();
            valueColor1.value = "点击前往科明365公众号进行关注查看推广说明~";
            valueColor1.color = "#FF0000";
            DataContent dataContent = new DataContent();
            dataContent.content = valueColor1;

            DataData dataData = new DataData();
            dataData.touser = id;
            dataData.template_id = "YOUR_TEMPLATE_ID";
            dataData.url = "http://www.kidsclass.example/tuiguang";
            dataData.scene = "1000";
            dataData.title = "字图认字";
            // JsonUtility writes each public field under its own name, giving a body shaped like
            // {"touser":id, "template_id":..., "url":..., "scene":"1000", "title":...,
            // "data":{"content":{"value":..., "color":"#FF0000"}}}. Renaming a field changes the
            // key the server receives.
            dataData.data = dataContent;
            //这个实体类转成json
            Debug.Log("转json后" + JsonUtility.ToJson(dataData));
            //发送 post请求
            StartCoroutine(HttpPost(sendUrl, JsonUtility.ToJson(dataData)));

        });
    }

    //跳转小程序
    public static void JumpWeiXinLLQ_Function()
    {
        //加载微信的包XuanXiang 代码
        Jo.Call("OpenWeiXinLLQ");
    }
    //上传服务器
    public IEnumerator HttpPost(string url, string param)
    {//请求地址   请求方式（POST GET DELETE）

        //把请求参数编码为字节数组
        byte[] data = System.Text.Encoding.UTF8.GetBytes(param);
        // The string is sent as raw UTF-8 bytes with a JSON content type. The reply is buffered so
        // its text can be read after the yield.
        UnityWebRequest unityWeb = new UnityWebRequest(url, "POST");
        // 请求的数据是什么 data
        unityWeb.uploadHandler = new UploadHandlerRaw(data);
        // 请求头信息
        unityWeb.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        // 会收到字符串结果
        unityWeb.downloadHandler = new DownloadHandlerBuffer();
        // Suspends the coroutine until the request finishes. A non-empty error selects the failure
        // branch; otherwise the response text is logged.
        yield return unityWeb.SendWebRequest();

        //判断请求是否成功
        if (string.IsNullOrEmpty(unityWeb.error))
        {
            string json = unityWeb.downloadHandler.text;
            Debug.Log("Http 请求成功");
            Debug.Log(json);
        }
        else
        {
            Debug.Log("Http 请求失败");
            Debug.Log(unityWeb.error);
        }
        // Runs after both branches and releases the request once its result has been read.
        unityWeb.Dispose();
    }


}

/// <summary>
/// Outer body of the subscribe message. touser receives the id passed to GetOpenID, and data holds
/// the nested content block.
/// </summary>
[Serializable]
public class DataData
{//用来放置整体的发送消息
    public string touser;
    public string template_id;
    public string url;
    public string scene;
    public string title;
    public DataContent data = new DataContent();
}
[Serializable]
public class DataContent
{
    /// <summary>
    /// Serialized under the key "content" inside "data", so its value and color become a nested
    /// object.
    /// </summary>
    public ValueColor content = new ValueColor();
}
[Serializable]
//单独的每条消息类 用于转json
public class ValueColor
{
    public string value;
    public string color;
}
