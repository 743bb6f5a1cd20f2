// Stand-in for the engine's Mesh: keeps the vertex data, sub-mesh indices, bones and blend shapes
// the game gives it and gives them back; its bounds follow the vertices. Nothing is uploaded.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// Only Triangles is declared here; Unity's MeshTopology also has Quads, Lines, LineStrip and
    /// Points.
    /// </summary>
    public enum MeshTopology
    {
        Triangles = 0
    }

    public sealed class Mesh : Object
    {
        const int UvChannels = 8;

        class BlendShapeFrame
        {
            public float weight;
            public Vector3[] deltaVertices;
            public Vector3[] deltaNormals;
            public Vector3[] deltaTangents;
        }

        class BlendShape
        {
            public string name;
            public readonly List<BlendShapeFrame> frames = new List<BlendShapeFrame>();
        }

        List<Vector3> m_vertices = new List<Vector3>();
        List<Vector3> m_normals = new List<Vector3>();
        List<Vector4> m_tangents = new List<Vector4>();
        List<Color32> m_colors = new List<Color32>();
        List<Vector4>[] m_uvs = new List<Vector4>[UvChannels];
        List<int[]> m_subMeshes = new List<int[]> { new int[0] };
        SubMeshDescriptor[] m_subMeshRanges = new SubMeshDescriptor[1];
        List<BlendShape> m_blendShapes = new List<BlendShape>();
        Matrix4x4[] m_bindposes = new Matrix4x4[0];
        BoneWeight[] m_boneWeights = new BoneWeight[0];
        Bounds m_bounds;
        int m_bufferVertexCount;
        VertexAttributeDescriptor[] m_layout;
        byte[] m_vertexData;
        byte[] m_indexData;

        public Mesh()
        {
            for (int i = 0; i < UvChannels; i++)
                m_uvs[i] = new List<Vector4>();
        }

        public IndexFormat indexFormat { get; set; }

        /// <summary>
        /// Read-only in this stub, whereas Unity's Mesh.bounds also has a setter.
        /// </summary>
        public Bounds bounds => m_bounds;

        public int vertexCount => m_layout != null ? m_bufferVertexCount : m_vertices.Count;

        public int blendShapeCount => m_blendShapes.Count;

        public int subMeshCount
        {
            get { return m_subMeshes.Count; }
            set
            {
                int count = Math.Max(0, value);
                while (m_subMeshes.Count > count)
                    m_subMeshes.RemoveAt(m_subMeshes.Count - 1);
                while (m_subMeshes.Count < count)
                    m_subMeshes.Add(new int[0]);
                Array.Resize(ref m_subMeshRanges, count);
            }
        }

        public Vector3[] vertices
        {
            get { return m_vertices.ToArray(); }
            set { SetVertices(new List<Vector3>(value ?? new Vector3[0])); }
        }

        public Vector3[] normals
        {
            get { return m_normals.ToArray(); }
            // This setter keeps an array of any length, as do the tangents and colors32 setters
            // below; Unity requires these arrays to match the vertex count and logs an error
            // otherwise.
            set { m_normals = new List<Vector3>(value ?? new Vector3[0]); }
        }

        public Vector4[] tangents
        {
            get { return m_tangents.ToArray(); }
            set { m_tangents = new List<Vector4>(value ?? new Vector4[0]); }
        }

        public Color32[] colors32
        {
            get { return m_colors.ToArray(); }
            set { m_colors = new List<Color32>(value ?? new Color32[0]); }
        }

        public Vector2[] uv
        {
            get { return GetUv2D(0); }
            set { SetUv2D(0, value); }
        }

        public Vector2[] uv2
        {
            get { return GetUv2D(1); }
            set { SetUv2D(1, value); }
        }

        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] sub in m_subMeshes)
                    all.AddRange(sub);
                return all.ToArray();
            }
            set
            {
                subMeshCount = 1;
                m_subMeshes[0] = (int[])(value ?? new int[0]).Clone();
                RecalculateBounds();
            }
        }

        public Matrix4x4[] bindposes
        {
            get { return (Matrix4x4[])m_bindposes.Clone(); }
            set { m_bindposes = (Matrix4x4[])(value ?? new Matrix4x4[0]).Clone(); }
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])m_boneWeights.Clone(); }
            set { m_boneWeights = (BoneWeight[])(value ?? new BoneWeight[0]).Clone(); }
        }

        Vector2[] GetUv2D(int channel)
        {
            List<Vector4> src = m_uvs[channel];
            Vector2[] result = new Vector2[src.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = new Vector2(src[i].x, src[i].y);
            return result;
        }

        void SetUv2D(int channel, Vector2[] value)
        {
            List<Vector4> dst = m_uvs[channel];
            dst.Clear();
            if (value == null)
                return;
            foreach (Vector2 v in value)
                dst.Add(new Vector4(v.x, v.y, 0f, 0f));
        }

        void RecalculateBounds()
        {
            if (m_vertices.Count == 0)
            {
                m_bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = m_vertices[0];
            Vector3 max = m_vertices[0];
            foreach (Vector3 v in m_vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void Clear()
        {
            m_vertices.Clear();
            m_normals.Clear();
            m_tangents.Clear();
            m_colors.Clear();
            foreach (List<Vector4> uvs in m_uvs)
                uvs.Clear();
            m_subMeshes = new List<int[]> { new int[0] };
            m_subMeshRanges = new SubMeshDescriptor[1];
            m_boneWeights = new BoneWeight[0];
            m_blendShapes.Clear();
            m_layout = null;
            m_vertexData = null;
            m_indexData = null;
            RecalculateBounds();
        }

        // A hint for the device; nothing is uploaded here.
        public void MarkDynamic()
        {
        }

        /// <summary>
        /// The upload and the argument are both ignored. In Unity, passing true frees the CPU-side
        /// copy so the mesh can no longer be read, while here every getter keeps working.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }

        public void SetVertices(List<Vector3> inVertices)
        {
            m_vertices = new List<Vector3>(inVertices);
            RecalculateBounds();
        }

        public void SetNormals(List<Vector3> inNormals) => m_normals = new List<Vector3>(inNormals);
        public void SetTangents(List<Vector4> inTangents) => m_tangents = new List<Vector4>(inTangents);
        public void SetColors(List<Color32> inColors) => m_colors = new List<Color32>(inColors);
        public void SetUVs(int channel, List<Vector4> uvs) => m_uvs[channel] = new List<Vector4>(uvs);

        public void GetVertices(List<Vector3> vertices) => CopyTo(m_vertices, vertices);
        public void GetNormals(List<Vector3> normals) => CopyTo(m_normals, normals);
        public void GetTangents(List<Vector4> tangents) => CopyTo(m_tangents, tangents);
        public void GetColors(List<Color32> colors) => CopyTo(m_colors, colors);
        public void GetUVs(int channel, List<Vector4> uvs) => CopyTo(m_uvs[channel], uvs);
        public void GetBoneWeights(List<BoneWeight> weights) => CopyTo(m_boneWeights, weights);

        static void CopyTo<T>(IEnumerable<T> src, List<T> dst)
        {
            dst.Clear();
            dst.AddRange(src);
        }

        /// <summary>
        /// The topology is ignored, and the indices are not checked against the vertex count as
        /// Unity checks them.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            if (submesh < 0 || submesh >= m_subMeshes.Count)
                throw new IndexOutOfRangeException($"Specified sub mesh ({submesh}) is out of range. Must be greater or equal to 0 and less than subMeshCount ({m_subMeshes.Count}).");
            m_subMeshes[submesh] = (int[])indices.Clone();
            RecalculateBounds();
        }

        public void GetIndices(List<int> indices, int submesh)
        {
            if (submesh < 0 || submesh >= m_subMeshes.Count)
                throw new IndexOutOfRangeException($"Specified sub mesh ({submesh}) is out of range. Must be greater or equal to 0 and less than subMeshCount ({m_subMeshes.Count}).");
            CopyTo(m_subMeshes[submesh], indices);
        }

        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            BlendShape shape = m_blendShapes.Find(s => s.name == shapeName);
            if (shape == null)
            {
                shape = new BlendShape { name = shapeName };
                m_blendShapes.Add(shape);
            }
            shape.frames.Add(new BlendShapeFrame
            {
                weight = frameWeight,
                deltaVertices = (Vector3[])deltaVertices?.Clone(),
                deltaNormals = (Vector3[])deltaNormals?.Clone(),
                deltaTangents = (Vector3[])deltaTangents?.Clone()
            });
        }

        public string GetBlendShapeName(int shapeIndex) => m_blendShapes[shapeIndex].name;
        public int GetBlendShapeFrameCount(int shapeIndex) => m_blendShapes[shapeIndex].frames.Count;
        public float GetBlendShapeFrameWeight(int shapeIndex, int frameIndex) => m_blendShapes[shapeIndex].frames[frameIndex].weight;

        public void GetBlendShapeFrameVertices(int shapeIndex, int frameIndex, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            BlendShapeFrame frame = m_blendShapes[shapeIndex].frames[frameIndex];
            CopyDeltas(frame.deltaVertices, deltaVertices);
            CopyDeltas(frame.deltaNormals, deltaNormals);
            CopyDeltas(frame.deltaTangents, deltaTangents);
        }

        static void CopyDeltas(Vector3[] src, Vector3[] dst)
        {
            if (dst == null)
                return;
            if (src == null)
                Array.Clear(dst, 0, dst.Length);
            else
                Array.Copy(src, dst, Math.Min(src.Length, dst.Length));
        }

        /// <summary>
        /// Each attribute is counted as 4 bytes per dimension whatever its format, and its stream
        /// is ignored. The bytes written later are never read back through vertices, normals or the
        /// other getters, unlike in Unity.
        /// </summary>
        public void SetVertexBufferParams(int vertexCount, params VertexAttributeDescriptor[] attributes)
        {
            int stride = 0;
            foreach (VertexAttributeDescriptor a in attributes)
                stride += 4 * a.dimension;
            m_layout = (VertexAttributeDescriptor[])attributes.Clone();
            m_bufferVertexCount = vertexCount;
            m_vertexData = new byte[vertexCount * stride];
        }

        public void SetVertexBufferData<T>(NativeArray<T> data, int dataStart, int meshBufferStart, int count, int stream = 0, MeshUpdateFlags flags = 0) where T : struct
        {
            if (m_vertexData == null)
                throw new InvalidOperationException("SetVertexBufferParams must be called before SetVertexBufferData.");
            CopyBytes(data, dataStart, m_vertexData, meshBufferStart, count);
        }

        /// <summary>
        /// The format is not stored in indexFormat, which Unity's SetIndexBufferParams sets.
        /// Neither triangles nor GetIndices reads this buffer.
        /// </summary>
        public void SetIndexBufferParams(int indexCount, IndexFormat format)
        {
            m_indexData = new byte[indexCount * (format == IndexFormat.UInt16 ? 2 : 4)];
        }

        public void SetIndexBufferData<T>(NativeArray<T> data, int dataStart, int meshBufferStart, int count, MeshUpdateFlags flags = 0) where T : struct
        {
            if (m_indexData == null)
                throw new InvalidOperationException("SetIndexBufferParams must be called before SetIndexBufferData.");
            CopyBytes(data, dataStart, m_indexData, meshBufferStart, count);
        }

        static void CopyBytes<T>(NativeArray<T> src, int srcStart, byte[] dst, int dstStart, int count) where T : struct
        {
            T[] items = new T[count];
            for (int i = 0; i < count; i++)
                items[i] = src[srcStart + i];
            ReadOnlySpan<byte> bytes = MemoryMarshal.AsBytes(new ReadOnlySpan<T>(items));
            bytes.CopyTo(new Span<byte>(dst, dstStart * bytes.Length / Math.Max(1, count), bytes.Length));
        }

        /// <summary>
        /// The descriptor is only stored: triangles, GetIndices and bounds ignore it, whereas Unity
        /// uses it to take each sub-mesh's range from the index buffer.
        /// </summary>
        public void SetSubMesh(int index, SubMeshDescriptor desc, MeshUpdateFlags flags = 0)
        {
            if (index < 0 || index >= m_subMeshRanges.Length)
                throw new IndexOutOfRangeException($"Specified sub mesh ({index}) is out of range. Must be greater or equal to 0 and less than subMeshCount ({m_subMeshRanges.Length}).");
            m_subMeshRanges[index] = desc;
        }
    }
}
