// Stand-in for the engine's MaterialPropertyBlock: keeps the per-draw values the game sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> m_values = new Dictionary<int, object>();

        public void Clear() => m_values.Clear();

        public void SetFloat(int nameID, float value) => m_values[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_values[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => m_values[nameID] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => m_values[nameID] = value;
        public void SetMatrix(string name, Matrix4x4 value) => SetMatrix(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => m_values[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetBuffer(int nameID, ComputeBuffer value) => m_values[nameID] = value;
        /// <summary>
        /// Each call replaces the stored array whole, at the new length; Unity fixes the length at
        /// the first call for a property, cutting longer arrays later and keeping old values past a
        /// shorter one.
        /// </summary>
        public void SetFloatArray(int nameID, float[] values) => m_values[nameID] = (float[])values.Clone();
        public void SetVectorArray(int nameID, Vector4[] values) => m_values[nameID] = (Vector4[])values.Clone();
        public void SetMatrixArray(int nameID, Matrix4x4[] values) => m_values[nameID] = (Matrix4x4[])values.Clone();
    }
}
