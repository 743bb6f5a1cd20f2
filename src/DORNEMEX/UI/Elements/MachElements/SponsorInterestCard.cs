/*
 * Career sponsor card that combines an offer summary (sponsor image, brand logo, per-race cash,
 * signing bonus and discount) with a showcase timeline entry whose look depends on flags in the
 * bound data. All drawing happens in SetData. The selection helpers change no visuals and only
 * track m_is_selected, which SetData reads to choose its final branch. Unlike SponsorCard, the
 * discount here is an integer percent from GetInt3 rather than a formatted float.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.Utility;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System;

namespace DORNEMEX.UI.Elements.MachElements
{	
    public class SponsorInterestCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField]
        private Image m_sponsor_image = null;

        [SerializeField]
        private GameObject m_current_display = null;
        [SerializeField]
        private TextMeshProUGUI m_per_race_value = null;
        [SerializeField]
        private TextMeshProUGUI m_signing_bonus_value = null;

        [SerializeField]
        private GameObject m_discount_display = null;
        [SerializeField]
        private TextMeshProUGUI m_discount_value = null;

        [SerializeField]
        private Image m_brand_logo = null;

        [SerializeField]
        private Image m_card_background = null;

        [SerializeField]
        private GameObject m_showcase_up_next_shine = null;
        [SerializeField]
        private TextMeshProUGUI m_showcase_label = null;
        [SerializeField]
        private TextMeshProUGUI m_next_showcase_label = null;
        [SerializeField]
        TextMeshProUGUI m_showcase_race_number = null;
        [SerializeField]
        TextMeshProUGUI m_showcase_goal = null;

        [SerializeField]
        private GameObject m_background_fill = null;


        [SerializeField]
        private GameObject m_offer_earned = null;
        [SerializeField]
        private GameObject m_offer_missed = null;

        //New Career Showcase Stuff        
        [SerializeField]
        private UnityEngine.UI.Image m_circle = null;
        [SerializeField]
        private UnityEngine.UI.Image m_timeline_line = null;
        [SerializeField]
        private UnityEngine.UI.Image m_showcase_ribbon = null;


        [SerializeField]
        private bool m_is_displayonly = false;

        bool m_is_selected = false;
        IMachMenuButtonDisplayable m_data = null;

        void set_state_to_regular()
        {
        }
        void set_state_to_disabled()
        {
        }
        void set_state_to_selected()
        {
            m_is_selected = true;
        }
        void set_state_to_deselected()
        {
            // The disabled helper draws nothing, so in effect this only clears the selection flag.
            if (!m_data.IsEnabled())
                set_state_to_disabled();

            m_is_selected = false;
        }

        /// <summary>
        /// Public as well as serving as the IMachListable SetData, so callers can bind data without
        /// going through the interface. Disabled data leaves every field from the previous binding
        /// in place and only updates visibility.
        /// </summary>
        public void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            if (m_data.IsEnabled())
            {
                m_sponsor_image.sprite = m_data.GetImage();
                m_brand_logo.sprite = m_data.GetImage2();
                m_per_race_value.text = StringUtil.MakeCashString(m_data.GetInt());
                m_signing_bonus_value.text = StringUtil.MakeCashString(m_data.GetInt2());
                // The discount text is built directly, so 15 gives "15% off"; the whole discount
                // block is hidden at 0 or below.
                m_discount_value.text = m_data.GetInt3()+ "% off";
                m_discount_display.gameObject.SetActive(m_data.GetInt3() > 0);
                m_current_display.SetActive(m_data.GetBool());

                bool offer_earned = m_data.GetBool2();
                bool is_step = m_data.GetBool3();
                // Held at false, so the up-next shine stays hidden and the card background takes
                // the panel colour.
                bool is_up_next = false;
                bool is_offer_step = m_data.GetBool5();
                // The showcase and race numbers come from the fourth and fifth ints, so 2 and 7
                // give "Showcase 2" and "Race 7".
                m_showcase_label.text = String.Format("Showcase {0}", m_data.GetInt4());
                m_showcase_race_number.text = string.Format("Race {0}",m_data.GetInt5());
                m_showcase_goal.text = m_data.GetLabel();
                // A step entry shows the background fill and the next-showcase label; GetLabel2 is
                // written to that label either way.
                m_background_fill.SetActive(is_step);
                m_showcase_up_next_shine.SetActive(is_up_next);                
                m_card_background.color = is_up_next ? MachStyleSupplier.careerShowcaseColor : MachStyleSupplier.panelColor;

                m_next_showcase_label.text = m_data.GetLabel2();
                m_next_showcase_label.gameObject.SetActive(is_step);

                // An offer step replaces the goal and race number with the outcome, showing
                // exactly one of earned or missed as chosen by GetBool2. Any other entry shows the
                // goal and race number and hides both outcome markers.
                if(is_offer_step)
                {
                    m_showcase_goal.gameObject.SetActive(false);
                    m_showcase_race_number.gameObject.SetActive(false);
                    m_offer_earned.SetActive(is_offer_step&& offer_earned);
                    m_offer_missed.SetActive(is_offer_step && !offer_earned);
                }
                else
                {
                    m_showcase_goal.gameObject.SetActive(true);
                    m_showcase_race_number.gameObject.SetActive(true);
                    m_offer_earned.SetActive(false);
                    m_offer_missed.SetActive(false);
                }

                // The circle, ribbon and timeline line share one colour: the showcase colour for a
                // step or offer step, the disabled showcase colour otherwise.
                if (is_offer_step || is_step)
                {
                    m_circle.color = MachStyleSupplier.careerShowcaseColor;
                    m_showcase_ribbon.color = MachStyleSupplier.careerShowcaseColor;
                    m_timeline_line.color = MachStyleSupplier.careerShowcaseColor;
                }
                else
                {
                    m_circle.color = MachStyleSupplier.careerShowcaseColorDisabled;
                    m_showcase_ribbon.color = MachStyleSupplier.careerShowcaseColorDisabled;
                    m_timeline_line.color = MachStyleSupplier.careerShowcaseColorDisabled;

                }

                if (m_is_selected)
                    set_state_to_selected();                    
                else if(m_is_displayonly)
                    set_state_to_regular();
                else
                    set_state_to_deselected();
            }
            else
                set_state_to_disabled();

            gameObject.SetActive(m_data.IsVisible());
        }
        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {  
            set_state_to_selected();
		}
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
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
