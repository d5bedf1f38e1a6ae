// Stand-in for DOTween (the DOTween library is not here): the game only imports the namespace.
namespace DG.Tweening
{
    internal static class NamespaceMarker
    {
    }
}
