// Stand-in for Unity's rendering types (Camera, Canvas, CanvasGroup, Sprite, textures, Material, SpriteRenderer, text measuring, Gizmos, SpriteAtlas): values kept, nothing drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking along its forward axis.</summary>
    public class Camera : Behaviour
    {
        /// <summary>The camera on the object tagged MainCamera; one is created at (0, 0, -10) when the scene has none.</summary>
        public static Camera main
        {
            get
            {
                var go = GameObject.FindWithTag("MainCamera");
                var cam = go != null ? go.GetComponent<Camera>() : null;
                if (cam != null) return cam;
                // Unity gives null when no enabled camera is tagged MainCamera; this stub creates
                // a tagged camera object instead.
                go = new GameObject("Main Camera") { tag = "MainCamera" };
                go.transform.position = new Vector3(0f, 0f, -10f);
                return go.AddComponent<Camera>();
            }
        }
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public void Render() { }

        /// <summary>
        /// Maps through an orthographic box of height twice orthographicSize and width that times
        /// aspect, whatever else is set, unlike a Unity camera, which by default uses a perspective
        /// projection.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(p.x / (2f * orthographicSize * aspect) + 0.5f, p.y / (2f * orthographicSize) + 0.5f, p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var p = new Vector3((position.x - 0.5f) * 2f * orthographicSize * aspect, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * p;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>A vertex of a UI mesh.</summary>
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public class Sprite : Object
    {
        Texture2D _texture;
        internal Sprite() { }
        /// <summary>A blank sprite is 100 x 100 pixels at 100 pixels a unit.</summary>
        public Rect rect { get; internal set; } = new Rect(0, 0, 100, 100);
        public float pixelsPerUnit { get; internal set; } = 100f;
        /// <summary>
        /// Each sprite makes its own blank texture of its rect's size, so sprites never share a
        /// texture as sprites cut from one Unity texture do.
        /// </summary>
        public Texture2D texture { get { return _texture ?? (_texture = new Texture2D((int)rect.width, (int)rect.height) { name = name }); } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal Texture() { }
        public int width { get; internal set; } = 100;
        public int height { get; internal set; } = 100;
    }

    public class Texture2D : Texture
    {
        Color32[] _pixels;
        TextureFormat _format = TextureFormat.RGBA32;
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// The mipChain argument is ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { _format = textureFormat; }
        Color32[] Pixels { get { return _pixels ?? (_pixels = new Color32[width * height]); } }
        /// <summary>Nothing is drawn, so what is read back is opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var px = Pixels;
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + (int)source.height, height); y++)
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + (int)source.width, width); x++) px[y * width + x] = new Color32(0, 0, 0, 255);
        }
        public void Apply() { }
        /// <summary>A real PNG of the pixels: RGB for RGB24, else RGBA.</summary>
        public byte[] EncodeToPNG()
        {
            bool alpha = _format != TextureFormat.RGB24;
            int bpp = alpha ? 4 : 3;
            var raw = new byte[(width * bpp + 1) * height];
            var px = Pixels;
            for (int y = 0, o = 0; y < height; y++)
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    var c = px[(height - 1 - y) * width + x];
                    raw[o++] = c.r; raw[o++] = c.g; raw[o++] = c.b;
                    if (alpha) raw[o++] = c.a;
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            Big(ihdr, 0, (uint)width); Big(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Big(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[12 + data.Length];
            Big(b, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            Array.Copy(data, 0, b, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            Big(b, 8 + data.Length, ~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    /// <summary>Keeps each property set on it; a copy (new Material(m) or Instantiate) gets its own values.</summary>
    public class Material : Object
    {
        Dictionary<string, object> _values;
        Material _valuesOwner;
        internal Material() { }
        internal Material(string name) { this.name = name; }
        /// <summary>A copy of the source; with no source (its art is missing) a blank material.</summary>
        public Material(Material source) { if (source != null) { name = source.name; _values = source._values; } }
        Dictionary<string, object> Values
        {
            get
            {
                if (!ReferenceEquals(_valuesOwner, this))
                {
                    _values = _values == null ? new Dictionary<string, object>() : new Dictionary<string, object>(_values);
                    _valuesOwner = this;
                }
                return _values;
            }
        }
        /// <summary>
        /// True only for names set on this material or its source, unlike Unity, where HasProperty
        /// is true for any property its shader declares, set or not.
        /// </summary>
        public bool HasProperty(string name) { return Values.ContainsKey(name); }
        public void SetFloat(string name, float value) { Values[name] = value; }
        public float GetFloat(string name) { return Values.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetColor(string name, Color value) { Values[name] = value; }
        public Color GetColor(string name) { return Values.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class SpriteRenderer : Renderer
    {
        Vector2? _size;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>The drawn size in units: the sprite's own until set.</summary>
        public Vector2 size { get { return _size ?? (sprite != null ? (Vector2)sprite.bounds.size : Vector2.zero); } set { _size = value; } }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public TextAnchor textAnchor;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
    }

    /// <summary>Text measuring without a font: wide (CJK) characters take the font size, others half of it; lines are 1.15 times it.</summary>
    public sealed class TextGenerator
    {
        internal static float Advance(char c, int fontSize) { return c >= 0x2E80 && c <= 0xFFEF ? fontSize : fontSize * 0.5f; }
        internal static float LineHeight(int fontSize, float lineSpacing) { return fontSize * 1.15f * lineSpacing; }

        public float GetPreferredWidth(string str, TextGenerationSettings settings) { return Measure(str, settings).x; }
        public float GetPreferredHeight(string str, TextGenerationSettings settings) { return Measure(str, settings).y; }

        // In pixels (units times scaleFactor); lines wrap at the extents' width when wrapping is on and a width is given.
        static Vector2 Measure(string str, TextGenerationSettings s)
        {
            str = str ?? "";
            if (s.richText) str = System.Text.RegularExpressions.Regex.Replace(str, "</?(b|i|size|color|material|quad)(=[^>]*)?>", "");
            float scale = s.scaleFactor > 0f ? s.scaleFactor : 1f, wrap = s.horizontalOverflow == HorizontalWrapMode.Wrap ? s.generationExtents.x : 0f;
            float widest = 0f, x = 0f;
            int lines = 1;
            foreach (var c in str)
            {
                if (c == '\n') { lines++; x = 0f; continue; }
                float w = Advance(c, s.fontSize);
                // Wraps before whichever character would pass the width, not at word breaks as
                // Unity does, so line counts and widths can differ from a real font's.
                if (wrap > 0f && x > 0f && x + w > wrap) { lines++; x = 0f; }
                x += w;
                widest = Math.Max(widest, x);
            }
            return new Vector2(widest * scale, lines * LineHeight(s.fontSize, s.lineSpacing) * scale);
        }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>No art ships: each sprite asked for is a blank one of that name, the same object on each ask.</summary>
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
        public Sprite GetSprite(string name)
        {
            // The same blank sprite comes back for a name on every call, and an unknown name still
            // gives one, unlike Unity, where GetSprite returns a new copy each call and null for a
            // name the atlas lacks.
            if (!_sprites.TryGetValue(name, out var s)) _sprites[name] = s = (Sprite)SceneRule.Blank(typeof(Sprite), name);
            return s;
        }
    }
}
