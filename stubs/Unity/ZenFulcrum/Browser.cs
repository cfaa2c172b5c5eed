// Stand-in for ZenFulcrum.EmbeddedBrowser: the Browser keeps the URL it was told to load; no page
// is fetched or drawn. PointerUIGUI (pointer input for the browser's RawImage) does nothing here.
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class Browser : MonoBehaviour
    {
        /// <summary>The page address; setting it loads it, as in the package.</summary>
        public string Url { get; set; } = "";
        public bool IsLoading { get; private set; }

        public void LoadURL(string url, bool force)
        {
            if (!force && url == Url) return;
            Url = url;
            IsLoading = true;
        }

        public void Stop() => IsLoading = false;
    }

    public class PointerUIGUI : MonoBehaviour { }
}
