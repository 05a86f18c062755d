// Stand-in for the app's servers: the catalogue, and the images, bundles, head meshes and measurements they make.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace StandInServer
{
    /// <summary>
    /// catalogue.json, read once: what the servers offer.
    /// </summary>
    public class Catalogue
    {
        public Dictionary<string, List<string>> cloths;
        public Dictionary<string, string> defaultMaterials;
        public List<string> graphics;
        public List<string> patterns;
        public List<string> hair;
        public List<string> shoes;
        public List<string> handbags;
        public Dictionary<string, string> environment;
        public List<string> free;
        public Dictionary<string, int> prices;
        public List<string> referralCodes;
        public Dictionary<string, Dictionary<string, Dictionary<string, float>>> proportions;

        public static Catalogue Load()
        {
            return JsonConvert.DeserializeObject<Catalogue>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalogue.json")));
        }

        public bool IsCloth(string id)
        {
            return cloths.Values.Any(x => x.Contains(id));
        }

        /// <summary>
        /// The ids of an item kind as the routes name it: hair, shoes, handbags, environment; null for others.
        /// </summary>
        public List<string> Items(string kind)
        {
            switch (kind)
            {
                case "hair": return hair;
                case "shoes": return shoes;
                case "handbags": return handbags;
                case "environment": return environment.Keys.ToList();
                default: return null;
            }
        }

        /// <summary>
        /// The catalogue id an item request names: the id itself, or for shoes the id without its
        /// "_high" tail (the app cuts female shoe ids to four parts before loading them).
        /// </summary>
        public string ResolveItem(string kind, string id)
        {
            var ids = Items(kind);
            if (ids == null) return null;
            if (ids.Contains(id)) return id;
            return kind == "shoes" ? ids.FirstOrDefault(x => x.StartsWith(id + "_")) : null;
        }

        public string DefaultMaterial(string clothId)
        {
            return defaultMaterials.TryGetValue(clothId, out var m) ? m : "cotton";
        }

        /// <summary>
        /// The price parts of a created cloth: a graphic or pattern of the catalogue costs extra, and so
        /// does a material other than the cloth's own.
        /// </summary>
        public Dictionary<string, int> PriceMap(string clothId, string graphic, string pattern, string material)
        {
            return new Dictionary<string, int>
            {
                { "cloth", prices["cloth"] },
                { "graphic", graphics.Contains(graphic ?? "") ? prices["graphic"] : 0 },
                { "pattern", patterns.Contains(pattern ?? "") ? prices["pattern"] : 0 },
                { "material", material == null || material == DefaultMaterial(clothId) ? 0 : prices["material"] },
            };
        }
    }

    /// <summary>
    /// Pictures, bundles, meshes and measurements, each made from the id or the upload it answers.
    /// </summary>
    public static class Assets
    {
        public static Rgba32 ColorOf(string id)
        {
            var h = MD5.HashData(Encoding.UTF8.GetBytes(id));
            return new Rgba32(h[0], h[1], h[2], 255);
        }

        public static string Hex(Rgba32 c)
        {
            return c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        public static Rgba32 FromHex(string hex)
        {
            var v = int.Parse(hex.TrimStart('#').Substring(0, 6), NumberStyles.HexNumber);
            return new Rgba32((byte)(v >> 16), (byte)(v >> 8), (byte)v, 255);
        }

        public static Rgba32 Mix(Rgba32 a, Rgba32 b, float t)
        {
            return new Rgba32((byte)(a.R + (b.R - a.R) * t), (byte)(a.G + (b.G - a.G) * t), (byte)(a.B + (b.B - a.B) * t), 255);
        }

        public static byte[] Png(int w, int h, Func<int, int, Rgba32> pixel)
        {
            using (var img = new Image<Rgba32>(w, h))
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        img[x, y] = pixel(x, y);
                return Png(img);
            }
        }

        public static byte[] Png(Image<Rgba32> img)
        {
            using (var ms = new MemoryStream())
            {
                img.SaveAsPng(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// A catalogue icon: 8x8 in the id's colour.
        /// </summary>
        public static byte[] Icon(string id)
        {
            var c = ColorOf(id);
            return Png(8, 8, (x, y) => c);
        }

        /// <summary>
        /// The editable icon: the id's colour as an outline on white, to be filled in.
        /// </summary>
        public static byte[] EditableIcon(string id)
        {
            var c = ColorOf(id);
            return Png(8, 8, (x, y) => x == 0 || y == 0 || x == 7 || y == 7 ? c : new Rgba32(255, 255, 255, 255));
        }

        /// <summary>
        /// A pattern tile: stripes, checks or dots (by name) in the id's colour on white.
        /// </summary>
        public static byte[] Pattern(string id)
        {
            var c = ColorOf(id);
            var white = new Rgba32(255, 255, 255, 255);
            return Png(16, 16, (x, y) => PatternHit(id, x, y) ? c : white);
        }

        static bool PatternHit(string id, int x, int y)
        {
            if (id.Contains("check")) return (x / 4 + y / 4) % 2 == 0;
            if (id.Contains("dot")) return x % 4 == 1 && y % 4 == 1;
            return y % 4 < 2;
        }

        /// <summary>
        /// A graphic: a diamond in the id's colour on a clear ground.
        /// </summary>
        public static byte[] Graphic(string id)
        {
            var c = ColorOf(id);
            return Png(16, 16, (x, y) => Math.Abs(x - 7.5) + Math.Abs(y - 7.5) < 7 ? c : new Rgba32(0, 0, 0, 0));
        }

        /// <summary>
        /// The texture of a created cloth: its rgbValue darkened by darkness, with the pattern's
        /// stripes and the graphic's diamond of the request drawn on it.
        /// </summary>
        public static byte[] ClothTexture(JObject p, Catalogue cat)
        {
            var rgb = (string)p["rgbValue"];
            var baseColor = string.IsNullOrEmpty(rgb) ? new Rgba32(255, 255, 255, 255) : FromHex(rgb);
            baseColor = Mix(baseColor, new Rgba32(0, 0, 0, 255), (float?)p["darkness"] ?? 0f);
            var graphic = (string)p["graphicsName"] ?? "";
            var pattern = (string)p["patternName"] ?? "";
            bool hasGraphic = cat.graphics.Contains(graphic);
            bool hasPattern = cat.patterns.Contains(pattern);
            return Png(64, 64, (x, y) =>
            {
                if (hasGraphic && Math.Abs(x - 31.5) + Math.Abs(y - 31.5) < 12) return ColorOf(graphic);
                if (hasPattern && PatternHit(pattern, x / 2, y / 2)) return Mix(baseColor, ColorOf(pattern), 0.5f);
                return baseColor;
            });
        }

        public static Image<Rgba32> Load(byte[] bytes)
        {
            return Image.Load<Rgba32>(bytes);
        }

        public static byte[] Scaled(Image<Rgba32> img, int w, int h)
        {
            using (var copy = img.Clone(x => x.Resize(w, h)))
                return Png(copy);
        }

        /// <summary>
        /// The mean colour of the middle third of the picture (the face, for a selfie).
        /// </summary>
        public static Rgba32 MiddleColor(Image<Rgba32> img)
        {
            long r = 0, g = 0, b = 0, n = 0;
            for (int y = img.Height / 3; y < img.Height * 2 / 3; y++)
                for (int x = img.Width / 3; x < img.Width * 2 / 3; x++)
                {
                    var p = img[x, y];
                    r += p.R; g += p.G; b += p.B; n++;
                }
            if (n == 0) return img[0, 0];
            return new Rgba32((byte)(r / n), (byte)(g / n), (byte)(b / n), 255);
        }

        static Rgba32 Quantize(Rgba32 p)
        {
            return new Rgba32((byte)(p.R / 64 * 85), (byte)(p.G / 64 * 85), (byte)(p.B / 64 * 85), 255);
        }

        /// <summary>
        /// The most common colours of the picture, in four levels a channel, as RRGGBB.
        /// </summary>
        public static string[] ColorCodes(Image<Rgba32> img, int count)
        {
            using (var small = img.Clone(x => x.Resize(32, 32)))
            {
                var counts = new Dictionary<string, int>();
                for (int y = 0; y < 32; y++)
                    for (int x = 0; x < 32; x++)
                    {
                        var key = Hex(Quantize(small[x, y]));
                        counts[key] = counts.TryGetValue(key, out var n) ? n + 1 : 1;
                    }
                return counts.OrderByDescending(x => x.Value).Take(count).Select(x => x.Key).ToArray();
            }
        }

        /// <summary>
        /// A texture from the segment of the upload in that colour code: its pixels are kept, the
        /// rest is painted the code's colour.
        /// </summary>
        public static byte[] Segment(Image<Rgba32> img, string colorCode)
        {
            var c = FromHex(colorCode);
            using (var small = img.Clone(x => x.Resize(64, 64)))
                return Png(64, 64, (x, y) => Hex(Quantize(small[x, y])) == colorCode ? small[x, y] : c);
        }

        /// <summary>
        /// The garment kind a photo shows, by its shape: tall for one-pieces, upright for bottoms,
        /// otherwise tops.
        /// </summary>
        public static string KindOf(Image<Rgba32> img)
        {
            var r = img.Height / (float)img.Width;
            return r >= 1.6f ? "onepiece" : r >= 1.2f ? "bottoms" : "tops";
        }

        /// <summary>
        /// A head mesh: a box as wide as the selfie's aspect, its front face mapped to the whole
        /// texture.
        /// </summary>
        public static string HeadObj(Image<Rgba32> selfie)
        {
            float w = selfie.Width / (float)selfie.Height * 0.5f, h = 0.5f, d = w * 0.8f;
            var sb = new StringBuilder("# head from a " + selfie.Width + "x" + selfie.Height + " selfie\no head\n");
            foreach (var z in new[] { d, -d })
                foreach (var (x, y) in new[] { (-w, -h), (w, -h), (w, h), (-w, h) })
                    sb.AppendFormat(CultureInfo.InvariantCulture, "v {0:0.####} {1:0.####} {2:0.####}\n", x, y, z);
            sb.Append("vt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n");
            int[][] faces = { new[] { 1, 2, 3, 4 }, new[] { 6, 5, 8, 7 }, new[] { 5, 1, 4, 8 }, new[] { 2, 6, 7, 3 }, new[] { 4, 3, 7, 8 }, new[] { 5, 6, 2, 1 } };
            foreach (var f in faces)
            {
                sb.AppendFormat("f {0}/1 {1}/2 {2}/3\n", f[0], f[1], f[2]);
                sb.AppendFormat("f {0}/1 {1}/3 {2}/4\n", f[0], f[2], f[3]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Body proportions (fractions of height) from the photo: the catalogue's proportions for the
        /// gender, widened or narrowed as the photo is wider or narrower than 3:4.
        /// </summary>
        public static string Measure(Image<Rgba32> photo, Catalogue cat, string gender, string view)
        {
            var k = photo.Width / (float)photo.Height / 0.75f;
            var parts = cat.proportions[gender == "male" ? "male" : "female"][view];
            var o = new JObject();
            foreach (var part in parts)
                o[part.Key] = Math.Round(part.Value * k, 3);
            return o.ToString(Formatting.None);
        }

        /// <summary>
        /// A bundle in the engine stand-in's JSON format, holding what the app loads from it: the
        /// skinned prefab named by the id (cloth, hair, handbag), the two shoes "_left"/"_right", or
        /// the backdrop with its Sphere or Cube mesh. A handbag carries its HandbagInitializer, which
        /// gives its two material slots their settings: the body in the id's colour, a metal trim.
        /// </summary>
        public static byte[] Bundle(string kind, string id, Catalogue cat)
        {
            var assets = new JArray();
            if (kind == "shoes")
            {
                foreach (var side in new[] { "_left", "_right" })
                    assets.Add(Part(id + side, new[] { "MeshFilter", "MeshRenderer" }, id + side));
            }
            else if (kind == "environment")
            {
                assets.Add(Part(id, new[] { "MeshFilter", "MeshRenderer" }, cat.environment[id]));
            }
            else
            {
                var root = new JObject { ["name"] = id, ["type"] = "GameObject", ["components"] = new JArray() };
                var part = Part(id + "_mesh", new[] { "SkinnedMeshRenderer" }, id);
                if (kind == "handbags")
                {
                    part["materials"] = new JArray(id + "_body_mat", id + "_trim_mat");
                    root["components"] = new JArray("HandbagInitializer");
                    root["fields"] = new JObject { ["HandbagInitializer"] = new JObject { ["entries"] = new JArray(MaterialEntry(ColorOf(id), 0f, 0.4f), MaterialEntry(ColorOf(id + "_trim"), 1f, 0.8f)) } };
                }
                root["children"] = new JArray(part);
                assets.Add(root);
            }
            return Encoding.UTF8.GetBytes(new JObject { ["assets"] = assets }.ToString(Formatting.None));
        }

        // A HandbagInitializer.HandbagMaterialEntry (colour, metallic, smoothness, tiling).
        static JObject MaterialEntry(Rgba32 c, float metallic, float smoothness)
        {
            return new JObject
            {
                ["color"] = new JObject { ["r"] = c.R / 255f, ["g"] = c.G / 255f, ["b"] = c.B / 255f, ["a"] = 1f },
                ["mattalic"] = metallic,
                ["smoothness"] = smoothness,
                ["albedoTiling"] = new JObject { ["x"] = 1f, ["y"] = 1f },
            };
        }

        static JObject Part(string name, string[] components, string mesh)
        {
            return new JObject
            {
                ["name"] = name,
                ["type"] = "GameObject",
                ["components"] = new JArray(components),
                ["mesh"] = mesh,
                ["materials"] = new JArray(name + "_mat"),
            };
        }
    }
}
