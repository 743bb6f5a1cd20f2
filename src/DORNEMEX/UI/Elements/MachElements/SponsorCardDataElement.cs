/*
 * Holds card data for a sponsor offer. It carries the title as id and title, the sponsor logo and
 * a manufacturer image, the per-race pay and signing bonus as ints, and a discount as a float.
 * Values are fixed once built.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements;

public class SponsorCardDataElement : AMachListDataElement
{
    private string m_title;
    private Sprite m_image;
    private Sprite m_manufacturer_image;
    private int m_per_race;
    private int m_sign_bonus;
    private float m_discount;

    /// <summary>
    /// The logo parameter is stored as m_image and returned by GetImage. The manufacturer image
    /// comes last in the parameters and is returned through GetImage2.
    /// </summary>
    private void init(string title, Sprite logo, int per_race, int sign_bonus, float discount, Sprite manufacturer_image)
    {
        m_title = title;
        m_image = logo;
        m_per_race = per_race;
        m_sign_bonus = sign_bonus;
        m_discount = discount;
        m_manufacturer_image = manufacturer_image;
    }

    public SponsorCardDataElement(string title, Sprite logo, int per_race, int sign_bonus, float discount, Sprite manufacturer_image)
    {
        init(title, logo, per_race, sign_bonus, discount, manufacturer_image);
    }

    public override string GetId()
    {
        return m_title;
    }

    public override string GetTitle()
    {
        return m_title;
    }

    public override Sprite GetImage()
    {
        return m_image;
    }

    public override Sprite GetImage2()
    {
        return m_manufacturer_image;
    }

    public override int GetInt()
    {
        return m_per_race;
    }

    public override int GetInt2()
    {
        return m_sign_bonus;
    }

    public override float GetFloat()
    {
        return m_discount;
    }
}
