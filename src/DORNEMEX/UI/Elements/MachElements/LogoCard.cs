/*
 * A selectable tile that shows a title and puts the same logo sprite in several images, with its
 * selection motion driven by an OverlapingButtonAnimationSystem. Its own m_is_selected flag
 * remembers selection across SetData calls. Update blends the title and background colours toward
 * their selected styles by the animation system's zoom amount, so the colours follow the zoom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class LogoCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField] private Image[] m_logo_images;
        [SerializeField] private TextMeshProUGUI m_title;
        [SerializeField] private Image m_background;
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

        /// <summary>
        /// Set by set_state_to_selected and cleared by set_state_to_deselected. SetData reads it to
        /// restore the previous look.
        /// </summary>
        private bool m_is_selected;
        private IMachMenuButtonDisplayable m_data;
        
        private void set_state_to_regular(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        private void set_state_to_disabled(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        private void set_state_to_selected(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
            m_is_selected = true;
        }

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
            m_is_selected = false;
        }

        private void do_update()
        {
            // Color.Lerp clamps its factor to 0..1: a zoom of 0 gives the normal colour, 1 gives
            // the selected colour, and 0.5 gives the midpoint.
            m_title.color = Color.Lerp(MachStyleSupplier.tileTitleTextColor,
                                        MachStyleSupplier.tileTitleSelectedTextColor,
                                        m_overlaping_button_anim_sys.GetZoomAmt());

            m_background.color = Color.Lerp(MachStyleSupplier.tileBackgroundColor,
                                        MachStyleSupplier.tileBackgroundSelectedColor,
                                        m_overlaping_button_anim_sys.GetZoomAmt());
        }

        private void Start()
        {
            m_overlaping_button_anim_sys.Init();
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
                m_title.text = m_data.GetTitle();

                // Every logo image receives the same sprite.
                Array.ForEach(m_logo_images, i => {
                    i.sprite = m_data.GetImage();
                });

                if( m_is_selected )
                {
                    set_state_to_selected(true);    // force zoom
                }
                else
                {
                    // An unselected card animates to regular rather than snapping, unlike the
                    // disabled branch below.
                    set_state_to_deselected();
                }
            }
            else
            {
                // A disabled card keeps its old title and logos and leaves m_is_selected
                // unchanged.
                set_state_to_disabled(true);
            }

            gameObject.SetActive(m_data.IsVisible());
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
