// Stand-in for the engine's ComputeBuffer: a buffer of count elements of stride bytes, kept in
// memory; nothing is uploaded to a device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum ComputeBufferType
    {
        Default = 0,
        Raw = 1
    }

    public sealed class ComputeBuffer : IDisposable
    {
        byte[] m_data;

        public ComputeBuffer(int count, int stride) : this(count, stride, ComputeBufferType.Default)
        {
        }

        /// <summary>
        /// The type argument is ignored in this stub, unlike Unity, where it sets what kind of
        /// buffer is made on the GPU.
        /// </summary>
        public ComputeBuffer(int count, int stride, ComputeBufferType type)
        {
            if (count <= 0 || stride <= 0)
                throw new ArgumentException("Attempting to create a zero length compute buffer");
            m_data = new byte[count * stride];
        }

        public void SetData(Array data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                int size = Math.Min(m_data.Length, data.Length * Marshal.SizeOf(data.GetType().GetElementType()));
                Marshal.Copy(handle.AddrOfPinnedObject(), m_data, 0, size);
            }
            finally
            {
                handle.Free();
            }
        }

        public void Dispose()
        {
            m_data = null;
        }
    }
}
