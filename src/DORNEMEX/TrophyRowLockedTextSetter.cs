/*
 * On start, fills an optional label with a track-locked notice: a store hint when the platform has
 * a marketplace, otherwise a not-owned message.
 */
using UnityEngine;
using TMPro;
using DORNEMEX;

namespace DORNEMEX {
public class TrophyRowLockedTextSetter : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_lock_text;

    void set_lock_text()
    {
        // Skipped when no label is assigned.
        if (m_lock_text != null)
        {
            if (CommonPlatformUtils.PlatformHasMarketplace())
            {
                m_lock_text.text = "Track locked - visit store for more details";
            }
            else
            {
                m_lock_text.text = "Track locked - you do not own this content";
            }
        }
    }

    void Start()
    {
        set_lock_text();
    }
}

}
