// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage
    {
        Off,
        BlendProbes
    }

    public enum ReflectionProbeUsage
    {
        Off,
        BlendProbes
    }

    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode
    {
        Camera,
        Object,
        ForceNoMotion
    }

    public enum MeshTopology
    {
        Triangles = 0
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>The same name always gives the same id (numbered in order of first use).</summary>
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
                ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    /// <summary>Shader property values by id, shared by Material and MaterialPropertyBlock.</summary>
    internal sealed class PropertyTable
    {
        internal Dictionary<int, object> Values = new Dictionary<int, object>();

        internal T Get<T>(int id, T fallback) { return Values.TryGetValue(id, out object v) && v is T t ? t : fallback; }

        internal PropertyTable Copy() { return new PropertyTable { Values = new Dictionary<int, object>(Values) }; }
    }

    public class Material : Object
    {
        private static readonly int colorId = Shader.PropertyToID("_Color");
        private static readonly int offsetId = Shader.PropertyToID("_MainTex_Offset");
        private static readonly int scaleId = Shader.PropertyToID("_MainTex_Scale");

        private PropertyTable table = new PropertyTable();

        public Material()
        {
        }

        public Material(Material source)
        {
            table = source.table.Copy();
            name = source.name;
            enableInstancing = source.enableInstancing;
        }

        public bool enableInstancing { get; set; }
        public Color color { get { return GetColor(colorId); } set { SetColor(colorId, value); } }
        public Vector2 mainTextureOffset { get { return GetVector(offsetId); } set { SetVector(offsetId, value); } }
        public Vector2 mainTextureScale { get { return table.Get<Vector4>(scaleId, new Vector4(1f, 1f, 0f, 0f)); } set { SetVector(scaleId, value); } }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { table.Values[nameID] = value; }
        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { table.Values[nameID] = value; }
        public Color GetColor(int nameID) { return table.Get(nameID, Color.white); }
        public void SetVector(int nameID, Vector4 value) { table.Values[nameID] = value; }
        public Vector4 GetVector(int nameID) { return table.Get(nameID, Vector4.zero); }

        internal override Object CloneAsset() { return new Material(this); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal PropertyTable table = new PropertyTable();

        public void Clear() { table.Values.Clear(); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { table.Values[nameID] = value; }
        public void SetColor(string name, Color value) { table.Values[Shader.PropertyToID(name)] = value; }
        public void SetVector(string name, Vector4 value) { table.Values[Shader.PropertyToID(name)] = value; }
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];
        private bool m_Instanced;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                sharedMaterials = new[] { value };
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = (Material[])value.Clone();
                m_Instanced = false;
            }
        }

        /// <summary>This renderer's own copy of its first material, made on first read.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced)
                {
                    Material shared = sharedMaterial;
                    Material own = shared ? Instantiate(shared) : new Material();
                    if (shared)
                        own.name = shared.name + " (Instance)";
                    if (m_Materials.Length == 0)
                        m_Materials = new Material[1];
                    m_Materials[0] = own;
                    m_Instanced = true;
                }
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
                m_Instanced = true;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }

        internal override void OnCloned()
        {
            m_Materials = (Material[])m_Materials.Clone();
            m_Instanced = false;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class AnimationCurve
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }

        internal override void OnCloned()
        {
            base.OnCloned();
            m_Positions = (Vector3[])m_Positions.Clone();
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
        }

        public void MarkDynamic()
        {
        }

        public void RecalculateBounds()
        {
            var b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in vertices)
                b.Encapsulate(v);
            bounds = b;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
    }

    public class Animator : Behaviour
    {
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Keeps its size; LoadImage reads the size of PNG and JPEG data.</summary>
    public sealed class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        private static Texture2D s_WhiteTexture;

        /// <summary>A 4x4 texture, white in the engine.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (s_WhiteTexture == null)
                    s_WhiteTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
                return s_WhiteTexture;
            }
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixels(Color[] colors)
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        /// <summary>True for PNG or JPEG data, whose size the texture takes.</summary>
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length; )
                {
                    if (data[i] != 0xFF)
                        break;
                    byte marker = data[i + 1];
                    int length = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + length;
                }
            }
            if (w <= 0 || h <= 0)
                return false;
            width = w;
            height = h;
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
