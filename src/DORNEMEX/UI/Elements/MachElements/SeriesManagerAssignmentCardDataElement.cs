/*
 * Holds card data for a series mgr slot: whether a mgr is present, whether it is the current one,
 * and the mgr's photo, name, two bonuses with their labels, and a colour. The name comes back as
 * GetLabel, the bonus labels as GetLabel2 and GetLabel3, and the bonus values as GetFloat and
 * GetFloat2. All values are fixed once the constructor has run.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements;

public class SeriesManagerAssignmentCardDataElement : AMachListDataElement
{
    private bool m_has_mgr;
    private bool m_is_current_mgr;

    private Sprite m_mgr_photo;
    private string m_mgr_name;
    private float m_mgr_bonus1;
    private float m_mgr_bonus2;
    private string m_mgr_bonus1_label;
    private string m_mgr_bonus2_label;
    private Color m_mgr_color;

    /// <summary>
    /// Parameters pass each bonus next to its label, while the fields group the two floats and then
    /// the two labels. The getter numbers restore the pairing, so bonus1 goes with label1.
    /// </summary>
    private void init(bool has_mgr, bool is_current_mgr, Sprite mgr_photo, string mgr_name, float bonus1, string label1, float bonus2, string label2, Color c)
    {
        m_has_mgr = has_mgr;
        m_is_current_mgr = is_current_mgr;
        m_mgr_photo = mgr_photo;
        m_mgr_name = mgr_name;
        m_mgr_bonus1 = bonus1;
        m_mgr_bonus2 = bonus2;
        m_mgr_bonus1_label = label1;
        m_mgr_bonus2_label = label2;
        m_mgr_color = c;
    }

    public SeriesManagerAssignmentCardDataElement(bool has_mgr, bool is_current_mgr, Sprite mgr_photo, string mgr_name, float bonus1, string label1, float bonus2, string label2, Color c)
    {
        init(has_mgr, is_current_mgr, mgr_photo, mgr_name, bonus1, label1, bonus2, label2, c);
    }

    /// <summary>
    /// The id is the mgr name, so two cards built with the same name share an id.
    /// </summary>
    public override string GetId()
	{
		return m_mgr_name;
	}

    public override bool GetBool()
    {
        return m_has_mgr;
    }

    public override bool GetBool2()
    {
        return m_is_current_mgr;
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

    public override Sprite GetImage()
    {
        return m_mgr_photo;
    }

    /// <summary>
    /// The colour is returned exactly as passed; nothing here derives it from the other values.
    /// </summary>
    public override Color GetColor()
    {
        return m_mgr_color;
    }
}
