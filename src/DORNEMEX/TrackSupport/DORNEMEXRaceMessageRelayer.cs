using System;
using System.Collections.Generic;
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX.TrackSupport
{
    /// <summary>
    /// Hands the engine's per-frame messages on to the race's systems, but only once every
    /// registered restrictor allows it. On the first allowed frame it raises e_OnAwake and
    /// e_OnStart, on the next e_OnLateStart, and from then on the update messages.
    /// </summary>
    public class DORNEMEXRaceMessageRelayer : MonoLazySingleton<DORNEMEXRaceMessageRelayer>
    {
        public event Action e_OnAwake = delegate { };
        public event Action e_OnStart = delegate { };
        public event Action e_OnLateStart = delegate { };
        public event Action e_OnEarlyFixedUpdate = delegate { };
        public event Action e_OnFixedUpdate = delegate { };
        public event Action e_OnUpdate = delegate { };
        public event Action e_OnLateUpdate = delegate { };
        public event Action e_OnGUI = delegate { };

        private static List<IMGIRaceMessageRelayRestrictor> g_restrictors = new List<IMGIRaceMessageRelayRestrictor>();

        private enum RelayState { Waiting, Started, Running }
        private RelayState m_state = RelayState.Waiting;
        private GameObject m_black_screen;

        /// <summary>
        /// Holds the messages back until r allows them; a restrictor already held is not added
        /// twice.
        /// </summary>
        public static void TryAddRestrictor(IMGIRaceMessageRelayRestrictor r)
        {
            if (r != null && !g_restrictors.Contains(r)) {
                g_restrictors.Add(r);
            }
        }

        private static bool messages_are_allowed()
        {
            for (int i = 0; i < g_restrictors.Count; ++i) {
                if (!g_restrictors[i].MessagesAreAllowed()) return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the black screen put up when the relay started.
        /// </summary>
        public void KillBlackScreen()
        {
            if (m_black_screen != null) {
                Destroy(m_black_screen);
                m_black_screen = null;
            }
        }

        private bool is_running()
        {
            return m_state == RelayState.Running && messages_are_allowed();
        }

        private void FixedUpdate()
        {
            if (!is_running()) return;
            e_OnEarlyFixedUpdate();
            e_OnFixedUpdate();
        }

        private void Update()
        {
            if (!messages_are_allowed()) return;
            switch (m_state) {
            case RelayState.Waiting:
                var warehouse = FindObjectOfType<DORNEMEXPhysicsPrefabWarehouse>();
                if (warehouse != null) {
                    m_black_screen = warehouse.InstantiateBlackScreen();
                }
                m_state = RelayState.Started;
                e_OnAwake();
                e_OnStart();
                return;
            case RelayState.Started:
                m_state = RelayState.Running;
                e_OnLateStart();
                return;
            }
            e_OnUpdate();
        }

        private void LateUpdate()
        {
            if (!is_running()) return;
            e_OnLateUpdate();
        }

        private void OnGUI()
        {
            if (!is_running()) return;
            e_OnGUI();
        }

        protected override void DestroyImpl()
        {
            g_restrictors.Clear();
        }
    }

    /// <summary>
    /// A restrictor that asks a function whether the messages may pass.
    /// </summary>
    public class GenericMessageRestrictor : IMGIRaceMessageRelayRestrictor
    {
        private Func<bool> m_allowed;

        public GenericMessageRestrictor(Func<bool> allowed)
        {
            m_allowed = allowed;
        }

        bool IMGIRaceMessageRelayRestrictor.MessagesAreAllowed()
        {
            return m_allowed();
        }
    }
}
