// Stand-in for FMOD's native object handles: each handle the stand-in gives out names one of its
// own objects in this table.
using System;
using System.Collections.Generic;

namespace FMOD
{
    internal static class HandleTable
    {
        private static readonly Dictionary<IntPtr, object> s_objects = new Dictionary<IntPtr, object>();
        private static long s_next = 1;

        public static IntPtr Add(object obj)
        {
            IntPtr handle = new IntPtr(s_next++);
            s_objects.Add(handle, obj);
            return handle;
        }

        public static T Get<T>(IntPtr handle) where T : class
        {
            object obj;
            if (handle == IntPtr.Zero || !s_objects.TryGetValue(handle, out obj))
            {
                return null;
            }
            return obj as T;
        }

        public static void Remove(IntPtr handle)
        {
            s_objects.Remove(handle);
        }
    }
}
