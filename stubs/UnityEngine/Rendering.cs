// Part of the stand-in for the Unity engine: renderers, materials, shaders, sprites, meshes,
// particle systems and gizmos. Nothing is drawn; these hold what the game sets and reads
// (per-renderer material copies, mesh data, world bounds). A particle system's Play is logged.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material _material;
        private bool ownMaterial;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        // The first get after an assignment copies the material, so each renderer changes its own.
        public Material material
        {
            get
            {
                if (_material == null)
                    _material = new Material(Shader.Find("Standard"));
                else if (!ownMaterial)
                    _material = new Material(_material);
                ownMaterial = true;
                return _material;
            }
            set { _material = value; ownMaterial = false; }
        }

        public Material sharedMaterial { get { return _material; } set { _material = value; ownMaterial = false; } }

        public Bounds bounds
        {
            get
            {
                Vector3 c, s;
                LocalBox(out c, out s);
                return WorldBox.Of(transform.localToWorldMatrix, c, s);
            }
        }

        // The renderer's box in its own space; a unit quad when there is nothing to measure.
        internal virtual void LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = new Vector3(1f, 1f, 0f);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            Mesh mesh = mf != null ? mf.sharedMesh : null;
            if (mesh == null || mesh.vertexCount == 0)
            {
                base.LocalBox(out center, out size);
                return;
            }
            Bounds b = mesh.bounds;
            center = b.center;
            size = b.size;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public Color color { get { return _color; } set { _color = value; } }

        internal override void LocalBox(out Vector3 center, out Vector3 size)
        {
            if (_sprite == null)
            {
                base.LocalBox(out center, out size);
                return;
            }
            float w = _sprite.rect.width / Sprite.PixelsPerUnit, h = _sprite.rect.height / Sprite.PixelsPerUnit;
            center = new Vector3((0.5f - _sprite.pivotNormalized.x) * w, (0.5f - _sprite.pivotNormalized.y) * h, 0f);
            size = new Vector3(w, h, 0f);
        }
    }

    // World axis-aligned box of a local box: its 8 corners through the matrix.
    internal static class WorldBox
    {
        public static void MinMax(Matrix4x4 m, Vector3 c, Vector3 s, out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = m.MultiplyPoint(new Vector3(
                    c.x + ((i & 1) == 0 ? -0.5f : 0.5f) * s.x,
                    c.y + ((i & 2) == 0 ? -0.5f : 0.5f) * s.y,
                    c.z + ((i & 4) == 0 ? -0.5f : 0.5f) * s.z));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
        }

        public static Bounds Of(Matrix4x4 m, Vector3 c, Vector3 s)
        {
            Vector3 min, max;
            MinMax(m, c, s, out min, out max);
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        private Shader() { }

        public static Shader Find(string name)
        {
            Shader s;
            // Any name yields a shader, made once per name and reused, unlike Unity, whose
            // Shader.Find gives null for a shader it cannot find.
            if (!found.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                found[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader { get; set; }
        public Color color { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name)
        {
            float v;
            return floats.TryGetValue(name, out v) ? v : 0f;
        }

        internal override Object Clone()
        {
            Material m = (Material)base.Clone();
            m.floats = new Dictionary<string, float>(floats);
            return m;
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Fixed at 100 in this stub; Unity's Sprite.Create takes pixels per unit as an optional
        /// argument, 100 by default.
        /// </summary>
        internal const float PixelsPerUnit = 100f;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        internal Vector2 pivotNormalized;

        private Sprite() { }

        // pivot is normalised: (0.5, 0.5) is the centre of rect.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivotNormalized = pivot;
            return s;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Vector2[] _uv = new Vector2[0];
        private Color[] _colors = new Color[0];

        // Like the engine's, the arrays go in and out as copies.
        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }

        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0)
                    return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 min = _vertices[0], max = _vertices[0];
                foreach (Vector3 v in _vertices)
                {
                    min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                    max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // One mesh of all instances; vertices through each instance's matrix when useMatrices.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // mergeSubMeshes is ignored: this mesh keeps a single triangle list, so the result is
            // one submesh even where Unity would keep one submesh per instance.
            List<Vector3> verts = new List<Vector3>();
            List<int> tris = new List<int>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> cols = new List<Color>();
            bool anyColors = false;
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                    continue;
                Mesh m = ci.mesh;
                int start = verts.Count;
                for (int i = 0; i < m._vertices.Length; i++)
                {
                    verts.Add(useMatrices ? ci.transform.MultiplyPoint(m._vertices[i]) : m._vertices[i]);
                    uvs.Add(i < m._uv.Length ? m._uv[i] : new Vector2(0f, 0f));
                    cols.Add(i < m._colors.Length ? m._colors[i] : Color.white);
                }
                anyColors |= m._colors.Length > 0;
                foreach (int t in m._triangles)
                    tris.Add(start + t);
            }
            _vertices = verts.ToArray();
            _triangles = tris.ToArray();
            _uv = uvs.ToArray();
            _colors = anyColors ? cols.ToArray() : new Color[0];
        }

        internal override Object Clone()
        {
            Mesh m = (Mesh)base.Clone();
            m._vertices = (Vector3[])_vertices.Clone();
            m._triangles = (int[])_triangles.Clone();
            m._uv = (Vector2[])_uv.Clone();
            m._colors = (Color[])_colors.Clone();
            return m;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh _sharedMesh;
        private bool ownMesh;

        // The first get makes this filter's own copy of the shared mesh; an assigned mesh is its own.
        public Mesh mesh
        {
            get
            {
                if (_sharedMesh == null)
                    _sharedMesh = new Mesh();
                else if (!ownMesh)
                    _sharedMesh = Instantiate(_sharedMesh);
                ownMesh = true;
                return _sharedMesh;
            }
            set { _sharedMesh = value; ownMesh = true; }
        }

        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; ownMesh = false; } }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private int _maxParticles = 1000;
        private bool playing;

        public int maxParticles { get { return _maxParticles; } set { _maxParticles = value; } }
        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            // Only the flag and a log line change: no particles are emitted, and child systems are
            // not started, as Unity's Play does by default.
            playing = true;
            Debug.Log("[fx] " + gameObject.name + " plays");
        }

        public void Stop() { playing = false; }
    }

    // Editor-only drawing: does nothing outside the editor.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
