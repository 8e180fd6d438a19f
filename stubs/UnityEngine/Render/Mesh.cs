// Stand-in for the Unity engine (UnityEngine.Mesh, MeshFilter, CombineInstance): meshes hold the arrays set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int subMeshCount { get; set; } = 1;
        public bool isReadable => true;

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }

        // Appends the meshes' vertices, placed by their matrices, and triangles into this one mesh.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var verts = new List<Vector3>();
            var tris = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                foreach (int t in ci.mesh.triangles)
                {
                    tris.Add(t + verts.Count);
                }
                foreach (Vector3 v in ci.mesh.vertices)
                {
                    verts.Add(ci.transform.MultiplyPoint3x4(v));
                }
            }
            vertices = verts.ToArray();
            triangles = tris.ToArray();
            subMeshCount = 1;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        [System.NonSerialized] private bool _ownMesh;
        private Mesh _sharedMesh;

        public Mesh sharedMesh
        {
            get => _sharedMesh;
            set { _sharedMesh = value; _ownMesh = false; }
        }

        // Reading mesh gives this filter its own copy of the shared mesh (a new one when none is set).
        public Mesh mesh
        {
            get
            {
                if (!_ownMesh)
                {
                    Mesh source = _sharedMesh;
                    _sharedMesh = source == null ? new Mesh() : new Mesh { name = source.name, vertices = source.vertices, triangles = source.triangles, uv = source.uv, colors = source.colors, subMeshCount = source.subMeshCount };
                    _ownMesh = true;
                }
                return _sharedMesh;
            }
            set => sharedMesh = value;
        }
    }
}
