using System;
using System.Collections.Generic;
using UnityEngine;

namespace Welridor
{
    /// <summary>
    /// Runs actions queued from any thread on the main thread, in Update. Instance makes its own
    /// object on first use, so it can be used before Init.
    /// </summary>
    public class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher m_Instance;
        private readonly Queue<Action> queue = new Queue<Action>();

        public static MainThreadDispatcher Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    m_Instance = go.AddComponent<MainThreadDispatcher>();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Makes sure the dispatcher exists.
        /// </summary>
        public void Init()
        {
            m_Instance = this;
        }

        public void Enqueue(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
            }
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0) return;
                    action = queue.Dequeue();
                }
                action();
            }
        }
    }
}
