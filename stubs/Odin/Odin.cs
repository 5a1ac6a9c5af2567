// Stand-in for the Odin inspector package (not its code): the base classes the app derives from,
// which only change how the editor serialises them, and the string helper it calls.
namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
    public class SerializedScriptableObject : UnityEngine.ScriptableObject { }
}

namespace Sirenix.Utilities
{
    public static class StringExtensions
    {
        public static bool IsNullOrWhitespace(this string s) => string.IsNullOrWhiteSpace(s);
    }
}
