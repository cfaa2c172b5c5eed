/*
 * Wraps the client's HTTP calls to its back-end. Most methods are coroutines that fill a WWWForm,
 * usually with the account in Data.loginData, and post it with WWW or UnityWebRequest. Each then
 * yields until the reply arrives, parses it with LitJson and reports through a callback. Some also
 * write shared statics such as Data.LoginID, Data.BeldeMex_LoginID, Data.mastery.gold,
 * Chivox.warrantId and UserPortrait, which later calls read, so the calls that set those ids must
 * finish before the logout calls that post them. Many methods hand reply codes 300 and 500 to
 * SHPhotonGameManager.Instance.WebCodeJudge instead of the callback. LoadAndUnzip keeps an
 * extracted package in step with a server version file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using BeldeMex;
using AILayer;
/// <summary>
/// Every member is static, so callers never create an instance; results leave either through
/// callbacks or through static fields such as UserPortrait and those of Data and Chivox.
/// </summary>
public class WebTools
{
    /// <summary>
    /// Posts a signed account lookup. Once the reply is in, it calls action with (true, whole reply
    /// text) when the parsed errorinfo.errorid is 1, or with (false, message) for a network error
    /// or any other errorid. action may be null, since every branch uses ?.Invoke.
    /// </summary>
    public static IEnumerator GetUserInfo(string account,Action<bool, string> action )
    {
        string timeStamp = Tools.GetTimeStamp();
        // The safekey is the Tools.UserMd5 hash of Constants.TKsecretid followed by the timestamp.
        // The same timeStamp string is posted beside it, so the hash and the posted timestamp come
        // from one GetTimeStamp call and stay paired.
        string md5 = Tools.UserMd5(Constants.TKsecretid + timeStamp);
        WWWForm form = new WWWForm();
        form.AddField("safekey", md5,Encoding.UTF8);
        form.AddField("timestamp", timeStamp, Encoding.UTF8);
        form.AddField("account", account, Encoding.UTF8);
        WWW postData = new WWW(Constants.GetUserInfoURL, form);
        yield return postData;
        // A null or empty error only means the transport succeeded; a server-side failure is still
        // possible and is read from the JSON below.
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, postData.error);
        }
        else
        {
            // Only the text after the last newline is parsed as JSON. For a three-line reply Split
            // gives three parts and index 2 is parsed, so earlier lines are ignored by the check
            // but still reach the callback inside postData.text.
            string[] replyLines = postData.text.Split('\n');
            JsonData data = JsonMapper.ToObject(replyLines[replyLines.Length - 1]);
            if (int.Parse(data["errorinfo"]["errorid"].ToString()) == 1)
            {
                action?.Invoke(true, postData.text);
            }
            else
            {
                // ToJson re-encodes the error node, so a string message reaches the callback
                // inside JSON quotes, unlike the raw network error text sent on the other failure
                // branch.
                action?.Invoke(false, data["errorinfo"]["error"].ToJson());
            }
        }
    }

    /// <summary>
    /// 加载并解压先声离线评测压缩包
    /// </summary>
    /// <returns></returns>
    public static IEnumerator LoadAndUnzip(Action action = null)
    {
        // The whole package check is skipped when Constants.isAiEngine is true. action is still
        // invoked at the end in both cases and receives no status, so a failed download looks the
        // same to the caller as a finished one.
        if (!Constants.isAiEngine)
        {
            FileInfo fileInfo_Version = new FileInfo(Constants.path_SSound_eval + "/SSound_Version.json");
            // The folder is created first so the version file and the zip can be written into it;
            // CreateDirectory also builds any missing parent folders.
            if (!Directory.Exists(Constants.path_SSound_eval))
            {
                Debug.Log("创建先声离线包文件夹");
                Directory.CreateDirectory(Constants.path_SSound_eval);
            }
            // First run: with no local version file the server copy is stored as it is and nothing
            // is deleted. Whether the package itself is fetched is then decided only by the
            // eval-folder check further down.
            if (!fileInfo_Version.Exists)
            {
                WWW w = new WWW(Constants.Url_SSound_Version);
                yield return w;
                // If this download fails, the version file is not written, so the next call takes
                // this first-run branch again.
                if (w.error != null)
                {
                    Debug.Log(w.error);
                }
                else
                {
                    Stream stream = fileInfo_Version.Create();
                    stream.Write(w.bytes, 0, w.bytes.Length);
                    stream.Flush();
                    stream.Close();
                    stream.Dispose();
                }
            }
            else
            {
                // Later runs fetch the server version text and compare it with the local copy. On
                // a network error nothing local changes, so the existing package stays in use
                // until a later call reaches the server.
                WWW serverVersion = new WWW(Constants.Url_SSound_Version);
                yield return serverVersion;
                if (serverVersion.error == null)
                {
                    // The local version file is read back through WWW, as a file URL, so its text
                    // can be compared with the server reply.
                    WWW localVersion = new WWW("file://" + Constants.path_SSound_eval + "/SSound_Version.json");
                    yield return localVersion;
                    // Any textual difference, whitespace included, counts as a new version. The
                    // local file is replaced with the server bytes and the eval folder is removed
                    // recursively, which forces the download block below to run in this same call.
                    if (!serverVersion.text.Equals(localVersion.text))
                    {
                        fileInfo_Version.Delete();
                        Stream stream = fileInfo_Version.Create();
                        stream.Write(serverVersion.bytes, 0, serverVersion.bytes.Length);
                        stream.Flush();
                        stream.Close();
                        stream.Dispose();
                        Debug.Log("需要更新先声离线包！");
                        if (Directory.Exists(Constants.path_SSound_eval + "/eval"))
                        {
                            Directory.Delete(Constants.path_SSound_eval + "/eval", true);
                        }

                    }
                }
                else
                {
                    Debug.Log(serverVersion.error);
                }
            }
            // This is the only place the package is fetched. It runs when eval was never there or
            // was just deleted above; when the folder exists and the versions match, no download
            // happens.
            if (!Directory.Exists(Constants.path_SSound_eval + "/eval"))
            {
                Debug.Log("正在下载先声离线包");
                WWW zipDownload = new WWW(Constants.Url_SSound_zip);
                yield return zipDownload;
                if (zipDownload.error != null)
                {
                    Debug.Log(zipDownload.error);
                }
                else
                {
                    byte[] zipBytes = zipDownload.bytes;
                    Debug.Log("离线包下载完毕");
                    // The archive is written into the same folder, extracted into path_SSound_eval
                    // itself and deleted afterwards whatever UnzipFile returns. The eval folder
                    // has to come from the archive's own entries; if it does not appear, the next
                    // call downloads again.
                    File.WriteAllBytes(Constants.path_SSound_eval + "/SSound.zip", zipBytes);
                    UnzipFile(Constants.path_SSound_eval + "/SSound.zip", Constants.path_SSound_eval);

                    FileInfo fileInfo_zip = new FileInfo(Constants.path_SSound_eval + "/SSound.zip");
                    fileInfo_zip.Delete();
                }
            }
            Debug.Log("先声离线包检测完毕！");
        }
        action?.Invoke();
    }

    /// <summary>
    /// Opens the zip at the given path and hands the stream to the overload below. Null or empty
    /// arguments give false without touching the disk. Any exception, such as a missing file, is
    /// logged and turned into false, so callers only ever see a bool.
    /// </summary>
    static bool UnzipFile(string _filePathName, string _outputPath, string _password = null)
    {
        if (string.IsNullOrEmpty(_filePathName) || string.IsNullOrEmpty(_outputPath))
        {
            return false;
        }

        try
        {
            return UnzipFile(File.OpenRead(_filePathName), _outputPath, _password);
        }
        catch (Exception e)
        {
            Debug.LogError("[ZipUtility.UnzipFile]: " + e.ToString());
            return false;
        }
    }

    /// <summary>
    /// Extracts every entry of a zip stream under _outputPath and returns true when the entry loop
    /// ends. It returns false on bad arguments or on the first write failure, and files written
    /// before a failure stay on disk. The password is applied only when non-empty, before the first
    /// entry is read.
    /// </summary>
    static bool UnzipFile(Stream _inputStream, string _outputPath, string _password = null)
    {
        if (_inputStream == null || string.IsNullOrEmpty(_outputPath))
        {
            return false;
        }

        if (!Directory.Exists(_outputPath))
        {
            Directory.CreateDirectory(_outputPath);
        }

        // The base path is made absolute and given a trailing separator so the prefix test below
        // matches whole folder names. With base /data/out/, a resolved /data/outside/a.txt does
        // not start with it, while /data/out/a.txt does.
        string baseFullPath = Path.GetFullPath(_outputPath);
        if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            baseFullPath += Path.DirectorySeparatorChar;
        }

        ZipEntry theEntry = null;
        using (ZipInputStream inputStream = new ZipInputStream(_inputStream))
        {
            if (!string.IsNullOrEmpty(_password))
            {
                inputStream.Password = _password;
            }

            while ((theEntry = inputStream.GetNextEntry()) != null)
            {
                // Entries with an empty name have no target path and are skipped.
                if (string.IsNullOrEmpty(theEntry.Name))
                {
                    continue;
                }

                // Each entry name is joined to the output folder and normalised, so parent-folder
                // steps are resolved before the check. For example, with base /data/out/ an entry
                // named ../a.txt resolves to /data/a.txt, fails the prefix test and is skipped
                // with a warning.
                string fileName = Path.GetFullPath(Path.Combine(_outputPath, theEntry.Name));
                if (!fileName.StartsWith(baseFullPath, StringComparison.Ordinal))
                {
                    Debug.LogWarning("[ZipUtility.UnzipFile]: skip entry outside output folder: " + theEntry.Name);
                    continue;
                }
                // Directory entries only create their folder. A file entry's folder is not created
                // here, so it must already exist from an earlier directory entry or be the output
                // root. Otherwise File.Create throws, and the catch below ends the whole
                // extraction with false.
                if (theEntry.IsDirectory)
                {
                    Directory.CreateDirectory(fileName);
                    continue;
                }

                try
                {
                    using (FileStream streamWriter = File.Create(fileName))
                    {
                        // Entry bytes are copied in 1024-byte chunks. ZipInputStream.Read returns
                        // 0 at the end of the current entry, which ends this loop and lets
                        // GetNextEntry move on to the next entry.
                        byte[] buffer = new byte[1024];
                        while (true)
                        {
                            int size = inputStream.Read(buffer, 0, buffer.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(buffer, 0, size);
                                continue;
                            }
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[ZipUtility.UnzipFile]: " + e.ToString());
                    return false;
                }
            }
        }

        return true;
    }
    /// <summary>
    /// Loads the logged-in user's avatar from Data.loginData.data.avatar into the static
    /// UserPortrait. A request error is only passed to LogManager.WebLog; in both outcomes the loop
    /// is left and UserPortrait is assigned from the finished request.
    /// </summary>
    public static void SetPortrait()
    {
        WWW wwwImage = new WWW(Data.loginData.data.avatar);
        Debug.Log("加载头像");

        // This loop checks isDone without yielding, so the method returns only after the download
        // completes and holds up its caller until then.
        while (true)
        {
            if (wwwImage.isDone)
            {
                if (wwwImage.error == null)
                {
                    break;
                }
                else
                {
                    LogManager.WebLog(wwwImage.url, null, wwwImage.error);
                    break;
                }
            }
        }
        UserPortrait = wwwImage.texture;
    }

    /// <summary>
    /// Downloads an image with the same polling loop and returns its texture, or logs and returns
    /// null when the request reports an error.
    /// </summary>
    public static Texture2D GetHeadTexture(string url)
    {
        WWW www = new WWW(url);
        while (true)
        {
            if (www.isDone)
            {
                if (www.error != null)
                {
                    Debug.Log("[网络错误]: " + www.error);
                    return null;
                }
                else
                {
                    return www.texture;
                }
            }
        }
    }

    /// <summary>
    /// Assigned by SetPortrait once its avatar request has finished; as a static reference field it
    /// stays null until then.
    /// </summary>
    public static Texture2D UserPortrait;

    public static RawImage rawImage;

    /// <summary>
    /// Same polling download, but wraps the texture in a Sprite that covers the whole image with
    /// its pivot at the centre (0.5, 0.5). On error it logs through LogManager.WebLog and returns
    /// null.
    /// </summary>
    public static Sprite DownLoadSpriteByUrl(string url)
    {
        WWW www = new WWW(url);
        while (true)
        {
            if (www.isDone)
            {
                if (www.error != null)
                {
                    LogManager.WebLog(www.url, null, www.error);
                    Debug.Log("[网络错误]");
                    return null;
                }
                else
                {
                    return Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                }
            }

        }
    }

    /// <summary>
    /// Uploads avatar bytes beside the signed account fields and waits by polling. It returns 0
    /// only when errorinfo.errorid is 1; a network error, errorid 11 or 12, or any other errorid
    /// leaves the initial -1.
    /// </summary>
    public static int UpdatePortrait(byte[] avatar)
    {
        int flag = -1;
        string timestamp = Tools.GetTimeStamp();
        string sign = Tools.UserMd5(Constants.TKsecretid + timestamp);
        WWWForm form = new WWWForm();

        form.AddField("safekey", sign, Encoding.UTF8);
        form.AddField("timestamp", timestamp, Encoding.UTF8);
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);

        // AddBinaryData makes the form multipart, so the raw image bytes can travel beside the
        // text fields.
        form.AddBinaryData("avatar", avatar);

        WWW postData = new WWW(Constants.UpdatePortrait, form);
        while (true)
        {
            if (postData.isDone)
            {

                if (postData.error != null)
                {
                    Debug.Log("网络错误");
                }
                else
                {

                    JsonData jsonData = JsonMapper.ToObject(postData.text);
                    int errorid = int.Parse(jsonData["errorinfo"]["errorid"].ToString());
                    if (errorid == 1)
                    {
                        Debug.Log(postData.text);
                        var data = JsonUtility.FromJson<PortraitData>(postData.text);
                        flag = 0;
                    }
                    else if (errorid == 11 || errorid == 12)
                    {
                        Debug.Log("11");
                    }

                }
                // The break sits outside the error and success branches, so the loop ends on the
                // first pass that sees isDone, whatever the outcome.
                break;
            }
        }

        return flag;
    }

    /// <summary>
    /// 更新用户上课时间
    /// </summary>
    /// <param name="userCardTime"></param>
    /// <param name="stopCallBake"></param>
    /// <param name="errerCalbake"></param>
    /// <returns></returns>
    public static IEnumerator UpdateUserCardTime(int userCardTime, Action stopCallBake, Action errerCalbake = null)
    {

        
        string timeStamp = Tools.GetTimeStamp();
        string md5 = Tools.UserMd5(Constants.TKsecretid + timeStamp);
        WWWForm form = new WWWForm();
        form.AddField("safekey", md5, Encoding.UTF8);
        form.AddField("timestamp", timeStamp, Encoding.UTF8);
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("card", "HIGHVIP", Encoding.UTF8);
        form.AddField("time", userCardTime);
        WWW postData = new WWW(Constants.UpdateUserCardTime, form);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, form, postData.error);
            Debug.Log(postData.error);
            if (errerCalbake != null)
            {
                errerCalbake();
            }
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int errorid = int.Parse(jsonData["errorinfo"]["errorid"].ToString());
            if (errorid == 1)
            {
                // stopCallBake is called without a null check, so it must be non-null whenever the
                // server reports success.
                stopCallBake();
                LogManager.Log("userCardTime：" + userCardTime);

            }
            else
            {
                LogManager.WebLog(postData.url, form, errorid.ToString());
                if (errerCalbake != null)
                {
                    errerCalbake();
                }

            }
        }
    }
    /// <summary>
    /// 更新用户剩余AI评测天数
    /// </summary>
    /// <param name="userTimes"></param>
    /// <param name="stopCallBake"></param>
    /// <param name="errerCalbake"></param>
    /// <returns></returns>
    public static IEnumerator UpdateUserAiEngine(int userTimes, Action stopCallBake, Action errerCalbake = null)
    {

        string timeStamp = Tools.GetTimeStamp();
        string md5 = Tools.UserMd5(timeStamp + Constants.ExamSecret);
        WWWForm form = new WWWForm();
        form.AddField("sign", md5, Encoding.UTF8);
        // Here the timestamp is sent as an int, so int.Parse must succeed on the GetTimeStamp
        // text; a value outside the int range throws before the request is made.
        form.AddField("timestamp", int.Parse(timeStamp));
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("times", userTimes);
        WWW postData = new WWW(Constants.UpdateAiEngineTimes, form);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, form, postData.error);
            Debug.Log(postData.error);
            if (errerCalbake != null)
            {
                errerCalbake();
            }
        }
        else
        {
            Debug.Log(postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int errorid = int.Parse(jsonData["code"].ToString());
            if (errorid == 200)
            {
                stopCallBake();
                LogManager.Log("AIEngine：" + userTimes);

            }
            else
            {
                LogManager.WebLog(postData.url, form, errorid.ToString());
                if (errerCalbake != null)
                {
                    errerCalbake();
                }

            }
        }
    }

    /// <summary>
    /// Downloads AssetsHost/AssetName and saves it as saveLocalPath/AssetName, replacing any
    /// existing file. Data.isDownLoad is cleared before the request and set only on success, so it
    /// holds false during the download and after a failure.
    /// </summary>
    public static IEnumerator DownLoadAssetsWithDependencies2Local(string AssetsHost, string AssetName, string saveLocalPath, Action<bool> stopCallBake, Action<float> progressAction = null)
    {
        string url = AssetsHost + "/" + AssetName;
        Debug.Log(url);

        WWW wwwAsset = new WWW(url);
        Data.isDownLoad = false;
        // While the request runs, progressAction receives the 0-to-1 progress once per frame;
        // yielding a plain object such as 1 resumes the coroutine on the next frame.
        while (!wwwAsset.isDone)
        {
            progressAction?.Invoke(wwwAsset.progress);
            yield return 1;
        }
        yield return wwwAsset;
        if (wwwAsset.error != null)
        {
            Debug.Log(wwwAsset.error);
            LogManager.WebLog(wwwAsset.url, null, wwwAsset.error);
            // stopCallBake is invoked without a null check in both outcomes, so callers must
            // always pass one.
            stopCallBake(false);
        }
        else
        {
            Data.isDownLoad = true;
            Debug.Log(wwwAsset.text);
            // AssetName is both the URL tail and the local file name, so a name that includes a
            // subfolder needs that folder under saveLocalPath already. FileInfo.Create does not
            // create it and throws, and stopCallBake is then never called.
            FileInfo fileInfo = new FileInfo(saveLocalPath + "/" + AssetName);
            Debug.Log("下载完成");
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }
            Stream stream = fileInfo.Create();
            stream.Write(wwwAsset.bytes, 0, wwwAsset.bytes.Length);
            stream.Flush();
            stream.Close();
            stream.Dispose();
            Debug.Log("成功保存到本地~");
            stopCallBake(true);
        }
    }

    /// <summary>
    /// 通过网络获取金币数据
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetGold(Action CallBake)
    {
        string account = Data.loginData.data.account;
        WWWForm form = new WWWForm();
        form.AddField("account", account);
        WWW postData = new WWW(Constants.GetGoldUrl, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log("[获取金币]" + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            Data.mastery.gold = int.Parse(jsonData["data"]["gold_num"].ToString());
            CallBake();
            Debug.Log("[金币数量]" + Data.mastery.gold);
        }
    }


    /// <summary>
    /// 获取最新版本号
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetVersion(Action<string, bool> action = null)
    {
        WWW postData = new WWW(Constants.GetVersionURL);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, null, postData.error);
            action?.Invoke("查询失败，网络错误", false);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData data = JsonMapper.ToObject(postData.text);
            int code = int.Parse(data["code"].ToString());
            if (code == 200)
            {
                Debug.Log("查询成功");
                // ToJson keeps JSON quoting, so a string version reaches the callback wrapped in
                // double quotes while a numeric one arrives bare; any comparison against it has to
                // allow for that.
                string version = data["data"]["version"]["version"].ToJson();
                action?.Invoke(version, true);
            }
            else
            {
                LogManager.WebLog(postData.url, null, code.ToString());
                action?.Invoke("查询失败", false);
            }
        }
    }


    /// <summary>
    /// 更新用户赤翎评测次数
    /// </summary>
    /// <param name="action"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static IEnumerator UpdateChivoxTime(Action<bool> action, int count=1)
    {

        string timeStamp = Tools.GetTimeStamp();
        string md5 = Tools.UserMd5(Constants.TKsecretid + timeStamp);
        WWWForm form = new WWWForm();
        form.AddField("safekey", md5, Encoding.UTF8);
        form.AddField("timestamp", timeStamp, Encoding.UTF8);
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("card", "AI_DEMO", Encoding.UTF8);
        form.AddField("count", count);
        WWW postData = new WWW(Constants.UpdateUserCardCount, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("更新用户上课次数：" + postData.error);
            action?.Invoke(false);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData data2 = JsonMapper.ToObject(postData.text);
            int sum = int.Parse(data2["errorinfo"]["errorid"].ToString());
            switch (sum)
            {
                case 1:
                    Debug.Log("程序正常执行");
                    // The stored remaining count is the server's countremain minus one. For
                    // example, a reply of 5 stores 4, before the callback sees it.
                    Data.cardObj.countremain = int.Parse(data2["data"]["countremain"].ToString())-1;
                    action?.Invoke(true);
                    break;
                case 11:
                    Debug.Log("参数不全或错误");
                    action?.Invoke(false);
                    break;
                case 12:
                    Debug.Log("无权限（安全认证没有通过）");
                    action?.Invoke(false);
                    break;
                default:
                    Debug.Log("更新用户上课次数失败：" + sum);
                    action?.Invoke(false);
                    break;
            }
        }
    }



    /// <summary>
    /// 保存赤翎使用记录
    /// </summary>
    /// <param name="recordid"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator SaveCallRecord(string recordid, Action<bool> action)
    {
        int ts = int.Parse(Tools.GetTimeStamp());
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("recordid", recordid, Encoding.UTF8);
        form.AddField("timestamp", ts);
        WWW postData = new WWW(Constants.SaveCallRecord, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("保存驰声使用记录失败");
            action?.Invoke(false);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData data2 = JsonMapper.ToObject(postData.text);
            int code = int.Parse(data2["code"].ToString());
            if (code == 200)
            {
                Debug.Log("保存成功");
                action?.Invoke(true);
            }
            else
            {
                Debug.Log("保存失败");
                action?.Invoke(false);
                LogManager.WebLog(postData.url, form, code.ToString());
            }
        }
    }

    /// <summary>
    /// Records a login event: the account plus an int timestamp from GetTimeStamp, with success on
    /// code 200. SaveLogoutTime below follows the same steps against Constants.SaveLogoutTime.
    /// </summary>
    public static IEnumerator SaveLoginTime(Action<bool> action)
    {
        int ts = int.Parse(Tools.GetTimeStamp());
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("timestamp", ts);
        WWW postData = new WWW(Constants.SaveLoginTime, form);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log("记录用户登录信息失败");
            action?.Invoke(false);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData data2 = JsonMapper.ToObject(postData.text);
            int code = int.Parse(data2["code"].ToString());
            if (code == 200)
            {
                Debug.Log("记录用户登录信息成功");
                action?.Invoke(true);
            }
            else
            {
                Debug.Log("记录用户登录信息失败");
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false);
            }
        }

    }

    /// <summary>
    /// Same steps as SaveLoginTime against the logout endpoint, in the same order of logging and
    /// callbacks.
    /// </summary>
    public static IEnumerator SaveLogoutTime(Action<bool> action)
    {
        int ts = int.Parse(Tools.GetTimeStamp());
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("timestamp", ts);
        WWW postData = new WWW(Constants.SaveLogoutTime, form);
        yield return postData;

        if (postData.error != null)
        {
            Debug.Log("记录用户登出信息失败");
            action?.Invoke(false);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData data2 = JsonMapper.ToObject(postData.text);
            int code = int.Parse(data2["code"].ToString());
            if (code == 200)
            {
                Debug.Log("记录用户登出信息成功");
                action?.Invoke(true);
            }
            else
            {
                Debug.Log("记录用户登出信息失败");
                LogManager.WebLog(postData.url, form, code.ToString());
                action?.Invoke(false);
            }
        }
    }
    /// <summary>
    /// Posts SSoundEngine.appKey, a timestamp, a user id and the client's IPv4 address with a
    /// request_sign, then stores the result in Chivox.warrantId. That is the warrant_id on code 0
    /// and an empty string on any other code. A network error only logs and keeps the earlier
    /// value, so readers of warrantId afterwards may see an empty or earlier value.
    /// </summary>
    public static IEnumerator GetWarrantId()
    {
        WWWForm postForm = new WWWForm();

        string timeStamp = Tools.GetTimeStamp();
        string clientIp = Tools.GetIP(ADDRESSFAM.IPv4);
        postForm.AddField("appid", SSoundEngine.appKey);
        postForm.AddField("timestamp", timeStamp);
        // The user id is the account and the username joined by an underscore; for example,
        // account a1 and username b give a1_b. The same joined text is repeated inside the
        // signature string.
        postForm.AddField("user_id", Data.loginData.data.account+"_"+ Data.loginData.data.username);
        postForm.AddField("user_client_ip", clientIp);
        // The signed string lists app_secret, appid, timestamp, user_client_ip and user_id as
        // key=value pairs joined by &, in alphabetical key order, with values equal to the posted
        // fields. Any change to a posted field has to be mirrored here, or the signature stops
        // matching the request.
        postForm.AddField(
            "request_sign",
            Tools.UserMd5("app_secret=" + SSoundEngine.secretKey + "&appid=" + SSoundEngine.appKey + "&timestamp=" + timeStamp + "&user_client_ip=" + clientIp + "&user_id=" + Data.loginData.data.account + "_" + Data.loginData.data.username)
        );
        postForm.AddField("warrant_available", (3 * 60 * 60));
        Debug.Log("-------------------" + postForm.data);

        WWW postData = new WWW("https://api.cloud.ssapi.cn/auth/authorize", postForm);
        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
        }
        else
        {
            Debug.Log("-------------------------------------------" + postData.text);
            JsonData data2 = JsonMapper.ToObject(postData.text);
            int sum = int.Parse(data2["code"].ToString());
            if (sum == 0)
            {
                Chivox.warrantId = data2["data"]["warrant_id"].ToString();
            }
            else
            {
                Chivox.warrantId = "";
            }
        }

    }

    /// <summary>
    /// Registers this login with the account and a timestamp and stores the returned data.id in
    /// Data.LoginID; a network error or any code other than 200 stores "-1" instead. Logout posts
    /// Data.LoginID, so this call has to finish first for Logout to send a server-issued id.
    /// </summary>
    public static IEnumerator SaveDevice_id()
    {

        WWWForm form = new WWWForm();
        string time = Tools.GetTimeStamp();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("nowTs", time);

        WWW postData = new WWW(Constants.SaveDevice_idUrl, form);

        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
            Data.LoginID = "-1";
        }
        else
        {
            Debug.Log(postData.text);
            JsonData data2 = JsonMapper.ToObject(postData.text);
            int sum = int.Parse(data2["code"].ToString());
            if (sum == 200)
            {
                Data.LoginID = data2["data"]["id"].ToString();
                Debug.Log("设备标识符上传成功:" + Data.LoginID);
            }
            else
            {
                Data.LoginID = "-1";
                LogManager.WebLog(postData.url, form, sum.ToString());
            }
        }

    }
    /// <summary>
    /// Posts Data.LoginID, as set by SaveDevice_id, with a timestamp. The result is only logged,
    /// and action is invoked after every outcome, so it works as a completion signal rather than a
    /// success flag.
    /// </summary>
    public static IEnumerator Logout(Action action = null)
    {
        //退出登录接口

        WWWForm form = new WWWForm();

        string time = Tools.GetTimeStamp();
        form.AddField("id", Data.LoginID);
        form.AddField("nowTs", time);

        WWW postData = new WWW(Constants.LogoutUrl, form);

        yield return postData;
        if (postData.error != null)
        {
            Debug.Log(postData.error);
            LogManager.WebLog(postData.url, form, postData.error);
        }
        else
        {
            Debug.Log(postData.text);
            JsonData data2 = JsonMapper.ToObject(postData.text);
            int sum = int.Parse(data2["code"].ToString());
            if (sum == 200)
            {
                Debug.Log("退出成功");
            }
            else
            {
                LogManager.WebLog(postData.url, form, sum.ToString());
            }
        }
        action?.Invoke();
    }

    /// <summary>
    /// 从URL下载语音文件
    /// </summary>
    /// <param name="url"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator LoadAudio(string url, Action<bool, AudioClip> action)
    {
        WWW postData = new WWW(url);
        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, null, postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            AudioClip audioClip = postData.GetAudioClip();
            action?.Invoke(true, audioClip);
        }
    }

    /// <summary>
    /// 加载一道题目
    /// </summary>
    /// <param name="userid"></param>
    /// <param name="version"></param>
    /// <param name="grade"></param>
    /// <param name="volume"></param>
    /// <param name="unit"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator LoadOneQuestion(string userid, string version, string grade, string volume, string unit, Action<bool, ExaminationTopicDate,int> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("uid", userid, Encoding.UTF8);
        form.AddField("version", version, Encoding.UTF8);
        form.AddField("grade", grade, Encoding.UTF8);
        form.AddField("volume", volume, Encoding.UTF8);
        form.AddField("unit", unit, Encoding.UTF8);
        WWW postData = new WWW(Constants.base_url + Constants.GetOneQuestion, form);
        yield return postData;

        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, null, postData.error);
            action?.Invoke(false, null, 0);
            Debug.Log("加载一道题目失败: " + postData.error);
            LogManager.WebLog(postData.url, form, "");
        }
        else
        {
            Debug.Log("获取一道题目：" + postData.text);
            JsonData data = JsonMapper.ToObject(postData.text);
            // The code node goes through ToJson before int.Parse, so it must be a JSON number. A
            // reply with "code":"1" yields the text "1" still in quotes, int.Parse throws, and the
            // coroutine ends without a callback.
            int code = int.Parse(data["code"].ToJson());
            
            // Codes 300 and 500 are forwarded to SHPhotonGameManager.Instance.WebCodeJudge and the
            // coroutine ends without invoking action, so a caller waiting on the callback hears
            // nothing for these codes. Most methods below route them the same way.
            if (code == 300 || code == 500)
            {
                SHPhotonGameManager.Instance.WebCodeJudge(code);
            }
            else if (code == 1)
            {
                // The data node is re-serialized and handed to Tools.JsonToClass, while link sits
                // at the top level of the reply and is copied separately.
                ExaminationTopicDate examinationTopicDate = Tools.JsonToClass<ExaminationTopicDate>(data["data"].ToJson());
                try
                {
                    // A missing "link" key throws inside LitJson and only logs, so the question is
                    // still delivered without a link.
                    examinationTopicDate.link = data["link"].ToString();
                }
                catch (Exception)
                {
                    Debug.Log("未获取到题目URL");
                }
                action?.Invoke(true, examinationTopicDate, code);
            }
            else
            {
                LogManager.WebLog(postData.url, form, code.ToString());
                Debug.Log(Encoding.UTF8.GetString(form.data, 0, form.data.Length));
                Debug.Log("获取一道题目失败: " + code);
                action?.Invoke(false, null, code);
            }
        }
    }

    /// <summary>
    /// Same shape as LoadOneQuestion for the other-subject endpoint, but it uses UnityWebRequest
    /// with a timeout and treats code 200 as success. An HTTP error status and a network error both
    /// report (false, null, 0).
    /// </summary>
    public static IEnumerator LoadOtherQuestion(int subjectId, int pharseId, int editionId, int gradeId, string units, Action<bool, ExaminationOtherTopicDate, int> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("subjectId", subjectId);
        form.AddField("pharseId", pharseId);
        form.AddField("editionId", editionId);
        form.AddField("gradeId", gradeId);
        form.AddField("units", units);
        UnityWebRequest uwr = UnityWebRequest.Post(Constants.base_url + Constants.GetOtherTitleUrl, form);
        // UnityWebRequest.timeout is in seconds and 0 would mean no limit, so this caps the wait
        // at one minute.
        uwr.timeout = 60;
        yield return uwr.SendWebRequest();
        if (uwr.isHttpError || uwr.isNetworkError)
        {
            LogManager.WebLog(uwr.url, form, uwr.error);
            action?.Invoke(false, null, 0);
            Debug.Log("加载一道其他科目题目失败");
        }
        else
        {
            Debug.Log("获取一道其他科目题目：" + uwr.downloadHandler.text);
            JsonData data = JsonMapper.ToObject(uwr.downloadHandler.text);
            int code = int.Parse(data["code"].ToJson());
            if (code == 300 || code == 500)
            {
                SHPhotonGameManager.Instance.WebCodeJudge(code);
            }
            else if (code == 200)
            {
                ExaminationOtherTopicDate examinationTopicDate = Tools.JsonToClass<ExaminationOtherTopicDate>(data["data"].ToJson());
                // link is read before rightLink inside one try. A missing link skips rightLink as
                // well, while a missing rightLink keeps the link already set; the question is
                // delivered either way.
                try
                {
                    examinationTopicDate.link = data["link"].ToString();
                    examinationTopicDate.rightLink = data["rightLink"].ToString();
                }
                catch (Exception)
                {
                    Debug.Log("未获取到题目URL");
                }
                action?.Invoke(true, examinationTopicDate, code);
            }
            else
            {
                Debug.Log(Encoding.UTF8.GetString(form.data, 0, form.data.Length));
                Debug.Log("获取一道题目失败: " + code);
                action?.Invoke(false, null, code);
            }
        }
    }

    /// <summary>
    /// 进入区块
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="uid"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator AttackBlock(string bid, string uid, Action<bool> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("bid", bid, Encoding.UTF8);
        form.AddField("uid", uid, Encoding.UTF8);
        WWW postData = new WWW(Constants.base_url + Constants.Attack_block, form);
        yield return postData;

        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, null, postData.error);
            action?.Invoke(false);
        }
        else
        {
            JsonData data = JsonMapper.ToObject(postData.text);
            // Unlike most methods here, the code is read with ToString rather than ToJson, so it
            // parses whether the server sends it as a number or as a string.
            int code = int.Parse(data["code"].ToString());
            if (code == 1)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }
    }

    /// <summary>
    /// 获取单词图片
    /// </summary>
    /// <param name="image_id"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetWordBookSprite(string image_id, Action<Sprite> action)
    {
        WWW postData = new WWW(Constants.GetBookImageUrl + image_id);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(null);
            yield break;
        }
        Texture2D texture = postData.texture;
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
            Vector2.one * 0.5f);

        action?.Invoke(sprite);
    }
    /// <summary>
    /// 获取其他科目图片
    /// </summary>
    /// <param name="imageUrl"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetOtherBookSprite(string imageUrl, Action<Sprite> action)
    {
        WWW postData = new WWW(imageUrl);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(null);
            yield break;
        }
        Texture2D texture = postData.texture;
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
             Vector2.one * 0.5f);

        action?.Invoke(sprite);
    }


   /// <summary>
   /// 获取学生用户已开通课程
   /// </summary>
   /// <param name="action"></param>
   /// <returns></returns>
    public static IEnumerator GetOpenWordBooks(Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        WWW postData = new WWW(Constants.base_url+Constants.GetWordsOpenBooksUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, null);
            yield break;
        }

        JsonData data = JsonMapper.ToObject(postData.text);
        int errorCode = int.Parse(data["code"].ToString());
        if (errorCode == 1)
        {
            action?.Invoke(true, postData.text);
        }
        else if (errorCode == -1)
        {
            action?.Invoke(true, null);
        }
        else
        {
            action?.Invoke(false, null);
        }
    }

    /// <summary>
    /// 获取自选章节的配置数据
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetOptionalConfig(Action<bool,string, OtherOptionalConfig> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        WWW postData = new WWW(Constants.base_url + Constants.GetOptionalConfigUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, "获取失败："+ postData.error,null);
            yield break;
        }
        Debug.Log("获取自选章节的配置数据：" + postData.text);

        JsonData data = JsonMapper.ToObject(postData.text);
        int errorCode = int.Parse(data["code"].ToJson());
        if (errorCode == 300 || errorCode == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(errorCode);
        }
        else if (errorCode == 1)
        {
            OtherOptionalConfig other = null;
            try
            {
                other = Tools.JsonToClass<OtherOptionalConfig>(data.ToJson());
            }
            catch (Exception)
            {
            }
            action?.Invoke(true, data["data"].ToJson(),other);
        }
        else if (errorCode == -1)
        {
            action?.Invoke(true, "-1", null);
        }
    }

    /// <summary>
    /// 获取单词学习记录
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetWordsLearned(Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        WWW postData = new WWW(Constants.base_url+Constants.GetWordsLearnedUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false,"获取单词记录失败："+ postData.error);
            yield break;
        }

        JsonData data = JsonMapper.ToObject(postData.text);
        int errorCode = int.Parse(data["code"].ToJson());
        if (errorCode == 300 || errorCode == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(errorCode);
        }
        else if (errorCode == 1)
        {
            action?.Invoke(true, postData.text);
        }
        else if (errorCode == -1)
        {
            action?.Invoke(true, "-1");
        }
    }

    
    /// <summary>
    /// 保存单词分数
    /// </summary>
    /// <param name="word"></param>
    /// <param name="score"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator SaveWordScore(string word, float score, int spend_time, string bookid,string unit,int bid,int mold,Action<bool,string,int> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("word", word, Encoding.UTF8);
        // score travels as text from float.ToString(), while the int fields use the int overload
        // of AddField.
        form.AddField("score", score.ToString());
        form.AddField("spend_time", spend_time);
        form.AddField("bookid", bookid,Encoding.UTF8);
        form.AddField("unit", unit);
        form.AddField("bid", bid);
        form.AddField("mold", mold);
        WWW postData = new WWW(Constants.base_url+Constants.SaveWordsScoreUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, "保存单词成绩失败："+ postData.error,0);
            yield break;
        }
        JsonData data = JsonMapper.ToObject(postData.text);
        int errorCode = int.Parse(data["code"].ToJson());
        if (errorCode == 300 || errorCode == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(errorCode);
        }
        else
        {
            action?.Invoke(true, postData.text, errorCode);

        }
    }
   
   /// <summary>
   /// 获取用户能量值
   /// </summary>
   /// <param name="action"></param>
   /// <returns></returns>
    public static IEnumerator GetUserEnergy(Action<bool,string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        WWW postData = new WWW(Constants.base_url+Constants.GetUserEnergyUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, "获取用户能量值失败："+ postData.error);
            yield break;
        }
        Debug.Log("获取能量值："+postData.text);
        JsonData data = JsonMapper.ToObject(postData.text);
        int errorCode = int.Parse(data["code"].ToJson());

        action?.Invoke(true, postData.text);

    }

    /// <summary>
    /// 消耗能量值进入区块闯关
    /// </summary>
    /// <param name="bid"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator UseEnergy(int bid, Action<bool,string,int, int,int,bool> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("bid", bid);
        WWW postData = new WWW(Constants.base_url+Constants.UseEnergyUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, "使用能量值失败："+ postData.error,0,-1,-1,false);
            yield break;
        }
        int code = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code ==1)
        {
            JsonData data = JsonMapper.ToObject(postData.text);
            // total_energy, energy and novice_expires are read from the top level of the reply,
            // not from a data node. The text is parsed again for the key test and gives the same
            // structure as the data already parsed.
            action?.Invoke(true, "使用能量值成功",1, int.Parse(data["total_energy"].ToJson()),int.Parse(data["energy"].ToJson()),JsonMapper.ToObject(postData.text).ContainsKey("novice_expires"));
        }
        else if(code ==-1)
        {
            action?.Invoke(false, "没有该用户",-1, -1, -1,false);
        }
        else if (code == -2)
        {
            action?.Invoke(false, "能量值不足或已全部使用", -2, -1, -1,false);
        }
        else if (code == -31)
        {
            action?.Invoke(false, "当前区块有防护罩，不可攻击", -31, -1, -1, false);
        }


    }

    /// <summary>
    /// The URL is Constants.GetWordAudioUrl, then the word, then .mp3; the word apple, for example,
    /// requests the base address followed by apple.mp3. The clip is requested as 2D, streamed and
    /// decoded as MPEG.
    /// </summary>
    public static IEnumerator LoadWordAudio(string word,Action<bool,AudioClip> action )
    {
        WWW postData = new WWW(Constants.GetWordAudioUrl+word+".mp3");
        Debug.Log("获取单词音频："+Constants.GetWordAudioUrl + word + ".mp3");

        yield return postData;
        if (postData.error != null)
        {
            LogManager.WebLog(postData.url, null, postData.error);
            action?.Invoke(false, null);
        }
        else
        {
            AudioClip audioClip = postData.GetAudioClip(false, true, AudioType.MPEG);
            action?.Invoke(true, audioClip);
        }
    }

    /// <summary>
    /// 保存当前用户状态信息
    /// </summary>
    /// <param name="account"></param>
    /// <param name="avatar"></param>
    /// <param name="username"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator SaveUserStatus(string account, string avatar, string username, Action<bool,bool> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", account, Encoding.UTF8);
        form.AddField("account", account, Encoding.UTF8);
        form.AddField("avatar", avatar, Encoding.UTF8);
        form.AddField("nickname", username, Encoding.UTF8);
        WWW postData = new WWW(Constants.SaveUserStatus, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log(postData.error);
            action?.Invoke(false,false);
            yield break;
        }
        Debug.Log("更新用户状态："+ postData.text+ "    "+ account+ "    "+ avatar+ "    "+ username);
        JsonData data = JsonMapper.ToObject(postData.text);
        int code = int.Parse(data["code"].ToJson());
        // status must be a JSON boolean, whose ToJson text true or false is what bool.Parse
        // accepts. A missing key or a string value throws here, before login_id is stored and
        // before the callback runs.
        bool status = bool.Parse(data["status"].ToJson());
        Data.BeldeMex_LoginID = int.Parse(data["login_id"].ToJson());
        action?.Invoke(true, code == 1 && status);

    }
    /// <summary>
    /// 获取服务器小题库章节静态数据的版本号
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetQuestionBankVer(Action<bool, string> action)
    {
        WWW postData = new WWW(Constants.base_url + Constants.GetQuestionBankBooksUrl);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, postData.error);
            yield break;
        }
        Debug.Log("获取服务器版本号：" + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 1)
        {
            action?.Invoke(true, postData.text);
        }
        else
        {
            action?.Invoke(false, code.ToString());
        }

    }
    /// <summary>
    /// 保存小题库的成绩接口
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="version"></param>
    /// <param name="grade"></param>
    /// <param name="volume"></param>
    /// <param name="titleid"></param>
    /// <param name="answer"></param>
    /// <param name="score"></param>
    /// <param name="spendTime"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator SaveOneQuestionScore(string uid, string version, string grade, string volume, string titleid, string answer, float score, int spendTime,int bid, Action<bool, string,int> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", uid, Encoding.UTF8);
        form.AddField("version", version, Encoding.UTF8);
        form.AddField("grade", grade);
        form.AddField("volume", volume);
        form.AddField("titleid", titleid, Encoding.UTF8);
        form.AddField("answers", answer, Encoding.UTF8);
        form.AddField("score", score.ToString());
        form.AddField("spend_time", spendTime);
        form.AddField("bid", bid);
        WWW postData = new WWW(Constants.base_url + Constants.SaveOneQuestionScoreUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, postData.error,0);
            yield break;
        }
        Debug.Log("保存题库的数据：" + postData.text);
        JsonData data = JsonMapper.ToObject(postData.text);
        int errorCode = int.Parse(data["code"].ToJson());
        if (errorCode == 300 || errorCode == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(errorCode);
        }
        else
        {
            action?.Invoke(true, postData.text, errorCode);
        }
    }
    /// <summary>
    /// Other-subject variant of SaveOneQuestionScore: the ids are ints and the account comes from
    /// Data.loginData, but the reply handling is the same.
    /// </summary>
    public static IEnumerator SaveOtherQuestionScore(int subjectId, int pharseId, int editionId, int gradeId, int unitId, int titleid, string answer, float score, int spendTime, int bid, Action<bool, string, int> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("subjectId", subjectId);
        form.AddField("editionId", editionId);
        form.AddField("pharseId", pharseId);
        form.AddField("gradeId", gradeId);
        form.AddField("unitId", unitId);
        form.AddField("titleid", titleid);
        form.AddField("answers", answer);
        form.AddField("score", score.ToString());
        form.AddField("spend_time", spendTime);
        form.AddField("bid", bid);
        WWW postData = new WWW(Constants.base_url + Constants.SaveOtherTitleScoreUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, postData.error, 0);
            yield break;
        }
        Debug.Log("保存题库的数据：" + postData.text);
        JsonData data = JsonMapper.ToObject(postData.text);
        int errorCode = int.Parse(data["code"].ToJson());
        if (errorCode == 300 || errorCode == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(errorCode);
        }
        else
        {
            action?.Invoke(true, postData.text, errorCode);
        }
    }

    /// <summary>
    /// 获取离线消息
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetOfflineMsg(Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        WWW postData = new WWW(Constants.base_url + Constants.GetOfflineMessageUrl, form);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, postData.error);
            yield break;
        }
        Debug.Log("获取离线消息内容：" + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 1)
        {
            action?.Invoke(true, postData.text);
        }
        else
        {
            action?.Invoke(false, code.ToString());
        }

    }
    //太空家园游戏退出时调用，一般在切换到登陆界面时调用
    public static IEnumerator LoginOut(Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        form.AddField("login_id", Data.BeldeMex_LoginID);
        WWW postData = new WWW(Constants.base_url + Constants.LoginOutUrl, form);
        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, postData.error);
            yield break;
        }
        Debug.Log("loginout: " + postData.text);

        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 1)
        {
            Debug.Log("离开太空家园游戏成功");
            action?.Invoke(true, postData.text);
        }
        else
        {
            action?.Invoke(false, code.ToString());
        }

    }


    /// <summary>
    /// 通过网络请求成功，json转为object,返回bool以及T
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetWebDataWithoutForm<T>(string url,Action<bool, string, T> action,bool isAccount=false)
    {
        WWW postData;
        if (isAccount)
        {
            WWWForm form = new WWWForm();
            form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
            postData = new WWW(url, form);
        }
        else
        {
            postData = new WWW(url);
        }
        yield return postData;
        Debug.Log(postData.text);
        if (postData.error != null)
        {
            action?.Invoke(false, "失败，" + postData.error, default(T));
        }
        else
        {
            // The reply text is read twice: LitJson extracts the code here, and JsonUtility builds
            // T below.
            int errorCode = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToJson());
            if (errorCode == 300 || errorCode == 500)
            {
                SHPhotonGameManager.Instance.WebCodeJudge(errorCode);
            }
            else if (errorCode == 1)
            {
                T result = JsonUtility.FromJson<T>(postData.text);
                action?.Invoke(true, "成功", result);
            }
            else
            {
                action?.Invoke(false, "失败", default(T));
            }

        }

    }

    /// <summary>
    /// 通过网络请求成功，json转为object,返回bool以及T
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="url"></param>
    /// <param name="isAccount"></param>
    /// <returns></returns>
    public static IEnumerator GetWebDataForm<T>(string url, Action<bool, string, T> action, bool isAccount = false)
    {
        WWW postData;

        if (isAccount)
        {
            WWWForm form = new WWWForm();
            form.AddField("account", Data.loginData.data.account);
            postData = new WWW(url, form);
            Debug.Log(postData.url + "?account=" + Data.loginData.data.account);
        }
        else
        {
            postData = new WWW(url);
        }
        yield return postData;
        Debug.Log(postData.text);
        if (postData.error != null)
        {
            action?.Invoke(false, "失败，" + postData.error, default(T));
        }
        else
        {
            int errorCode = int.Parse(JsonMapper.ToObject(postData.text)["code"].ToJson());
            if (errorCode == 300 || errorCode == 500)
            {
                SHPhotonGameManager.Instance.WebCodeJudge(errorCode);
            }
            else if (errorCode == 200)
            {
                T result = JsonUtility.FromJson<T>(postData.text);
                action?.Invoke(true, "成功", result);
            }
            else
            {
                action?.Invoke(false, "失败", default(T));
            }

        }


    }

    /// <summary>
    /// 获取单元章节信息
    /// </summary>
    /// <param name="subjectId"></param>
    /// <param name="pharseId"></param>
    /// <param name="editionId"></param>
    /// <param name="gradeId"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetCourseUnits(int subjectId, int pharseId, int editionId, int gradeId, Action<bool, OtherBookStruct> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("subjectId", subjectId);
        form.AddField("pharseId", pharseId);
        form.AddField("editionId", editionId);
        form.AddField("gradeId",gradeId);
        form.AddField("account", Data.loginData.data.account);
        WWW postData = new WWW(Constants.base_url + Constants.GetCourseUnitsUrl, form);
        // A text-only WWWForm body is url-encoded name=value pairs joined by &, so this log line
        // reads as the URL with a query string, such as the URL then ?subjectId=2&pharseId=1 and
        // the remaining fields.
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取其他科目课本: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("获取其他科目课本成功");
            OtherBookStruct other = JsonUtility.FromJson<OtherBookStruct>(jsonData["data"].ToJson());
            other.SortUnits();
            action?.Invoke(true, other);
        }
        else
        {
            action?.Invoke(false, null);
        }
    }

    /// <summary>
    /// 保存其他科目课本章节
    /// </summary>
    /// <param name="subjectId"></param>
    /// <param name="pharseId"></param>
    /// <param name="editionId"></param>
    /// <param name="gradeUnits"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator SetUserUnits(int subjectId, int pharseId, int editionId, string gradeUnits, Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("subjectId", subjectId);
        form.AddField("pharseId", pharseId);
        form.AddField("editionId", editionId);
        form.AddField("gradeUnits", gradeUnits);
        WWW postData = new WWW(Constants.base_url + Constants.SetUserUnitsUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, "保存失败");
            yield break;
        }
        Debug.Log("保存其他科目课本: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("保存其他科目课本成功");
            action?.Invoke(true, "保存成功");
        }
        else
        {
            action?.Invoke(false, "保存失败");
        }
    }

    /// <summary>
    /// Saves several subjects one request at a time, waiting for each reply before sending the
    /// next. The loop stops and reports false at the first network error or at a code other than
    /// 200, 300 and 500. Codes 300 and 500 go to WebCodeJudge but the loop continues. An empty list
    /// sends nothing and reports true, and a null list throws in foreach.
    /// </summary>
    public static IEnumerator SetUserUnits(List<OtherOptionalConfigStruct> other, Action<bool, string> action)
    {
        bool isOk = true;
        foreach (var item in other)
        {
            WWWForm form = new WWWForm();
            form.AddField("account", Data.loginData.data.account);
            form.AddField("subjectId", item.subjectId);
            form.AddField("pharseId", item.pharseId);
            form.AddField("editionId", item.editionId);
            SaveOtherSelectBookData saveData = new SaveOtherSelectBookData();
            // A null item list still produces an empty data list, so the posted JSON carries a
            // data array for every subject.
            if (item.list != null)
            {
                saveData.data = new List<OtherSelectBookData>();
                foreach (var temp in item.list)
                {
                    saveData.data.Add(new OtherSelectBookData(temp.gradeId, temp.unit, temp.aiwordUnit,temp.bookid));
                }
            }
            else
            {
                saveData.data = new List<OtherSelectBookData>();
            }
            // ToJson with prettyPrint true posts indented JSON. JsonUtility writes only the fields
            // it can serialize on SaveOtherSelectBookData and OtherSelectBookData, so their fields
            // must stay serializable to appear.
            form.AddField("gradeUnits", JsonUtility.ToJson(saveData,true));
            WWW postData = new WWW(Constants.base_url + Constants.SetUserUnitsUrl, form);
            yield return postData;
            if (!string.IsNullOrEmpty(postData.error))
            {
                LogManager.WebLog(postData.url, form, postData.error);
                isOk = false;
                break;
            }
            Debug.Log("保存其他科目课本: " + postData.text);
            JsonData jsonData = JsonMapper.ToObject(postData.text);
            int code = int.Parse(jsonData["code"].ToJson());
            if (code == 300 || code == 500)
            {
                SHPhotonGameManager.Instance.WebCodeJudge(code);
            }
            else if (code == 200)
            {
                Debug.Log("保存其他科目课本成功:" + item.subjectId);

            }
            else
            {
                LogManager.WebLog(postData.url, form, postData.error);
                isOk = false;
                break;
            }
        }
        // The message text is the same in both outcomes, so only the bool tells success from
        // failure.
        action?.Invoke(isOk, "保存成功");
    }

    /// <summary>
    /// 开通课本
    /// </summary>
    /// <param name="account"></param>
    /// <param name="subjectId"></param>
    /// <param name="pharseId"></param>
    /// <param name="editionId"></param>
    /// <param name="gradeId"></param>
    /// <param name="teacher"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator OpenCourse(string account,int subjectId, int pharseId, int editionId, int gradeId,string teacher, Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", account);
        form.AddField("subjectId", subjectId);
        form.AddField("pharseId", pharseId);
        form.AddField("editionId", editionId);
        form.AddField("gradeId", gradeId);
        form.AddField("teacher", teacher);
        WWW postData = new WWW(Constants.base_url + Constants.OpenCourseUrl, form);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, postData.error);
            yield break;
        }
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("开通课本：" + postData.text);
            action?.Invoke(true, postData.text);
        }
        else if (code == -1)
        {
            action?.Invoke(false, "参数错误");
        }
        else if (code == -2)
        {
            action?.Invoke(false, "课程卡到期或更改次数已用完");
        }
        else if (code == -3)
        {
            action?.Invoke(false, "该版本年级不存在或没有相关资源");
        }

    }


    /// <summary>
    /// 上传用户英语语音题型
    /// </summary>
    /// <returns></returns>
    public static IEnumerator SaveEnMode(string learn_mode, Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("students", Data.loginData.data.account);
        form.AddField("learn_mode", learn_mode);
        WWW postData = new WWW(Constants.base_url + Constants.SaveEnModeUrl, form);

        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            action?.Invoke(false, postData.error);
            yield break;
        }
        Debug.Log("保存英语题型: " + learn_mode + "  " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 200)
        {
            Debug.Log("保存英语题型成功");
            action?.Invoke(true, "保存成功");
        }
        else
        {
            action?.Invoke(false, "保存失败");
        }
    }


    /// <summary>
    /// 获取用户英语语音题型
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetEnMode(Action<bool, string> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("students", Data.loginData.data.account);
        WWW postData = new WWW(Constants.base_url + Constants.GetEnModeUrl, form);
        string formStr = Encoding.UTF8.GetString(form.data, 0, form.data.Length);


        yield return postData;

        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log(postData.url + "?" + formStr);
            Debug.Log("获取英语题型失败：" + postData.error);
            action?.Invoke(false, postData.error);
            yield break;
        }
        Debug.Log("获取英语题型: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());

        if (code == 200)
        {
            Debug.Log("获取英语题型成功");
            action?.Invoke(true, jsonData["data"][0]["learn_mode"].ToString());
        }
        else
        {
            Debug.Log(postData.url + "?" + formStr);
            action?.Invoke(false, "获取失败");
        }
    }

    /// <summary>
    /// 获取错题本科目列表
    /// </summary>
    /// <param name="b_ts"></param>
    /// <param name="e_ts"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetWrongSubject(string b_ts, string e_ts, Action<bool, ListData<WrongSubjectData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("b_ts", b_ts);
        form.AddField("e_ts", e_ts);
        WWW postData = new WWW(Constants.base_url + Constants.GetWrongSubjectUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取存在错题的科目失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取存在错题的科目: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("获取存在错题的科目成功");
            action?.Invoke(true, JsonUtility.FromJson<ListData<WrongSubjectData>>(postData.text));
        }
        else
        {
            action?.Invoke(false, null);
        }
    }

    /// <summary>
    /// 获取错误题目结构树
    /// </summary>
    /// <param name="SubjectID"></param>
    /// <param name="b_ts"></param>
    /// <param name="e_ts"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetWrongTopic(int SubjectID,string b_ts, string e_ts, Action<bool, ListData<WrongPharseData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", SubjectID);
        form.AddField("b_ts", b_ts);
        form.AddField("e_ts", e_ts);
        WWW postData = new WWW(Constants.base_url + Constants.GetWrongTopicUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取错题科目结构树失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取错题科目结构树: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("获取错题科目结构树成功");

            action?.Invoke(true, JsonUtility.FromJson<ListData<WrongPharseData>>(postData.text));
        }
        else
        {
            action?.Invoke(false, null);
        }
    }
    /// <summary>
    /// 获取单词错题本课本
    /// </summary>
    /// <param name="b_ts"></param>
    /// <param name="e_ts"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetWordWrongTopic(string b_ts, string e_ts, Action<bool, ListData<WrongCouresData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("b_ts", b_ts);
        form.AddField("e_ts", e_ts);
        WWW postData = new WWW(Constants.base_url + Constants.GetWordWrongTopicUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取单词错题科目结构树失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取单词错题科目结构树: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("获取单词错题科目结构树成功");

            action?.Invoke(true, JsonUtility.FromJson<ListData<WrongCouresData>>(postData.text));
        }
        else
        {
            action?.Invoke(false, null);
        }

    }

    /// <summary>
    /// 获取单词错题
    /// </summary>
    /// <param name="b_ts"></param>
    /// <param name="e_ts"></param>
    /// <param name="editionId"></param>
    /// <param name="gradeId"></param>
    /// <param name="unitId"></param>
    /// <param name="level"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetWordWrong(string b_ts,string e_ts,string editionId,string gradeId,string unitId,int level, Action<bool, WrongWordData> action)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("b_ts", b_ts);
        form.AddField("e_ts", e_ts);
        form.AddField("edition_id", editionId);
        form.AddField("grade_id", gradeId);
        form.AddField("unit_id", unitId);
        form.AddField("level", level);
        WWW postData = new WWW(Constants.base_url + Constants.GetWordWrongUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取单词错题失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取单词错题: " + postData.text);
        JsonData data = JsonMapper.ToObject(postData.text);
        int code = int.Parse(data["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("获取单词错题");

            action?.Invoke(true, JsonUtility.FromJson<WrongWordData>(data["data"].ToJson()));
        }
        else
        {
            action?.Invoke(false, null);
        }

    }

    /// <summary>
    /// 获取错题详情网页
    /// </summary>
    /// <param name="subjectID"></param>
    /// <param name="editionId"></param>
    /// <param name="gradeId"></param>
    /// <param name="unitId"></param>
    /// <param name="kId"></param>
    /// <param name="kName"></param>
    /// <param name="level"></param>
    /// <param name="b_ts"></param>
    /// <param name="e_ts"></param>
    /// <returns></returns>
    public static string GetWrongHtml(string subjectID, string editionId, string gradeId, string unitId, string kId, string kName, int level, string b_ts, string e_ts)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("subjectId", subjectID);
        form.AddField("editionId", editionId);
        form.AddField("gradeId", gradeId);
        form.AddField("unitId", unitId);
        form.AddField("kId", kId);
        form.AddField("kName", kName);
        form.AddField("level", level);
        form.AddField("b_ts", b_ts);
        form.AddField("e_ts", e_ts);

        Debug.Log("生成网页:" + Constants.GetWrongHtmlUrl + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        return Constants.GetWrongHtmlUrl + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length);
    }

    /// <summary>
    /// 获取目录学习进度
    /// </summary>
    /// <param name="SubjectID"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetLearnProgress(int SubjectID,Action<bool, ListData<LearnProgressData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", SubjectID);
        WWW postData = new WWW(Constants.base_url + Constants.GetLearnProgressUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取学习进度失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取学习进度: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("获取学习进度成功");

            action?.Invoke(true, JsonUtility.FromJson<ListData<LearnProgressData>>(postData.text));
        }
        else
        {
            action?.Invoke(false,null);
        }
    }

    /// <summary>
    /// 获取做题统计
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetTopicCount(int SubjectID,Action<bool, ListData<TopicCountData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", SubjectID);
        WWW postData = new WWW(Constants.base_url + Constants.GetTopicCountUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取做题统计失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取做题统计: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("获取做题统计成功");

            action?.Invoke(true, JsonUtility.FromJson<ListData<TopicCountData>>(postData.text));
        }
        else
        {
            action?.Invoke(false, null);
        }
    }

    /// <summary>
    /// 获取薄弱知识点
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetWeakKnowledge(int SubjectID, Action<bool, ListData<WeakKnowledgeData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", SubjectID);
        WWW postData = new WWW(Constants.base_url + Constants.GetWeakKnowledgeUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取做题统计失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取做题统计: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            Debug.Log("获取做题统计成功");

            action?.Invoke(true, JsonUtility.FromJson<ListData<WeakKnowledgeData>>(postData.text));
        }
        else
        {
            action?.Invoke(false, null);
        }
    }
    /// <summary>
    /// 获取课本开通记录
    /// </summary>
    /// <param name="accounts"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetCourseOpening(string accounts,Action<bool, ListData<CourseOpeningRecordData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("students", accounts, Encoding.UTF8);
        form.AddField("account", Data.loginData.data.account, Encoding.UTF8);
        WWW postData = new WWW(Constants.base_url + Constants.GetCourseOpeningRecordUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取课本开通记录失败: " + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取课本开通记录: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            action?.Invoke(true, JsonUtility.FromJson<ListData<CourseOpeningRecordData>>(postData.text));
        }
        else
        {
            action?.Invoke(false, null);
        }

    }


    /// <summary>
    /// 进入世界
    /// </summary>
    /// <param name="world_id"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator InitWord(int world_id, Action<bool, int> action)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("world_id", world_id);
        WWW postData = new WWW(Constants.InitWordUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("进入世界失败：" + postData.error);
            action?.Invoke(false, -1);
            yield break;
        }
        Debug.Log("进入世界: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 1)
        {
            action?.Invoke(true, int.Parse(jsonData["code"].ToJson()));
        }
        else
        {
            action?.Invoke(true, code);
        }

    }

    /// <summary>
    /// 获取世界列表
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetWorldList(Action<bool, WordListData> action)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        WWW postData = new WWW(Constants.GetWordListUrl, form);
        Debug.Log(postData.url + "?account=" + Data.loginData.data.account);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取世界列表 失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("获取世界列表 : " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 1)
        {
            action?.Invoke(true, JsonUtility.FromJson<WordListData>(jsonData["data"].ToJson()));
        }
        else
        {
            action?.Invoke(false, null);
        }

    }

    /// <summary>
    /// 重置用户家园状态：退出/切换家园界面
    /// </summary>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator BeldeMexReset(Action<bool, int> action)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        WWW postData = new WWW(Constants.base_url+Constants.BeldeMexResetUrl, form);
        Debug.Log(postData.url + "?account=" + Data.loginData.data.account);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("重置用户状态失败：" + postData.error);
            action?.Invoke(false, -1);
            yield break;
        }
        Debug.Log("重置用户状态 : " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 200)
        {
            action?.Invoke(true, code);
        }
        else
        {
            action?.Invoke(false, code);
        }
    }

    /// <summary>
    /// 获取某科目下有练习的日期列表
    /// </summary>
    /// <returns></returns>
    public static IEnumerator GetStudyCalendar(int subjectid, Action<bool, ListData<StudyCalendarData>> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("id", subjectid);
        WWW postData = new WWW(Constants.base_url + Constants.GetStudyCalendarUrl, form);
        Debug.Log(postData.url + "?account=" + Data.loginData.data.account);
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取题目练习日期表失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("题目练习日期表: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            action?.Invoke(true, JsonUtility.FromJson<ListData<StudyCalendarData>>(postData.text));
        }
        else
        {
            action?.Invoke(false, null);
        }

    }

    /// <summary>
    /// 获取某日题目练习数据
    /// </summary>
    /// <param name="ts"></param>
    /// <param name="subjectid"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static IEnumerator GetTodaytopics(int ts,int subjectid, Action<bool, TodayTopicsData> action)
    {
        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        if (ts >= 0)
        {
            form.AddField("ts", ts);
        }
        form.AddField("id", subjectid);
        WWW postData = new WWW(Constants.base_url + Constants.GetTodaytopicsUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));
        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("获取某日题目练习数据失败：" + postData.error);
            action?.Invoke(false, null);
            yield break;
        }
        Debug.Log("某日题目练习数据: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            action?.Invoke(true, JsonUtility.FromJson<TodayTopicsData>(jsonData["data"].ToJson()));
        }
        else
        {
            action?.Invoke(false, null);
        }

    }



    /// <summary>
    /// 将错误题目提交至服务器
    /// </summary>
    /// <returns></returns>
    public static IEnumerator SubmitWrongTopic(int subjectid,int editionid,int gradeid,int unitid,int titleid,Action<bool,int> action)
    {

        WWWForm form = new WWWForm();
        form.AddField("account", Data.loginData.data.account);
        form.AddField("subjectId", subjectid);
        form.AddField("editionId", editionid);
        form.AddField("gradeId", gradeid);
        form.AddField("unitId", unitid);
        form.AddField("titleid", titleid);

        WWW postData = new WWW(Constants.base_url + Constants.SubmitWrongTopicUrl, form);
        Debug.Log(postData.url + "?" + Encoding.UTF8.GetString(form.data, 0, form.data.Length));

        yield return postData;
        if (!string.IsNullOrEmpty(postData.error))
        {
            Debug.Log("上传错误题目：" + postData.error);
            action?.Invoke(false, 0);
            yield break;
        }
        Debug.Log("上传错误题目: " + postData.text);
        JsonData jsonData = JsonMapper.ToObject(postData.text);
        int code = int.Parse(jsonData["code"].ToJson());
        if (code == 300 || code == 500)
        {
            SHPhotonGameManager.Instance.WebCodeJudge(code);
        }
        else if (code == 200)
        {
            action?.Invoke(true, 200);
        }
        else
        {
            action?.Invoke(false, -1);
        }
    }
}
