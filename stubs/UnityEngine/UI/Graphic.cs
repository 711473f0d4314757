// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic and VertexHelper, and UnityEngine's
// CanvasRenderer and UIVertex: a UI element's colour, material and geometry kept as data, nothing drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
    }

    public sealed class CanvasRenderer : Component
    {
        Material rendererMaterial;
        Texture rendererTexture;

        public void SetMaterial(Material material, Texture texture)
        {
            rendererMaterial = material;
            rendererTexture = texture;
        }

        public Material GetMaterial() { return rendererMaterial; }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentIndexCount { get { return indices.Count; } }

        public void Clear() { vertices.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) { vertices.Add(v); }
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultGraphicMaterial;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        /// <summary>
        /// Setting color only stores it here, while Unity also marks the vertices dirty so the mesh
        /// is rebuilt.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        /// <summary>The material set on this graphic, or the shared default UI material when none is.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (defaultGraphicMaterial == null) defaultGraphicMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                return defaultGraphicMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        /// <summary>Fills the helper with the element's geometry: by default one vertex at each corner of its rect.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            // Only the four corner vertices are added here, while Unity's default also adds the
            // triangles 0-1-2 and 2-3-0, so currentIndexCount stays 0 after this call.
            vh.Clear();
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            Color32 c = color;
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMin), color = c, uv0 = new Vector2(0, 0) });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMin, r.yMax), color = c, uv0 = new Vector2(0, 1) });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMax), color = c, uv0 = new Vector2(1, 1) });
            vh.AddVert(new UIVertex { position = new Vector3(r.xMax, r.yMin), color = c, uv0 = new Vector2(1, 0) });
        }
    }

    public abstract class MaskableGraphic : Graphic { }
}
