/*
 * Lets the user set a profile portrait from either a webcam or an image file. On the camera path,
 * DoOpenCamera asks for permission and streams the first device into image_userIcon.
 * OkButtonClicked then turns screenShotArea into a screen-pixel rectangle, and UploadPNG grabs
 * that region at the end of the frame and sends it through WebTools.UpdatePortrait. On the album
 * path, OpenPhoto shows the Windows open dialog, Load puts the chosen file into
 * photoAlbumRawImage, and TakeScreenshotAndCrop captures the screen for ImageCropper and uploads
 * the cropped result. Both paths treat 0 from UpdatePortrait as success, store the texture in
 * WebTools.UserPortrait and switch the buttons, while the webCam and targetRect fields carry state
 * from one step to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ImageCropperNamespace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeadportraitPanelCtrl : MonoBehaviour
{
    /// <summary>
    /// Created in OpenCamera and null until a camera has been opened; UploadPNG and GetTexture2d
    /// call Stop or Pause on it, so they depend on OpenCamera having run first.
    /// </summary>
    private WebCamTexture webCam;
    public RawImage userImage; //头像
    public RawImage userImage1; //头像
    public RawImage image_userIcon; //摄像头显示头像
    public TextMeshProUGUI tipText;
    public GameObject takePhotoButtonObj;
    public GameObject photoAlbumButtonObj;
    public GameObject okButtonObj;
    public GameObject exitButtonObj;
    public GameObject waitButtonObj;
    public RectTransform screenShotArea;
    public GameObject photoAlbumObj;
    public RawImage photoAlbumRawImage;

    /// <summary>
    /// Keeps the dialog data from the most recent OpenDirectory call.
    /// </summary>
    private OpenFileName openFileName;

    /// <summary>
    /// Screen-pixel capture rectangle written by OnShowTexture and read by UploadPNG, so
    /// OnShowTexture must run before the upload coroutine.
    /// </summary>
    private Rect targetRect;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Resets the panel each time it is shown: the camera view is hidden, the take, album and wait
    /// buttons are visible, and ok and exit are hidden; an existing stored portrait is shown
    /// straight away.
    /// </summary>
    private void OnEnable()
    {
        image_userIcon.transform.parent.gameObject.SetActive(false);
        takePhotoButtonObj.SetActive(true);
        photoAlbumButtonObj.SetActive(true);
        okButtonObj.SetActive(false);
        exitButtonObj.SetActive(false);
        waitButtonObj.SetActive(true);
        if (WebTools.UserPortrait != null)
        {
            userImage.texture = WebTools.UserPortrait;
        }
    }

    public void DoOpenCamera()
    {
        StartCoroutine(OpenCamera());
    }

    /// <summary>
    /// Tells PKMainManager to refresh the head image and stops a running camera so the device is
    /// released before the panel hides.
    /// </summary>
    public void OnWaitButtonClicked()
    {
        PKMainManager.Get.HeadUpdate();
        if (webCam != null && webCam.isPlaying == true)
        {
            webCam.Stop();
        }

        gameObject.SetActive(false);
    }

    public void OkButtonClicked()
    {
        OnShowTexture(screenShotArea);
    }

    IEnumerator OpenCamera()
    {
        // Yields until the user answers the permission prompt; if access is denied, nothing
        // changes and the buttons stay as OnEnable left them.
        yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            WebCamDevice[] devices = WebCamTexture.devices;
            if (devices.Length == 0)
            {
                // With no camera, a hint is shown whose confirm callback hides this panel.
                PKHint.Get.SetHint("检测到没有摄像头，请检查设备。", () => { gameObject.SetActive(false); }, null, null);
            }
            else
            {
                image_userIcon.transform.parent.gameObject.SetActive(true);
                tipText.text = "";
                takePhotoButtonObj.SetActive(false);
                photoAlbumButtonObj.SetActive(false);
                okButtonObj.SetActive(true);
                // Asks the first device for screen-sized frames at 12 fps; the device may deliver
                // a different resolution.
                webCam = new WebCamTexture(devices[0].name, Screen.width, Screen.height, 12);
                image_userIcon.texture = webCam;
                webCam.Play();
            }
        }
    }

    /// <summary>
    /// Converts the rect's world position to a screen point, which sits at the rect's pivot, then
    /// moves back by pivot × size × scale to reach its lower-left corner. Both axes use the same
    /// factor, Screen.width / reference width. For example, a 3840-wide screen with a 1920
    /// reference gives a factor of 2; a 400×400 rect with pivot 0.5 at screen point (1920,1080)
    /// yields x = 1920 − 400·0.5·2 = 1520, y = 680, and a size of 800×800.
    /// </summary>
    public void OnShowTexture(RectTransform rect)
    {
        var screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, rect.gameObject.transform.position);

        // Looks up a scene object named "Canvas" on every call; it must exist and carry a
        // CanvasScaler.
        var mRootCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        var scaler = mRootCanvas.GetComponent<CanvasScaler>();

        var x = screenPoint.x - rect.sizeDelta.x * rect.pivot.x * (Screen.width / scaler.referenceResolution.x);
        var y = screenPoint.y - rect.sizeDelta.y * rect.pivot.y * (Screen.width / scaler.referenceResolution.x);

        targetRect = new Rect(x, y, rect.sizeDelta.x * (Screen.width / scaler.referenceResolution.x),
            rect.sizeDelta.y * (Screen.width / scaler.referenceResolution.x));

        Debug.Log(string.Format("x:{0}, y:{1}, width:{2}, height:{3}", targetRect.x, targetRect.y, targetRect.width,
            targetRect.height));
        StartCoroutine(UploadPNG());
    }

    /// <summary>
    /// The mask is hidden so that it does not appear in the capture and is shown again once the
    /// pixels are read.
    /// </summary>
    IEnumerator UploadPNG()
    {
        image_userIcon.transform.parent.Find("mask").gameObject.SetActive(false);
        // ReadPixels reads the rendered back buffer, which holds the finished frame only after
        // rendering, so the wait is required.
        yield return new WaitForEndOfFrame();
        // The casts truncate the rectangle to whole pixels, so a width of 800.6 becomes 800.
        Texture2D screenshot = new Texture2D((int)targetRect.width, (int)targetRect.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect((int)targetRect.x, (int)targetRect.y, (int)targetRect.width,
            (int)targetRect.height), 0, 0);
        screenshot.Apply();
        // The camera is stopped before the upload result is known; on failure it is not restarted,
        // and the user has to start the camera again with the take-photo button.
        webCam.Stop();
        image_userIcon.transform.parent.Find("mask").gameObject.SetActive(true);
        if (WebTools.UpdatePortrait(screenshot.EncodeToPNG()) == 0)
        {
            WebTools.UserPortrait = screenshot;
            image_userIcon.transform.parent.gameObject.SetActive(false);
            userImage.texture = WebTools.UserPortrait;
            userImage1.texture = WebTools.UserPortrait;
            tipText.text = "<color=green>已完成拍照</color>";
            exitButtonObj.SetActive(true);
            photoAlbumButtonObj.SetActive(false);
            takePhotoButtonObj.SetActive(false);
            okButtonObj.SetActive(false);
            waitButtonObj.SetActive(false);
        }
        else
        {
            // On failure the take and album buttons come back and the camera view is hidden, so
            // the user can retry either path.
            tipText.text = "<color=red>上传失败，请重新拍照</color>";
            takePhotoButtonObj.SetActive(true);
            photoAlbumButtonObj.SetActive(true);
            image_userIcon.transform.parent.gameObject.SetActive(false);
            okButtonObj.SetActive(false);
            exitButtonObj.SetActive(true);
        }
    }

    /// <summary>
    /// Shows a save dialog starting in StreamingAssets (with backslashes) and, if the user
    /// confirms, writes the bytes to the chosen path with "." + type appended; for example, type
    /// "png" and a chosen path C:\a\b gives C:\a\b.png.
    /// </summary>
    public void OpenDirectory(string type, byte[] bytes)
    {
        openFileName = new OpenFileName();
        openFileName.structSize = Marshal.SizeOf(openFileName);
        openFileName.filter = "文件(*." + type + ")\0*." + type + "";
        // A string of 256 NUL characters serves as the buffer the dialog fills with the chosen
        // path, and maxFile reports its capacity.
        openFileName.file = new string(new char[256]);
        openFileName.maxFile = openFileName.file.Length;
        openFileName.fileTitle = new string(new char[64]);
        openFileName.maxFileTitle = openFileName.fileTitle.Length;
        openFileName.initialDir = (Application.streamingAssetsPath).Replace('/', '\\');
        openFileName.title = "选择文件夹";
        openFileName.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;
        if (LocalDialog.GetSFN(openFileName)) //判断是否选择了文件夹
        {
            Debug.Log(openFileName.file);

            File.WriteAllBytes(openFileName.file + "." + type, bytes); //写文件
        }
    }

    /// <summary>
    /// Captures the screen region covered by image_userIcon's anchors, ignoring its offsets;
    /// anchors from 0.25 to 0.75 on a 1920×1080 screen give a 960×540 capture starting at
    /// (480,270). The result becomes the icon texture and its PNG bytes are written under
    /// StreamingAssets/shexiang, named by Time.time, before the camera is paused.
    /// </summary>
    IEnumerator GetTexture2d()
    {
        yield return new WaitForEndOfFrame();
        RectTransform currentRect = image_userIcon.GetComponent<RectTransform>();
        Vector2 position1 = new Vector2(currentRect.anchorMin.x * Screen.width,
            currentRect.anchorMin.y * Screen.height);
        Vector2 position2 = new Vector2(currentRect.anchorMax.x * Screen.width,
            currentRect.anchorMax.y * Screen.height);
        Texture2D temp = new Texture2D((int)(position2.x - position1.x), (int)(position2.y - position1.y));
        temp.ReadPixels(new Rect(position1.x, position1.y, (int)(position2.x - position1.x),
            (int)(position2.y - position1.y)), 0, 0, false);
        temp.Apply();
        image_userIcon.texture = temp; //设置image的头像
        var filePath = Application.dataPath + "/StreamingAssets/shexiang/" + Time.time + ".jpg";
        var bytes = temp.EncodeToPNG(); //图片写到本地
        File.WriteAllBytes(filePath, bytes);
        webCam.Pause();
    }

    public void OpenPhoto()
    {
        onRead();
    }

    [Obsolete]
    public void onRead()
    {
#pragma warning disable CS0618
        OpenFileName ofn = new OpenFileName();
        ofn.structSize = Marshal.SizeOf(ofn);
        ofn.filter = "图片文件(*.jpg*.png)\0*.jpg;*.png"; //过滤格式 
        ofn.file = new string(new char[256]);
        ofn.maxFile = ofn.file.Length;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        string path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        path = path.Replace('/', '\\');
        ofn.initialDir = path;
        ofn.title = "Open Project";
        ofn.defExt = "JPG"; //显示文件的类型 
        ofn.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000200 | 0x00000008; //OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST| OFN_ALLOWMULTISELECT|OFN_NOCHANGEDIR
        // Only a confirmed selection starts loading; cancelling leaves the panel unchanged.
        if (WindowDll.GetOpenFileName(ofn))
        {
            StartCoroutine(Load(ofn.file));
        }
#pragma warning restore CS0618
    }

    [Obsolete]
    IEnumerator Load(string path)
    {
        // Loads the chosen file through a file URL; if there is an error, nothing is shown and no
        // cropper opens.
        WWW www = new WWW("file:///" + path);
        yield return www;
        if (www != null && string.IsNullOrEmpty(www.error))
        {
            var texture = www.texture;
            photoAlbumObj.gameObject.SetActive(true);
            photoAlbumRawImage.texture = texture;
            // Sizes the raw image to the texture's pixel dimensions so that the following
            // full-screen capture shows the picture at native size.
            photoAlbumRawImage.rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
            // Hides the GlobalSet UI so it stays out of the screenshot; the cropper callback shows
            // it again.
            GlobalSet.Instance.Close();
            Crop();
        }
    }

    private void Crop()
    {
        // Stops a second cropper session from starting while one is already open.
        if (ImageCropper.Instance.IsOpen)
        {
            return;
        }

        StartCoroutine(TakeScreenshotAndCrop());
    }

    private IEnumerator TakeScreenshotAndCrop()
    {
        // Waits for the end of the frame so that the capture includes the album image just shown.
        yield return new WaitForEndOfFrame();
        var ovalSelection = true;
        var autoZoomEnabled = true;

        // Both aspect limits are parsed from "1", so the selection is held at 1:1, a circle given
        // the oval selection.
        if (!float.TryParse("1", out var selectionMinAspectRatio))
        {
            selectionMinAspectRatio = 0f;
        }

        if (!float.TryParse("1", out var selectionMaxAspectRatio))
        {
            selectionMaxAspectRatio = 0f;
        }

        Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();

        ImageCropper.Instance.Show(screenshot,
            (result, originalImage, croppedImage) =>
            {
                if (result)
                {
                    // The cropped texture is copied through duplicateTexture before EncodeToPNG,
                    // but the uncopied croppedImage is what gets stored as the portrait.
                    if (WebTools.UpdatePortrait(duplicateTexture(croppedImage).EncodeToPNG()) == 0)
                    {
                        WebTools.UserPortrait = croppedImage;
                        image_userIcon.transform.parent.gameObject.SetActive(false);
                        userImage.texture = WebTools.UserPortrait;
                        userImage1.texture = WebTools.UserPortrait;
                        tipText.text = "<color=green>已完成</color>";
                        exitButtonObj.SetActive(true);
                        photoAlbumButtonObj.SetActive(false);
                        takePhotoButtonObj.SetActive(false);
                        okButtonObj.SetActive(false);
                        waitButtonObj.SetActive(false);
                    }
                    else
                    {
                        tipText.text = "<color=red>上传失败，请重新上传</color>";
                        takePhotoButtonObj.SetActive(true);
                        photoAlbumButtonObj.SetActive(true);
                        image_userIcon.transform.parent.gameObject.SetActive(false);
                        okButtonObj.SetActive(false);
                        exitButtonObj.SetActive(true);
                    }
                }

                // Runs whether the crop was confirmed or cancelled: the album view closes,
                // GlobalSet returns and the full-screen capture is destroyed.
                photoAlbumObj.gameObject.SetActive(false);
                GlobalSet.Instance.Show();
                Destroy(screenshot);
            },
            new ImageCropper.Settings()
            {
                ovalSelection = ovalSelection,
                autoZoomEnabled = autoZoomEnabled,
                imageBackground = Color.clear,
                selectionMinAspectRatio = selectionMinAspectRatio,
                selectionMaxAspectRatio = selectionMaxAspectRatio
            }, (ref int width, ref int height) => { });
    }

    /// <summary>
    /// Blits the source into a temporary render texture, makes that texture active so ReadPixels
    /// reads from it, then restores the previous active target and releases the temporary. This
    /// produces a CPU-readable copy even when the source itself cannot be read.
    /// </summary>
    private Texture2D duplicateTexture(Texture2D source)
    {
        RenderTexture renderTex = RenderTexture.GetTemporary(source.width, source.height, 0,
            RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear);

        Graphics.Blit(source, renderTex);
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTex;
        Texture2D readableText = new Texture2D(source.width, source.height);
        readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableText.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);
        return readableText;
    }
}
