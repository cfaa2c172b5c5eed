// Stand-in for Coffee.UIExtensions (UIEffect and friends): the game only names the namespace
// (`using Coffee.UIExtensions;`) and uses none of its types, so this just makes the namespace exist.
namespace Coffee.UIExtensions
{
    internal static class NamespaceMarker { }
}
