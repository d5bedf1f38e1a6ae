// Stand-in for UnityEngine's UIVertex (the Unity engine is not here): plain C#, headless.
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;

        public Color32 color;

        public Vector2 uv0;
    }
}
