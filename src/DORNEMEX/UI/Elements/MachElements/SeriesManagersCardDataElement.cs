/*
 * Holds card data summarising the two mgrs of one series, marked by the bm and fm prefixes, each
 * with a photo, a name and two bonuses. The bm values take the first slot of each getter family
 * and the fm values the second. Floats are the exception: bm uses GetFloat and GetFloat2, and fm
 * continues at GetFloat3 and GetFloat4. The series name serves as both id and title.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements;

public class SeriesManagersCardDataElement : AMachListDataElement
{
    private string m_series_name;

    private Sprite m_bm_photo;
    private string m_bm_name;
    private float m_bm_bonus1;
    private float m_bm_bonus2;

    private Sprite m_fm_photo;
    private string m_fm_name;
    private float m_fm_bonus1;
    private float m_fm_bonus2;

    /// <summary>
    /// Copies values one to one. The bm group comes before the fm group in the parameters, the
    /// fields and the getters alike, so keep that order when adding values.
    /// </summary>
    private void init(string series_name, Sprite bm_photo, string bm_name, float bm_bonus1, float bm_bonus2, Sprite fm_photo, string fm_name, float fm_bonus1, float fm_bonus2)
    {
        m_series_name = series_name;

        m_bm_photo = bm_photo;
        m_bm_name = bm_name;
        m_bm_bonus1 = bm_bonus1;
        m_bm_bonus2 = bm_bonus2;

        m_fm_photo = fm_photo;
        m_fm_name = fm_name;
        m_fm_bonus1 = fm_bonus1;
        m_fm_bonus2 = fm_bonus2;
    }

    public SeriesManagersCardDataElement(string series_name, Sprite bm_photo, string bm_name, float bm_bonus1, float bm_bonus2, Sprite fm_photo, string fm_name, float fm_bonus1, float fm_bonus2)
    {
        init(series_name, bm_photo, bm_name, bm_bonus1, bm_bonus2, fm_photo, fm_name, fm_bonus1, fm_bonus2);
    }

    public override string GetId()
    {
        return m_series_name;
    }

    public override string GetTitle()
    {
        return m_series_name;
    }

    public override string GetLabel()
    {
        return m_bm_name;
    }

    public override string GetLabel2()
      {
        return m_fm_name;
    }

    public override float GetFloat()
    {
        return m_bm_bonus1;
    }

    public override float GetFloat2()
    {
        return m_bm_bonus2;
    }

    public override float GetFloat3()
    {
        return m_fm_bonus1;
    }

    public override float GetFloat4()
    {
        return m_fm_bonus2;
    }

    public override Sprite GetImage()
    {
        return m_bm_photo;
    }

    public override Sprite GetImage2()
    {
        return m_fm_photo;
    }
}
