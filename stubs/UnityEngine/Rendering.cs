// Plain stand-in for the Unity engine's rendering types, written for this project: renderers,
// materials and shader properties are kept as values; textures have sizes only; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, RGB565 = 7 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        /// <summary>A plain handle: the instance id.</summary>
        public IntPtr GetNativeTexturePtr()
        {
            // In Unity this is the graphics API's own texture object; here it only tells textures
            // apart.
            return new IntPtr(GetInstanceID());
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            // mipmap is ignored, since no pixels or mip levels exist here, unlike a Unity
            // Texture2D, which gets a mip chain when it is true.
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        /// <summary>Whether a frame was copied in since the contents were last discarded.</summary>
        internal bool m_HasFrame;

        public void DiscardContents()
        {
            m_HasFrame = false;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = pivot;
            s.name = texture != null ? texture.name : "";
            return s;
        }
    }

    public class Shader : Object
    {
        private static Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static Dictionary<int, Vector4> s_GlobalVectors = new Dictionary<int, Vector4>();

        /// <summary>One id per name, kept for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_Ids.Count + 1;
                s_Ids[name] = id;
            }
            return id;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            s_GlobalVectors[PropertyToID(name)] = value;
        }

        public static Vector4 GetGlobalVector(string name)
        {
            Vector4 v;
            s_GlobalVectors.TryGetValue(PropertyToID(name), out v);
            return v;
        }

        internal static void ResetGlobals()
        {
            s_GlobalVectors.Clear();
        }
    }

    public class Material : Object
    {
        private Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();
        private Dictionary<int, Vector4> m_Vectors = new Dictionary<int, Vector4>();
        private Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();

        public Material()
        {
        }

        /// <summary>A copy with the same properties.</summary>
        public Material(Material source)
        {
            name = source.name;
            m_Textures = new Dictionary<int, Texture>(source.m_Textures);
            m_Vectors = new Dictionary<int, Vector4>(source.m_Vectors);
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
        }

        /// <summary>The "_Color" property, white when unset.</summary>
        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int id, Texture value) { m_Textures[id] = value; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int id)
        {
            Texture t;
            m_Textures.TryGetValue(id, out t);
            return t;
        }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int id, Vector4 value) { m_Vectors[id] = value; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int id)
        {
            Vector4 v;
            m_Vectors.TryGetValue(id, out v);
            return v;
        }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int id, Color value) { m_Colors[id] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int id)
        {
            Color c;
            return m_Colors.TryGetValue(id, out c) ? c : Color.white;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_SharedMaterial;
        private bool m_OwnMaterial;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set
            {
                m_SharedMaterial = value;
                m_OwnMaterial = false;
            }
        }

        /// <summary>This renderer's own copy of the shared material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!m_OwnMaterial && m_SharedMaterial != null)
                {
                    m_SharedMaterial = new Material(m_SharedMaterial);
                    m_OwnMaterial = true;
                }
                return m_SharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public static class Graphics
    {
        /// <summary>No pixels are copied; the first copy into an empty target is traced (the picture appears).</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            // source and mat are never read, while Unity draws source into dest through mat's
            // shader.
            if (!dest.m_HasFrame)
            {
                dest.m_HasFrame = true;
                UnityHost.Trace("first frame copied into " + (string.IsNullOrEmpty(dest.name) ? "RenderTexture" : dest.name));
            }
        }
    }

    public static class GL
    {
        /// <summary>
        /// Empty here, while Unity resets the render state it has cached.
        /// </summary>
        public static void InvalidateState()
        {
        }
    }

    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1.0f;

        public float intensity { get { return m_Intensity; } set { m_Intensity = value; } }
    }

    public class ParticleSystem : Component
    {
        private bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            // Only this system starts and nothing is emitted; Unity's Play() without arguments
            // also starts the child particle systems.
            if (!m_Playing)
            {
                m_Playing = true;
                UnityHost.Trace("particles play " + name);
            }
        }

        public void Stop()
        {
            if (m_Playing)
            {
                m_Playing = false;
                UnityHost.Trace("particles stop " + name);
            }
        }
    }
}
