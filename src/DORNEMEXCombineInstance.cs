/*
 * Plain record pairing an UnpackedMesh with a transform matrix.
 */
using UnityEngine;
using DORNEMEX;

public class DORNEMEXCombineInstance
{
    public UnpackedMesh mesh;
    public Matrix4x4 transform;
};
