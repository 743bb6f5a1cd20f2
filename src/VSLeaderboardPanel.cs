/*
 * Fills a five-row ahead/behind table around one viewport's focus car each frame from the physics
 * ahead/behind list. It stops refreshing once that car has finished. Awake binds the rows to
 * children named PlaceText, NameText and ValText numbered 1 to 5. List element i always writes row
 * i.
 */
using TMPro;
using UnityEngine;
using DORNEMEX.Types;

public class VSLeaderboardPanel : MonoBehaviour, IVisualRequiringViewport
{
    private class Row
    {
        public TextMeshProUGUI place;
        public TextMeshProUGUI name;
        public TextMeshProUGUI val;
    }

    Row[] m_row;
    const string NO_DATA_STR = "---";
    int m_viewport_idx;

    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        this.m_viewport_idx = viewport_idx;
    }

    // Hardcoded length for now for speed.
    //
    Row[] make_rows()
    {
        Row[] r = new Row[5];
        for (int i = 0; i < r.Length; i++)
        {
            r[i] = new Row();
            r[i].place = VSUtil.FindChildComponent<TextMeshProUGUI>(this.gameObject, "PlaceText" + (i + 1));
            r[i].name = VSUtil.FindChildComponent<TextMeshProUGUI>(this.gameObject, "NameText" + (i + 1));
            r[i].val = VSUtil.FindChildComponent<TextMeshProUGUI>(this.gameObject, "ValText" + (i + 1));
        }

        return r;
    }

    void Awake()
    {
        m_row = make_rows();
    }

    void Update()
    {
        var fc = DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx);
        // Once the focus car has finished, the rows keep whatever they last showed.
        if (DORNEMEXProviderManager.GetGlobal().GetRecordProvider().IsCarFinished(fc))
        {
            return;
        }

        PhysType.LAheadBehindList abl;
        PhysDLL.LMPhysicsGetAheadBehindList(out abl, m_viewport_idx);

        PhysType.LAheadBehindElement[] abe = abl.elem;
        // This stays true for every element before the focus car and turns false after it.
        // FormatAheadBehindTime is therefore called with true for cars listed ahead and false for
        // cars listed behind.
        bool leader = true;
        CarList gcl = CarList.GetGlobal();

        for (int i = 0; i < abe.Length; i++)
        {
            bool is_player = abe[i].car_idx == fc;
            var r = m_row[i];

            if (is_player)
            {
                // The focus car's own row shows its name with an empty gap value.
                r.val.text = "";
                var p = gcl[abe[i].car_idx].persona;
                r.name.SetText(p.driverName, p.isVerifiedPlayer);
            }
            else if (abe[i].car_idx >= 0)
            {
                r.val.text = VSUtil.FormatAheadBehindTime(leader, abe[i].time_from_focus_car);
                r.val.font = BaseMonoSingleton<DORNEMEXFontProvider, DORNEMEXFontProvider>.Instance.tmpro_regularFont;
                var p = gcl[abe[i].car_idx].persona;
                r.name.SetText(p.driverName, p.isVerifiedPlayer);
            }
            else
            {
                // A negative car index marks an empty slot, and every column shows "---".
                r.val.text = NO_DATA_STR;
                r.name.SetText(NO_DATA_STR, false);
            }

            r.place.text = abe[i].car_idx >= 0 ? abe[i].place.ToString() : NO_DATA_STR;

            if (is_player)
            {
                leader = false;
            }
        }
    }

    void SlideOutComplete()
    {

    }
}
