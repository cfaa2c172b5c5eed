/*
 * Static helpers for the rest of the program that keep no state between calls beyond two public
 * fields. They cover epoch time conversion, MD5 hex hashing, punctuation cleanup, filling bar and
 * pie charts from scores, shuffling and unique random picks, and estimating recording time from
 * text. They also handle layout refresh coroutines, resource, Base64 and JSON loading, local IP
 * lookup, UI touch tests, LZMA compression and percent-encoding. Most methods are pure
 * conversions, while the chart, layout and sprite helpers act directly on Unity objects passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using UnityEngine;
using CP.ProChart;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Tools
{
    public static string loadedFilename;
    public static bool isFakeLogin;

    public static void Error(string pErrorMessage)
    {
        CoreEngine.Get.Error(pErrorMessage);
    }

    //时间戳转本地时间
    public static DateTime GetDateTime(string timeStamp)
    {
        //这里一定注意，取本地时区，如果不写的话，默认取的UTC标准时间
        DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // A second is 10,000,000 ticks, so "60" becomes 600,000,000 ticks, one minute after the
        // local epoch; non-numeric input makes long.Parse throw.
        long lTime = long.Parse(timeStamp) * 10000000L;
        TimeSpan toNow = new TimeSpan(lTime);
        return dtStart.Add(toNow);
    }
    //Md5加密
    public static string UserMd5(string str)
    {
        StringBuilder pwd = new StringBuilder();
        MD5 md5 = MD5.Create();
        byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));//ComputeHash方法是用来计算无符号字节值的数组的Hash值
        for (int i = 0; i < hash.Length; i++)
        {
            // "x2" writes each of the 16 hash bytes as two lowercase hex digits, giving a
            // 32-character string.
            pwd.Append(hash[i].ToString("x2"));
        }
        return pwd.ToString();
    }

    ///获取基于1970年的时间戳
    ///返回的结果bFlag为true时，为10位为秒级的时间戳，bflag为false时为13位毫秒级的时间戳
    public static string GetTimeStamp(bool bflag = true)
    {
        var ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long ret;
        // Convert.ToInt64 rounds the fractional seconds or milliseconds to the nearest whole
        // number rather than truncating.
        if (bflag)
            ret = Convert.ToInt64(ts.TotalSeconds);
        else
            ret = Convert.ToInt64(ts.TotalMilliseconds);

        return ret.ToString();
    }

    //时间转换为时间戳
    public static int ConvertDateTimeInt(DateTime time)
    {
        DateTime date = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Measured against the epoch in local time so it matches GetDateTime; the cast truncates
        // fractional seconds.
        return (int)(time - date).TotalSeconds;
    }

    //时间转换为时间戳
    public static int ConvertDateLastTimeInt(DateTime time)
    {
        DateTime date = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        // Adds one day first, so midnight of a date yields the stamp for the end of that date.
        return (int)(time.AddDays(1) - date).TotalSeconds;
    }

    //音频替换去符号
    public static string RemoveAudioSymbol(string pStr)
    {
        // Colon, question mark, apostrophe and double quote become spaces, then slashes and "..."
        // become hyphens; "what's up?" turns into "what s up ".
        string spaced = Regex.Replace(pStr, @"[:?'" + "\"]", " ");
        return Regex.Replace(spaced, "[/]", "-").Replace("...", "-");
    }

    //题目替换去符号
    public static string RemoveSentensSymbol(string pStr)
    {
        // Deletes both ASCII and full-width punctuation outright instead of replacing it, so "Hi,
        // Tom." becomes "Hi Tom".
        return Regex.Replace(pStr, "[:：.。,，;；?？!！\"“”]", "");
    }

    public static string RemoveSymbol_WordChecker(string pStr)
    {
        string spaced = Regex.Replace(pStr, @"[:?'" + "\"]", " ");
        // Same as RemoveAudioSymbol except the single ellipsis character is also turned into a
        // hyphen.
        return Regex.Replace(spaced, "[/…]", "-").Replace("...", "-");
    }

    public static void SetWordScoreBar(BarChart wordBarChart, int score)
    {
        var xDatas = new ChartData2D();
        xDatas[0, 0] = score;

        int emptyscore = Constants.scoreMax - score;

        // Clamped so a score above scoreMax leaves an empty segment of zero rather than a negative
        // bar.
        if (emptyscore < 0)
            emptyscore = 0;

        xDatas[Constants.emptyChartIndex, 0] = emptyscore;
        wordBarChart.SetValues(ref xDatas);
    }

    // 设置饼状图
    public static void SetPieChart(PieChart pPieChart, float pScore, float pMaxScore)
    {
        ChartData1D temp = new ChartData1D();

        // Decimal division, so a pMaxScore of 0 throws; 30 of 60 gives half of pieScoreMax.
        float result = (float)System.Decimal.Divide((decimal)pScore, (decimal)pMaxScore) * Constants.pieScoreMax;

        int hitIndex = 0;
        // Thresholds are checked from highest to lowest on the rounded-up value, so the filled
        // value lands in the slot of the highest band reached, and in slot 0 below pieScoreLow.
        if ((int)Mathf.Ceil(result) >= Constants.pieScoreMax)
        {
            hitIndex = 4;
        }
        else if ((int)Mathf.Ceil(result) >= Constants.pieScoreHigh)
        {
            hitIndex = 3;
        }
        else if ((int)Mathf.Ceil(result) >= Constants.pieScoreMid)
        {
            hitIndex = 2;
        }
        else if ((int)Mathf.Ceil(result) >= Constants.pieScoreLow)
        {
            hitIndex = 1;
        }

        temp[hitIndex] = result;
        // The remainder goes in the empty slot, so the filled slot and the empty slot together
        // make a full pie.
        temp[Constants.emptyChartIndex] = (Constants.pieScoreMax - result);

        pPieChart.SetValues(ref temp);
    }

    //乱序
    public static List<T> GetRandomList<T>(List<T> inputList)
    {
        T[] tmpAry = new T[inputList.Count];
        inputList.CopyTo(tmpAry);
        List<T> listVal = new List<T>();
        listVal.AddRange(tmpAry);
        List<T> newList = new List<T>();
        // Shuffles a copy, leaving inputList untouched; Remove drops the first equal element,
        // which still keeps the same multiset when values repeat.
        System.Random random = new System.Random(DateTime.Now.Millisecond);
        while (listVal.Count > 0)
        {
            int index = random.Next(0, listVal.Count);
            T value = listVal[index];
            listVal.Remove(value);
            newList.Add(value);
        }
        return newList;
    }

    //范围乱序
    public static List<int> CreateRandom(int number, int min, int max)
    {
        List<int> values = new List<int>();
        while (values.Count < number)
        {
            // Range is max-exclusive, so number must not exceed max - min or the loop can never
            // collect enough distinct values.
            int value = UnityEngine.Random.Range(min, max);
            if (!values.Contains(value))
            {
                values.Add(value);
            }
            else
            {
                continue;
            }
        }
        return values;
    }

    // 获取所读内容最大录音间隔时间
    public static float GetRecordTime(string pStr, bool isWord = false)
    {
        float t = 2;
        if (!isWord)
        {
            string[] tArray = pStr.Split(' ');
            t = 2 + (tArray.Length - 2) * 0.8f;
            for (int i = 0; i < tArray.Length; i++)
            {
                if (tArray[i].Contains("@"))
                {
                    string[] tAtArray = tArray[i].Replace("@", " at ").Replace(".", " dot ").Split(' ');
                    float hitTime = (tAtArray.Length - 1) * 0.8f;
                    if (hitTime > 0)
                    {
                        t += hitTime;
                    }
                }
                else
                {
                    float hitTime = 0;
                    for (int j = 0; j < tArray[i].Length; j++)
                    {
                        if (char.IsNumber(tArray[i], j))
                        {
                            hitTime += 0.8f;
                        }
                    }
                    t += hitTime;
                }
            }
        }
        return t;
    }

    // 刷新布局
    public static IEnumerator UpdateLayout(RectTransform rect, Action action = null)
    {
        // Rebuilt twice with end-of-frame waits so nested layout groups settle before the
        // callback; it only runs when started as a coroutine.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame();

        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame();

        action?.Invoke();
    }

    public static string GetJsonString(string id)
    {
        // The argument is used directly as a file path and the whole file is returned.
        StreamReader sr = new StreamReader(id);
        string json = sr.ReadToEnd();
        sr.Close();
        return json;
    }

    // 根据Id获取图片
    public static Sprite GetBookSprite(string ima_id)
    {
        // Resources.Load takes paths without extensions, so ".png" and ".jpg" are stripped; a
        // missing image falls back to Book/same-1.
        Sprite pTempImage = Resources.Load<Sprite>("Book/" + ima_id.Replace(".png", "").Replace(".jpg", ""));
        if (pTempImage == null)
            pTempImage = Resources.Load<Sprite>("Book/same-1");
        return pTempImage;
    }

    //获取机顶盒当前IP
    public static string GetIP(ADDRESSFAM Addfam)
    {
        //Return null if ADDRESSFAM is Ipv6 but Os does not support it
        if (Addfam == ADDRESSFAM.IPv6 && !System.Net.Sockets.Socket.OSSupportsIPv6)
        {
            return null;
        }

        // Stays empty when no up Wi-Fi or Ethernet interface has an address of the requested
        // family, while unsupported IPv6 returns null above.
        string output = "";

        foreach (System.Net.NetworkInformation.NetworkInterface item in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
        {
            System.Net.NetworkInformation.NetworkInterfaceType wireless = System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211;
            System.Net.NetworkInformation.NetworkInterfaceType ethernet = System.Net.NetworkInformation.NetworkInterfaceType.Ethernet;

            if ((item.NetworkInterfaceType == wireless || item.NetworkInterfaceType == ethernet) && item.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
            {

                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)

                {
                    //IPv4

                    if (Addfam == ADDRESSFAM.IPv4)

                    {

                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)

                        {

                            // Each match overwrites the previous one, so the last matching address
                            // of the last qualifying interface is returned.
                            output = ip.Address.ToString();

                        }

                    }

                    //IPv6

                    else if (Addfam == ADDRESSFAM.IPv6)

                    {

                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)

                        {

                            output = ip.Address.ToString();

                        }

                    }

                }

            }

        }

        return output;
    }

    //获取考试标题文字
    public static string GetExamTitle(List<string> pTitle)
    {
        string tTitle = "";
        foreach (var str in pTitle)
        {
            string tTemp = str;
            // In a piece holding both tags, line breaks are dropped instead of turned into
            // newlines; "<p>Read<br/>this</p>" yields "Readthis" followed by a blank line.
            if (str.Contains("<br/>") && str.Contains("<p>"))
            {
                tTemp = str.Replace("<br/>", "");
            }
            tTitle += tTemp.Replace("<br/>", "\n").Replace("<p>", "").Replace("</p>", "");
            if (str.Contains("<p>") || str.Contains("</p>"))
            {
                tTitle += "\n\n";
            }
        }
        return tTitle.Trim();
    }

    /// <summary>
    /// 数字转字母
    /// </summary>
    /// <param name="number"></param>
    /// <returns></returns>
    public static string NumberToChar(int number)
    {
        string result;
        // Adding 64 maps onto ASCII capitals: 1 gives "A" and 26 gives "Z", while 27 to 36 give
        // the symbols after "Z", such as 27 giving "[".
        if (number >= 1 && number <= 36)
        {
            //将数字转成ASCII码对应的数值
            int asciiCodeValue = number + 64;
            //声明ASCII编码类
            System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
            //声明字节类型数组
            byte[] byteArray = new byte[] { (byte)asciiCodeValue };
            //将指定的字节数组转换成相应的字符串
            result = asciiEncoding.GetString(byteArray);
        }
        else
        {
            Debug.Log("数字转换失败：" + number);
            result = number.ToString();
        }
        return result;
    }

    //数字转中文
    public static string NumberToChi(int number)
    {
        string result = "";
        switch (number)
        {
            case 1:
                result = "一";
                break;
            case 2:
                result = "二";
                break;
            case 3:
                result = "三";
                break;
            case 4:
                result = "四";
                break;
            case 5:
                result = "五";
                break;
            case 6:
                result = "六";
                break;
            case 7:
                result = "七";
                break;
            case 8:
                result = "八";
                break;
            case 9:
                result = "九";
                break;
            default:
                // Zero, negatives and 10 or more come back as plain digits.
                result = number + "";
                break;
        }
        return result;
    }

    //hex转Color
    public static Color HexToColor(string hex)
    {
        // Expects at least six hex digits with no leading "#"; alpha is always 1.
        int r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber),
        g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber),
        b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

        float R = r / 255f;
        float G = g / 255f;
        float B = b / 255f;

        return new Color(R, G, B);
    }

    //判断文件是否存在
    public static bool IsExistsFile(string path)
    {
        return File.Exists(path);
    }

    ///<summary>
    /// json转class
    ///</summary>
    public static T JsonToClass<T>(string json)
    {
        return JsonUtility.FromJson<T>(json);
    }

    //64位数据转Sprite
    public static Sprite Base64StringToSprite(string base64Str)
    {
        // Strips data-URI prefixes, including the misspelled variants, and img tags so only Base64
        // remains for decoding.
        base64Str = base64Str.Replace("data:image/png;base64,", "").Replace("data:image/jgp;base64,", "")
        .Replace("data:image/jpg;base64,", "").Replace("data:image/jpeg;base64,", "").Replace("data:image/jepg;base64,", "")
        .Replace("<img>", "").Replace("</img>", "");
        byte[] imageBytes = Convert.FromBase64String(base64Str);
        // The 200×200 size is replaced by the decoded image's own size when LoadImage succeeds.
        Texture2D pNewTexture = new Texture2D(200, 200);
        pNewTexture.LoadImage(imageBytes);
        Sprite pIconSprite = Sprite.Create(pNewTexture, new Rect(0, 0, pNewTexture.width, pNewTexture.height), Vector2.zero);
        return pIconSprite;
    }

    // 是否点击UI
    public static bool IsTouchUI()
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        // On mobile only the first touch is tested, and no touch at all counts as not over UI.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount < 1)
            {
                return false;
            }
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                return true;
            }
        }
        else
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return true;
            }
        }
        return false;
    }

    public static string lzma(string str)
    {
        if (str == null || "".Equals(str))
        {
            return str;
        }
        byte[] bs = SevenZipHelper.Compress(Encoding.UTF8.GetBytes(str));
        // Each call overwrites a file named "123" in persistentDataPath with the compressed bytes
        // before returning them as Base64.
        System.IO.Stream stream = new FileStream(Application.persistentDataPath + "/" + "123", FileMode.Create);
        stream.Write(bs, 0, bs.Length);
        stream.Close();

        return Convert.ToBase64String(bs);
    }
    public static string unlzma(byte[] compressedStr)
    {
        // Takes raw bytes, so a string from lzma must be Base64-decoded before it is passed here.
        byte[] bs = SevenZipHelper.Decompress(compressedStr);
        string unstr = Encoding.UTF8.GetString(bs);
        return unstr;
    }

    public static string UrlEncode(string str)
    {
        StringBuilder sb = new StringBuilder();
        byte[] byStr = Encoding.UTF8.GetBytes(str); //默认是System.Text.Encoding.Default.GetBytes(str)
        for (int i = 0; i < byStr.Length; i++)
        {
            // Every byte is escaped, letters included, as two lowercase hex digits: "a" becomes
            // "%61" and a Chinese character becomes three escapes.
            sb.Append(@"%" + Convert.ToString(byStr[i], 16).PadLeft(2, '0'));
        }

        return sb.ToString();
    }

}
