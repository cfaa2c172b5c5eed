// The one type the files name from the AIAndroid namespace.

namespace AIAndroid
{
    /// <summary>Android version manager; PKUpdate holds a reference and uses nothing of it.</summary>
    public class ADVerManager : UnityEngine.MonoBehaviour { }
}
