/*
 * Holds card data for one sponsor interest stage: an id, a logo and a brand logo, money values,
 * availability numbers, status flags and two descriptions, all set once by the constructor. The
 * ints come back as GetInt to GetInt5: per race, sign bonus, discount, showcase available and race
 * available. The flags come back as GetBool to GetBool5: current, achieved, upcoming, up next and
 * opportunity passed. The requirement text is GetLabel and the next-showcase text is GetLabel2.
 * Each flag is stored on its own, so nothing here keeps them mutually exclusive.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements;

public class SponsorInterestCardDataElement : AMachListDataElement
{
    private string m_id;
    private Sprite m_image;
    private int m_per_race;
    private int m_sign_bonus;
    /// <summary>
    /// The discount is an int here and is returned by GetInt3, whereas the sponsor card keeps its
    /// discount as a float behind GetFloat.
    /// </summary>
    private int m_discount;
    private Sprite m_brand_logo;
    private bool m_is_current;
    private bool m_is_achieved;
    private bool m_is_upcoming;
    private bool m_is_up_next;
    private string m_requirement_description;
    private string m_next_showcase_description;
    private int m_showcase_available;
    private int m_race_available;
    private bool m_opportunity_has_passed;

    /// <summary>
    /// Takes arguments in the same order as the public constructor and copies each one into its
    /// matching field.
    /// </summary>
    private void init(string id, Sprite logo, int per_race, int sign_bonus, int discount, Sprite brand_logo, bool is_current, bool is_achieved, bool is_upcoming, bool is_up_next, string requirement_description, string next_showcase_description, int showcase_available, int race_available, bool opp_has_passed)
    {
        m_id = id;
        m_image = logo;
        m_per_race = per_race;
        m_sign_bonus = sign_bonus;
        m_discount = discount;
        m_brand_logo = brand_logo;
        m_is_current = is_current;
        m_is_achieved = is_achieved;
        m_is_upcoming = is_upcoming;
        m_is_up_next = is_up_next;
        m_requirement_description = requirement_description;
        m_next_showcase_description = next_showcase_description;
        m_showcase_available = showcase_available;
        m_race_available = race_available;
        m_opportunity_has_passed = opp_has_passed;
    }

    public SponsorInterestCardDataElement(string id, Sprite logo, int per_race, int sign_bonus, int discount, Sprite brand_logo, bool is_current, bool is_achieved, bool is_upcoming, bool is_up_next, string requirement_description, string next_showcase_description, int showcase_available, int race_available, bool opportunity_has_passed)
    {
        init(id, logo, per_race, sign_bonus, discount, brand_logo, is_current, is_achieved, is_upcoming, is_up_next, requirement_description, next_showcase_description, showcase_available, race_available, opportunity_has_passed);
    }

    /// <summary>
    /// The id is returned exactly as passed rather than being built from other fields.
    /// </summary>
    public override string GetId()
    {
        return m_id;
    }

    public override Sprite GetImage()
    {
        return m_image;
    }

    public override Sprite GetImage2()
    {
        return m_brand_logo;
    }

    public override int GetInt()
    {
        return m_per_race;
    }

    public override int GetInt2()
    {
        return m_sign_bonus;
    }

    public override int GetInt3()
    {
        return m_discount;
    }

    public override int GetInt4()
    {
        return m_showcase_available;
    }

    public override int GetInt5()
    {
        return m_race_available;
    }

    public override bool GetBool()
    {
        return m_is_current;
    }

    public override bool GetBool2()
    {
        return m_is_achieved;
    }

    public override bool GetBool3()
    {
        return m_is_upcoming;
    }

    public override bool GetBool4()
    {
        return m_is_up_next;
    }

    public override bool GetBool5()
    {
        return m_opportunity_has_passed;
    }

    public override string GetLabel()
    {
        return m_requirement_description;
    }

    public override string GetLabel2()
    {
        return m_next_showcase_description;
    }
}
