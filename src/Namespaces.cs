// Namespaces the files import but take nothing from, and the one type named from them.
namespace ARUnityKit.Support.Math { }
namespace AudioSystem { }

namespace AIAndroid
{
    /// <summary>Android version manager; PKUpdate holds a reference and uses nothing of it.</summary>
    public class ADVerManager : UnityEngine.MonoBehaviour { }
}
