/*
 * Runs the startup download chain each time the panel is enabled. It fetches the server version
 * file, then handles the word bundle, the AI database and the books bundle in that order,
 * downloading each only when its local version differs from the server's. Each stage calls the
 * next, either from the download callback or after SetProgressInfo animates the bar to full.
 * ChangePage then unzips data, initialises the data and local database, and runs
 * SingsoundEngineManager's GetKey and GetWarrantId. Finally it loads the PKMain scene.
 */
using DevelopEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadPanelCtrl : MonoBehaviour
{
    public Image progressImage;
    public Text updateTipText;
    public TextMeshProUGUI progressText;
    /// <summary>
    /// Stage flags that are set as each download stage completes or is skipped.
    /// </summary>
    private bool isWord,isAI, isBook;
    Coroutine wordCoroutine, aiDBCoroutine;

    private void OnEnable()
    {
        progressImage.fillAmount = 0;
        progressText.text = "";
        updateTipText.text = "正在检查版本号，请稍等...";
        // Local version data is loaded before DownLoad so that Data.FindVersion compares against
        // it.
        Data.LoadVersionData();
        DownLoad();
    }

    private void Start()
    {
    }

    private void Update()
    {
        // Example: fillAmount 0.456 gives 45.6, formatted with "0" as "46%".
        if (progressImage.gameObject.activeSelf == true)
            progressText.text = (progressImage.fillAmount * 100).ToString("0") + "%";
        else
            progressText.text = ""; 
    }

    void SetProgressInfo(float progress)
    {
    }

    /// <summary>
    /// Resets the bar, tweens it to full over one second, then invokes the action, so a stage that
    /// is already up to date still shows a full bar.
    /// </summary>
    void SetProgressInfo(Action action)
    {
        progressImage.fillAmount = 0;
        Sequence seq = DOTween.Sequence();
        seq.Append(progressImage.DOFillAmount(1, 1));
        seq.AppendCallback(() =>
        {
            action?.Invoke();
        });
    }

    public void DownLoad()
    {
        updateTipText.text = "正在检查资源文件，请稍等...";
        StartCoroutine(WebTools.DownLoadAssetsWithDependencies2Local(Constants.DownloadURL, Constants.fileVersionData + ".json", Application.persistentDataPath, (bool result) =>
        {
            // If Data.isDownLoad is still false when the version-file callback runs, the whole
            // check restarts; the result argument is not consulted.
            if (!Data.isDownLoad)
            {
                DownLoad();
                return;
            }
            isWord = false;
            isAI = false;
            isBook = false;
            Data.LoadServerVersionData();

            VersionDataObj wordsSersion = Data.FindVersion("word");
            // Any mismatch, not just a newer server version, triggers the download.
            if (wordsSersion.version != Data.serverVersionData.Findversion("word").version)
            {
                updateTipText.text = "正在更新资源，请稍等...";
                wordCoroutine = StartCoroutine(DownLoadAssetsWithDependencies2LocalWord(Constants.DownloadURL, "word.ab", Application.persistentDataPath + "/AI", () =>
                {
                    // The local version is written and saved only after the file has been stored,
                    // so an interrupted download is repeated on the next launch.
                    wordsSersion.version = Data.serverVersionData.Findversion("word").version;
                    Data.SaveVersionData();
                    isWord = true;
                    DownLoadAIDB();
                }));
            }
            else
            {
                updateTipText.text = "正在更新资源，请稍等...";
                isWord = true;
                wordCoroutine = null;
                SetProgressInfo(() => {
                    DownLoadAIDB();
                });
            }
        }, null));
    }


    public void DownLoadAIDB()
    {
        progressImage.fillAmount = 0;
        // wordCoroutine is null when the word stage was skipped.
        if (wordCoroutine != null)
        {
            StopCoroutine(wordCoroutine);
        }
        VersionDataObj aiSersion = Data.FindVersion("AI");
        if (aiSersion.version != Data.serverVersionData.Findversion("AI").version)
        {
            aiDBCoroutine = StartCoroutine(DownLoadAssetsWithDependencies2Local(Constants.DownloadURL, "AI.db", Application.persistentDataPath + "/AI",  () =>
            {
                aiSersion.version = Data.serverVersionData.Findversion("AI").version;
                Data.SaveVersionData();
                isAI = true;
                DownLoadBookAB();
            }));
        }
        else
        {
            isAI = true;
            aiDBCoroutine = null;
            SetProgressInfo(()=> {
                DownLoadBookAB();
            });
        }
    }


    public void DownLoadBookAB()
    {
        progressImage.fillAmount = 0;
        if (aiDBCoroutine != null)
        {
            StopCoroutine(aiDBCoroutine);
        }
        VersionDataObj bookSersion = Data.FindVersion("books");
        if (bookSersion.version != Data.serverVersionData.Findversion("books").version)
        {
            StartCoroutine(DownLoadAssetsWithDependencies2LocalWord(Constants.DownloadURL, "books.ab", Application.persistentDataPath + "/AI", () =>
            {
                bookSersion.version = Data.serverVersionData.Findversion("books").version;
                Data.SaveVersionData();
                // AssetbundleManager.Init runs in both branches, only after the books bundle is
                // present.
                AssetbundleManager.Init();
                isBook = true;
                ChangePage();
            }));
        }
        else
        {
            AssetbundleManager.Init();
            isBook = true;
            SetProgressInfo(() => {
                ChangePage();
            });
        }
    }

    public void ChangePage()
    {
        // isBook is not checked; both earlier flags are always true by the time this chain reaches
        // here.
        if (isAI && isWord)
        {
            StartCoroutine(WebTools.LoadAndUnzip(()=> {
                progressImage.transform.parent.gameObject.SetActive(false);
                Data.Init();
                OperatingDB.Instance.CreateDataBase();
                updateTipText.text = "下载完成，准备进入游戏";
                // The scene loads only after the key and then the warrant id callbacks have
                // completed, in that order.
                StartCoroutine(SingsoundEngineManager.Instance.GetKey(() =>
                {
                    StartCoroutine(SingsoundEngineManager.Instance.GetWarrantId(() => {
                        SceneManager.LoadScene("PKMain");
                        Debug.Log("<color=green>下载完成</color>");
                    }));
                }));
            }));
        }
    }

    /// <summary>
    /// Polls the WWW every frame to drive the bar. On error it starts a fresh copy of itself and
    /// this run ends, so retries have no limit. On success it creates the folder if needed,
    /// replaces any existing file with the downloaded bytes, waits one second and calls
    /// stopCallBake.
    /// </summary>
    public IEnumerator DownLoadAssetsWithDependencies2Local(string AssetsHost, string AssetName, string saveLocalPath, Action stopCallBake)
    {
        var url = AssetsHost + "/" + AssetName;
        Debug.Log(url);
        WWW wwwAsset = new WWW(url);
        while (!wwwAsset.isDone)
        {
            progressImage.fillAmount = wwwAsset.progress;
            yield return 1;
        }
        yield return wwwAsset;
        if (wwwAsset.error != null)
        {
            Debug.Log(wwwAsset.error);
            StartCoroutine(DownLoadAssetsWithDependencies2Local(AssetsHost, AssetName, saveLocalPath, stopCallBake));
        }
        else
        {
            Debug.Log(wwwAsset.text);
            FileInfo f = new FileInfo(saveLocalPath + "/" + AssetName);
            if (!Directory.Exists(saveLocalPath))
            {
                Directory.CreateDirectory(saveLocalPath);
            }
            Debug.Log("下载完成");
            if (f.Exists)
            {
                try
                {
                    // An existing file is truncated by File.Create and then deleted; an exception
                    // is only logged and the write still proceeds.
                    File.Create(saveLocalPath + "/" + AssetName).Close();
                    f.Delete();
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }
            var fs = f.Create();
            fs.Write(wwwAsset.bytes, 0, wwwAsset.bytes.Length);
            fs.Flush();
            fs.Close();
            fs.Dispose();
            Debug.Log("成功保存到本地~");
            yield return new WaitForSeconds(1);
            stopCallBake();
        }
    }


    /// <summary>
    /// Differs from the AI.db variant in three ways: it re-shows the progress bar's parent after
    /// the transfer, deletes an existing file directly, and sets the bar to full after writing.
    /// </summary>
    public IEnumerator DownLoadAssetsWithDependencies2LocalWord(string AssetsHost, string AssetName, string saveLocalPath, Action stopCallBake)
    {
        var url = AssetsHost + "/" + AssetName;
        Debug.Log(url);
        WWW wwwAsset = new WWW(url);
        while (!wwwAsset.isDone)
        {
            progressImage.fillAmount = wwwAsset.progress;
            yield return 1;
        }
        yield return wwwAsset;
        progressImage.transform.parent.gameObject.SetActive(true);
        if (wwwAsset.error != null)
        {
            Debug.Log(wwwAsset.error);
            StartCoroutine(DownLoadAssetsWithDependencies2LocalWord(AssetsHost, AssetName, saveLocalPath, stopCallBake));
        }
        else
        {
            Debug.Log(wwwAsset.text);
            FileInfo f = new FileInfo(saveLocalPath + "/" + AssetName);
            if (!Directory.Exists(saveLocalPath))
            {
                Directory.CreateDirectory(saveLocalPath);
            }
            Debug.Log("下载完成");
            if (f.Exists)
            {
                f.Delete();
            }
            var fs = f.Create();
            fs.Write(wwwAsset.bytes, 0, wwwAsset.bytes.Length);
            fs.Flush();
            fs.Close();
            fs.Dispose();
            progressImage.fillAmount = 1;
            Debug.Log("成功保存到本地~");
            yield return new WaitForSeconds(1);
            stopCallBake();
        }
    }
}
