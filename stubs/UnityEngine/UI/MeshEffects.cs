// Stand-in for the Unity engine (UnityEngine.UI: BaseMeshEffect, VertexHelper, Shadow, Outline): no mesh is built, so an effect only holds its values.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class VertexHelper
    {
        // The vertices as a triangle stream, three a triangle.
        private readonly List<UIVertex> _vertices = new List<UIVertex>();

        public void Clear() { _vertices.Clear(); }
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(_vertices); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) { _vertices.AddRange(verts); }
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);

        public override void ModifyMesh(VertexHelper vh) { }
    }

    public class Outline : Shadow
    {
    }
}
