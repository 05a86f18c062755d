// Stand-in for Unity's textures: Texture2D with real pixels (ImageSharp for PNG/JPG), RenderTexture, Sprite, WebCamTexture (the camera device).
using System;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.PixelFormats;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }
    }

    // Pixels are stored row by row from the bottom-left corner, as Unity does; image files are top-down.
    public class Texture2D : Texture
    {
        int m_Width, m_Height;
        Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            format = textureFormat;
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }
        public override int width => m_Width;
        public override int height => m_Height;

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy.m_Pixels = (Color32[])m_Pixels.Clone();
            return copy;
        }

        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = Fit(color);
        }

        public Color[] GetPixels() => m_Pixels.Select(p => (Color)p).ToArray();
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException($"SetPixels: {colors.Length} colors for a {m_Width}x{m_Height} texture");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = Fit(colors[i]);
        }

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException($"SetPixels32: {colors.Length} colors for a {m_Width}x{m_Height} texture");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = Fit(colors[i]);
        }

        Color32 Fit(Color32 c) { if (format == TextureFormat.RGB24) c.a = 255; return c; }

        // Pixels live on the CPU side only, so there is nothing to upload.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// Pixels stay readable after makeNoLongerReadable. In Unity, reading pixels from a texture
        /// released this way throws.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // Copies from the active RenderTexture (what the last camera rendered into it) at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    // With no active RenderTexture, each pixel becomes opaque black, whereas Unity
                    // reads from the screen.
                    m_Pixels[dy * m_Width + dx] = Fit(rt != null ? rt.Pixel(sx, sy) : new Color32(0, 0, 0, 255));
                }
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            try
            {
                using var image = Image.Load<Rgba32>(data, out var imageFormat);
                m_Width = image.Width;
                m_Height = image.Height;
                format = imageFormat.Name == "JPEG" ? TextureFormat.RGB24 : TextureFormat.RGBA32;
                m_Pixels = new Color32[m_Width * m_Height];
                for (int y = 0; y < m_Height; y++)
                    for (int x = 0; x < m_Width; x++)
                    {
                        var p = image[x, m_Height - 1 - y];
                        m_Pixels[y * m_Width + x] = new Color32(p.R, p.G, p.B, p.A);
                    }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        Image<Rgba32> ToImage()
        {
            var image = new Image<Rgba32>(m_Width, m_Height);
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var c = m_Pixels[y * m_Width + x];
                    image[x, m_Height - 1 - y] = new Rgba32(c.r, c.g, c.b, c.a);
                }
            return image;
        }

        public byte[] EncodeToPNG()
        {
            using var image = ToImage();
            using var ms = new MemoryStream();
            image.SaveAsPng(ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            using var image = ToImage();
            using var ms = new MemoryStream();
            image.SaveAsJpeg(ms, new JpegEncoder { Quality = Mathf.Clamp(quality, 1, 100) });
            return ms.ToArray();
        }

        internal static Texture2D FromFile(string path)
        {
            var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
            return tex.LoadImage(File.ReadAllBytes(path)) ? tex : null;
        }
    }

    // Cameras render nothing here but their clear colour, which Camera.Render writes into its target.
    public class RenderTexture : Texture
    {
        readonly int m_Width, m_Height;
        Color32[] m_Pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public override int width => m_Width;
        public override int height => m_Height;
        public int depth { get; set; }
        public static RenderTexture active { get; set; }

        internal void Fill(Color color)
        {
            m_Pixels = new Color32[width * height];
            Array.Fill(m_Pixels, (Color32)color);
        }

        internal Color32 Pixel(int x, int y) =>
            m_Pixels == null || x < 0 || y < 0 || x >= width || y >= height ? new Color32(0, 0, 0, 0) : m_Pixels[y * width + x];
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // The camera device: both cameras show the image file Devices.CameraImage (a blank 640x480 frame when there is none).
    public sealed class WebCamTexture : Texture
    {
        Texture2D m_Frame;

        public WebCamTexture() { deviceName = ""; }
        public WebCamTexture(string deviceName) { this.deviceName = deviceName; }

        /// <summary>
        /// Always the same two devices, whatever camera hardware exists. Unity lists the devices
        /// that are really present.
        /// </summary>
        public static WebCamDevice[] devices => new[]
        {
            new WebCamDevice { name = "Back Camera", isFrontFacing = false },
            new WebCamDevice { name = "Front Camera", isFrontFacing = true },
        };

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Gives the frame size even before Play, whereas Unity reports 16 until the camera
        /// delivers its first frame.
        /// </summary>
        public override int width => Frame.width;
        public override int height => Frame.height;

        Texture2D Frame => m_Frame ??= LoadFrame();

        static Texture2D LoadFrame()
        {
            var path = Devices.CameraImage;
            var frame = !string.IsNullOrEmpty(path) && File.Exists(path) ? Texture2D.FromFile(path) : null;
            if (frame == null)
            {
                frame = new Texture2D(640, 480);
                frame.SetPixels(Enumerable.Repeat(Color.black, 640 * 480).ToArray());
            }
            return frame;
        }

        public void Play()
        {
            m_Frame = LoadFrame();
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;

        public Color[] GetPixels() => Frame.GetPixels();
        public Color32[] GetPixels32() => Frame.GetPixels32();
    }
}
