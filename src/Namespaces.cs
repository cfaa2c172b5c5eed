// Namespaces the files import but take nothing from, and the one type named from them.
namespace LT.Framework { }
namespace NetWork.WebAPI { }
namespace ARUnityKit.Support.Math { }
namespace AudioSystem { }
namespace GameFrame.UI { }

namespace AIAndroid
{
    /// <summary>Android version manager; PKUpdate holds a reference and uses nothing of it.</summary>
    public class ADVerManager : UnityEngine.MonoBehaviour { }
}
