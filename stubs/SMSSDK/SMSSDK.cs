// Stand-in for the Mob SMSSDK Unity plugin (cn.SMSSDK.Unity), not its code: it sends no SMS.
// getCode makes a 4-digit code and logs it as "SMS to <phone>: 验证码 <code>"; commitCode accepts
// the last code made for that phone. Answers reach the handler on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace cn.SMSSDK.Unity
{
    public enum CodeType { TextCode }
    public enum ActionType { GetCode = 1, CommitCode = 2 }

    public interface SMSSDKHandler
    {
        void onComplete(int action, object resp);
        void onError(int action, object resp);
    }

    public class SMSSDK : MonoBehaviour
    {
        /// <summary>The last code made for each phone number.</summary>
        public static readonly Dictionary<string, string> SentCodes = new Dictionary<string, string>();
        static readonly System.Random random = new System.Random();
        public string appKey = "", appSerect = "";
        SMSSDKHandler handler;

        public void init(string appKey, string appSecret, bool isWarn)
        {
            this.appKey = appKey;
            appSerect = appSecret;
        }

        public void setHandler(SMSSDKHandler h) => handler = h;

        public void getCode(CodeType type, string phoneNumber, string zone, string tempCode)
        {
            string code = random.Next(1000, 10000).ToString();
            SentCodes[phoneNumber] = code;
            Debug.Log("SMS to " + phoneNumber + ": 验证码 " + code);
            Answer(h => h.onComplete((int)ActionType.GetCode, "sent"));
        }

        public void commitCode(string phoneNumber, string zone, string code)
        {
            const int action = (int)ActionType.CommitCode;
            if (SentCodes.TryGetValue(phoneNumber, out var sent) && sent == code)
                Answer(h => h.onComplete(action, "verified"));
            else
                Answer(h => h.onError(action, "wrong code"));
        }

        void Answer(Action<SMSSDKHandler> call)
        {
            var h = handler;
            if (h != null) Loop.MainThread.Enqueue(() => call(h));
        }
    }
}
