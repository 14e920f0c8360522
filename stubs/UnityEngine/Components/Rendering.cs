// Stand-in for Unity's rendering assets and renderers: plain data, nothing is drawn.
namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 }

    public class RenderTexture : Object
    {
        /// <summary>
        /// Width, height and depth are dropped here, unlike Unity, whose RenderTexture keeps them
        /// as its size.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { }
        public bool Create() { return true; }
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
        Material _material;
        // Each renderer gets its own copy on first access (also after Instantiate), as Unity's Renderer.material does.
        public Material material
        {
            get
            {
                if (_material == null || _material.owner != this)
                    _material = new Material { color = _material == null ? Color.white : _material.color, owner = this };
                return _material;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }
}
