using UnityEngine;

namespace Welridor.Desires
{
    /// <summary>
    /// Marks the object that holds a sequence of onboarding steps (AppManager's FTUE sequence).
    /// </summary>
    public class BlipSequence : MonoBehaviour
    {
    }
}
