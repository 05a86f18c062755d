/*
 * Routes named events between loosely coupled components: listeners that take one object argument
 * are grouped by event name and called in subscription order when that name is published. All
 * three operations go through the static Instance, so calling them on any EventDispatcher reaches
 * the same dictionary. Instance finds an existing dispatcher in the scene or creates one on first
 * access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Welridor
{
    public class EventDispatcher : MonoBehaviour
    {
        private Dictionary<string, List<Action<object>>> eventDictionary;

        private static EventDispatcher instance;

        public static EventDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<EventDispatcher>();
                }

                if (instance == null)
                {
                    // AddComponent runs Awake at once, so the new instance has its dictionary
                    // before it is returned.
                    instance = new GameObject("EventManager").AddComponent<EventDispatcher>();
                }

                return instance;
            }
        }

        void Awake()
        {
            if (eventDictionary == null)
            {
                eventDictionary = new Dictionary<string, List<Action<object>>>();
            }
        }

        public void Subscribe(string eventName, Action<object> listener)
        {
            Dictionary<string, List<Action<object>>> eventMap = Instance.eventDictionary;

            if (eventMap.ContainsKey(eventName))
            {
                // Duplicates are allowed, so a listener added twice is called twice per publish.
                eventMap[eventName].Add(listener);
            }
            else
            {
                eventMap.Add(eventName, new List<Action<object>> {
                    listener
                });
            }
        }

        public void Unsubscribe(string eventName, Action<object> listener)
        {
            Dictionary<string, List<Action<object>>> eventMap = Instance.eventDictionary;

            if (eventMap.ContainsKey(eventName))
            {
                // List.Remove drops only the first matching entry and ignores one that is absent;
                // an emptied list stays under its name.
                eventMap[eventName].Remove(listener);
            }
        }

        public void Publish(string eventName, object data = null)
        {
            // A linear scan over all keys. The listeners are called from a copy, so one may
            // subscribe or unsubscribe during Publish.
            foreach (var item in Instance.eventDictionary)
            {
                if (item.Key.Equals(eventName))
                {
                    foreach (Action<object> action in new List<Action<object>>(item.Value))
                    {
                        // A listener that throws stops the remaining listeners for this publish.
                        action(data);
                    }
                }
            }
        }

    }
}
