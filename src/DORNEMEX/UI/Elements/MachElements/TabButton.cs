/*
 * Tab button that shows a label and switches its Animator between a normal and a highlighted state
 * as it is selected or deselected. SetData writes the label and replays the state that matches the
 * stored selection flag. OnSelected and OnDeselected are public here as well as serving
 * IMachListable; they change the state and update the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements {
	public class TabButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable {
		/// <summary>
		/// The state names are hashed once per instance so that Play can use the int overload.
		/// </summary>
		readonly int normal_anim = Animator.StringToHash("Button_Normal");
		readonly int highlighted_anim = Animator.StringToHash("Button_Highlighted");

		[SerializeField]
		private TextMeshProUGUI m_tab_selected_text = null;

		[SerializeField]
		private Animator m_button_animator = null;

        bool m_is_selected = false;
        IMachMenuButtonDisplayable m_data = null;

        void set_state_to_regular()
        {            
            m_button_animator.Play(normal_anim);
            // Update(0) evaluates the animator with zero elapsed time, so the new state's pose
            // shows in this frame rather than at the next animator update.
            m_button_animator.Update(0);
        }
        void set_state_to_disabled()
        {
            m_button_animator.Play(normal_anim);
            m_button_animator.Update(0);
        }
        void set_state_to_selected()
        {
            m_button_animator.Play(highlighted_anim);
            m_button_animator.Update(0);
            m_is_selected = true;
        }
        void set_state_to_deselected()
        {
            // Disabled and regular both play the normal state, so a deselected tab looks the same
            // either way.
            if (!m_data.IsEnabled())
                set_state_to_disabled();
            else
                set_state_to_regular();

            m_is_selected = false;
        }

        public void SetData(IMachMenuButtonDisplayable data)
        {        
            m_data = data;
            if (m_data.IsEnabled())
            {
                m_tab_selected_text.text = m_data.GetLabel();                
                if (m_is_selected)
                    set_state_to_selected();
                else
                    set_state_to_regular();
            }
            else
                set_state_to_disabled();
            gameObject.SetActive(m_data.IsVisible());
        }
        public void InitVisuals( DORNEMEXAnimationSystem anim_sys)
        {

        }		
        public void OnSelected()
        {
            set_state_to_selected();
        }
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
        }
        public void OnDeselected()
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
