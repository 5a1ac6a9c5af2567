// Stand-in for XLua (not XLua's code): the generated wrappers XLua_Gen_Initer_Register__ names.
// Each __Register makes its type known to MoonSharp; the bridge lets a Lua table with MoveNext,
// Current and Reset fields stand for an IEnumerator (e.g. a coroutine started from Lua).
using System;
using System.Collections;

namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Each wrapper here only registers its type with MoonSharp, which then reaches its public
    /// members by reflection; xLua's generated wrappers instead register a generated set of members
    /// into the Lua state.
    /// </summary>
    public static class SystemObjectWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(System.Object)); }
    public static class UnityEngineObjectWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Object)); }
    public static class UnityEngineVector2Wrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Vector2)); }
    public static class UnityEngineVector3Wrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Vector3)); }
    public static class UnityEngineVector4Wrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Vector4)); }
    public static class UnityEngineQuaternionWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Quaternion)); }
    public static class UnityEngineColorWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Color)); }
    public static class UnityEngineRayWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Ray)); }
    public static class UnityEngineBoundsWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Bounds)); }
    public static class UnityEngineRay2DWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Ray2D)); }
    public static class UnityEngineTimeWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Time)); }
    public static class UnityEngineGameObjectWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.GameObject)); }
    public static class UnityEngineComponentWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Component)); }
    public static class UnityEngineBehaviourWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Behaviour)); }
    public static class UnityEngineTransformWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Transform)); }
    public static class UnityEngineResourcesWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Resources)); }
    public static class UnityEngineTextAssetWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.TextAsset)); }
    public static class UnityEngineKeyframeWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Keyframe)); }
    public static class UnityEngineAnimationCurveWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.AnimationCurve)); }
    public static class UnityEngineAnimationClipWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.AnimationClip)); }
    public static class UnityEngineMonoBehaviourWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.MonoBehaviour)); }
    public static class UnityEngineParticleSystemWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.ParticleSystem)); }
    public static class UnityEngineSkinnedMeshRendererWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.SkinnedMeshRenderer)); }
    public static class UnityEngineRendererWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Renderer)); }
    public static class UnityEngineWWWWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.WWW)); }
    public static class UnityEngineAnimationWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Animation)); }
    public static class UnityEngineAnimatorWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Animator)); }
    public static class UnityEngineMathfWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Mathf)); }
    public static class SystemCollectionsGenericList_1_SystemInt32_Wrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(System.Collections.Generic.List<int>)); }
    public static class UnityEngineDebugWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(UnityEngine.Debug)); }
    public static class LuaTestLuaBehaviourWrap { public static void __Register(LuaEnv L) => L.translator.Register(typeof(LuaTest.LuaBehaviour)); }

    public class SystemCollectionsIEnumeratorBridge : IEnumerator
    {
        readonly LuaTable self;
        readonly Func<LuaTable, bool> moveNext;
        readonly Action<LuaTable> reset;

        /// <summary>
        /// MoveNext and Reset are read from the table once, here, so later changes to those fields
        /// go unseen; xLua's generated bridge looks each function up on every call.
        /// </summary>
        SystemCollectionsIEnumeratorBridge(LuaTable self)
        {
            this.self = self;
            moveNext = self.Get<Func<LuaTable, bool>>("MoveNext");
            reset = self.Get<Action<LuaTable>>("Reset");
        }

        public static object __Create(LuaTable self) => new SystemCollectionsIEnumeratorBridge(self);

        public object Current => self.Get<object>("Current");
        /// <summary>
        /// A table without MoveNext ends the enumeration and one without Reset makes Reset do
        /// nothing, where xLua's bridge throws for a missing function.
        /// </summary>
        public bool MoveNext() => moveNext != null && moveNext(self);
        public void Reset() => reset?.Invoke(self);
    }
}
