using System.Collections;
using UnityEngine;

namespace DORNEMEX.Utility.Coroutines
{
    /// <summary>
    /// A feature-light container for consuming IEnumerators.  This is useful when you want to
    /// run coroutines across multiple frames without resorting to dedicating a MonoBehaviour to
    /// keep track of StartCoroutine().
    /// </summary>
    public class NestedCoroutineIterator : IEnumerator
    {
        /// <summary>
        /// Top of stack is the enumerator being advanced. Parents sit beneath the children they
        /// yielded.
        /// </summary>
        private System.Collections.Generic.Stack<IEnumerator> m_stack;
        private object m_current;

        /// <summary>
        /// Creates an iterator whose stack starts with the given IEnumerator; a null
        /// IEnumerator produces an iterator that never advances.
        /// </summary>
        public NestedCoroutineIterator(IEnumerator e)
        {
            if (e != null)
            {
                m_stack = new System.Collections.Generic.Stack<IEnumerator>();
                m_stack.Push(e);
            }
            else
            {
                m_stack = null;
            }
            m_current = null;
        }

        /// <summary>
        /// Update the iterator, running the current IEnumerator, and then advancing
        /// as necessary if there is another IEnumerator waiting in the stack
        /// 
        /// This approach dovetails nicely with the next/current setup for enumerator stack 
        /// updates.
        /// 
        /// This function should only be called if an iterator should advance past its 
        /// current IEnumerator, which corresponds to when MoveNext() is true.  Calls to
        /// Update() from another class mask the fact that the IEnumerator interface method
        /// is MoveNext().
        /// </summary>
        /// <returns>true if there is a new current in the stack, false if the stack is empty</returns>
        public bool Update()
        {
            // A null constructor argument leaves the stack null, so the iterator never advances
            // and Current stays null.
            if (m_stack == null)
            {
                return false;
            }

            // Set once a child enumerator is pushed during this call. A child that then ends
            // without yielding returns after its pop, so one call does at most one step. Otherwise
            // an exhausted enumerator is popped and its parent resumes in the same call.
            bool isFirstEnum = false;
            while(m_stack.Count > 0)
            {
                IEnumerator next = m_stack.Peek();
                if(!next.MoveNext())
                {
                    m_stack.Pop();
                    if (isFirstEnum)
                    {
                        // if the first enum is done, and there are more, return;
                        // we only want to advance one stack frame at a time, otherwise
                        // too many frames could pass in some cases
                        return true;
                    }
                }
                else
                {
                    m_current = next.Current;

                    // try to cast as a YieldInstruction, which has to be run through StartCoroutine
                    YieldInstruction y = m_current as YieldInstruction;
                    if (y != null)
                    {
                        var wrapper = new YieldInstructionWrapper(y);
                        // StartCoroutine runs the wrapper up to its yield at once, so m_done is
                        // false when polling starts and becomes true only after Unity finishes the
                        // instruction.
                        DORNEMEXCoroutine.StartCoroutine(wrapper.WrapYieldInstruction());
                        m_stack.Push(wrapper.WaitForYieldInstruction());
                        return true;
                    }
                    else
                    {
                        // try to cast current as an IEnumerator
                        IEnumerator e = m_current as IEnumerator;
                        if (e != null)
                        {
                            // Nested enumerators run depth first. The parent continues only after
                            // this child is exhausted.
                            m_stack.Push(e);
                            isFirstEnum = true;
                        }
                        else
                        {
                            // the base case, where we're not a yield instruction or an iterator
                            return true;
                        }
                    }
                }
            }

            // An empty stack resets Current to null and returns false on every later call.
            m_current = null;
            return false;
        }

        public object Current
        {
            get { return m_current; }
        }

        public bool MoveNext()
        {
            return Update();
        }

        /// <summary>
        /// Does nothing, so a finished iterator cannot be restarted.
        /// </summary>
        public void Reset()
        {
            // null op
        }

        /// <summary>
        /// Private helper class to wrap a YieldInstruction, see implementation in base Update()
        /// </summary>
        private class YieldInstructionWrapper
        {
            private YieldInstruction m_y;
            private bool m_done;

            public YieldInstructionWrapper(YieldInstruction y)
            {
                m_done = false;
                m_y = y;
            }

            public IEnumerator WrapYieldInstruction()
            {
                m_done = false;
                yield return m_y;
                m_done = true;
            }

            public IEnumerator WaitForYieldInstruction()
            {
                // Yields null each frame until WrapYieldInstruction has resumed after the
                // instruction.
                while (!m_done)
                {
                    yield return null;
                }
            }
        }
    }
}
