// Stands in for the Unity engine's asset types (textures, materials, shaders, text, clips, meshes):
// a plain stand-in, not the engine. They hold what is set on them and draw nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        internal Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length == pixels.Length) pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// This does nothing, where Unity uploads the pixels to the graphics card.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            return true;
        }

        // Keeps the bytes; the picture is not decoded.
        public bool LoadImage(byte[] data)
        {
            // Unity decodes the image and resizes the texture to fit it; here width, height and
            // the pixels stay as they were.
            encoded = data;
            return data != null && data.Length > 0;
        }

        byte[] encoded;

        public byte[] EncodeToPNG()
        {
            // Unity encodes the current pixels. This stub returns the bytes last given to
            // LoadImage, or an empty array, so pixels set with SetPixel or SetPixels never appear
            // in the result.
            return encoded ?? new byte[0];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public static RenderTexture active { get; set; }

        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            Shader s;
            // Unity returns null for a shader it cannot find; this stub makes a shader for any
            // name and keeps it.
            if (!known.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                known[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(string contents)
        {
            shader = Shader.Find(contents);
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            // This is true only after a Set call for that name, where Unity asks whether the
            // shader has the property.
            return properties.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { properties[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 value) { properties[propertyName] = value; }
        public void SetMatrix(string propertyName, Matrix4x4 value) { properties[propertyName] = value; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_Offset"] = offset; }

        public bool SetPass(int pass)
        {
            return true;
        }

        public Color GetColor(string propertyName)
        {
            object v;
            return properties.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white;
        }

        public float GetFloat(string propertyName)
        {
            object v;
            return properties.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f;
        }

        public Texture GetTexture(string propertyName)
        {
            object v;
            return properties.TryGetValue(propertyName, out v) ? v as Texture : null;
        }

    }

    public class TextAsset : Object
    {
        byte[] data = new byte[0];

        internal TextAsset() { }

        internal TextAsset(byte[] data)
        {
            this.data = data ?? new byte[0];
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] normals { get; set; }
    }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
}
