/*
 * Holds card data for a series team rating by wrapping a StarSummaryDisplay and reading each
 * number from it when a getter is called. Each tracked measure comes as a current and requirement
 * pair: fans in GetInt5 and GetInt6, wins in GetInt7 and GetInt8, championship wins in GetInt9 and
 * GetInt10, and car upgrade percent in GetFloat and GetFloat2. Star totals come back as GetInt to
 * GetInt4, and GetBool reports hasUnlockedDLC.
 */
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements;

public class TeamRatingCardDataElement : AMachListDataElement
{
    private string m_series_name;
    private Sprite m_series_logo;
    private StarSummaryDisplay m_display_data;

    public TeamRatingCardDataElement(string series_name, Sprite series_logo, StarSummaryDisplay star_summary_display)
    {
        m_series_name = series_name;
        m_series_logo = series_logo;
        m_display_data = star_summary_display;
    }

    public override string GetId()
    {
        return m_series_name;
    }

    public override string GetLabel()
    {
        return m_series_name;
    }

    public override Sprite GetImage()
    {
        return m_series_logo;
    }

    public override bool GetBool()
    {
        return m_display_data.hasUnlockedDLC;
    }

    public override int GetInt()
    {
        return m_display_data.currentStars;
    }

    public override int GetInt2()
    {
        return m_display_data.maxStars;
    }

    public override int GetInt3()
    {
        return m_display_data.currentDLCStars;
    }

    public override int GetInt4()
    {
        return m_display_data.maxDLCStars;
    }

    public override int GetInt5()
    {
        return m_display_data.currentValues.fans;
    }

    /// <summary>
    /// The requirement getters return 0 when requirements is null, so a view can show, for example,
    /// 12 fans against a requirement of 0. The current-value getters read currentValues directly,
    /// with no such check.
    /// </summary>
    public override int GetInt6()
    {
        if (m_display_data.requirements == null) {
            return 0;
        }
        return m_display_data.requirements.fans;
    }

    public override int GetInt7()
    {
        return m_display_data.currentValues.wins;
    }

    public override int GetInt8()
    {
        if (m_display_data.requirements == null)
        {
            return 0;
        }
        
        return m_display_data.requirements.wins;
    }

    public override int GetInt9()
    {
        return m_display_data.currentValues.championshipWins;
    }

    public override int GetInt10()
    {
        if (m_display_data.requirements == null)
        {
            return 0;
        }
        
        return m_display_data.requirements.championshipWins;
    }

    public override float GetFloat()
    {
        return m_display_data.currentValues.carUpgradePercent;
    }

    /// <summary>
    /// The float pair follows the same null rule, returning 0.0f.
    /// </summary>
    public override float GetFloat2()
    {
        if (m_display_data.requirements == null)
        {
            return 0.0f;
        }
        
        return m_display_data.requirements.carUpgradePercent;
    }
}
