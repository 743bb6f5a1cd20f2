/*
 * Editor-created assets, made from the DORNEMEX/PaintKit/PKSeriesMakeDef menu, that tie a series
 * and make name to chassis and manufacturer assets, an overlay sprite and the pinstripe and
 * pattern choices for it.
 */
using System;
using UnityEngine;

namespace DORNEMEX
{
    [Serializable]
    [CreateAssetMenu( fileName = "New PKSeriesMakeDef.asset",
                      menuName = "DORNEMEX/PaintKit/PKSeriesMakeDef")]
    public class PKSeriesMakeDef : ScriptableObject
    {
        public string               series;
        public string               make;
        public ChassisIdAsset       chassis;
        public ManufacturerIdAsset  manufacturer;
        public Sprite 				overlay_layer;
        public PinstripeInfo[]      pinstripes;
        public PatternInfo[]        patterns;
    }

    /// <summary>
    /// One pinstripe sprite, with a COLOR_CHANNEL and a PATTERNS_STYLE setting for each of its red,
    /// green and blue fields.
    /// </summary>
    [Serializable]
    public class PinstripeInfo
    {
        public int              idx_in_set;
        public string           name;
        public Sprite           image;
        public COLOR_CHANNEL        red;
        public PATTERNS_STYLE       red_pattern;
        public COLOR_CHANNEL        green;
        public PATTERNS_STYLE       green_pattern;
        public COLOR_CHANNEL        blue;
        public PATTERNS_STYLE       blue_pattern;
    }

    /// <summary>
    /// One pattern sprite, with a force_color flag set per entry.
    /// </summary>
    [Serializable]
    public class PatternInfo
    {
        public int      idx_in_set;
        public string   name;
        public bool     force_color;
        public Sprite   image;
    }
}
