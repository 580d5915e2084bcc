// Stand-in for the Unity 4 engine (UnityEngine): assets (text, textures, fonts, sounds) and the
// Resources folders of the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data = new byte[0];
        public TextAsset() { }
        internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color[width * height];
        }
        public TextureFormat format { get; private set; }

        /// <summary>Reads a PNG's or JPEG's size; the pixels themselves are the renderer's.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length;)
                {
                    if (data[i] != 0xFF) break;
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            else return false;
            // The pixel array is rebuilt empty at the new size, so GetPixel reads the default
            // colour; Unity decodes the image's pixels into the texture.
            pixels = new Color[width * height];
            return true;
        }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : Color.clear; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        /// <summary>
        /// Copies nothing, where Unity reads pixels from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Always an empty array, where Unity returns the texture encoded as PNG.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// A shader comes back for any name, where Unity returns null for one it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; }
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public int renderQueue { get; set; }
        public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
        public void SetColor(string property, Color c) { colors[property] = c; }
        /// <summary>
        /// Whatever property is named, only mainTexture is set; Unity sets the named property.
        /// </summary>
        public void SetTexture(string property, Texture t) { mainTexture = t; }
        /// <summary>
        /// The value is dropped; Unity stores it on the material.
        /// </summary>
        public void SetFloat(string property, float value) { }
    }

    public struct CharacterInfo
    {
        public int index;
        public float width;
        public int size;
        public FontStyle style;
        public Rect uv, vert;
        public bool flipped;
    }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    /// <summary>A dynamic font: every character is half as wide as the size asked for.</summary>
    public class Font : Object
    {
        public delegate void FontTextureRebuildCallback();
        public FontTextureRebuildCallback textureRebuildCallback;
        public Material material { get; set; }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            info = new CharacterInfo { index = ch, size = size, style = style, width = Math.Max(1, size) / 2f };
            info.vert = new Rect(0, 0, info.width, -size);
            return true;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>Plays nothing: logs the clip it was asked to play.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop, mute, playOnAwake;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; Engine.Write("[Audio] play " + (clip == null ? "(none)" : clip.name)); }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { Engine.Write("[Audio] play " + (c == null ? "(none)" : c.name)); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    /// <summary>Assets under every folder named Resources in the data folder.</summary>
    public static class Resources
    {
        static IEnumerable<string> Folders()
        {
            string root = Application.dataPath;
            if (!Directory.Exists(root)) return new string[0];
            return Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal);
        }

        static Object Make(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (typeof(Texture).IsAssignableFrom(type) || (type == typeof(Object) && (ext == ".png" || ext == ".jpg")))
            {
                if (ext != ".png" && ext != ".jpg" && ext != ".jpeg") return null;
                Texture2D t = new Texture2D(1, 1) { name = name };
                t.LoadImage(File.ReadAllBytes(file));
                return t;
            }
            if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(name, File.ReadAllBytes(file));
            // The clip has no data, so its length stays zero unless set.
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            foreach (string folder in Folders())
            {
                string full = Path.Combine(folder, path);
                string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
                if (!Directory.Exists(dir) || name.Length == 0) continue;
                foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                    if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta"))
                    {
                        Object o = Make(file, type);
                        if (o != null) return o;
                    }
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> found = new List<Object>();
            foreach (string folder in Folders())
            {
                string dir = Path.Combine(folder, path);
                if (!Directory.Exists(dir)) continue;
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (file.EndsWith(".meta")) continue;
                    Object o = Make(file, type);
                    if (o != null) found.Add(o);
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return (T[])LoadAll(path, typeof(T)); }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = Engine.AllObjects(type, true).ToList();
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
    }

    /// <summary>Reads file:// URLs; other addresses fail.</summary>
    public class WWW : IDisposable
    {
        /// <summary>
        /// The file is read in the constructor, so isDone is already true; Unity fetches in the
        /// background and can also read http addresses.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            try
            {
                Uri uri = new Uri(url);
                if (!uri.IsFile) throw new IOException("only file:// addresses can be read");
                bytes = File.ReadAllBytes(uri.LocalPath);
            }
            catch (Exception e) { error = e.Message; bytes = new byte[0]; }
            isDone = true;
        }
        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// Always 1, as reading ends in the constructor.
        /// </summary>
        public float progress { get { return 1f; } }
        public Texture2D texture { get { Texture2D t = new Texture2D(1, 1); t.LoadImage(bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D t) { t.LoadImage(bytes); }
        public void Dispose() { }
    }
}
