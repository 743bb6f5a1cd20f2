/*
 * Holds card data for a series involvement choice: the name as id and title, the logo, star count
 * and team cost as ints, and four flags. Unlike most of these elements, the involved and confirmed
 * flags can change after construction through the two setters. A view that rereads GetBool2 and
 * GetBool4 therefore sees the latest choice.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements;

public class SeriesInvolvementCardDataElement : AMachListDataElement
{
    private string m_series_name;
    private Sprite m_series_logo;
    private int m_star_count;
    private int m_team_cost;
    private bool m_has_team;
    private bool m_is_involved;
    private bool m_is_abandoned;
    private bool m_is_confirmed;

    /// <summary>
    /// is_confirmed defaults to false, so callers that omit it build an unconfirmed card.
    /// </summary>
    public SeriesInvolvementCardDataElement(string series_name, Sprite series_logo, int star_count, int team_cost, bool has_team, bool is_involved, bool is_abandoned, bool is_confirmed = false)
    {
        m_series_name = series_name;
        m_series_logo = series_logo;
        m_star_count = star_count;
        m_team_cost = team_cost;
        m_has_team = has_team;
        m_is_involved = is_involved;
        m_is_abandoned = is_abandoned;
        m_is_confirmed = is_confirmed;
    }

    /// <summary>
    /// Only the involved and confirmed flags have setters. The team flag, abandoned flag, star
    /// count and cost stay as constructed.
    /// </summary>
    public void SetIsInvolved(bool is_involved)
    {
        m_is_involved = is_involved;
    }

    public void SetIsConfirmed(bool is_confirmed)
    {
        m_is_confirmed = is_confirmed;
    }

    public override string GetId()
    {
        return m_series_name;
    }

    public override string GetTitle()
    {
        return m_series_name;
    }

    public override Sprite GetImage()
    {
        return m_series_logo;
    }

    public override bool GetBool()
    {
        return m_has_team;
    }

    public override bool GetBool2()
    {
        return m_is_involved;
    }

    public override bool GetBool3()
    {
        return m_is_abandoned;
    }

    public override bool GetBool4()
    {
        return m_is_confirmed;
    }

    public override int GetInt()
    {
        return m_star_count;
    }

    public override int GetInt2()
    {
        return m_team_cost;
    }
}
