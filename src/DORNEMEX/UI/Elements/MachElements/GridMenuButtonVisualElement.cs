/*
 * A grid menu button that shows a title and subheading from IMachMenuButtonDisplayable data and
 * renders regular, selected and disabled states. An OverlapingButtonAnimationSystem provides the
 * selection motion, a canvas group dims the button when disabled, and optional extra images switch
 * with selection. The IMachListable members set the data and react to selection and interaction,
 * while Update copies the labels from the data each frame.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class GridMenuButtonVisualElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField] private TextMeshProUGUI m_label_text;
        [SerializeField] private TextMeshProUGUI m_sublabel_text;
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;
        [SerializeField] private CanvasGroup m_disabled_canvas_group;
        [SerializeField] private Image m_extra_selected_image;
        [SerializeField] private Image m_extra_deselected_image;

        private IMachMenuButtonDisplayable m_data;

        private void set_state_to_regular(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
            m_disabled_canvas_group.alpha = 1.0f;
            select_helper(false);
        }

        private void set_state_to_selected(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
            m_disabled_canvas_group.alpha = 1.0f;
            select_helper(true);
        }

        /// <summary>
        /// Disabled reuses the regular state, then dims the whole button to half opacity through
        /// the canvas group.
        /// </summary>
        private void set_state_to_disabled(bool instant)
        {
            set_state_to_regular(instant);
            m_disabled_canvas_group.alpha = 0.5f;
            select_helper(false);
        }

        /// <summary>
        /// Each extra image shows only in its own selection state and only when it has a sprite, so
        /// either image can be left empty.
        /// </summary>
        private void select_helper(bool is_selected)
        {
            if( m_extra_selected_image != null )
            {
                m_extra_selected_image.enabled = is_selected && m_extra_selected_image.sprite != null;
            }
            if( m_extra_deselected_image != null )
            {
                m_extra_deselected_image.enabled = !is_selected && m_extra_deselected_image.sprite != null;
            }
        }

        public void Init()
        {
            set_state_to_regular(true);
            m_overlaping_button_anim_sys.Init();
        }

        public IEnumerator OnInteracted()
        {
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        // animation update tick
        private void Update()
        {
            // Labels are read from m_data every frame, so text changes in the data appear without
            // another SetData. Before any SetData both labels are blank.
            if( m_data != null)
            {
                m_label_text.text = m_data.GetTitle();
                m_sublabel_text.text = m_data.GetSubHeading();
            }
            else
            {
                m_label_text.text = "";
                m_sublabel_text.text = "";
            }
        }

        #region IMachListable Methods

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            // A button the animation system still marks as selected is re-selected with animation
            // rather than snapped. An unselected or disabled one is set instantly, and visibility
            // is applied last.
            if( m_data.IsEnabled() )
            {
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
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected(false);
        }

        /// <summary>
        /// The public and the interface OnInteracted both forward to the same animation coroutine.
        /// </summary>
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        /// <summary>
        /// Like the other interface members below, this reads m_data, so SetData must have run
        /// first.
        /// </summary>
        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            if( m_data.IsEnabled() )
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

        #endregion
    }
}
