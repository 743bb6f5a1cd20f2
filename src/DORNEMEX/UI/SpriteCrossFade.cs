/*
 * Swaps the sprite between a pair of images and triggers the inherited canvas-group cross-fade,
 * animated or immediate.
 */
using DORNEMEX.Utility.Coroutines;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI
{
    public class SpriteCrossFade : CanvasGroupCrossFade
    {
        // Properties ----------------
        [SerializeField] Image m_image_old;
        [SerializeField] Image m_image_new;

        public bool SetNewImage(Sprite new_image, bool animate)
        {
            // An unchanged sprite returns false and touches nothing; otherwise the outgoing sprite
            // moves to the old image first.
            if (m_image_new.sprite != new_image)
            {
                m_image_old.sprite = m_image_new.sprite;
                m_image_new.sprite = new_image;
                SetCanvasGroup(animate);
                return true;
            }
            return false;
        }
    }
}
