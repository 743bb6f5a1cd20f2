using UnityEngine;
using System;
using System.Collections.Generic;

namespace DORNEMEX {
    // RaceIntroClipLibrary acts as a store for CameraAnimationClips that can be used in the
    // RaceIntroTimeline cutscene's various camera animations.
    [CreateAssetMenu(fileName = "NewRaceIntroClipLib.asset", menuName = "DORNEMEX/Race Intro Clip Library")]
    public class RaceIntroClipLibrary : ScriptableObject
    {
        #region enums
        /// <summary>
        /// Values index m_clipSets, so their order must match the inspector header there.
        /// </summary>
        public enum ClipSetType
        {
            INTRO,
            FINAL,
            FRONT_PACK,
            MID_PACK,
            REAR_PACK, 
            INVALID,
        }
        #endregion

        #region public_classes
        [Serializable]
        public class ClipSet
        {
            [SerializeField]
            List<AnimationClip> m_clips = new List<AnimationClip>();

            /// <summary>
            /// Not serialized, so used indices live only while the object is loaded, and Reset
            /// clears them.
            /// </summary>
            List<int> m_used;

            // get a clip that has NOT been returned once before
            // on each call to this method.  When clips are
            // exhausted, just return random stuff.
            public AnimationClip GetFreshClip()
            {
                if (m_used == null)
                    m_used = new List<int>(m_clips.Count);

                // -- build a list of indexes that haven't been used
                //    yet.
                //  If the list is empty, we can just generate a random answer.
                List<int> avail = new List<int>(m_clips.Count);
                for (int i = 0; i < m_clips.Count; ++i)
                {
                    if (!m_used.Contains(i))
                        avail.Add(i);
                }

                int realIdx = 0;
                // Once every clip has been used it picks from all clips and records nothing, so
                // repeats follow until Reset. With 3 clips the first 3 calls return each clip
                // once, in random order.
                if (avail.Count == 0)
                    realIdx = UnityEngine.Random.Range(0, m_clips.Count);
                else
                {
                    // The int Range excludes the max, so idx always falls within avail.
                    int idx = UnityEngine.Random.Range(0, avail.Count);
                    realIdx = avail[idx];
                    m_used.Add(realIdx);
                }

                return m_clips[realIdx];
            }

            public void Reset()
            {
                m_used = null;
            }
        }
        #endregion

        #region public_api
        public ClipSet GetClipSet(ClipSetType type)
        {
            int index = (int)type;
            // type must be a valid index into m_clipSets.
            return m_clipSets[index];
        }

        public void Reset()
        {
            for (int i = 0; i < m_clipSets.Length; ++i)
                m_clipSets[i].Reset();
        }
        #endregion

        #region fields
        [Header("0: Intro 1: Final 2: Front Pack 3: Mid Pack 4: Rear Pack")]
        [SerializeField]
        ClipSet[] m_clipSets;
        #endregion
    }
}
