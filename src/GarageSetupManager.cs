using DORNEMEX;
using DORNEMEX.GameState;

/// <summary>
/// The setups each player can race with at this track: first the recommended presets, from the
/// track's default setup to its advanced one, then the player's own race and qualify setups,
/// which the garage can adjust and which are kept in the game state's setup warehouse.
/// </summary>
public class GarageSetupManager
{
    public class EditorInfo
    {
        public NHostData.GarageSetup setup;
        public GarageSetupWarehouse.Slot slot;
        public bool adjustable;
        public string name;
    }

    private const int RECOMMENDED_SETUP_COUNT = 9;

    private TrackId m_track;
    private LeagueId m_league;
    private int[] m_selected;

    public GarageSetupManager(TrackId track, int num_players, LeagueId league)
    {
        m_track = track;
        m_league = league;
        m_selected = new int[num_players];
        for (int i = 0; i < num_players; ++i) {
            m_selected[i] = GarageSetupForcer.IsForced() ? GarageSetupForcer.GetForcedSetup() : GetSavedSetupIndex(i, track, league);
        }
    }

    public static int GetNumberOfSetups()
    {
        return RECOMMENDED_SETUP_COUNT + 2;
    }

    public static int GetFirstAdjustableSetupIndex()
    {
        return RECOMMENDED_SETUP_COUNT;
    }

    /// <summary>
    /// The middle preset.
    /// </summary>
    public static int GetDefaultSetupIndex()
    {
        return RECOMMENDED_SETUP_COUNT / 2;
    }

    public static bool IsSetupAdjustable(int idx)
    {
        return idx >= GetFirstAdjustableSetupIndex();
    }

    private static GarageSetupWarehouse.Slot get_slot(int idx)
    {
        if (idx == RECOMMENDED_SETUP_COUNT) return GarageSetupWarehouse.Slot.Race;
        if (idx == RECOMMENDED_SETUP_COUNT + 1) return GarageSetupWarehouse.Slot.Qualify;
        return GarageSetupWarehouse.Slot.Invalid;
    }

    public static string GetSetupName(int idx)
    {
        if (!IsSetupAdjustable(idx)) {
            return string.Format("Recommended {0}", idx + 1);
        }
        return get_slot(idx) == GarageSetupWarehouse.Slot.Race ? "Custom Race" : "Custom Qualify";
    }

    /// <summary>
    /// The setup the player last chose for this track and league, kept in the player state, else
    /// the default preset.
    /// </summary>
    public static int GetSavedSetupIndex(int player_idx, TrackId track, LeagueId league)
    {
        return GSProxy.playerState.GetTrackSetupSelection(league, track, player_idx);
    }

    public int GetRecommendedSetupCount()
    {
        return RECOMMENDED_SETUP_COUNT;
    }

    public int GetNumSetups(int player_idx)
    {
        return GetNumberOfSetups();
    }

    public bool AreMultipleSetupsAvailable()
    {
        return GetNumberOfSetups() > 1;
    }

    public int GetSelectedSetupIdx(int player_idx)
    {
        return m_selected[player_idx];
    }

    public void SetSelectedSetupIdx(int player_idx, int idx)
    {
        if (idx < 0 || idx >= GetNumberOfSetups()) return;
        m_selected[player_idx] = idx;
        GSProxy.playerState.SetTrackSetupSelection(m_league, m_track, player_idx, idx);
    }

    private GarageSetupWarehouse.Key make_key(int player_idx, GarageSetupWarehouse.Slot slot)
    {
        return new GarageSetupWarehouse.Key(m_track, m_league, player_idx, slot);
    }

    private static NHostData.GarageSetup get_recommended_setup(int idx)
    {
        return CarDataProvider.GetGlobal().GetDefaultPlayerSetup((float)idx / (RECOMMENDED_SETUP_COUNT - 1));
    }

    public EditorInfo GetCurrentSetupInfo(int player_idx)
    {
        int idx = m_selected[player_idx];
        var info = new EditorInfo();
        info.slot = get_slot(idx);
        info.adjustable = IsSetupAdjustable(idx);
        info.name = GetSetupName(idx);
        if (!info.adjustable) {
            info.setup = get_recommended_setup(idx);
        } else {
            // A custom setup not made yet starts as the default preset.
            var dflt = new GarageSetupWarehouse.Value(get_recommended_setup(GetDefaultSetupIndex()));
            info.setup = GSProxy.gameState.GetGarageSetupWarehouse().GetSetup(dflt, make_key(player_idx, info.slot)).setup;
        }
        return info;
    }

    /// <summary>
    /// Stores s as the player's current custom setup; a preset cannot be changed.
    /// </summary>
    public void SetCurrentSetup(int player_idx, NHostData.GarageSetup s)
    {
        int idx = m_selected[player_idx];
        if (!IsSetupAdjustable(idx)) return;
        GSProxy.gameState.GetGarageSetupWarehouse().SetSetup(make_key(player_idx, get_slot(idx)), new GarageSetupWarehouse.Value(s));
    }
}
