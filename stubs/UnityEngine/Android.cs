// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass), not Unity's
// code: there is no Java side. The pay calls toAliPay/toWxPay answer unpaid: "FAILURE" reaches
// callback_Pay on the next frame, as UnitySendMessage would deliver it. Other calls only log.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>For tests only: when set, the pay calls answer "SUCCESS".</summary>
        public static bool TestPaid;
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Dispose() { }

        public T GetStatic<T>(string fieldName) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default;

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "toAliPay":
                case "toWxPay":
                    Debug.Log("Android stand-in: " + methodName + "(" + string.Join(", ", args ?? new object[0]) + ") answered "
                        + (TestPaid ? "SUCCESS (test)" : "FAILURE"));
                    string result = TestPaid ? "SUCCESS" : "FAILURE";
                    Loop.MainThread.Enqueue(() => UnitySendMessage("callback_Pay", result));
                    break;
                case "OpenWeiXinLLQ":
                    Debug.Log("Android stand-in: OpenWeiXinLLQ (would open the WeChat mini program)");
                    break;
            }
        }

        public void CallStatic(string methodName, params object[] args)
        {
            if (methodName == "scanFile")
                Debug.Log("Android stand-in: media scan of " + string.Join(", ", args?.ElementAtOrDefault(1) as string[] ?? new string[0]));
        }

        /// <summary>Delivers a message from the Java side to the first live script that has the method.</summary>
        static void UnitySendMessage(string methodName, string message)
        {
            var to = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => Lifecycle.Find(b.GetType(), methodName, 1) != null);
            if (to == null) Debug.LogWarning("Android stand-in: no object has " + methodName + " for " + message);
            else to.gameObject.SendMessage(methodName, message);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
