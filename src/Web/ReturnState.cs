/*
 * Holds two strings returned together: a file state and an information message.
 */
using UnityEngine;

namespace Web
{
    public class ReturnState
    {
        public string State;//返回文件状态（文件地址，""）
        public string Info;//返回信息(错误信息""，超时？（text.length==0,“超时”）)
    }
}
