// Stand-in for the Unity engine: Mesh, MeshFilter, Renderer/MeshRenderer, Material and Sprite
// (data holders; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] vVertices = new Vector3[0];
        private Vector3[] vNormals = new Vector3[0];
        private Vector2[] vUv = new Vector2[0];
        private int[] vTriangles = new int[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])vVertices.Clone(); }
            set { vVertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        }
        public Vector2[] uv { get { return (Vector2[])vUv.Clone(); } set { vUv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }

        public int[] triangles
        {
            get { return (int[])vTriangles.Clone(); }
            // This stub checks only that each index lies within the current vertices, and it
            // throws an ArgumentException when one does not. Unity instead logs an error and
            // leaves the triangles unset. Unity also rejects an index count that is not a multiple
            // of three, which this stub accepts.
            set
            {
                foreach (int locIndex in value)
                {
                    if (locIndex < 0 || locIndex >= vVertices.Length)
                    {
                        throw new ArgumentException("Mesh.triangles: index " + locIndex + " is out of the " + vVertices.Length + " vertices.");
                    }
                }
                vTriangles = (int[])value.Clone();
            }
        }

        public void Clear()
        {
            vVertices = new Vector3[0];
            vNormals = new Vector3[0];
            vUv = new Vector2[0];
            vTriangles = new int[0];
        }

        // Each vertex normal is the normalized sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            Vector3[] locNormals = new Vector3[vVertices.Length];
            for (int i = 0; i + 2 < vTriangles.Length; i += 3)
            {
                Vector3 locA = vVertices[vTriangles[i]];
                Vector3 locFace = Vector3.Cross(vVertices[vTriangles[i + 1]] - locA, vVertices[vTriangles[i + 2]] - locA);
                for (int k = 0; k < 3; k++)
                {
                    locNormals[vTriangles[i + k]] += locFace;
                }
            }
            for (int i = 0; i < locNormals.Length; i++)
            {
                locNormals[i] = locNormals[i].normalized;
            }
            vNormals = locNormals;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh vMesh;

        public Mesh mesh { set { vMesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material vSharedMaterial;

        public Material sharedMaterial { get { return vSharedMaterial; } }
        public Material material { set { vSharedMaterial = value; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> vColors = new Dictionary<string, Color>();

        public Material() { }

        public Material(Material parSource)
        {
            name = parSource.name;
            vColors = new Dictionary<string, Color>(parSource.vColors);
        }

        public Color color { set { SetColor("_Color", value); } }

        public void SetColor(string parName, Color parColor) { vColors[parName] = parColor; }

        internal override Object CloneAsset() { return new Material(this); }
    }

    public class Sprite : Object
    {
    }
}
