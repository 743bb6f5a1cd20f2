/*
 * A list button whose title comes from IMachMenuButtonDisplayable data and whose selection look is
 * driven entirely by an OverlapingButtonAnimationSystem. It also shows one of two controller
 * images for the running platform. SetData stores the data, picks the controller image, sets the
 * selection state and visibility, and refreshes the title at once. Update keeps the title in sync
 * every frame afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class InputListDisplayElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField] private TextMeshProUGUI m_title_text;
        [SerializeField] private GameObject m_ps4_Controller;
        [SerializeField] private GameObject m_xbox_Controller;
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

        private IMachMenuButtonDisplayable m_data;

        private void set_state_to_regular(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        /// <summary>
        /// Disabled plays the same unselected animation as regular; this element has no separate
        /// disabled look.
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
        /// Reads m_data, so SetData must have run first.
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

        private void update_helper(string title)
        {
            m_title_text.text = title;
        }

        /// <summary>
        /// With no data the title is cleared rather than left with the previous text.
        /// </summary>
        private void do_update()
        {
            if( m_data != null )
            {
                update_helper(m_data.GetTitle());
            }
            else
            {
                update_helper("");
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


            PlatformType.Platform platform_type = PlatformProxy.platformFeatures.GetPlatformType().platform;

            // The PS4 object shows only on PS4, and the Xbox object on every other platform.
            // Either reference may be left unset.
            if (m_ps4_Controller != null) { m_ps4_Controller.SetActive(platform_type == PlatformType.Platform.PS4); }
            if (m_xbox_Controller != null) { m_xbox_Controller.SetActive(!(platform_type == PlatformType.Platform.PS4)); }

            // An already selected button stays selected with animation; otherwise regular or
            // disabled is applied instantly.
            if (m_data.IsEnabled() )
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
            // Refreshes the title now, so it is correct before the next Update.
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
