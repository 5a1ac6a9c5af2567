/*
 * Builds the character-to-syllable map once, on the first GetPinyin call, then Get and GetFirst
 * look up each character of their text in it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

//汉字转拼音（不带声调）。拼音表 Resources/pinyin.txt：每行一个音节，如 "ren人认..."
public static class ChineseAndPinyin
{
    private static Dictionary<char, string> pinyinMap;

    //单个汉字的拼音，首字母大写；表中没有的字符原样返回
    private static string GetPinyin(char character)
    {
        if (pinyinMap == null)
        {
            pinyinMap = new Dictionary<char, string>();
            foreach (string line in Resources.Load<TextAsset>("pinyin").text.Split('\n'))
            {
                int index = 0;
                while (index < line.Length && line[index] >= 'a' && line[index] <= 'z')
                {
                    index++;
                }
                if (index == 0)
                {
                    continue;
                }
                // For "ren人认" the loop stops at index 3, so the syllable is "Ren".
                string syllable = char.ToUpper(line[0]) + line.Substring(1, index - 1);
                for (; index < line.Length; index++)
                {
                    // Skips ASCII, such as a '\r' left by Windows line ends; a character listed
                    // under several syllables keeps the one from the later line.
                    if (line[index] > 127)
                    {
                        pinyinMap[line[index]] = syllable;
                    }
                }
            }
        }
        string pinyin;
        return pinyinMap.TryGetValue(character, out pinyin) ? pinyin : character.ToString();
    }

    //全拼："认字12" -> "RenZi12"
    public static string Get(string text)
    {
        StringBuilder builder = new StringBuilder();
        foreach (char character in text ?? "")
        {
            builder.Append(GetPinyin(character));
        }
        return builder.ToString();
    }

    //首字母："认字" -> "RZ"
    public static string GetFirst(string text)
    {
        StringBuilder builder = new StringBuilder();
        foreach (char character in text ?? "")
        {
            // An unmapped character is returned as its own one-character string, so it passes
            // through unchanged: "1" stays "1".
            builder.Append(GetPinyin(character)[0]);
        }
        return builder.ToString();
    }
}
