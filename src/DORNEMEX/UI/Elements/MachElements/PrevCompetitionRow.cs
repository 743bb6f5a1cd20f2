/*
 * Shows one row of previous-competition results bound to an IMachMenuButtonDisplayable. SetData
 * stores the data and redraws at once. Update then redraws every frame, so the row follows any
 * later change in what the data returns. A non-null image marks a recorded result, and the row
 * then shows the rank image, an ordinal rank and the race time. Without an image the series logo
 * is shown and the rank and time fields get placeholders.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{

public class PrevCompetitionRow : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

#pragma warning disable 0649 // Never assigned
   [SerializeField]
   TextMeshProUGUI m_title_text = null;
   
   [SerializeField]
   TextMeshProUGUI m_date_text = null;

   [SerializeField]
   Image m_series_logo = null;

   [SerializeField]
   Image m_rank_image = null;

   [SerializeField]
   TextMeshProUGUI m_rank_text = null;

   [SerializeField]
   TextMeshProUGUI m_race_time = null;

#pragma warning restore 0649

   bool m_is_selected;
   IMachMenuButtonDisplayable m_data;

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
      if (!m_data.IsEnabled())
      {
         set_state_to_disabled();
      }
      else
      {
         set_state_to_regular();
      }

      m_is_selected = false;
   }

   /// <summary>
   /// Null data is handled because Update can run before SetData has bound anything. Both images
   /// are then hidden and the text shows placeholders.
   /// </summary>
   void do_update()
   {
      if (m_data != null)
      {
         m_title_text.text = m_data.GetTitle();
         m_date_text.text = m_data.GetSubHeading();

         // The image doubles as the has-a-result flag. GetInt supplies the rank passed to
         // MakeOrdinalString and GetLabel supplies the race time.
         if (m_data.GetImage() != null)
         {
            m_rank_image.gameObject.SetActive(true);
            m_rank_image.sprite = m_data.GetImage();
            m_series_logo.gameObject.SetActive(false);

            m_rank_text.text = StringUtil.MakeOrdinalString(m_data.GetInt());
            m_race_time.text = m_data.GetLabel();
         }
         else
         {
            m_rank_image.gameObject.SetActive(false);
            m_series_logo.gameObject.SetActive(true);
            m_rank_text.text = "--";
            m_race_time.text = "N/A";
         }
      }
      else
      {
         m_title_text.text = "";
         m_date_text.text = "";

         m_rank_image.gameObject.SetActive(false);
         m_series_logo.gameObject.SetActive(false);
         m_rank_text.text = "--";
         m_race_time.text = "N/A";
      }
   }

   private void Update()
   {
      do_update();
   }

   void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
   {
      m_data = data;
      
      if (m_data.IsEnabled())
      {
         if (m_is_selected)
         {
            set_state_to_selected();
         }
         else
         {
            set_state_to_regular();
         }
      }
      else
      {
         set_state_to_disabled();
      }

      // SetActive runs before do_update, and the redraw happens even for a hidden row, so its text
      // is current whenever it is shown.
      gameObject.SetActive(m_data.IsVisible());

      do_update();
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
