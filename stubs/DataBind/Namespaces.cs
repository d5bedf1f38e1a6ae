// Stand-in for Data Bind namespaces that the game only imports (the Data Bind library is not here): plain C#, headless.
namespace Slash.Unity.DataBind.Foundation.Providers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Slash.Unity.DataBind.UI.Unity
{
    internal static class NamespaceMarker
    {
    }
}
