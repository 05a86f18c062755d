/*
 * A UnityEvent with a string, made concrete so Unity can serialize it.
 */
using System;
using UnityEngine.Events;

namespace Welridor
{
    [Serializable]
    public class StringUnityEvent : UnityEvent<string> { }
}
