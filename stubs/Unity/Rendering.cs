// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum LightProbeUsage
    {
        Off
    }

    public enum ReflectionProbeUsage
    {
        Off
    }

    public enum ShadowCastingMode
    {
        Off
    }
}

namespace UnityEngine
{
    public enum MotionVectorGenerationMode
    {
        ForceNoMotion
    }

    public enum MeshTopology
    {
        Triangles
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public enum TextureWrapMode
    {
    }

    public enum TextureFormat
    {
        ARGB32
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

    /// <summary>Keeps the shader values set on it, by property id.</summary>
    public class Material : Object
    {
        private Dictionary<int, object> values = new Dictionary<int, object>();

        /// <summary>
        /// Unity's Material constructors are public and take a Shader or a Material to copy; this
        /// one takes nothing and only this assembly can call it, so scripts get materials by
        /// Instantiate or from a Renderer.
        /// </summary>
        internal Material()
        {
        }

        public bool enableInstancing { get; set; }
        /// <summary>
        /// In Unity color, mainTextureOffset and mainTextureScale read and write the _Color and
        /// _MainTex values; here they are kept apart from the values table, so SetColor("_Color",
        /// c) leaves color unchanged.
        /// </summary>
        public Color color { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { values[nameID] = value; }
        public void SetColor(string name, Color value) { values[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { values[nameID] = value; }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.values = new Dictionary<int, object>(values);
            return copy;
        }
    }

    /// <summary>Keeps the shader values set on it, by property id.</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void Clear() { values.Clear(); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { values[nameID] = value; }
        public void SetColor(string name, Color value) { values[Shader.PropertyToID(name)] = value; }
        public void SetVector(string name, Vector4 value) { values[Shader.PropertyToID(name)] = value; }
    }

    public class Renderer : Component
    {
        private Material[] materials = new Material[0];
        private bool instanced;

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; }
        public bool allowOcclusionWhenDynamic { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set
            {
                sharedMaterials = new[] { value };
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materials.Clone(); }
            set
            {
                materials = (Material[])value.Clone();
                instanced = false;
            }
        }

        /// <summary>This renderer's own copy of its first material, made on first read.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    Material shared = sharedMaterial;
                    if (materials.Length == 0)
                        materials = new Material[1];
                    // Instantiate names the copy with "(Clone)", where Unity appends "
                    // (Instance)".
                    materials[0] = shared ? Instantiate(shared) : new Material();
                    instanced = true;
                }
                return materials[0];
            }
            set
            {
                sharedMaterial = value;
                instanced = true;
            }
        }

        /// <summary>
        /// Ignores the block, whereas Unity applies its values when drawing this renderer.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }

        internal override void OnCloned()
        {
            materials = (Material[])materials.Clone();
            instanced = false;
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
        private Vector3[] positions = new Vector3[2];

        public bool useWorldSpace { get; set; }
        public bool loop { get; set; }
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public float widthMultiplier { get; set; }
        public AnimationCurve widthCurve { get; set; }
        public Color startColor { get; set; }
        public Color endColor { get; set; }

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        internal override void OnCloned()
        {
            base.OnCloned();
            positions = (Vector3[])positions.Clone();
        }
    }

    /// <summary>Keeps its vertices, uvs and colours; nothing is drawn, so it keeps no indices or bounds.</summary>
    public sealed class Mesh : Object
    {
        /// <summary>
        /// Unity's vertices, uv and colors getters return copies; these return the stored array
        /// itself, so editing its elements changes the mesh.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
        }

        public void MarkDynamic()
        {
        }

        public void RecalculateBounds()
        {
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
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Keeps no pixels: nothing is drawn.</summary>
    public sealed class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        public static Texture2D whiteTexture { get; } = new Texture2D();

        /// <summary>
        /// Width, height, format and mip flag are ignored, whereas Unity allocates a texture of
        /// that size.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
        }

        public void SetPixels(Color[] colors)
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        /// <summary>Decodes no image, so reports the data as not loaded.</summary>
        public bool LoadImage(byte[] data)
        {
            return false;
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
