/*
 * Displays one race of a rolling season as a tile bound to an IMachMenuButtonDisplayable: points
 * from GetInt, finishing place from GetInt2 and track name from GetTitle. A disabled element hides
 * the tile through its CanvasGroup alpha and clears the text. Enabled elements are fully opaque.
 * Each text field is optional and is skipped when it is not assigned.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{

public class RollingSeasonTile : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

#pragma warning disable 0649 // Never assigned
   [SerializeField]
   TextMeshProUGUI m_points = null;
   
   [SerializeField]
   TextMeshProUGUI m_finish = null;

   [SerializeField]
   TextMeshProUGUI m_track_name = null;
   
   [SerializeField]
   CanvasGroup m_base_canvas_group = null;
#pragma warning restore 0649

   IMachMenuButtonDisplayable m_data;
   bool m_is_selected;

   void set_state_to_disabled()
   {
      // Alpha 0 hides the tile but keeps the object active, so it stays in layout; whether the
      // object is active is decided in SetData.
      m_base_canvas_group.alpha = 0;
      if (m_points != null)
         m_points.text = "";
      if (m_finish != null)
         m_finish.text = "";
      if (m_track_name != null)
         m_track_name.text = "";
   }

   void set_state_to_regular()
   {
      m_base_canvas_group.alpha = 1;
      
   }

   void set_state_to_selected()
   {
      m_base_canvas_group.alpha = 1;
      set_state_to_regular();
      m_is_selected = true;
   }

   void set_state_to_deselected()
   {
      if (!m_data.IsEnabled())
         set_state_to_disabled();
      else
         set_state_to_regular();

      m_is_selected = false;
   }

   void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
   {
      m_data = data;

      if (m_data.IsEnabled())
      {
         if (m_points != null)
         {
            // Only positive points are shown, with a plus sign: 12 reads "+12" and 0 leaves the
            // field blank.
            if (m_data.GetInt() > 0)
               m_points.text = "+" + m_data.GetInt().ToString();
            else
               m_points.text = "";
         }

         if (m_finish != null)
         {
            // GetInt2 is read as a zero-based place. A value of 0 reaches MakeOrdinalString as 1,
            // and any negative value leaves the field blank.
            if (m_data.GetInt2() >= 0)
               m_finish.text = StringUtil.MakeOrdinalString(m_data.GetInt2() + 1);
            else
               m_finish.text = "";
         }

         if (m_track_name != null)
         {
            m_track_name.text = m_data.GetTitle();
         }

         // m_is_selected persists across SetData, so a focused tile that gets new data keeps its
         // selected state.
         if (m_is_selected)
            set_state_to_selected();
         else
            set_state_to_regular();
      }
      else
      {
         set_state_to_disabled();
      }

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
