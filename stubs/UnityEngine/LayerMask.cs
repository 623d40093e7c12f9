// Stand-in for UnityEngine.LayerMask (Unity 4): a 32-bit layer mask, with Unity's built-in layer names.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] _layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water" };
        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            // Project-defined layer names give -1 here; Unity returns their layer numbers.
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_layerNames, layerName);
        }
    }
}
