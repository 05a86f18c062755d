// Stand-in for the TriLib model loader: reads Wavefront OBJ text into GameObjects with meshes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace TriLib
{
    /// <summary>
    /// This stub reads only Wavefront OBJ text, unlike TriLib, which imports many model formats.
    /// </summary>
    public class AssetLoader : IDisposable
    {
        private class Part
        {
            public string name, material;
            public bool hasUv, hasNormals;
            public readonly List<Vector3> vertices = new List<Vector3>();
            public readonly List<Vector2> uv = new List<Vector2>();
            public readonly List<Vector3> normals = new List<Vector3>();
            public readonly List<int> triangles = new List<int>();
            public readonly Dictionary<(int, int, int), int> index = new Dictionary<(int, int, int), int>();
        }

        // The file being imported: its vertex data and the objects read so far.
        private readonly List<Vector3> m_Positions = new List<Vector3>();
        private readonly List<Vector2> m_Uvs = new List<Vector2>();
        private readonly List<Vector3> m_Normals = new List<Vector3>();
        private readonly List<Part> m_Parts = new List<Part>();

        // Returns a root object with a child (MeshFilter + MeshRenderer) per OBJ object/group, or null when the
        // data holds no faces. OBJ is right-handed: x is mirrored and the winding reversed for Unity.
        public GameObject LoadFromMemory(byte[] fileBytes, string filename)
        {
            if (fileBytes == null || fileBytes.Length == 0) return null;
            Clear();
            string objectName = "default", material = "default";
            Part part = null;
            foreach (var raw in Encoding.UTF8.GetString(fileBytes).Split('\n'))
            {
                var t = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length == 0) continue;
                switch (t[0])
                {
                    case "v": m_Positions.Add(new Vector3(-F(t, 1), F(t, 2), F(t, 3))); break;
                    case "vt": m_Uvs.Add(new Vector2(F(t, 1), F(t, 2))); break;
                    case "vn": m_Normals.Add(new Vector3(-F(t, 1), F(t, 2), F(t, 3))); break;
                    case "o":
                    case "g": objectName = t.Length > 1 ? string.Join(" ", t, 1, t.Length - 1) : "default"; part = null; break;
                    case "usemtl":
                        material = t.Length > 1 ? t[1] : "default";
                        if (part != null && part.triangles.Count > 0) part = null;
                        else if (part != null) part.material = material;
                        break;
                    case "f":
                        if (part == null) { part = new Part { name = objectName, material = material }; m_Parts.Add(part); }
                        var corners = new int[t.Length - 1];
                        for (int i = 1; i < t.Length; i++) corners[i - 1] = Corner(part, t[i]);
                        for (int i = 1; i + 1 < corners.Length; i++)
                        {
                            part.triangles.Add(corners[0]);
                            part.triangles.Add(corners[i + 1]);
                            part.triangles.Add(corners[i]);
                        }
                        break;
                }
            }
            m_Parts.RemoveAll(p => p.triangles.Count == 0);
            if (m_Parts.Count == 0) return null;

            var rootName = Path.GetFileNameWithoutExtension(filename ?? "");
            var root = new GameObject(rootName.Length > 0 ? rootName : "Model");
            foreach (var p in m_Parts)
            {
                var child = new GameObject(p.name);
                child.transform.SetParent(root.transform, false);
                var mesh = new Mesh { name = p.name };
                mesh.vertices = p.vertices.ToArray();
                if (p.hasUv) mesh.uv = p.uv.ToArray();
                if (p.hasNormals) mesh.normals = p.normals.ToArray();
                mesh.triangles = p.triangles.ToArray();
                child.AddComponent<MeshFilter>().mesh = mesh;
                // Each part gets a plain Standard material that carries only the usemtl name, and
                // MTL files and textures are never read; TriLib, by contrast, builds materials and
                // textures from the model's data.
                child.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { name = p.material };
            }
            return root;
        }

        public void Dispose()
        {
            Clear();
        }

        private void Clear()
        {
            m_Positions.Clear();
            m_Uvs.Clear();
            m_Normals.Clear();
            m_Parts.Clear();
        }

        private static float F(string[] t, int i)
        {
            return i < t.Length ? float.Parse(t[i], CultureInfo.InvariantCulture) : 0f;
        }

        // OBJ indices are 1-based; negative ones count back from the latest element.
        private static int Resolve(string s, int count)
        {
            if (string.IsNullOrEmpty(s)) return -1;
            int i = int.Parse(s, CultureInfo.InvariantCulture);
            return i < 0 ? count + i : i - 1;
        }

        // A face corner "v", "v/vt", "v//vn" or "v/vt/vn" becomes a vertex of the part (shared when repeated).
        private int Corner(Part part, string token)
        {
            var s = token.Split('/');
            int v = Resolve(s[0], m_Positions.Count);
            int vt = s.Length > 1 ? Resolve(s[1], m_Uvs.Count) : -1;
            int vn = s.Length > 2 ? Resolve(s[2], m_Normals.Count) : -1;
            if (part.index.TryGetValue((v, vt, vn), out int at)) return at;
            at = part.vertices.Count;
            part.index[(v, vt, vn)] = at;
            part.vertices.Add(m_Positions[v]);
            part.uv.Add(vt >= 0 ? m_Uvs[vt] : Vector2.zero);
            part.normals.Add(vn >= 0 ? m_Normals[vn] : Vector3.zero);
            part.hasUv |= vt >= 0;
            part.hasNormals |= vn >= 0;
            return at;
        }
    }
}

namespace TriLib.Samples
{
    // The sample window's event sink: records and prints each event it is handed.
    public class AssetLoaderWindow
    {
        public static AssetLoaderWindow Instance { get; } = new AssetLoaderWindow();

        public readonly List<string> HandledEvents = new List<string>();

        public void HandleEvent(string eventName)
        {
            HandledEvents.Add(eventName);
            Console.WriteLine("AssetLoaderWindow: " + eventName);
        }
    }
}
