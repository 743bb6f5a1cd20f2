using Newtonsoft.Json;
using PhysType;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Defines the terrain of a track (roughly).  This is a Scriptable Object and
/// therefore shared.
/// </summary>
[CreateAssetMenu(fileName = "TrackPhysics.asset", menuName = "DORNEMEX/Physics/TrackPhysics")]
public class TrackPhysicsAsset : ScriptableObject
{
    [Serializable]
    public class TrackSpline
    {
        /// <summary>
        /// JsonIgnore only keeps these out of JSON; Unity still serializes the public fields.
        /// </summary>
        [JsonIgnore]
        public AnimationCurve   latitude;       //--used by runtime

        public TerrainProperties prop = TerrainProperties.Default ();

        [JsonIgnore]
        public bool show_spline = true;

        [JsonIgnore]
        public Color  color = Color.white;
    }

    [Serializable]
    public class TerrainNoise
    {
        /// <summary>
        /// Units are mixed: stride in feet, height in inches.
        /// </summary>
        public float bump_length_feet;         // Stride of sine wave
        public float bump_height_inches;        // Height of sine wave
    }

    /// <summary>
    /// Public fields are serialized with the asset, and the asset is shared, so runtime changes
    /// reach every user.
    /// </summary>
    public float                        grip_factor;
    public TerrainProperties            grass = TerrainProperties.Default ();
    public TerrainProperties            dirt = TerrainProperties.Default ();

    public List<TrackSpline>            racetrack_terrain;
    public List<TerrainNoise>           noise;
}
