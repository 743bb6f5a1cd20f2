// Stand-in for the engine's asynchronous operations: a scene load or unload finishes at the start of
// the next frame of the stand-in's loop; loads of assets finish at once.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action m_work;

        public bool isDone { get; private set; }

        internal void Finish()
        {
            isDone = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;

        public Object asset => m_asset;
    }
}
