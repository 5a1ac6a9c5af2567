using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Hanzi -> toneless pinyin. Table Resources/pinyin.txt: one line per syllable, "ren人认...".
public static class ChineseAndPinyin
{
    static Dictionary<char, string> map;

    static string Py(char c)
    {
        if (map == null)
        {
            map = new Dictionary<char, string>();
            foreach (string l in Resources.Load<TextAsset>("pinyin").text.Split('\n'))
            {
                int i = 0;
                while (i < l.Length && l[i] >= 'a' && l[i] <= 'z') i++;
                if (i == 0) continue;
                string s = char.ToUpper(l[0]) + l.Substring(1, i - 1);
                for (; i < l.Length; i++) if (l[i] > 127) map[l[i]] = s;
            }
        }
        string r;
        return map.TryGetValue(c, out r) ? r : c.ToString();
    }

    // "认字12" -> "RenZi12"
    public static string Get(string s)
    {
        var b = new StringBuilder();
        foreach (char c in s ?? "") b.Append(Py(c));
        return b.ToString();
    }

    // "认字" -> "RZ"
    public static string GetFirst(string s)
    {
        var b = new StringBuilder();
        foreach (char c in s ?? "") b.Append(Py(c)[0]);
        return b.ToString();
    }
}
