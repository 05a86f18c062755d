using System.Collections.Generic;

namespace Welridor
{
    /// <summary>
    /// Remembers the blips (named milestones) published so far; WaitForBlip waits on them.
    /// </summary>
    public static class BlipSystem
    {
        private static readonly HashSet<string> blips = new HashSet<string>();

        public static void Publish(string blip)
        {
            blips.Add(blip);
        }

        public static bool Contains(string blip)
        {
            return blips.Contains(blip);
        }
    }
}
