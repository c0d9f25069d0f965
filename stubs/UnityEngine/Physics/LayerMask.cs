// Stand-in for the Unity engine (not Unity's code): LayerMask and the table of layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        static readonly string[] names = CreateNames();

        static string[] CreateNames()
        {
            var n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            return n;
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (names)
                for (int i = 0; i < names.Length; i++)
                    if (names[i] == layerName) return i;
            return -1;
        }

        // Host side: names a layer (0..31) as the project's Tags and Layers settings would; null or "" clears it.
        public static void SetLayerName(int layer, string layerName)
        {
            if (layer < 0 || layer >= names.Length) throw new ArgumentOutOfRangeException(nameof(layer));
            lock (names) names[layer] = string.IsNullOrEmpty(layerName) ? null : layerName;
        }
    }
}
