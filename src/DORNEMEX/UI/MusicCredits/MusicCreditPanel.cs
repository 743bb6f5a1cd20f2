/*
 * Shows one track and its artist line. When is_blank is true, the texts are still set, but the
 * container is hidden, leaving an empty grid slot.
 */
using UnityEngine;
using TMPro;

namespace DORNEMEX.UI.MusicCredits
{
    public class MusicCreditPanel : MonoBehaviour
    {
        public TextMeshProUGUI m_track;
        public TextMeshProUGUI m_artist;
        public GameObject      m_container;

        public void SetData(string track_name, string artist_name, bool is_blank)
        {
            m_track.text  = track_name;
            m_artist.text = artist_name;

            m_container.SetActive(!is_blank);
        }
    }
}
