/*
 * Shows wear plus inner, middle and outer temperature for each of the focus car's four tires.
 * Awake finds the text objects and decides once whether wear is displayed. Update reads the car's
 * component status every frame and writes the texts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VSTireInfoPanel : MonoBehaviour, IVisualRequiringViewport
{
    /// <summary>
    /// Text objects for one tire.
    /// </summary>
    class WheelInfo
    {
        public TextMeshProUGUI wear;
        public TextMeshProUGUI temp_in;
        public TextMeshProUGUI temp_mid;
        public TextMeshProUGUI temp_out;
    }

    WheelInfo[] m_wheel;
    int m_viewport_idx;
    /// <summary>
    /// Set once in Awake from the AI config's can_pit value; when true, wear shows a placeholder.
    /// </summary>
    bool m_disable_tirewear_display;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    WheelInfo[] make_wheelinfo()
    {
        // Index order is LF, RF, LR, RR across all four name arrays, and Update writes status
        // entry i into wheel i.
        var wear_names = new string[] { "LF_WearText", "RF_WearText", "LR_WearText", "RR_WearText" };
        var tempin_names = new string[] { "LF_TireTempIn", "RF_TireTempIn", "LR_TireTempIn", "RR_TireTempIn" };
        var tempmid_names = new string[] { "LF_TireTempMid", "RF_TireTempMid", "LR_TireTempMid", "RR_TireTempMid" };
        var tempout_names = new string[] { "LF_TireTempOut", "RF_TireTempOut", "LR_TireTempOut", "RR_TireTempOut" };

        WheelInfo[] wheel = new WheelInfo[4];
        for (int i = 0; i < wheel.Length; ++i)
        {
            wheel[i] = new WheelInfo();
            wheel[i].wear = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, wear_names[i]);
            wheel[i].temp_in = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, tempin_names[i]);
            wheel[i].temp_mid = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, tempmid_names[i]);
            wheel[i].temp_out = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, tempout_names[i]);
        }
        
        return wheel;
    }

    void Awake()
    {
        m_wheel = make_wheelinfo();

        m_disable_tirewear_display = !SlowlyCalculateWhetherPlayerCanPit();
    }

    string get_tirewear_text(float wear)
    {
        if (m_disable_tirewear_display)
        {
            // Placeholder shown when pitting is not allowed.
            return "- -";
        }
        else
        {
            // Formatted as a whole percentage, so 0.37 shows as 37 with a percent sign.
            return string.Format("{0:p0}", wear);
        }
    }

    void Update()
    {
        PhysType.LCarComponentStatus status;
        PhysDLL.LMPhysicsGetCarComponentStatus(out status, DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx));

        // Loops over the status array's length, so m_wheel must have at least that many entries.
        for (int i = 0; i < status.tire_status.Length; ++i)
        {
            m_wheel[i].wear.text = get_tirewear_text(status.tire_status[i].wear);
            // Temperatures are rounded to whole numbers with group separators, so 185.6 becomes
            // 186°.
            m_wheel[i].temp_in.text = string.Format("{0:n0}°", status.tire_status[i].inner_temp);
            m_wheel[i].temp_mid.text = string.Format("{0:n0}°", status.tire_status[i].middle_temp);
            m_wheel[i].temp_out.text = string.Format("{0:n0}°", status.tire_status[i].outer_temp);
        }
    }

    private void NotifySlideOutComplete()
    {
    }

	/// <summary>
	/// Reads can_pit from the AI config.
	/// </summary>
	public static bool SlowlyCalculateWhetherPlayerCanPit()
	{
		return DORNEMEXProviderManager.GetGlobal().GetAIConfig().can_pit;
	}
}
