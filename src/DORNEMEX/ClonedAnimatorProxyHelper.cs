using System;
using System.Security;
using System.Security.Cryptography;
using System.Runtime;
using UnityEngine;

namespace DORNEMEX {
    // helper class that allows spawning clones of GameObjects
    // to take over playback of specific animation timelines / tracks.
    // In a sense, it over-rides the animator of a given GameObject and maps all desired
    // animation to our own internal player.
    public class ClonedAnimatorProxyHelper {

        private GameObject m_orig_go;
        private GameObject m_clone_go;

        public GameObject GetClone() { return m_clone_go; }

        // the object is ultimately cloned as a child of the proxy this helper belongs to
        public GameObject ReplaceWithAnimatedClone(GameObject go, Transform parent)
        {
            if (go == null)
                return null;
            m_orig_go = go;
            // The clone is made while the original is still active, so it starts active; disabling
            // the original afterwards leaves the clone running.
            m_clone_go = UnityEngine.Object.Instantiate(m_orig_go);
            // Default SetParent keeps the world pose, so the clone stays where the original was.
            m_clone_go.transform.SetParent(parent);
            // disable the original.
            m_orig_go.SetActive(false);
            // nuke the animator from the clone and create a new one
            // with a null behavior controller.  This is so we don't get weird
            // status updates for the parent timeline asset on accident.
            Animator anim = m_clone_go.GetComponent<Animator>();
            if (anim == null)
                anim = m_clone_go.AddComponent<Animator>();
            anim.runtimeAnimatorController = null;
            return m_clone_go;
        }

        public GameObject RevertToOriginal()
        {
            // Without a prior ReplaceWithAnimatedClone, or on a second call, this returns null and
            // changes nothing.
            if (m_orig_go == null)
                return null;
            // Destroyed immediately so the clone and the re-enabled original never exist side by
            // side.
            UnityEngine.Object.DestroyImmediate(m_clone_go);
            m_orig_go.SetActive(true);
            var old = m_orig_go;
            m_orig_go = null;
            m_clone_go = null;
            return old;
        }
    }
}
