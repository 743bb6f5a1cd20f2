/*
 * Sponsor offer tile showing a sponsor's images, name, per-race cash, signing bonus and discount,
 * with selection animated by an OverlapingButtonAnimationSystem. SetData fills the fields and
 * picks a starting state, and OnSelected and OnDeselected switch state with animation. Update then
 * lerps the text and background colours each frame from the animation system's zoom amount, so the
 * colours track the zoom. A display-only tile makes no call into the animation system, including
 * Init and the per-frame colour update.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Utility;
using TMPro;
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX.UI.Elements.MachElements
{	
	public class SponsorCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable 
	{
		[SerializeField]
		private Image m_background = null;
		[SerializeField]
		private Image[] m_sponsor_images = null;
		[SerializeField]
		private TextMeshProUGUI[] m_titles = null;
		[SerializeField]
		private TextMeshProUGUI m_sponsor_name = null;
		[SerializeField]
		private TextMeshProUGUI m_per_race_value = null;
		[SerializeField]
		private TextMeshProUGUI m_signing_bonus_value = null;
		[SerializeField]
		private TextMeshProUGUI m_discount_value = null;
		[SerializeField]
		private Image m_brand_logos = null;
		[SerializeField]
		private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys = null;
		/// <summary>
		/// When true, Start, Update and every state helper skip the animation system, so the tile
		/// neither animates nor recolours.
		/// </summary>
		[SerializeField]
		private bool m_is_displayonly = false;

        bool m_is_selected = false;
		IMachMenuButtonDisplayable m_data = null;

        /// <summary>
        /// Regular and disabled both drive the animation to its unselected pose, so the two states
        /// look the same here.
        /// </summary>
        void set_state_to_regular(bool instant)
        {
            if (!m_is_displayonly)
                m_overlaping_button_anim_sys.SetSelected(false, instant);
        }
        void set_state_to_disabled(bool instant)
        {
            if(!m_is_displayonly)
                m_overlaping_button_anim_sys.SetSelected(false, instant);
        }
        void set_state_to_selected(bool instant)
        {
            if(!m_is_displayonly)
                m_overlaping_button_anim_sys.SetSelected(true, instant);
            m_is_selected = true;
        }
        void set_state_to_deselected()
        {
            if (!m_data.IsEnabled())
                set_state_to_disabled(false);
            else
                set_state_to_regular(false);

            m_is_selected = false;
        }

		/// <summary>
		/// Color.Lerp clamps its factor to 0..1, so a zoom amount of 0 gives the plain tile
		/// colours, 1 the selected ones and 0.5 the midpoint. Every title, the three value texts
		/// and the background use the same factor.
		/// </summary>
		void do_update()
		{   
            foreach (TextMeshProUGUI title in m_titles)            
                title.color = Color.Lerp( MachStyleSupplier.tileTitleTextColor, MachStyleSupplier.tileTitleSelectedTextColor, m_overlaping_button_anim_sys.GetZoomAmt());
            
            m_per_race_value.color = Color.Lerp( MachStyleSupplier.tileTitleTextColor, MachStyleSupplier.tileTitleSelectedTextColor, m_overlaping_button_anim_sys.GetZoomAmt());
            m_signing_bonus_value.color = Color.Lerp( MachStyleSupplier.tileTitleTextColor, MachStyleSupplier.tileTitleSelectedTextColor, m_overlaping_button_anim_sys.GetZoomAmt());
            m_discount_value.color = Color.Lerp( MachStyleSupplier.tileTitleTextColor, MachStyleSupplier.tileTitleSelectedTextColor, m_overlaping_button_anim_sys.GetZoomAmt());

            m_background.color = Color.Lerp(MachStyleSupplier.tileBackgroundColor, MachStyleSupplier.tileBackgroundSelectedColor,m_overlaping_button_anim_sys.GetZoomAmt());
        }
        void Start()
        {
            if (!m_is_displayonly)
                m_overlaping_button_anim_sys.Init();
        }
		void Update()
		{
            if (!m_is_displayonly)
                do_update();            
		}
		void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
		{
			m_data = data;
			if(m_data.IsEnabled())
			{
				foreach (Image img in m_sponsor_images)
					img.sprite = m_data.GetImage();

				m_brand_logos.sprite = m_data.GetImage2();				
				m_sponsor_name.text = m_data.GetTitle();
				// Per-race value and signing bonus come from the first two ints through the cash
				// formatter; the discount comes from the float through the percentage formatter.
				m_per_race_value.text = StringUtil.MakeCashString(m_data.GetInt());
				m_signing_bonus_value.text = StringUtil.MakeCashString(m_data.GetInt2());								
                m_discount_value.text = StringUtil.MakePercentageString(m_data.GetFloat());
                
				// When rebinding, the selected and display-only branches apply their pose
				// instantly, so a refreshed tile jumps straight to it. The remaining branch goes
				// through the deselect helper, which animates because it passes instant as false.
				if (m_is_selected)
                    set_state_to_selected(true);
                else if (m_is_displayonly)
                    set_state_to_regular(true);
				else
                    set_state_to_deselected();					
			}
			else
                set_state_to_disabled(true);

            gameObject.SetActive(m_data.IsVisible());
		}
		void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
		{  
            set_state_to_selected(false);
		}
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            // Yielding the animation system's coroutine makes the caller wait until the
            // interaction animation finishes.
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }
        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {   
            set_state_to_deselected();
        }
		bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled(){
			return m_data.IsEnabled();
		}
		bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable(){
			return m_data.IsSelectable();
		}
		bool IMachListable<IMachMenuButtonDisplayable>.IsVisible(){
			return m_data.IsVisible();
		}
	}
}
