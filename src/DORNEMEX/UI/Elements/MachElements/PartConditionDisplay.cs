/*
 * Fills one part-condition row from a CarPartDisplay and a department name. A condition of -1 or
 * lower is treated as no part. In that case the row shows placeholder text in the disabled colours
 * and hides the warning. Otherwise it shows the condition label and the performance values, and
 * tints the status and current performance with the threshold colour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using DORNEMEX.GameState;

using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
public class PartConditionDisplay : MonoBehaviour
{

   [SerializeField]
   Image m_icon = null;

   [SerializeField]
   GameObject m_warning = null;

   [SerializeField]
   TextMeshProUGUI m_dept = null;

   [SerializeField]
   TextMeshProUGUI m_status = null;

   [SerializeField]
   TextMeshProUGUI m_current_performance = null;

   [SerializeField]
   TextMeshProUGUI m_max_performance = null;

   public void SetData(CarPartDisplay cp_display_info, string department_name)
   {
      m_icon.sprite = cp_display_info.icon;
      // Any condition of zero or above counts as a fitted part, and this sign check is the only
      // thing that separates the two layouts.
      if (cp_display_info.condition>-1)
      {
         m_dept.text = department_name;
         m_status.text = CareerProgressUtil.GetPartConditionThresholdName(cp_display_info.conditionStatus);
         m_current_performance.text = "+"+cp_display_info.performanceSkill;
         m_max_performance.text = " / " + cp_display_info.performanceSkillMax;
         // The warning shows for POOR and WORN_OUT, not only the worst.
         m_warning.SetActive(cp_display_info.conditionStatus >= DORNEMEX.Game.CarPartConditionStatus.CPCS_POOR);

         Color color = CareerProgressUtil.GetPartConditionThresholdColor(cp_display_info.conditionStatus);
         m_status.color = color;
         m_current_performance.color = color;

         // Max performance, department and icon keep the normal style colours, so only the
         // status-dependent fields change tint.
         m_max_performance.color = MachStyleSupplier.mainTextColor;
         m_dept.color = MachStyleSupplier.mainTextColor;
         m_icon.color = MachStyleSupplier.iconColor;
      }
      else
      {
         m_dept.text = department_name;
         m_status.text = "None";
         m_current_performance.text = "";
         m_max_performance.text = "--";

         m_warning.SetActive(false);

         m_dept.color = MachStyleSupplier.mainTextColorDisabled;
         m_current_performance.color = MachStyleSupplier.mainTextColorDisabled;
         m_max_performance.color = MachStyleSupplier.mainTextColorDisabled;
         m_status.color = MachStyleSupplier.mainTextColorDisabled;

         m_icon.color = MachStyleSupplier.iconColorDisabled;
      }

   }

}

}
