using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using DORNEMEX.Types;
using DORNEMEX.Globals;

/* DESCRIPTION:
 * This class provides an interface for tracking coroutines, and extending the returnable
 * values of those coroutines.  It allows the StartCoroutine extension methods, which return
 * DORNEMEXCoroutine<T> values to be pieced-up and tracked easily.
 */

namespace DORNEMEX.Utility.Coroutines
{
    /// <summary>
    /// Every tracked coroutine runs on this singleton through its StartCoroutine, not on the
    /// caller's MonoBehaviour.
    /// </summary>
    public class DORNEMEXCoroutineMaster : MonoPersistentSingleton<DORNEMEXCoroutineMaster>
    {
        static bool IsVerbose() { return false; }

        protected override void Awake()
        {
            // The singleton setup in base.Awake runs before subscribing to the exit event.
            base.Awake();
            MessageRelay.Instance.e_OnCleanExit += OnCleanExit;
        }

        public void OnCleanExit()
        {
            if (m_cort_list.Count > 0)
            {
                for(int i = 0; i < m_cort_list.Count; ++i)
                {
                }
            }
        }

        /// <summary>
        /// Equality compares guid only, so two nodes with the same name stay distinct.
        /// </summary>
        private class TrackingNode : IEquatable<TrackingNode>
        {
            public string name;
            public DORNEMEXCoroutineGUID guid;
            public IEnumerator coroutine;

            public TrackingNode(string _name, DORNEMEXCoroutineGUID _guid, IEnumerator _coroutine)
            {
                name = _name;
                guid = _guid;
                coroutine = _coroutine;
            }

            public bool Equals(TrackingNode other)
            {
                return guid == other.guid;
            }
        }

        private List<TrackingNode> m_cort_list = new List<TrackingNode>();

        /// <summary>
        /// Starts and tracks an DORNEMEXCoroutine - an internal method used by DORNEMEXCoroutine.Start()
        /// </summary>
        /// <param name="name">in, the name of the ocorutine to track</param>
        /// <param name="guid">in, the tracking GUID of the DORNEMEXCoroutine</param>
        /// <param name="internal_routine">in, the coroutine to manage</param>
        public static Coroutine StartTrackedDORNEMEXCoroutine<T>(string name, DORNEMEXCoroutineGUID guid, IEnumerator internal_routine)
        {
            DORNEMEXCoroutineMaster.IsVerbose();
            // The node is added before StartCoroutine because Unity runs the routine at once up to
            // its first yield. A routine that ends right away calls
            // TryRemoveTrackedDORNEMEXCoroutine, which must find its node.
            TrackingNode node = new TrackingNode(name, guid, internal_routine);
            Instance.m_cort_list.Add(node);

            return Instance.StartCoroutine(internal_routine);
        }

        /// <summary>
        /// For use within the DORNEMEXCoroutine only, this attempts to remove an DORNEMEXCoroutine from the list of tracked coroutines
        /// </summary>
        public static void TryRemoveTrackedDORNEMEXCoroutine(DORNEMEXCoroutineGUID guid, string name)
        {
            DORNEMEXCoroutineMaster.IsVerbose();
            // Each GUID must be present exactly once. A missing GUID gives index -1, and RemoveAt
            // throws.
            int i = Instance.m_cort_list.FindIndex(x => x.guid == guid);
            Instance.m_cort_list.RemoveAt(i);

            if (Instance.m_cort_list.Count == 0)
            {
                DORNEMEXCoroutineMaster.IsVerbose();
            }
        }

        /// <summary>
        /// Lists each tracked coroutine's name and iterator type.
        /// </summary>
        public void DumpTrackedCoroutines()
        {
            var message = new System.Text.StringBuilder("DORNEMEXCoroutineMaster: DumpTrackedCoroutines():");
            message.AppendLine();
            for (int i = 0; i < m_cort_list.Count; ++i)
            {
                message.Append("\t");
                message.Append(m_cort_list[i].name);
                message.Append(": ");
                message.AppendLine(m_cort_list[i].coroutine.GetType().ToString());
            }
        }
    }
}
