/*
 * Keeps one static, process-wide dictionary mapping string keys to LuaBehaviour instances.
 */
using System.Collections.Generic;
using LuaTest;
using UnityEngine;

namespace Manage
{
    public class ManageLuaBehaviour
    {
        public static Dictionary<string, LuaBehaviour> dic = new Dictionary<string, LuaBehaviour>();
    }
}
