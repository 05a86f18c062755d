/*
 * A UnityEvent with a string and a bool, made concrete so Unity can serialize it.
 */
using System;
using UnityEngine.Events;

namespace Welridor
{
    [Serializable]
    public class StringBoolUnityEvent : UnityEvent<string, bool> { }
}
