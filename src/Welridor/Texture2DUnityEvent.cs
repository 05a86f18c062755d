/*
 * A UnityEvent with a Texture2D, made concrete so Unity can serialize it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Welridor
{
    [Serializable]
    public class Texture2DUnityEvent : UnityEvent<Texture2D> { }
}
