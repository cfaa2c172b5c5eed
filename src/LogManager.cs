/*
 * Writes one console line prefixed "[MSG]:". WebLog joins url, the form body read as UTF-8 text,
 * and code with "--", leaving the middle empty when form is null.
 */
using UnityEngine;

public class LogManager
{
    public static void WebLog(string url, WWWForm form, string code)
    {
        string str = "";
        if (form != null)
        {
            var bytes = form.data;
            str = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        Log(url + "--" + str + "--" + code);
    }
    public static void Log(string pStr)
    {
        Debug.Log("[MSG]:" + pStr);
    }
}
