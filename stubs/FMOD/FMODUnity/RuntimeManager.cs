// Stand-in for the FMOD integration's RuntimeManager: the component that owns the FMOD systems,
// loads banks, creates event instances, moves instances attached to objects and runs a Studio
// update every frame. It is created, on a persistent object, the first time it is used.
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
    public class RuntimeManager : MonoBehaviour
    {
        private static RuntimeManager s_instance;

        private class AttachedInstance
        {
            public FMOD.Studio.EventInstance instance;
            public Transform transform;
        }

        private readonly List<AttachedInstance> m_attached = new List<AttachedInstance>();

        private static RuntimeManager ensure()
        {
            if (s_instance == null)
            {
                var go = new GameObject("RuntimeManager");
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<RuntimeManager>();
            }
            return s_instance;
        }

        public static FMOD.Studio.System StudioSystem
        {
            get
            {
                ensure();
                return FMOD.Studio.StudioState.Instance;
            }
        }

        public static FMOD.System CoreSystem
        {
            get
            {
                ensure();
                return FMOD.CoreState.Instance;
            }
        }

        public static bool IsInitialized
        {
            get { return FMOD.Studio.StudioState.IsCreated; }
        }

        public static bool LiveUpdateIsEnabled()
        {
            // This is always false here, whereas the integration reports its live update setting.
            return false;
        }

        /// <summary>
        /// Banks are counted: each load needs its own unload.
        /// </summary>
        public static void LoadBank(string bankName, bool loadSamples = false)
        {
            ensure();
            FMOD.Studio.StudioState.Get().load_bank(bank_path(bankName), loadSamples);
        }

        public static void UnloadBank(string bankName)
        {
            ensure();
            FMOD.Studio.StudioState.Get().unload_bank(bank_path(bankName));
        }

        public static bool AnyBankLoading()
        {
            // This is always false here, whereas the integration reports whether any bank is still
            // loading.
            return false;
        }

        private static string bank_path(string bankName)
        {
            return bankName.StartsWith("bank:/") ? bankName : "bank:/" + bankName;
        }

        public static FMOD.Studio.EventDescription GetEventDescription(string path)
        {
            FMOD.Studio.EventDescription d;
            StudioSystem.getEvent(path, out d);
            return d;
        }

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            ensure();
            return FMOD.Studio.StudioState.Get().create_instance(path);
        }

        public static FMOD.Studio.Bus GetBus(string path)
        {
            ensure();
            return FMOD.Studio.StudioState.Get().get_bus(path);
        }

        public static void PlayOneShot(string path, Vector3 position)
        {
            var ei = CreateInstance(path);
            ei.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            ei.start();
            ei.release();
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
            var ei = CreateInstance(path);
            AttachInstanceToGameObject(ei, gameObject.transform, gameObject.GetComponent<Rigidbody>(), false);
            ei.start();
            ei.release();
        }

        public static void AttachInstanceToGameObject(FMOD.Studio.EventInstance ei, Transform transform, Rigidbody rigidBody, bool nonRigidbodyVelocity)
        {
            var attached = ensure().m_attached.Find(x => x.instance.Equals(ei));
            if (attached == null)
            {
                attached = new AttachedInstance();
                attached.instance = ei;
                ensure().m_attached.Add(attached);
            }
            attached.transform = transform;
            // rigidBody and nonRigidbodyVelocity are ignored here, so the velocity stays zero; the
            // integration derives velocity from the Rigidbody or from the object's movement.
            ei.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        }

        public static void DetachInstanceFromGameObject(FMOD.Studio.EventInstance ei)
        {
            ensure().m_attached.RemoveAll(x => x.instance.Equals(ei));
        }

        private void Update()
        {
            // Attached instances follow their objects until the instance or the object is gone.
            for (int i = m_attached.Count - 1; i >= 0; --i)
            {
                var a = m_attached[i];
                FMOD.Studio.PLAYBACK_STATE state;
                if (a.transform == null || a.instance.getPlaybackState(out state) != FMOD.RESULT.OK)
                {
                    m_attached.RemoveAt(i);
                    continue;
                }
                a.instance.set3DAttributes(RuntimeUtils.To3DAttributes(a.transform));
            }
            FMOD.Studio.EventInstanceState.UpdateAll();
        }
    }
}
