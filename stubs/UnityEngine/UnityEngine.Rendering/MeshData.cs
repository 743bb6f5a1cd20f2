// Stand-in for the engine's mesh buffer layout types: the vertex attribute layout, index format,
// sub-mesh ranges and update flags that Mesh keeps.
using System;

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16,
        UInt32
    }

    [Flags]
    public enum MeshUpdateFlags
    {
        DontValidateIndices = 1,
        DontResetBoneBounds = 2,
        DontNotifyMeshUsers = 4,
        DontRecalculateBounds = 8
    }

    public enum VertexAttribute
    {
        Position = 0,
        TexCoord0 = 4
    }

    public enum VertexAttributeFormat
    {
        Float32 = 0
    }

    public struct VertexAttributeDescriptor
    {
        public VertexAttributeDescriptor(VertexAttribute attribute, VertexAttributeFormat format, int dimension)
        {
            this.dimension = dimension;
        }

        public int dimension { get; set; }
    }

    public struct SubMeshDescriptor
    {
        public SubMeshDescriptor(int indexStart, int indexCount) : this()
        {
        }

        public int firstVertex { get; set; }
        public int vertexCount { get; set; }
    }
}
