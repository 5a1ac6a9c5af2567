/*
 * Holds one Lua environment in a static field, created on first use and shared.
 */
using UnityEngine;
using XLua;

public class LuaObject : MonoBehaviour
{
    internal static LuaEnv luaEnv = new LuaEnv();
}
