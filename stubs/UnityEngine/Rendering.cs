// Stand-in for the Unity engine: Mesh, MeshFilter, Renderer/MeshRenderer, Material, Texture and Sprite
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
        public Vector3[] normals { get { return (Vector3[])vNormals.Clone(); } set { vNormals = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        public Vector2[] uv { get { return (Vector2[])vUv.Clone(); } set { vUv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }

        public int[] triangles
        {
            get { return (int[])vTriangles.Clone(); }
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

        public int vertexCount { get { return vVertices.Length; } }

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

        public void RecalculateBounds() { }

        internal override Object CloneAsset()
        {
            Mesh locClone = new Mesh();
            locClone.vVertices = vVertices;
            locClone.vNormals = vNormals;
            locClone.vUv = vUv;
            locClone.vTriangles = vTriangles;
            return locClone;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh vSharedMesh;
        private bool vOwnsMesh;

        public Mesh sharedMesh { get { return vSharedMesh; } set { vSharedMesh = value; vOwnsMesh = false; } }

        // The object's own mesh: a shared mesh is copied on first access, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!vOwnsMesh)
                {
                    vSharedMesh = vSharedMesh != null ? Instantiate(vSharedMesh) : new Mesh();
                    vOwnsMesh = true;
                }
                return vSharedMesh;
            }
            set { vSharedMesh = value; vOwnsMesh = true; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private Material vSharedMaterial;
        [SerializeField] private bool vEnabled = true;
        private bool vOwnsMaterial;

        public bool enabled { get { return vEnabled; } set { vEnabled = value; } }
        public Material sharedMaterial { get { return vSharedMaterial; } set { vSharedMaterial = value; vOwnsMaterial = false; } }

        // The renderer's own material: the shared one is copied on first read, as in Unity.
        public Material material
        {
            get
            {
                if (!vOwnsMaterial && vSharedMaterial != null)
                {
                    vSharedMaterial = new Material(vSharedMaterial);
                    vSharedMaterial.name += " (Instance)";
                    vOwnsMaterial = true;
                }
                return vSharedMaterial;
            }
            set { vSharedMaterial = value; vOwnsMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> vColors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> vFloats = new Dictionary<string, float>();

        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;
        public Vector2 mainTextureOffset = Vector2.zero;

        public Material() { }

        public Material(Material parSource)
        {
            name = parSource.name;
            mainTexture = parSource.mainTexture;
            mainTextureScale = parSource.mainTextureScale;
            mainTextureOffset = parSource.mainTextureOffset;
            vColors = new Dictionary<string, Color>(parSource.vColors);
            vFloats = new Dictionary<string, float>(parSource.vFloats);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string parName, Color parColor) { vColors[parName] = parColor; }
        public Color GetColor(string parName)
        {
            Color locColor;
            return vColors.TryGetValue(parName, out locColor) ? locColor : Color.white;
        }
        public void SetFloat(string parName, float parValue) { vFloats[parName] = parValue; }
        public float GetFloat(string parName)
        {
            float locValue;
            return vFloats.TryGetValue(parName, out locValue) ? locValue : 0f;
        }
        public bool HasProperty(string parName) { return vColors.ContainsKey(parName) || vFloats.ContainsKey(parName); }

        internal override Object CloneAsset() { return new Material(this); }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int parWidth, int parHeight)
        {
            width = parWidth;
            height = parHeight;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
    }
}
