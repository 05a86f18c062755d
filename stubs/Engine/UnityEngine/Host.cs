// Stand-in for Unity's player loop and Time: Host runs frames (Start, Update, coroutines, LateUpdate, end of frame, destroys, scene loads).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

namespace UnityEngine
{
    public static class Host
    {
        internal const float Step = 0.05f;
        internal static int s_Phase;
        internal static bool s_InFrame;

        public static void Frame()
        {
            if (s_InFrame) throw new InvalidOperationException("Host.Frame was called from inside a frame.");
            s_InFrame = true;
            try
            {
                WebRequests.WaitForAny((int)(Step * 1000));
                Time.Advance();
                XRSettings.ApplyPending();
                WebRequests.Promote();

                s_Phase++;
                for (int pass = 0; pass < 10 && RunStarts(); pass++) { }

                s_Phase++;
                foreach (var mb in MonoBehaviour.s_All.ToArray())
                    if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) Messages.Call(mb, mb.Messages.Update);

                s_Phase++;
                Coroutine.RunPass(false);

                s_Phase++;
                foreach (var mb in MonoBehaviour.s_All.ToArray())
                    if (mb.m_Live && mb.m_Started && !mb.m_Destroyed) Messages.Call(mb, mb.Messages.LateUpdate);

                s_Phase++;
                Coroutine.RunPass(true);

                Lifecycle.ProcessDestroyQueue();
                SceneManager.ProcessPending();
                Input.EndFrame();
            }
            finally { s_InFrame = false; }
        }

        static bool RunStarts()
        {
            bool any = false;
            foreach (var mb in MonoBehaviour.s_All.ToArray())
            {
                if (!mb.m_Live || mb.m_Started || mb.m_Destroyed) continue;
                any = true;
                mb.m_Started = true;
                if (Messages.Call(mb, mb.Messages.Start) is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
            return any;
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / Step - 1e-4));
            for (int i = 0; i < frames; i++) Frame();
        }

        // Runs frames until nothing waits on the network or a scene operation for a few frames in a row.
        public static bool RunUntilIdle(float maxSeconds = 30f)
        {
            double end = Time.s_Time + maxSeconds;
            int quiet = 0;
            while (Time.s_Time < end)
            {
                Frame();
                if (IsIdle()) { if (++quiet >= 10) return true; }
                else quiet = 0;
            }
            return false;
        }

        static bool IsIdle() => WebRequests.Count == 0 && SceneManager.PendingCount == 0 && !Coroutine.s_All.Any(c => c.WaitsOnRequest);

        // The application gains or loses focus: OnApplicationFocus(bool) on every running behaviour.
        public static void Focus(bool hasFocus)
        {
            foreach (var mb in MonoBehaviour.s_All.ToArray())
                if (mb.m_Live && !mb.m_Destroyed) Messages.Call(mb, mb.Messages.OnApplicationFocus, hasFocus);
        }

        public static void Reset()
        {
            WebRequests.Reset();
            foreach (var go in GameObject.s_All.ToArray())
                if (!go.m_Destroyed && go.transform.parent is null) Lifecycle.DestroyNow(go);
            GameObject.s_All.Clear();
            MonoBehaviour.s_All.Clear();
            Coroutine.s_All.Clear();
            Lifecycle.Clear();
            SceneManager.ResetState();
            Resources.ResetState();
            Time.ResetState();
            Input.ResetState();
            XRSettings.ResetState();
            RenderTexture.active = null;
            Application.OpenedUrls.Clear();
            Debug.Logged.Clear();
            s_Phase = 0;
        }
    }

    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        /// <summary>
        /// Every frame lasts exactly Host.Step, 0.05 seconds of simulated time, so deltaTime and
        /// unscaledDeltaTime are fixed values here, while Unity measures each frame's real length.
        /// </summary>
        public static float deltaTime => Host.Step * s_TimeScale;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => Host.Step;
        /// <summary>
        /// This is simulated unscaled time that moves only when Host.Frame runs, not wall-clock
        /// time as in Unity, so code that waits in a loop without running frames never sees it
        /// change.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            s_Time += Host.Step * s_TimeScale;
            s_Unscaled += Host.Step;
        }

        internal static void ResetState() { s_Time = 0; s_Unscaled = 0; s_TimeScale = 1f; frameCount = 0; }
    }

    // Enabling, disabling and destroying, with the messages Unity sends on each change.
    internal static class Lifecycle
    {
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();

        internal static void Refresh(Behaviour b, bool running)
        {
            if (b.m_Destroyed) return;
            var mb = b as MonoBehaviour;
            if (running && mb != null && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, mb.Messages.Awake);
                if (b.m_Destroyed) return;
                running = b.m_GameObject.IsRunning;
            }
            bool live = running && b.enabled;
            if (live == b.m_Live) return;
            b.m_Live = live;
            if (live && b is AudioSource source) source.PlayOnAwake();
            if (mb == null) return;
            if (live) Messages.Call(mb, mb.Messages.OnEnable);
            else
            {
                Messages.Call(mb, mb.Messages.OnDisable);
                if (!mb.m_GameObject.IsRunning) Coroutine.StopAll(mb);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is Behaviour b) Refresh(b, go.IsRunning);
            foreach (Transform child in go.transform) RefreshTree(child.gameObject);
        }

        internal static void QueueDestroy(Object obj, double time) => s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, time));

        internal static void ProcessDestroyQueue()
        {
            var due = s_DestroyQueue.Where(e => e.Value <= Time.s_Time + 1e-4).ToList();
            s_DestroyQueue.RemoveAll(e => e.Value <= Time.s_Time + 1e-4);
            foreach (var e in due) if (!e.Key.m_Destroyed) DestroyNow(e.Key);
        }

        internal static void Clear() => s_DestroyQueue.Clear();

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not allowed."); break;
                case Component c:
                    if (c is Behaviour b && b.m_Live) { b.m_Live = false; if (b is MonoBehaviour m) Messages.Call(m, m.Messages.OnDisable); }
                    if (c is MonoBehaviour mb && mb.m_Awoken) Messages.Call(mb, mb.Messages.OnDestroy);
                    Retire(c);
                    c.m_GameObject?.m_Components.Remove(c);
                    break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is Behaviour b && b.m_Live && !b.m_Destroyed)
                    {
                        b.m_Live = false;
                        if (b is MonoBehaviour m) Messages.Call(m, m.Messages.OnDisable);
                    }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Messages.Call(mb, mb.Messages.OnDestroy);
            go.transform.DetachFromParent();
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) Retire(c);
                g.m_Destroyed = true;
                GameObject.s_All.Remove(g);
            }
        }

        static void Retire(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb) { Coroutine.StopAll(mb); MonoBehaviour.s_All.Remove(mb); }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.m_Children.ToArray()) Collect(child.gameObject, all);
        }
    }
}
