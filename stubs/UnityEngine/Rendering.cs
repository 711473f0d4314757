// Stand-in for UnityEngine's rendering assets and components (Shader, Material, Texture, Texture2D,
// Sprite, Mesh, MeshFilter, Renderer, MeshRenderer, SkinnedMeshRenderer, TextMesh, Cloth, Gizmos,
// DynamicGI, GUITexture): plain data that keeps what is set, with real bounds and pixel reads; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>Every shader name resolves: the same name gives the same Shader.</summary>
        public static Shader Find(string name)
        {
            // Any name yields a Shader, made on first request, while Unity's Shader.Find returns
            // null when no shader of that name is in the build.
            if (!found.TryGetValue(name, out var shader) || shader == null)
            {
                shader = new Shader { name = name };
                found[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        const string MainTex = "_MainTex";
        const string MainColor = "_Color";

        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        readonly HashSet<string> keywords = new HashSet<string>();

        Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (var p in source.offsets) offsets[p.Key] = p.Value;
            keywords.UnionWith(source.keywords);
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor(MainColor); } set { SetColor(MainColor, value); } }
        public Texture mainTexture { get { return GetTexture(MainTex); } set { SetTexture(MainTex, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTex); } set { SetTextureOffset(MainTex, value); } }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out var c) ? c : Color.clear; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out var o) ? o : Vector2.zero; }
    }

    public class Texture : Object
    {
        protected Texture() { }
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    /// <summary>A readable texture holding a real pixel array (row by row from the bottom, as Unity).</summary>
    public sealed class Texture2D : Texture
    {
        [SerializeField] int texWidth;
        [SerializeField] int texHeight;
        [SerializeField] Color32[] pixels;
        [SerializeField] TextureFormat textureFormat;

        Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and only the full-size level exists, while Unity with mipChain true
        /// also allocates mipmap levels; the format is only kept as a label, and pixels are stored
        /// as Color32 whatever it is, where Unity stores them in that format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            texWidth = width;
            texHeight = height;
            this.textureFormat = textureFormat;
            pixels = new Color32[width * height];
        }

        public TextureFormat format { get { return textureFormat; } }
        public override int width { get { return texWidth; } }
        public override int height { get { return texHeight; } }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

        Color Pixel(int x, int y)
        {
            return pixels[Wrap(y, texHeight) * texWidth + Wrap(x, texWidth)];
        }

        /// <summary>Samples between pixel centres at normalized coordinates, wrapping (repeat) at the edges.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            if (texWidth == 0 || texHeight == 0) return Color.clear;
            float x = u * texWidth - 0.5f, y = v * texHeight - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(Pixel(x0, y0), Pixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(Pixel(x0, y0 + 1), Pixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= texWidth || y >= texHeight) return;
            pixels[y * texWidth + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) pixels[i] = colors[i];
        }

        // For loaders (an image read into the texture): replaces size and pixels at once.
        internal void Load(int width, int height, Color32[] newPixels)
        {
            if (newPixels.Length != width * height) throw new ArgumentException("pixel count must be width*height");
            texWidth = width;
            texHeight = height;
            pixels = (Color32[])newPixels.Clone();
        }

        /// <summary>Uploads to the GPU in Unity; here the pixel array already is the texture.</summary>
        public void Apply() { }

        static int Wrap(int i, int size) { i %= size; return i < 0 ? i + size : i; }
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D spriteTexture;
        [SerializeField] Rect spriteRect;

        Sprite() { }

        public Texture2D texture { get { return spriteTexture; } }
        public Rect rect { get { return spriteRect; } }

        /// <summary>A sprite over the given pixel rect of the texture; the pivot only places it when drawn.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { spriteTexture = texture, spriteRect = rect };
        }
    }

    public sealed class Mesh : Object
    {
        [SerializeField] Vector3[] meshVertices = new Vector3[0];
        [SerializeField] int[] meshTriangles = new int[0];
        [SerializeField] Vector3[] meshNormals = new Vector3[0];
        [SerializeField] Vector2[] meshUv = new Vector2[0];
        [SerializeField] Bounds meshBounds;

        public Mesh() { }

        // The arrays are copies both ways, as Unity's are. Setting triangles recalculates the bounds; setting vertices does not.
        public Vector3[] vertices
        {
            get { return (Vector3[])meshVertices.Clone(); }
            set { meshVertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }
        public int[] triangles
        {
            get { return (int[])meshTriangles.Clone(); }
            set { meshTriangles = value != null ? (int[])value.Clone() : new int[0]; RecalculateBounds(); }
        }
        /// <summary>
        /// Normals and uv of any length are kept here; Unity rejects an array whose length differs
        /// from the vertex count and logs an error.
        /// </summary>
        public Vector3[] normals { get { return (Vector3[])meshNormals.Clone(); } set { meshNormals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
        public Vector2[] uv { get { return (Vector2[])meshUv.Clone(); } set { meshUv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
        public Bounds bounds { get { return meshBounds; } set { meshBounds = value; } }

        /// <summary>The smallest box holding every vertex.</summary>
        public void RecalculateBounds()
        {
            if (meshVertices.Length == 0) { meshBounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = meshVertices[0], max = meshVertices[0];
            foreach (var v in meshVertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            meshBounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh meshAsset;
        public Mesh sharedMesh { get { return meshAsset; } set { meshAsset = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField] bool rendererEnabled = true;
        [SerializeField] Material[] rendererMaterials = new Material[0];
        // Materials this renderer made from shared ones through .material/.materials.
        readonly HashSet<Material> instanced = new HashSet<Material>();

        public bool enabled { get { return rendererEnabled; } set { rendererEnabled = value; } }

        public Material sharedMaterial
        {
            get { return rendererMaterials.Length > 0 ? rendererMaterials[0] : null; }
            set
            {
                if (rendererMaterials.Length == 0) rendererMaterials = new Material[1];
                rendererMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])rendererMaterials.Clone(); }
            set { rendererMaterials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        /// <summary>The first material; the first read replaces a shared material with this renderer's own copy.</summary>
        public Material material
        {
            get { return rendererMaterials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                var result = new Material[rendererMaterials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int index)
        {
            Material m = rendererMaterials[index];
            if (m == null || instanced.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            instanced.Add(copy);
            rendererMaterials[index] = copy;
            return copy;
        }

        internal virtual Mesh BoundsMesh { get { return null; } }

        /// <summary>The world-space box around the mesh's bounds, or an empty box at the position without a mesh.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh m = BoundsMesh;
                if (m == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = m.bounds;
                Vector3 c = local.center, e = local.extents;
                var world = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
                    world.Encapsulate(transform.TransformPoint(c + corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh { get { return GetComponent<MeshFilter>()?.sharedMesh; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Mesh skinnedMesh;
        public Mesh sharedMesh { get { return skinnedMesh; } set { skinnedMesh = value; } }
        internal override Mesh BoundsMesh { get { return skinnedMesh; } }
    }

    public sealed class TextMesh : Component
    {
        [SerializeField] string meshText = "";
        public string text { get { return meshText; } set { meshText = value; } }
    }

    /// <summary>
    /// Only stores its settings: nothing is simulated, so the accelerations move no vertices,
    /// unlike Unity's Cloth.
    /// </summary>
    public sealed class Cloth : Component
    {
        [SerializeField] bool clothEnabled = true;
        [SerializeField] Vector3 clothExternalAcceleration;
        [SerializeField] Vector3 clothRandomAcceleration;
        public bool enabled { get { return clothEnabled; } set { clothEnabled = value; } }
        public Vector3 externalAcceleration { get { return clothExternalAcceleration; } set { clothExternalAcceleration = value; } }
        public Vector3 randomAcceleration { get { return clothRandomAcceleration; } set { clothRandomAcceleration = value; } }
    }

    /// <summary>Legacy screen-space texture; only named in a RequireComponent attribute.</summary>
    public sealed class GUITexture : Behaviour { }

    /// <summary>Editor scene-view drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    /// <summary>Realtime global illumination: nothing is lit.</summary>
    public static class DynamicGI
    {
        public static void SetEmissive(Renderer renderer, Color color) { }
    }
}
