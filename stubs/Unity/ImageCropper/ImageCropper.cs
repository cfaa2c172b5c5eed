// Stand-in for ImageCropperNamespace.ImageCropper (an image-cropping panel): Show keeps the image and
// the callbacks; the host ends the session with Complete(true) (the crop, here the whole image, at
// the size the resize policy gives) or Complete(false) (cancel), as the panel's buttons would.
using UnityEngine;

namespace ImageCropperNamespace
{
    public class ImageCropper : MonoBehaviour
    {
        public delegate void OnCropFinished(bool result, Texture originalImage, Texture2D croppedImage);
        public delegate void ImageResizePolicy(ref int width, ref int height);

        public class Settings
        {
            public bool ovalSelection;
            public bool autoZoomEnabled = true;
            public Color imageBackground = Color.black;
            public float selectionMinAspectRatio;
            public float selectionMaxAspectRatio;
        }

        static ImageCropper instance;
        public static ImageCropper Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<ImageCropper>(true) ?? new GameObject("ImageCropper").AddComponent<ImageCropper>();
                return instance;
            }
        }

        public bool IsOpen { get; private set; }
        public Texture Image { get; private set; }
        public Settings CurrentSettings { get; private set; }
        OnCropFinished onCropFinished;
        ImageResizePolicy resizePolicy;

        public void Show(Texture image, OnCropFinished onCropFinished, Settings settings = null, ImageResizePolicy croppedImageResizePolicy = null)
        {
            Image = image;
            CurrentSettings = settings ?? new Settings();
            this.onCropFinished = onCropFinished;
            resizePolicy = croppedImageResizePolicy;
            IsOpen = true;
        }

        /// <summary>Ends the open session: true crops (a new texture with the image's pixels), false cancels.</summary>
        public void Complete(bool result)
        {
            if (!IsOpen) return;
            IsOpen = false;
            Texture2D cropped = null;
            if (result && Image != null)
            {
                int w = Image.width, h = Image.height;
                resizePolicy?.Invoke(ref w, ref h);
                cropped = new Texture2D(w, h);
                if (Image is Texture2D source && w == source.width && h == source.height) cropped.LoadImage(source.EncodeToPNG());
            }
            var callback = onCropFinished;
            onCropFinished = null;
            callback?.Invoke(result, Image, cropped);
        }
    }
}
