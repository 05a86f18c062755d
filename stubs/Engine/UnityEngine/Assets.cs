// Stand-in for Unity's Resources, TextAsset and AssetBundle: resources are plain files (or objects the start registers), bundles are JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public byte[] bytes => (byte[])m_Bytes.Clone();
        public string text => new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd();
        public override string ToString() => text;
    }

    public static class Resources
    {
        /// <summary>
        /// Only these extensions become text assets here; Unity also imports files such as .html
        /// and .yaml as TextAsset.
        /// </summary>
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
        static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg" };
        static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // An object registered in memory (a prefab the start builds) comes before the files; a GameObject becomes an
        // asset: out of every scene, kept across scene loads, never updated itself.
        public static void Register(string path, Object obj)
        {
            if (obj is GameObject go)
            {
                var root = go.transform.root.gameObject;
                root.SetScene(SceneManager.AssetScene);
                Lifecycle.RefreshTree(root);
            }
            s_Registered[path] = obj;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_Registered.TryGetValue(path, out var registered) && !Object.IsNull(registered))
            {
                if (systemTypeInstance.IsInstanceOfType(registered)) return registered;
                if (registered is GameObject g && typeof(Component).IsAssignableFrom(systemTypeInstance)) return g.GetComponent(systemTypeInstance);
            }
            // The cache key includes the requested type, so loading one file as Object and again
            // as TextAsset builds two separate objects here, where Unity returns the one asset for
            // both calls.
            if (s_Loaded.TryGetValue((path, systemTypeInstance), out var cached) && !Object.IsNull(cached)) return cached;
            var loaded = LoadFile(path, systemTypeInstance);
            if (loaded != null) s_Loaded[(path, systemTypeInstance)] = loaded;
            return loaded;
        }

        static Object LoadFile(string path, Type type)
        {
            var basePath = Path.Combine(Folder, path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (var ext in s_TextExtensions)
                    if (File.Exists(basePath + ext)) return new TextAsset(File.ReadAllBytes(basePath + ext)) { name = Path.GetFileName(path) };
            bool wantsTexture = type.IsAssignableFrom(typeof(Texture2D)), wantsSprite = type == typeof(Sprite);
            if (wantsTexture || wantsSprite)
                foreach (var ext in s_ImageExtensions)
                {
                    if (!File.Exists(basePath + ext)) continue;
                    var tex = Texture2D.FromFile(basePath + ext);
                    if (tex == null) return null;
                    tex.name = Path.GetFileName(path);
                    // Any image file becomes a sprite here, covering the whole texture with a
                    // centred pivot; Unity returns a Sprite from Resources only when the image was
                    // imported as a sprite, and null otherwise.
                    return wantsTexture ? tex : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
            return null;
        }

        internal static void ResetState() { s_Registered.Clear(); s_Loaded.Clear(); }
    }

    // Bytes: UTF-8 JSON {"assets":[{"name","type","components","fields","mesh","materials","children","png","text"}]}.
    // A component is a UnityEngine type or an app script (full name); "fields" gives a script's serialized fields by its name.
    public class AssetBundle : Object
    {
        readonly List<JObject> m_Entries;
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        AssetBundle(List<JObject> entries) { m_Entries = entries; }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var root = JObject.Parse(Encoding.UTF8.GetString(binary));
                return new AssetBundle(((JArray)root["assets"]).Cast<JObject>().ToList());
            }
            catch (Exception)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        public string[] GetAllAssetNames() => m_Entries.Select(e => (string)e["name"]).ToArray();
        public bool Contains(string name) => m_Entries.Any(e => string.Equals((string)e["name"], name, StringComparison.OrdinalIgnoreCase));

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type)
        {
            var entry = m_Entries.FirstOrDefault(e => string.Equals((string)e["name"], name, StringComparison.OrdinalIgnoreCase));
            if (entry == null) return null;
            var asset = Get(entry);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public Object[] LoadAllAssets() => m_Entries.Select(Get).ToArray();
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets().OfType<T>().ToArray();

        // Assets already loaded stay usable unless unloadAllLoadedObjects is true.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var asset in m_Assets.Values) Object.DestroyImmediate(asset);
            m_Assets.Clear();
            m_Entries.Clear();
            m_Destroyed = true;
        }

        Object Get(JObject entry)
        {
            var name = (string)entry["name"];
            if (!m_Assets.TryGetValue(name, out var asset) || Object.IsNull(asset)) m_Assets[name] = asset = Build(entry, null);
            return asset;
        }

        static Object Build(JObject e, Transform parent)
        {
            var name = (string)e["name"] ?? "";
            switch ((string)e["type"] ?? "GameObject")
            {
                case "Texture2D":
                    var tex = new Texture2D(2, 2) { name = name };
                    var png = (string)e["png"];
                    if (png != null) tex.LoadImage(Convert.FromBase64String(png));
                    return tex;
                case "Material": return new Material(Shader.Find("Standard")) { name = name };
                case "Mesh": return new Mesh { name = name };
                case "TextAsset": return new TextAsset((string)e["text"] ?? "") { name = name };
            }
            var go = new GameObject(SceneManager.AssetScene, name);
            if (parent is not null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
            var materials = (e["materials"] as JArray)?.Select(m => new Material(Shader.Find("Standard")) { name = (string)m }).ToArray() ?? new Material[0];
            var meshName = (string)e["mesh"];
            var mesh = meshName != null ? new Mesh { name = meshName } : null;
            foreach (var componentName in (e["components"] as JArray)?.Select(c => (string)c) ?? Enumerable.Empty<string>())
            {
                var type = typeof(Object).Assembly.GetType("UnityEngine." + componentName)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(componentName)).FirstOrDefault(t => t != null && typeof(MonoBehaviour).IsAssignableFrom(t));
                if (type == null || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform)) { Debug.LogWarning("AssetBundle: unknown component " + componentName); continue; }
                var c = go.AttachRaw((Component)Activator.CreateInstance(type, true));
                if (c is Renderer r) r.sharedMaterials = materials;
                if (c is MeshFilter mf) mf.sharedMesh = mesh;
                if (c is SkinnedMeshRenderer smr) smr.sharedMesh = mesh;
                if (c is MonoBehaviour)
                {
                    Cloner.FillSerializedDefaults(c);
                    if (e["fields"]?[componentName] is JObject fields) JsonUtility.FromJsonOverwrite(fields.ToString(), c);
                }
            }
            foreach (var child in (e["children"] as JArray)?.Cast<JObject>() ?? Enumerable.Empty<JObject>()) Build(child, go.transform);
            return go;
        }
    }
}
