/*
 * A list button showing a title and an image from IMachMenuButtonDisplayable data. An
 * OverlapingButtonAnimationSystem, initialised in Start, handles its selection look. SetData
 * stores the data, chooses the selection state and visibility, and refreshes the visuals at once.
 * Update then copies the title and image from the data every frame, so later changes appear
 * without another SetData.
 */
using DORNEMEX.Utility;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachExperienceListDisplayElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField] private TextMeshProUGUI m_title_text;
        [SerializeField] private Image m_image;
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

        private IMachMenuButtonDisplayable m_data;

        private void set_state_to_regular(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        /// <summary>
        /// Disabled plays the same unselected animation as regular; there is no separate disabled
        /// look.
        /// </summary>
        private void set_state_to_disabled(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        private void set_state_to_selected(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
        }

        /// <summary>
        /// Reads m_data, so SetData must have run before a deselect arrives.
        /// </summary>
        private void set_state_to_deselected()
        {
            if( !m_data.IsEnabled() )
            {
                set_state_to_disabled(false);
            }
            else
            {
                set_state_to_regular(false);
            }
        }

        private void Start()
        {
            m_overlaping_button_anim_sys.Init();
        }

        private void update_helper(string title, Sprite image)
        {
            m_title_text.text = title;
            m_image.sprite = image; 
        }

        private void do_update()
        {
            if( m_data != null )
            {
                update_helper(m_data.GetTitle(), m_data.GetImage());
            }
            else
            {
                // With no data the title is blanked and the sprite cleared.
                update_helper("",null);
            }
        }

        // animation update tick
        private void Update()
        {
            do_update();
        }

        #region IMachListable Methods

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            if( m_data.IsEnabled() )
            {
                // A button the animation system still reports as selected is re-selected with
                // animation; others are set to regular or disabled instantly.
                if( m_overlaping_button_anim_sys.GetSelected() )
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
                set_state_to_disabled(true);
            }

            gameObject.SetActive(m_data.IsVisible());
            // Refreshes the title and image now instead of waiting for the next Update.
            do_update();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected(false);
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
        }

        /// <summary>
        /// These forward to m_data, so SetData must have run first.
        /// </summary>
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

        #endregion
    }
}
