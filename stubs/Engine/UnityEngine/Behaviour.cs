// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions: lifecycle messages found by reflection, coroutine stepping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> s_All = new List<MonoBehaviour>();

        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;

        internal Messages Messages => Messages.For(GetType());

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine only logs an error and returns null in this stub; Unity's
            // StartCoroutine throws a NullReferenceException instead.
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null."); return null; }
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Coroutine.s_All.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Finish();
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Coroutine.s_All.Where(c => c.m_Owner == this && c.m_Root == routine).ToArray()) co.Finish();
        }
        public void StopAllCoroutines() => Coroutine.StopAll(this);

        public static void print(object message) => Debug.Log(message);
    }

    // The lifecycle methods a MonoBehaviour type declares (any access level), looked up once per type.
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationFocus;

        public static Messages For(Type type)
        {
            if (s_Cache.TryGetValue(type, out var m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
                Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"), OnDisable = Find(type, "OnDisable"),
                OnDestroy = Find(type, "OnDestroy"), OnApplicationFocus = Find(type, "OnApplicationFocus", typeof(bool)),
            };
            s_Cache[type] = m;
            return m;
        }

        static MethodInfo Find(Type type, string name, params Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethod(name, flags, null, args, null);
                if (method != null) return method;
            }
            return null;
        }

        // Runs a message the way the engine does: an exception is logged and the loop goes on.
        public static object Call(MonoBehaviour target, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Seconds;
        float m_End = -1;
        public WaitForSecondsRealtime(float time) { m_Seconds = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_End < 0) m_End = Time.realtimeSinceStartup + m_Seconds;
                return Time.realtimeSinceStartup < m_End - 1e-4f;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        float m_Progress;

        public bool isDone => m_Done;
        public float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after the operation has completed is never called in this stub; Unity
        /// calls such a handler at once when the operation is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void SetProgress(float p) => m_Progress = p;

        internal void Complete()
        {
            if (m_Done) return;
            m_Done = true;
            m_Progress = 1f;
            try { completed?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // A running coroutine: a stack of enumerators (nested IEnumerators run inside their parent) and what it waits on.
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        int m_WaitFrame, m_WaitPhase;
        double m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Finish() => m_Done = true;

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_All) if (co.m_Owner == (object)owner) co.m_Done = true;
        }

        internal void Step()
        {
            while (!m_Done)
            {
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); m_Done = true; return; }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { m_Done = true; return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
                m_Wait = y;
                m_WaitFrame = Time.frameCount;
                m_WaitPhase = Host.s_Phase;
                if (y is WaitForSeconds w) m_WaitUntil = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        bool Ready(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame) return endOfFrame && m_WaitPhase < Host.s_Phase;
            if (endOfFrame || m_WaitFrame >= Time.frameCount) return false;
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.s_Time >= m_WaitUntil - 1e-4;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                case Coroutine co: return co.m_Done;
                default: return true;
            }
        }

        // True while it waits on a web request or an async operation that has not finished.
        internal bool WaitsOnRequest => !m_Done && (m_Wait is AsyncOperation op && !op.isDone || m_Wait is WWW www && !www.isDone);

        internal static void RunPass(bool endOfFrame)
        {
            foreach (var co in s_All.ToArray())
            {
                if (co.m_Done) continue;
                bool ready;
                try { ready = co.Ready(endOfFrame); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; continue; }
                if (ready) co.Step();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}
