/*
 * Plain data for a named blend shape: a list of weighted frames, each holding per-vertex position,
 * normal and tangent deltas.
 */
using DORNEMEX;
using System.Collections.Generic;
using UnityEngine;

public class BlendShapeFrame
{
    public float weight;
    public List<Vector3> deltaPositions;
    public List<Vector3> deltaNormals;
    public List<Vector3> deltaTangents;
};

public class BlendShape
{
    public string name;
    public List<BlendShapeFrame> frames;
};
