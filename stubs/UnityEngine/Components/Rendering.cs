// Stand-in for Unity's rendering assets and renderers: plain data, nothing is drawn.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32, Default }

    public class Texture : Object
    {
        public int width, height;
    }

    public class RenderTexture : Texture
    {
        public int depth;
        public RenderTextureFormat format;
        public bool created;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        internal Renderer owner;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Vector4[] tangents = new Vector4[0];
        public int[] triangles = new int[0];
        public void RecalculateNormals() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        Material _material;
        // Each renderer gets its own copy on first access (also after Instantiate), as Unity's Renderer.material does.
        public Material material
        {
            get
            {
                if (_material == null || _material.owner != this)
                    _material = new Material { name = _material == null ? "" : _material.name, color = _material == null ? Color.white : _material.color, owner = this };
                return _material;
            }
            set { _material = value; if (value != null) value.owner = this; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
