/*
 * Wraps the SMS verification SDK behind a lazily built singleton that survives scene loads.
 * SendVerificationCode requests a text code with country code "86". The two commit methods submit
 * a code after setting the code field to 1 for registration or 2 for password change. When the SDK
 * reports success through onComplete, that field decides which callback runs; failures go to
 * onError, which shows an alert.
 */
using UnityEngine;
using UnityEngine.Events;
using cn.SMSSDK.Unity;

public class SMSManager:MonoBehaviour,SMSSDKHandler
{
    //声明 SMSSDK 组件
    SMSSDK smssdk;
    static SMSManager _instance;
    int code;
    public UnityAction SendVerificationCallBack;//发送成功回调
    public UnityAction CommitVerificationCallBack;//注册验证成功回调
    public UnityAction CommitVerificationCallBackFind;//修改密码验证成功回调

    /// <summary>
    /// The first read builds a persistent object holding both the SDK component and this manager.
    /// It initializes the SDK with the appKey and appSerect set on that component and registers
    /// this manager as the handler. Later reads return the same instance. An SMSManager placed in a
    /// scene does not set _instance, so it is never the one returned.
    /// </summary>
    public static SMSManager Instance {
        get {
            if (_instance != null) //如果单例实例不为空 则直接返回实例对象
            {
                return _instance;
            }
            var obj = new GameObject("[SMSManager]");//创建新物体
            DontDestroyOnLoad(obj);//过场景保存

            //添加 获取验证码组件
            var sms= obj.AddComponent<SMSSDK>();
            _instance = obj.AddComponent<SMSManager>();
            _instance.smssdk = sms;//把sms组件赋值给该类的 SMSSDK smssdk;

            _instance.smssdk.init(_instance.smssdk.appKey, _instance.smssdk.appSerect, false); //初始化设置 确保有code和appkey验证
            _instance.smssdk.setHandler(_instance);

            return _instance;
        }

    }

    private void Awake()
    {
    }

    //事件回调函数
    public void onComplete(int action, System.Object resp)
    {
        // action是请求触发的动作，resp是服务器返回的信息  请求成功回调处理
        switch ((ActionType)action)
        {
            case ActionType.GetCode: //获取短信验证码的返回值
                Debug.Log("验证码发送成功");
                // The null-conditional call lets a send succeed even with no subscriber.
                SendVerificationCallBack?.Invoke();//发送成功回调
                break;
            case ActionType.CommitCode://验证码提交成功
                Debug.Log("验证成功");
                // code holds the value set by the most recent commit call, so a result is routed
                // by whichever commit ran last. The initial value 0 only logs.
                if (code==1)
                {
                    Debug.Log("验证成功1注册密码");
                    CommitVerificationCallBack?.Invoke();//验证成功回调
                }
                else if(code == 2)
                {
                    Debug.Log("验证成功2修改密码");
                    CommitVerificationCallBackFind?.Invoke();//验证成功回调
                }
                else
                {
                    Debug.Log("没有相同code");
                }
                break;
            default:
                break;
        }
    }
    //请求失败回调
    public void onError(int action, System.Object resp)
    {
        // Only action 1 shows the send-interval message; every other failed action is reported as
        // a wrong code.
        if (action==1)
        {
            Alert.instance.ShowAlert2("发送间隔时间为30秒");
        }
        else
        {
            Alert.instance.ShowAlert2("验证码有误");
        }
        Debug.Log(string.Format("验证失败, action is {0} and resp is {1}", action, resp));
    }

    //发送验证码
    public  void SendVerificationCode(string phoneNumber)
    {
        // A success here leads to SendVerificationCallBack in onComplete.
        smssdk.getCode(CodeType.TextCode, phoneNumber, "86", "");
    }
    //提交验证码
    public  void CommitVerificationCode(string phoneNumber, string verificationCode)
    {
        // Set before commitCode because the result arrives later in onComplete, which reads it.
        code = 1;
        smssdk.commitCode(phoneNumber, "86", verificationCode);
    }
    //code: 2
    public void CommitVerificationCodeFind(string phoneNumber, string verificationCode)
    {
        code = 2;
        smssdk.commitCode(phoneNumber, "86", verificationCode);
    }
    //提示
    public void Tips()
    {
    }

}
