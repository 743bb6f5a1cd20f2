/*
 * Picks a track's picture for a time of day from a serialized list, scanning in list order and
 * returning the first match. An entry marked BOTH matches any time of day, DAY matches only DAY,
 * and NIGHT serves both SUNSET and NIGHT. The method returns null when nothing matches.
 */
using DORNEMEX.EventData;
using DORNEMEX.Types;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Common_TrackSelection
{
    public class TrackSelectionPictures : MonoBehaviour
    {
        [System.Serializable]
        public class TrackImages
        {
            public Sprite track_image;
            public TrackIdAsset track_id;
            /// <summary>
            /// Defaults to BOTH, so an entry that is never set matches every time of day.
            /// </summary>
            public TrackImageTimeOfDay m_tod = TrackImageTimeOfDay.BOTH;
        }

        [SerializeField]
        private List<TrackImages> m_track_images = null;

        public Sprite GetTrackImage(TrackId track_id, TimeOfDay tod)
        {
            for (int i = 0; i < m_track_images.Count; i++)
            {
                if (m_track_images[i].track_id.id == track_id)
                {
                    TrackImageTimeOfDay image_tod = m_track_images[i].m_tod;

                    if (image_tod == TrackImageTimeOfDay.BOTH ||
                        (image_tod == TrackImageTimeOfDay.DAY && tod == TimeOfDay.DAY) ||
                        (image_tod == TrackImageTimeOfDay.NIGHT && (tod == TimeOfDay.SUNSET || tod == TimeOfDay.NIGHT)))
                    {
                        return m_track_images[i].track_image;
                    }
                }
            }

            return null;
        }
    }
}
