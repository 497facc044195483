// Stand-in for the Unity engine (UnityEngine): rendering types (materials, textures, meshes, renderers, lights, cameras, particles). Plain state holders, no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static Shader() { Engine.Resetting += () => found.Clear(); }

        public static Shader Find(string name)
        {
            // Any name yields a shader in this stub, made on first request and kept until Engine
            // resets; Unity's Shader.Find returns null for a shader it cannot find.
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }

        /// <summary>
        /// Does nothing here; Unity compiles shader variants up front.
        /// </summary>
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) => colors.TryGetValue(name, out var v) ? v : new Color(1f, 1f, 1f, 1f);
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : new Vector2(0f, 0f);
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal readonly byte[] pixels;
        public TextureFormat format { get; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = width;
            base.height = height;
            format = textureFormat;
            // The buffer is always four bytes a pixel whatever the format, and mipChain is
            // ignored, so no mip levels exist; Unity sizes the data by format and adds mip levels
            // when mipChain is true.
            pixels = new byte[width * height * 4];
        }

        public override int width { get => base.width; set => throw new InvalidOperationException("Texture2D.width cannot be set"); }
        public override int height { get => base.height; set => throw new InvalidOperationException("Texture2D.height cannot be set"); }

        // The stand-in screen is blank: every screen pixel reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x, sy = y0 + y, tx = destX + x, ty = destY + y;
                    if (sx < 0 || sy < 0 || sx >= Screen.width || sy >= Screen.height) continue;
                    if (tx < 0 || ty < 0 || tx >= width || ty >= height) continue;
                    int i = (ty * width + tx) * 4;
                    pixels[i] = 0; pixels[i + 1] = 0; pixels[i + 2] = 0; pixels[i + 3] = 255;
                }
        }

        /// <summary>
        /// Does nothing in this stub; Unity uploads the pixel data to the GPU here.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public static class ImageConversion
    {
        static uint[] crcTable;

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            bool alpha = tex.format != TextureFormat.RGB24;
            int w = tex.width, h = tex.height, bpp = alpha ? 4 : 3;
            var raw = new byte[h * (1 + w * bpp)];
            int o = 0;
            for (int row = h - 1; row >= 0; row--) // PNG rows go top-down, texture rows bottom-up
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    int i = (row * w + x) * 4;
                    for (int c = 0; c < bpp; c++) raw[o++] = tex.pixels[i + c];
                }
            }
            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, (uint)w);
            BigEndian(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", idat);
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
            crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            BigEndian(tail, 0, crc);
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte[] b, int start, int count)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            for (int i = start; i < start + count; i++) crc = crcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }

    public class Mesh : Object
    {
        Vector2[] _uv = new Vector2[0];
        public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }

        internal Mesh Copy() => new Mesh { name = name + " Instance", _uv = (Vector2[])_uv.Clone() };
    }

    public class MeshFilter : Component
    {
        [NonSerialized] Mesh own;
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = own = new Mesh();
                else if (!ReferenceEquals(sharedMesh, own)) sharedMesh = own = sharedMesh.Copy();
                return sharedMesh;
            }
            set { sharedMesh = own = value; }
        }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] readonly HashSet<Material> own = new HashSet<Material>();

        public bool enabled { get; set; } = true;
        [field: NonSerialized] public bool isVisible { get; private set; }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }

        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = value != null ? (Material[])value.Clone() : new Material[0]; }

        public Material material
        {
            get => shared.Length > 0 ? Own(0) : null;
            set { sharedMaterial = value; if (value != null) own.Add(value); }
        }

        public Material[] materials
        {
            get { for (int i = 0; i < shared.Length; i++) Own(i); return (Material[])shared.Clone(); }
            set { sharedMaterials = value; foreach (var m in shared) if (m != null) own.Add(m); }
        }

        Material Own(int i)
        {
            var m = shared[i];
            if (m == null || own.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            own.Add(copy);
            return shared[i] = copy;
        }

        // Seen while enabled, active, and within the main camera's far clip distance.
        void LateUpdate()
        {
            var cam = Camera.main;
            // Unity sets isVisible when any camera, the scene view included, renders the object;
            // this stub only checks distance to Camera.main, ignoring direction and culling.
            bool seen = enabled && gameObject.activeInHierarchy && cam != null
                && Vector3.Distance(cam.transform.position, transform.position) <= cam.farClipPlane;
            if (seen == isVisible) return;
            isVisible = seen;
            gameObject.SendMessage(seen ? "OnBecameVisible" : "OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
        }

        void OnDisable() { isVisible = false; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public float range { get; set; } = 10f;
    }

    public class Projector : Behaviour
    {
        public float farClipPlane { get; set; } = 100f;
    }

    public class Camera : Behaviour
    {
        static Camera cached;
        static int cachedFrame = -1;

        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }

        public static Camera main
        {
            get
            {
                if (cached != null && cachedFrame == Time.frameCount && cached.isActiveAndEnabled && cached.CompareTag("MainCamera"))
                    return cached;
                cached = null;
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var c = go.GetComponent<Camera>();
                    if (c != null && c.isActiveAndEnabled) { cached = c; break; }
                }
                cachedFrame = Time.frameCount;
                return cached;
            }
        }
    }

    public static class RenderSettings
    {
        static RenderSettings() { Clear(); Engine.Resetting += Clear; }

        public static Color ambientLight { get; set; }
        public static float ambientIntensity { get; set; }
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }

        static void Clear()
        {
            ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
            ambientIntensity = 1f;
            skybox = null;
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
        }
    }

    public class ParticleSystem : Component
    {
        Particle[] stored = new Particle[0];
        bool emissionEnabled = true;
        MinMaxCurve emissionRate = 10f;

        public bool isPlaying { get; private set; }
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// Only the flag changes here: withChildren is ignored and nothing is emitted, while Unity
        /// plays or stops child systems too by default.
        /// </summary>
        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; }

        public void SetParticles(Particle[] particles, int size)
        {
            stored = new Particle[Math.Max(0, Math.Min(size, particles.Length))];
            Array.Copy(particles, stored, stored.Length);
        }


        public struct Particle
        {
            public Vector3 position { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => system.emissionRate; set => system.emissionRate = value; }
        }
    }
}
