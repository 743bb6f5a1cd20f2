using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.GameState;
using UnityEngine;

/// <summary>
/// Answers the simulation's questions about each car: its garage setup and its upgrades. Player
/// cars use the setup their player chose; the others use the track's AI setup.
/// </summary>
public class CarDataProvider : NHostData.ICarDataProvider
{
    private static CarDataProvider g_global;

    private Dictionary<int, NHostData.GarageSetup> m_player_setups = new Dictionary<int, NHostData.GarageSetup>();

    public CarDataProvider()
    {
        g_global = this;
    }

    public static CarDataProvider GetGlobal()
    {
        return g_global;
    }

    private static RaceTrackData.SetupData get_setup_data()
    {
        RaceTrackData rtd = DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.raceTrackData;
        if (rtd == null || rtd.setups == null) return null;
        return RaceTrackData.GetChassisData(rtd.setups, LeagueManager.GetCurrentLeagueChassisInfo().id);
    }

    private static NHostData.GarageSetup make_setup(RaceTrackData.SetupData d, GarageSetupAsset src)
    {
        return (d == null || src == null) ? default(NHostData.GarageSetup) : d.MakeSetup(src);
    }

    /// <summary>
    /// The track's recommended setup for the player, frac of the way from its default setup (0)
    /// to its advanced one (1).
    /// </summary>
    public NHostData.GarageSetup GetDefaultPlayerSetup(float frac)
    {
        RaceTrackData.SetupData d = get_setup_data();
        NHostData.GarageSetup a = make_setup(d, d != null ? d.default_setup : null);
        if (d == null || d.advanced_setup == null) return a;
        NHostData.GarageSetup b = make_setup(d, d.advanced_setup);
        return lerp(a, b, Mathf.Clamp01(frac));
    }

    public void SetPlayerSetup(int player_idx, NHostData.GarageSetup setup)
    {
        m_player_setups[player_idx] = setup;
    }

    void NHostData.ICarDataProvider.GetSetupByCarNumber(out NHostData.GarageSetup setup, int car_number)
    {
        var player = CarList.GetGlobal()[car_number] as PlayerCarEntry;
        if (player != null && m_player_setups.TryGetValue(player.player_idx, out setup)) {
            return;
        }
        RaceTrackData.SetupData d = get_setup_data();
        setup = make_setup(d, d != null ? d.ai_setup : null);
    }

    void NHostData.ICarDataProvider.GetUpgradesByCarNumber(out NHostData.CarUpgrades up, int car_number)
    {
        if (CarList.GetGlobal()[car_number].IsPlayerCar() && GSProxy.gameState.GetUpgrades() != null) {
            up = GSProxy.gameState.GetUpgrades().GetCarUpgrades(DORNEMEXOptionsHub.GetGlobal().GetEventInfo().track.trackType);
            return;
        }
        up = MakeDefaultUpgrade();
    }

    /// <summary>
    /// A car as built: every factor 1.
    /// </summary>
    public static NHostData.CarUpgrades MakeDefaultUpgrade()
    {
        var u = new NHostData.CarUpgrades();
        u.valid = true;
        u.power_factor = 1.0f;
        u.redline_factor = 1.0f;
        u.torque_peak_rpm_factor = 1.0f;
        u.power_peak_rpm_factor = 1.0f;
        u.mass_factor = 1.0f;
        u.drag_factor = 1.0f;
        u.front_grip = 1.0f;
        u.rear_grip = 1.0f;
        u.front_downforce = 1.0f;
        u.rear_downforce = 1.0f;
        u.front_compliance = 1.0f;
        u.rear_compliance = 1.0f;
        u.brake_force = 1.0f;
        u.damage_factor = 1.0f;
        u.breakdown_factor = 1.0f;
        u.pitcrew_speed = 1.0f;
        u.pitcrew_accuracy = 1.0f;
        return u;
    }

    /// <summary>
    /// Writes the setup as a garage setup asset "Assets/NAME.asset", where the provider manager
    /// gives an export name (the editor only); elsewhere nothing is written.
    /// </summary>
    public static void ExportSetup(NHostData.GarageSetup setup)
    {
        string name = DORNEMEXProviderManager.GetGlobal().GetExportSetupName();
        if (string.IsNullOrEmpty(name)) return;
        var asset = ScriptableObject.CreateInstance<GarageSetupAsset>();
        asset.setup = setup;
        CreateOrReplaceAsset(asset, string.Format("Assets/{0}.asset", name));
    }

    /// <summary>
    /// Asset files are written by the editor only; a running game has no asset database.
    /// </summary>
    public static void CreateOrReplaceAsset(Object asset, string path)
    {
        Debug.LogWarning(string.Format("Cannot write asset {0}: no asset database at run time", path));
    }

    private static NHostData.GarageSetup lerp(NHostData.GarageSetup a, NHostData.GarageSetup b, float t)
    {
        object r = a;
        foreach (var f in typeof(NHostData.GarageSetup).GetFields()) {
            f.SetValue(r, lerp_value(f.GetValue(a), f.GetValue(b), t));
        }
        return (NHostData.GarageSetup)r;
    }

    private static object lerp_value(object a, object b, float t)
    {
        if (a is float) return Mathf.Lerp((float)a, (float)b, t);
        object r = a;
        foreach (var f in a.GetType().GetFields()) {
            if (f.IsStatic) continue;
            f.SetValue(r, lerp_value(f.GetValue(a), f.GetValue(b), t));
        }
        return r;
    }
}
