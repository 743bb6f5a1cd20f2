/*
 * Forwards this component's enabled state to the renderer as the visibility of one static group,
 * chosen by the serialized group index.
 */
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.TrackSupport;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// A shim to map the old unity static-group-visibility scripts to new renderer
    /// </summary>
    public class NativeStaticGroup : MonoBehaviour
    {
        [SerializeField][HideInInspector]
        private int m_group_idx;

        private bool m_started;
        private bool m_enabled;

        private void update_vis()
        {
            DORNEMEXRenderPipeline.GetRenderer().SetStaticGroupVisibility(m_group_idx, m_enabled);
        }

        /// <summary>
        /// Before the relayer's start event, enable and disable changes are only recorded in
        /// m_enabled. do_start pushes the recorded state once, and after that each enable or
        /// disable pushes it immediately.
        /// </summary>
        private void Awake()
        {
            m_started = false;
            m_enabled = false;
            MonoLazySingleton<DORNEMEXRaceMessageRelayer>.Instance.e_OnStart += do_start;
        }

        private void do_start()
        {
            m_started = true;
            update_vis();
        }

        private void OnEnable()
        {
            m_enabled = true;
            if (m_started)
            {
                update_vis();
            }
        }

        private void OnDisable()
        {
            m_enabled = false;
            if (m_started)
            {
                update_vis();
            }
        }
    }
}
