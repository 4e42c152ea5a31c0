// Stand-in for UnityEngine's LayerMask (Unity can't be had here): only what the scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Layer names and masks as bits (bit n = layer n). Known layers: 0 "Default", 8 "Environment".</summary>
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "Environment", 8 }
        };

        /// <summary>The mask with a bit for each named layer; unknown names add nothing.</summary>
        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string name in layerNames)
            {
                if (Layers.TryGetValue(name, out int index))
                {
                    result |= 1 << index;
                }
            }
            return result;
        }
    }
}
