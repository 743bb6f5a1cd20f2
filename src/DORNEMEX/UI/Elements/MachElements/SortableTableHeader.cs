/*
 * Header cell for a sortable table that shows a label from its bound IMachMenuButtonDisplayable
 * and marks selection by switching the label colour and showing the back image. The owning list
 * drives it through the IMachListable calls. SetData binds the data and repaints the cell.
 * OnSelected and OnDeselected restyle the cell and store a flag that later SetData calls reapply.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using DORNEMEX.Utility;
using System.Collections;
using System.Collections.Generic;

namespace DORNEMEX.UI.Elements.MachElements
{
	public class SortableTableHeader : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
	{
        [SerializeField]
		private TextMeshProUGUI m_name = null;
        [SerializeField]
		private Image m_back = null;
        /// <summary>
        /// Kept across SetData calls so that binding new data keeps the header's current selected
        /// look.
        /// </summary>
        bool m_is_selected = false;
        IMachMenuButtonDisplayable m_data = null;

        /// <summary>
        /// The selected look uses the selected title colour and shows the back image; the
        /// deselected helper reverses both.
        /// </summary>
        void set_state_to_selected()
        {
            m_name.color = MachStyleSupplier.titleColorSelected;
            m_back.enabled = true;
        }

        void set_state_to_deselected()
        {
            m_name.color = MachStyleSupplier.titleColor;
            m_back.enabled = false;
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {        
            m_data = data;
            // Disabled data leaves the label and style from the previous binding untouched; only
            // the visibility below is applied.
            if (m_data.IsEnabled())
            {
                m_name.text = m_data.GetLabel();                
                if (m_is_selected)
                    set_state_to_selected();
                else
                    set_state_to_deselected();
            }
            gameObject.SetActive(m_data.IsVisible());
        }
        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected();
            m_is_selected = true;
        }
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
        }
        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
            m_is_selected = false;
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
