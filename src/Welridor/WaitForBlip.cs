/*
 * A coroutine wait that keeps yielding until BlipSystem.Contains reports the given blip, for
 * example "got-access-token".
 */
using UnityEngine;

namespace Welridor
{
    public class WaitForBlip : CustomYieldInstruction
    {
        string m_Blip;
        bool isBliped;

        public WaitForBlip(string blip)
        {
            m_Blip = blip;
        }

        public override bool keepWaiting     { get { return !BlipSystem.Contains(m_Blip); } }
    }
}
