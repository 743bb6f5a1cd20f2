/*
 * Drives a popup menu button that mirrors an IMachMenuButtonDisplayable. SetData copies its label
 * and picks the regular, disabled or highlighted animator state, and the list calls OnSelected and
 * OnDeselected as focus moves. m_is_selected survives SetData, so a focused button rebound to new
 * data stays highlighted. The title colour is set with each animator state, so text and background
 * change together.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{

public class PopupMenuButton : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
{

#pragma warning disable 0649 // Never assigned
   [SerializeField]
   TextMeshProUGUI m_title;

   [SerializeField]
   Animator m_button_animator;

#pragma warning restore 0649

   bool m_is_selected;
   IMachMenuButtonDisplayable m_data;

   /// <summary>
   /// State hashes are computed once per instance, so Play calls skip string lookups.
   /// </summary>
   readonly int normal_anim = Animator.StringToHash("Button_Normal");
   readonly int highlighted_anim = Animator.StringToHash("Button_Highlighted");
   readonly int disabled_anim = Animator.StringToHash("Button_Disabled");


   void set_state_to_regular(bool instant)
   {
      // Playing layer 0 at normalized time 1 jumps to the end of the state, so the button shows
      // its final look with no transition.
      if (instant)
         m_button_animator.Play(normal_anim, 0, 1);
      else
         m_button_animator.Play(normal_anim);

      m_title.color = MachStyleSupplier.mainTextColor;
   }

   void set_state_to_disabled(bool instant)
   {
      if (instant)
         m_button_animator.Play(disabled_anim, 0, 1);
      else
         m_button_animator.Play(disabled_anim);

      m_title.color = MachStyleSupplier.mainTextColorDisabled;
   }

   void set_state_to_selected()
   {
      m_button_animator.Play(highlighted_anim);
      m_is_selected = true;

      m_title.color = MachStyleSupplier.mainTextColorSelected;
   }

   void set_state_to_deselected()
   {
      // Deselection re-checks the data, so a button disabled while focused falls back to the
      // disabled look rather than the regular one.
      if (!m_data.IsEnabled())
      {
         set_state_to_disabled(false);
      }
      else
      {
         set_state_to_regular(false);
      }

      m_is_selected = false;
   }

   void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
   {
      m_data = data;

      m_title.text = m_data.GetLabel();
      if (m_data.IsEnabled())
      {
         if (m_is_selected)
         {
            set_state_to_selected();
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

      // Visibility is applied after the state, so a hidden button already has the right look when
      // it is shown again.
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
