/*
 * Shows a news article's title and author on a list row and drives its highlight through an
 * overlapping-button animation system, which is initialised in Start. SetData fills in the texts
 * or a placeholder. Both the disabled and regular looks are the unselected highlight, and
 * interaction waits on the animation system's own coroutine.
 */
using System.Collections;

using TMPro;

using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class ArticleBox : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField]
        private TextMeshProUGUI m_news_title;
        [SerializeField]
        private TextMeshProUGUI m_news_author;
        [SerializeField]
        private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

        private IMachMenuButtonDisplayable m_data;

        private void set_state_to_regular(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        private void set_state_to_selected(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
        }

        private void set_state_to_disabled(bool instant)
        {
            set_state_to_regular(instant);
        }

        private void Start()
        {
            // These were not a part of the prefab and make the reusability more difficult
            m_overlaping_button_anim_sys.Init();
        }

        /// <summary>
        /// On rebinding, the current selection is read from the animation system itself: a selected
        /// row is highlighted again with animation, while an unselected one snaps to regular
        /// instantly.
        /// </summary>
        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            if (m_data.IsEnabled())
            {
                m_news_title.text = m_data.GetTitle();
                m_news_author.text = m_data.GetLabel();

                if (m_overlaping_button_anim_sys.GetSelected())
                {
                    set_state_to_selected(false);
                }
                else
                {
                    set_state_to_regular(true);
                }
            }
            else
            {
                // Disabled data clears the title and shows a fixed message in the author field
                // instead.
                m_news_title.text = "";
                m_news_author.text = "No article currently available";
                set_state_to_disabled(true);
            }

            // Visibility applies to both the enabled and the disabled branch.
            gameObject.SetActive(m_data.IsVisible());
        }

        public void InitVisuals(DORNEMEXAnimationSystem anim_sys)
        {
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected(false);
        }

        /// <summary>
        /// Yielding the animation system's coroutine makes the caller wait until that interaction
        /// animation finishes.
        /// </summary>
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            // Deselection animates rather than snapping, unlike the instant reset done in SetData.
            if (m_data.IsEnabled())
            {
                set_state_to_regular(false);
            }
            else
            {
                set_state_to_disabled(false);
            }
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
        {
            return m_data.IsEnabled();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
        {
            return m_data.IsSelectable();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
        {
            return m_data.IsVisible();
        }
    }
}
