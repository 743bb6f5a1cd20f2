/*
 * Drives a season home menu button whose look is handled by an OverlapingButtonAnimationSystem.
 * SetData copies the title and icon only when the data is enabled. The list's selection callbacks
 * map to SetSelected on that system. Selection state lives in the animation system, not in a
 * field, so it survives rebinding through SetData.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{

public class SeasonHomeMenuButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

#pragma warning disable 0649 // Never assigned
   [SerializeField]
   TextMeshProUGUI m_title = null;
   
   [SerializeField]
   Image m_selected_icon = null;

   [SerializeField]
   OverlapingButtonAnimationSystem m_overlaping_button_anim_sys = null;
#pragma warning restore 0649

   IMachMenuButtonDisplayable m_data;

   void set_state_to_regular(bool instant)
   {
      m_overlaping_button_anim_sys.SetSelected(false, instant);
   }

   /// <summary>
   /// Disabled uses the same unselected look as regular; the two cases differ only in the data's
   /// enabled flag.
   /// </summary>
   void set_state_to_disabled(bool instant)
   {
      m_overlaping_button_anim_sys.SetSelected(false, instant);
   }

   void set_state_to_selected(bool instant)
   {
      m_overlaping_button_anim_sys.SetSelected(true, instant);
   }

   void set_state_to_deselected()
   {
      if (!m_data.IsEnabled())
      {
         set_state_to_disabled(false);
      }
      else
      {
         set_state_to_regular(false);
      }
   }

   void Start()
   {
      // Init runs in Start, before the first frame this button is active.
      m_overlaping_button_anim_sys.Init();
   }

   void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
   {
      m_data = data;

      if (m_data.IsEnabled())
      {
         m_title.text = m_data.GetTitle();
         m_selected_icon.sprite = m_data.GetImage();
         // A button that is already selected is re-selected with an animated transition, while an
         // unselected one snaps at once to regular.
         if (m_overlaping_button_anim_sys.GetSelected())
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

   IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
   {
      // The interaction coroutine finishes only after the animation system's own interaction
      // animation has completed.
      yield return m_overlaping_button_anim_sys.OnInteracted();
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
