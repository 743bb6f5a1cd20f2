/*
 * Holds card data for hiring a mgr in one series. The series name is the id and title, the series
 * logo is GetImage and the mgr photo is GetImage2. The mgr's name, bonus labels and bonus values
 * use the same getter numbers as the assignment card. All values are set once, through the
 * constructor and init.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements;

public class SeriesManagerHireCardDataElement : AMachListDataElement
{
    private string m_series_name;
    private Sprite m_series_logo;
    private Sprite m_mgr_photo;
    private bool m_has_mgr;
    private string m_mgr_name;
    private float m_mgr_bonus1;
    private float m_mgr_bonus2;
    private string m_mgr_bonus1_label;
    private string m_mgr_bonus2_label;

    /// <summary>
    /// Parameters pass each bonus next to its label, but the fields group the two floats and the
    /// two labels. The numbered getters restore the pairing: GetFloat with GetLabel2, and GetFloat2
    /// with GetLabel3.
    /// </summary>
    private void init(string series_name, Sprite series_logo, bool has_mgr, Sprite mgr_photo, string mgr_name, float bonus1, string label1, float bonus2, string label2)
    {
        m_series_name = series_name;
        m_series_logo = series_logo;
        m_has_mgr = has_mgr;
        m_mgr_photo = mgr_photo;
        m_mgr_name = mgr_name;
        m_mgr_bonus1 = bonus1;
        m_mgr_bonus2 = bonus2;
        m_mgr_bonus1_label = label1;
        m_mgr_bonus2_label = label2;
    }

    public SeriesManagerHireCardDataElement(string series_name, Sprite series_logo, bool has_mgr, Sprite mgr_photo, string mgr_name, float bonus1, string label1, float bonus2, string label2)
    {
        init(series_name, series_logo, has_mgr, mgr_photo, mgr_name, bonus1, label1, bonus2, label2);
    }

    public override string GetId()
    {
        return m_series_name;
    }

    public override string GetTitle()
    {
        return m_series_name;
    }

    public override bool GetBool()
    {
        return m_has_mgr;
    }

    public override string GetLabel()
    {
        return m_mgr_name;
    }

    public override string GetLabel2()
    {
        return m_mgr_bonus1_label;
    }

    public override string GetLabel3()
    {
        return m_mgr_bonus2_label;
    }

    public override float GetFloat()
    {
        return m_mgr_bonus1;
    }

    public override float GetFloat2()
    {
        return m_mgr_bonus2;
    }

    /// <summary>
    /// Here the series logo, not the mgr photo, is the primary image, which is the reverse of the
    /// assignment card.
    /// </summary>
    public override Sprite GetImage()
    {
        return m_series_logo;
    }

    public override Sprite GetImage2()
    {
        return m_mgr_photo;
    }
}
