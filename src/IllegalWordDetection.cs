using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Banned-word filter. ReadText loads the list (one word per line; commas and blanks also
/// separate words); Filter masks every listed word in a text.
/// </summary>
public class IllegalWordDetection : Singleton<IllegalWordDetection>
{
    static readonly char[] Separators = { '\r', '\n', ',', '，', ' ', '\t' };

    Regex words;

    public void ReadText(TextAsset textAsset)
    {
        var list = (textAsset == null ? "" : textAsset.text).Split(Separators, StringSplitOptions.RemoveEmptyEntries);
        // Longest first, so a word that contains a shorter listed word is masked whole.
        words = list.Length == 0 ? null : new Regex(string.Join("|", list.Distinct()
            .OrderByDescending(w => w.Length).Select(Regex.Escape)), RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// Replaces each occurrence of a listed word (ignoring letter case) by mask repeated once per
    /// character. With no list read, the text comes back unchanged.
    /// </summary>
    public static string Filter(string text, string mask)
    {
        Regex words = Instance.words;
        if (words == null || string.IsNullOrEmpty(text)) return text;
        return words.Replace(text, m => new StringBuilder().Insert(0, mask, m.Length).ToString());
    }
}
