// Stand-in for Unity's rendering, animation and audio components: they keep the state set on them and draw or play nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            // An unknown name creates and caches a new shader here, so Find never returns null,
            // unlike Unity, which returns null for a shader it cannot find.
            if (!s_Shaders.TryGetValue(name, out var shader)) s_Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        [NonSerialized] internal Renderer m_Owner;
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public string[] shaderKeywords { get => m_Keywords.ToArray(); set => m_Keywords = new HashSet<string>(value ?? new string[0]); }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out var c) ? c : Color.clear;
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var t) ? t : null;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var f) ? f : 0f;
        public void SetInt(string name, int value) => m_Floats[name] = value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTextureScale(string name, Vector2 value) => m_Scales[name] = value;
        public Vector2 GetTextureScale(string name) => m_Scales.TryGetValue(name, out var v) ? v : Vector2.one;
        public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        /// <summary>
        /// Only colours, textures and floats set on this material count, with _Color present from
        /// construction, unlike Unity, which asks whether the shader declares the property.
        /// </summary>
        public bool HasProperty(string name) => m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name) || m_Floats.ContainsKey(name);
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Colors = new Dictionary<string, Color>(mat.m_Colors);
            m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
            m_Floats = new Dictionary<string, float>(mat.m_Floats);
            m_Scales = new Dictionary<string, Vector2>(mat.m_Scales);
            m_Offsets = new Dictionary<string, Vector2>(mat.m_Offsets);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
            renderQueue = mat.renderQueue;
        }

        internal override Object CloneAsset() => new Material(this);
    }

    // material/materials hand out this renderer's own copies (made on first access, named "<name> (Instance)").
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }

        public Material material { get => Own(0); set => sharedMaterial = value; }
        public Material[] materials
        {
            get { for (int i = 0; i < m_Materials.Length; i++) Own(i); return (Material[])m_Materials.Clone(); }
            set => sharedMaterials = value;
        }

        Material Own(int index)
        {
            if (index >= m_Materials.Length) return null;
            var m = m_Materials[index];
            if (Object.IsNull(m) || ReferenceEquals(m.m_Owner, this)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            copy.m_Owner = this;
            return m_Materials[index] = copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] Transform[] m_Bones = new Transform[0];
        [SerializeField] Mesh m_SharedMesh;
        [SerializeField] Transform m_RootBone;
        [SerializeField] bool m_UpdateWhenOffscreen;

        public Transform[] bones { get => (Transform[])m_Bones.Clone(); set => m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }
        public Transform rootBone { get => m_RootBone; set => m_RootBone = value; }
        public bool updateWhenOffscreen { get => m_UpdateWhenOffscreen; set => m_UpdateWhenOffscreen = value; }
    }

    // mesh hands out this filter's own copy (made on first access, named "<name> Instance").
    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh mesh
        {
            get
            {
                if (Object.IsNull(m_Mesh) || ReferenceEquals(m_Mesh.m_Owner, this)) return m_Mesh;
                var copy = (Mesh)m_Mesh.CloneAsset();
                copy.name = m_Mesh.name + " Instance";
                copy.m_Owner = this;
                return m_Mesh = copy;
            }
            set => m_Mesh = value;
        }
    }

    public sealed class Mesh : Object
    {
        [NonSerialized] internal MeshFilter m_Owner;
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[] m_Triangles = new int[0];

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        /// <summary>
        /// Assigning triangles leaves bounds unchanged here, unlike Unity, which recalculates the
        /// bounding volume then; RecalculateBounds must be called to update it.
        /// </summary>
        public int[] triangles { get => (int[])m_Triangles.Clone(); set => m_Triangles = (int[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                var face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            m_Normals = n.Select(v => v.normalized).ToArray();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            var min = m_Vertices[0];
            var max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        internal override Object CloneAsset()
        {
            var copy = (Mesh)base.CloneAsset();
            copy.m_Owner = null;
            copy.m_Vertices = (Vector3[])m_Vertices.Clone();
            copy.m_Normals = (Vector3[])m_Normals.Clone();
            copy.m_Uv = (Vector2[])m_Uv.Clone();
            copy.m_Triangles = (int[])m_Triangles.Clone();
            return copy;
        }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_Near = 0.3f, m_Far = 1000f, m_Depth;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] Color m_Background = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] RenderTexture m_Target;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_Near; set => m_Near = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public Color backgroundColor { get => m_Background; set => m_Background = value; }
        public RenderTexture targetTexture { get => m_Target; set => m_Target = value; }
        public int pixelWidth => m_Target != null ? m_Target.width : Screen.width;
        public int pixelHeight => m_Target != null ? m_Target.height : Screen.height;
        public float aspect => pixelWidth / (float)pixelHeight;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // Nothing is drawn: the target is cleared to the background colour.
        public void Render() => m_Target?.Fill(m_Background);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float tan = Mathf.Sin(m_FieldOfView * Mathf.Deg2Rad / 2) / Mathf.Cos(m_FieldOfView * Mathf.Deg2Rad / 2);
            float nx = 2f * position.x / pixelWidth - 1f, ny = 2f * position.y / pixelHeight - 1f;
            var view = new Vector3(nx * tan * aspect * position.z, ny * tan * position.z, position.z);
            return transform.position + transform.rotation * view;
        }
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;
        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    // Built by the start: a controller named after its asset whose states are its clips' names.
    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() : this("") { }
        public RuntimeAnimatorController(string name, params AnimationClip[] clips) { this.name = name; animationClips = clips ?? new AnimationClip[0]; }
        public AnimationClip[] animationClips { get; private set; }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        internal AnimatorStateInfo(string name, float length) { m_Name = name; this.length = length; }
        public float length { get; }
        public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
    }

    // Records the state played and the parameters set; the state's length is that of the controller's clip of the same name.
    public sealed class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [NonSerialized] string m_State;
        [NonSerialized] readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { m_Controller = value; m_State = null; }
        }

        string State => m_State ?? m_Controller?.animationClips.FirstOrDefault()?.name;

        public void Play(string stateName) => m_State = stateName;
        /// <summary>
        /// The layer, and in the next overload normalizedTime, are ignored and only the state name
        /// is recorded, unlike Unity, which plays the state on that layer from that time.
        /// </summary>
        public void Play(string stateName, int layer) => m_State = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => m_State = stateName;
        /// <summary>
        /// No blend happens: the state switches at once, whereas Unity fades into it over the given
        /// fraction of its length.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => m_State = stateName;

        // The recorder's playback mode is never entered here, so there is nothing to stop.
        public void StopPlayback() { }

        public void SetBool(string name, bool value) => m_Bools[name] = value;
        public bool GetBool(string name) => m_Bools.TryGetValue(name, out var b) && b;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var f) ? f : 0f;

        /// <summary>
        /// layerIndex is ignored, so every layer reports the one recorded state, unlike Unity,
        /// where each layer has its own current state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var state = State;
            var clip = m_Controller?.animationClips.FirstOrDefault(c => c != null && c.name == state);
            return new AnimatorStateInfo(state, clip != null ? clip.length : 0f);
        }
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        /// <summary>
        /// stream is ignored, and the clip keeps only its sizes, with no sample data behind them.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    // Plays nothing audible: a clip "plays" for its length (for ever when looping).
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Mute, m_Loop, m_PlayOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] double m_StartTime;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isPlaying => m_Playing && m_Clip != null && (m_Loop || Time.s_Time - m_StartTime < m_Clip.length);
        public AudioClip LastOneShot { get; private set; }

        public void Play() { m_Playing = true; m_StartTime = Time.s_Time; }
        public void Stop() => m_Playing = false;
        public void PlayOneShot(AudioClip clip) => LastOneShot = clip;
        /// <summary>
        /// volumeScale is ignored; nothing is heard, and the call only records the clip in
        /// LastOneShot, a property Unity's AudioSource does not have.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => LastOneShot = clip;

        internal void PlayOnAwake() { if (m_PlayOnAwake && m_Clip != null && !m_Playing) Play(); }
    }
}
