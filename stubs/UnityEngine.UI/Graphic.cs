// Stand-in for UnityEngine.UI's Graphic and VertexHelper (the Unity UI library is not here): plain C#, headless;
// nothing is drawn, SetVerticesDirty only records that the mesh would be rebuilt.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        private Color graphicColor = Color.white;

        public RectTransform rectTransform
        {
            get { return this.transform as RectTransform; }
        }

        public virtual Color color
        {
            get { return this.graphicColor; }
            set { this.graphicColor = value; }
        }

        public virtual Texture mainTexture
        {
            get { return null; }
        }

        /// <summary>True after SetVerticesDirty until a rebuild; there is no canvas here to rebuild it.</summary>
        public bool VerticesDirty { get; private set; }

        public virtual void SetVerticesDirty()
        {
            this.VerticesDirty = true;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    /// <summary>Collects the vertices and triangle indices a Graphic produces.</summary>
    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();

        private readonly List<int> indices = new List<int>();

        public int currentVertCount
        {
            get { return this.vertices.Count; }
        }

        public int currentIndexCount
        {
            get { return this.indices.Count; }
        }

        public void Clear()
        {
            this.vertices.Clear();
            this.indices.Clear();
        }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            int offset = this.vertices.Count;
            this.vertices.AddRange(verts);
            foreach (int index in indices)
            {
                this.indices.Add(offset + index);
            }
        }
    }
}
