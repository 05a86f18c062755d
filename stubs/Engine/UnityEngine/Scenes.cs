// Stand-in for Unity's SceneManagement: scenes are built by the code the start registers under each name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        public readonly string name;
        public readonly int buildIndex;
        public readonly int handle = ++s_NextHandle;
        public bool isLoaded;
        public bool isAsset;
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        public int handle => m_Data?.handle ?? 0;
        public bool isLoaded => m_Data != null && m_Data.isLoaded;
        public bool IsValid() => m_Data != null && !m_Data.isAsset;
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            var data = m_Data;
            if (data == null || data.isAsset) return new GameObject[0];
            return GameObject.s_All.Where(g => !g.m_Destroyed && g.transform.parent is null && g.m_Scene == data).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public bool Equals(Scene other) => m_Data == other.m_Data;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<string> s_Order = new List<string>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Func<bool>> s_Pending = new List<Func<bool>>();
        static SceneData s_Active, s_Building;

        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
        internal static readonly SceneData AssetScene = new SceneData("", -1) { isAsset = true };

        // Registers the code that builds a scene; its build index is the order of registration.
        public static void Register(string sceneName, Action builder)
        {
            if (!s_Builders.ContainsKey(sceneName)) s_Order.Add(sceneName);
            s_Builders[sceneName] = builder;
        }

        // Objects created while a builder runs belong to its scene; otherwise to the active scene.
        internal static SceneData CreationScene
        {
            get
            {
                if (s_Building != null) return s_Building;
                if (s_Active == null) { s_Active = new SceneData("", -1) { isLoaded = true }; s_Loaded.Add(s_Active); }
                return s_Active;
            }
        }

        internal static int PendingCount => s_Pending.Count;

        public static int sceneCount => s_Loaded.Count;
        /// <summary>
        /// Before any scene is loaded or any object is created, s_Active is null and this returns a
        /// scene with no data (IsValid false, buildIndex -1), whereas in Unity a scene is always
        /// active.
        /// </summary>
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index]);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);

        // Like Unity, a load asked for during a frame happens at the end of that frame; outside a frame it happens now.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Exists(sceneName)) return;
            if (Host.s_InFrame) { s_Pending.Add(() => { Load(sceneName, mode); return true; }); return; }
            ProcessPending();
            Load(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        /// <summary>
        /// The load waits in s_Pending until ProcessPending runs, even when called outside a frame,
        /// and once allowSceneActivation is true it happens in one step, unlike Unity, which loads
        /// in the background over several frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Exists(sceneName)) return null;
            var op = new AsyncOperation();
            s_Pending.Add(() =>
            {
                if (!op.allowSceneActivation) { op.SetProgress(0.9f); return false; }
                Load(sceneName, mode);
                op.Complete();
                return true;
            });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(new Scene(s_Loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex)));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var data = scene.m_Data;
            if (data == null || !data.isLoaded || data == DontDestroyScene) { Debug.LogError("Scene to unload is invalid"); return null; }
            if (s_Loaded.Count == 1)
            {
                Debug.LogError($"Unloading the last loaded scene {data.name}(build index: {data.buildIndex}), is not supported. Please use SceneManager.LoadScene()/EditorSceneManager.OpenScene() to switch to another scene.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(() => { Unload(data); op.Complete(); return true; });
            return op;
        }

        internal static void ProcessPending()
        {
            for (int guard = 0; guard < 100 && s_Pending.Count > 0; guard++)
            {
                var next = s_Pending[0];
                if (!next()) return;
                s_Pending.Remove(next);
            }
        }

        static string NameOf(int index) => index >= 0 && index < s_Order.Count ? s_Order[index] : "#" + index;

        static bool Exists(string sceneName)
        {
            if (s_Builders.ContainsKey(sceneName)) return true;
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var old in s_Loaded.ToArray()) Unload(old);
            var scene = new SceneData(sceneName, s_Order.IndexOf(sceneName)) { isLoaded = true };
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = scene;
            var previous = s_Building;
            s_Building = scene;
            try { s_Builders[sceneName](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = previous; }
        }

        static void Unload(SceneData scene)
        {
            foreach (var go in GameObject.s_All.ToArray())
                if (!go.m_Destroyed && go.transform.parent is null && go.m_Scene == scene) Lifecycle.DestroyNow(go);
            scene.isLoaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene) s_Active = s_Loaded.FirstOrDefault();
        }

        internal static void ResetState()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_Building = null;
        }
    }
}
