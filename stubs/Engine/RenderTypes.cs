// Stand-in for Unity's rendering types (Material, Shader, renderers, textures, sprites): they keep their settings, nothing is drawn; written for this game's scripts.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>
        /// Unity returns null for a shader name it does not have, but this stub makes and keeps a
        /// new Shader for any name, so Find never gives null.
        /// </summary>
        public static Shader Find(string name) =>
            shaders.TryGetValue(name, out var s) ? s : shaders[name] = new Shader { name = name };
        public static int PropertyToID(string name) =>
            ids.TryGetValue(name, out var id) ? id : ids[name] = ids.Count + 1;
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        public Vector2 mainTextureScale = Vector2.one;
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; mainTexture = source.mainTexture; mainTextureScale = source.mainTextureScale;
            colors = new Dictionary<int, Color>(source.colors); floats = new Dictionary<int, float>(source.floats);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[Shader.PropertyToID(name)] = value;
        public Color GetColor(string name) => colors.TryGetValue(Shader.PropertyToID(name), out var c) ? c : Color.white;
        public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => floats.TryGetValue(Shader.PropertyToID(name), out var f) ? f : 0f;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        /// <summary>
        /// The body is empty, so no keyword state is kept, unlike Unity, where this turns the
        /// keyword on for the material.
        /// </summary>
        public void EnableKeyword(string keyword) { }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool ownMaterial;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        // As in Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!ownMaterial) { m_Material = m_Material == null ? new Material((Shader)null) : new Material(m_Material); ownMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, new Vector3(0, 0, 1) };
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get => m_Positions.Length; set => System.Array.Resize(ref m_Positions, value); }
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public void SetPositions(Vector3[] positions) => System.Array.Copy(positions, m_Positions, Mathf.Min(positions.Length, m_Positions.Length));
    }

    public class TrailRenderer : Renderer
    {
        public AnimationCurve widthCurve;
        public float time = 5f;
        public float minVertexDistance = 0.1f;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Keeps the bytes; a PNG's size is read from its header. Other data is refused, as Unity does with what it cannot decode.
        public bool LoadImage(byte[] bytes)
        {
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (bytes == null || bytes.Length < 24) return false;
            for (int i = 0; i < 8; i++) if (bytes[i] != sig[i]) return false;
            width = BigEndian(bytes, 16); height = BigEndian(bytes, 20); data = (byte[])bytes.Clone();
            return true;
        }

        public bool Reinitialize(int width, int height) { this.width = width; this.height = height; return true; }
        /// <summary>
        /// Unity encodes the texture's current pixels, but this stub gives back the bytes last
        /// passed to LoadImage, unchanged by Reinitialize, or an empty array if none were loaded.
        /// </summary>
        public byte[] EncodeToPNG() => data == null ? new byte[0] : (byte[])data.Clone();
        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
    }

    public class Cubemap : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot and pixelsPerUnit arguments are ignored here, unlike Unity, which keeps them
        /// on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }
}
