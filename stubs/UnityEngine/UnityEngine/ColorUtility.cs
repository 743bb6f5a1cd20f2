// Stand-in for the engine's ColorUtility (colours as hex text) and LayerMask (layer names to numbers).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}";
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return $"{c.r:X2}{c.g:X2}{c.b:X2}{c.a:X2}";
        }
    }

    public struct LayerMask
    {
        // The engine's built-in layers; a project's own layer names get the free slots from 8 up
        // the first time they are asked for.
        static readonly List<string> s_layers = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            int index = s_layers.IndexOf(layerName);
            if (index >= 0)
                return index;
            if (s_layers.Count >= 32)
                return -1;
            s_layers.Add(layerName);
            return s_layers.Count - 1;
        }
    }
}
