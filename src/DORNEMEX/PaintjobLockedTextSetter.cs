/*
 * On start, sets an optional label's text to a store hint when the platform has a marketplace, or
 * to a not-owned notice otherwise.
 */
using UnityEngine;
using TMPro;
using DORNEMEX;

namespace DORNEMEX {
public class PaintjobLockedTextSetter : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_lock_text;

    void set_lock_text()
    {
        // Without an assigned label nothing happens.
        if (m_lock_text != null)
        {
            if (CommonPlatformUtils.PlatformHasMarketplace())
            {
                m_lock_text.text = "Visit store for more details";
            }
            else
            {
                m_lock_text.text = "You do not own this content";
            }
        }
    }

	void Start()
	{
        set_lock_text();
	}
}

}
