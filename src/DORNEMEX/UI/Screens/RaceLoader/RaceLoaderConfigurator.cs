/*
 * On Awake, points an additive scene loader at the current event's track day scene and fills the
 * global options hub with race settings. The multiplayer path runs when the game state has a net
 * game model. It takes settings from the cached lobby info, fixes AI, tire wear and drafting at
 * normal values, and turns off practice and qualifying. The single player path uses the current
 * scenario if there is one, and otherwise uses track and player settings, with competition mode
 * forcing harsher values. Both paths first install a race results handler built from the player's
 * track record.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.MachUI;
using DORNEMEX.CarManager;
using DORNEMEX.Utility;
using DORNEMEX.Utility.AssetBundles;
using GSSettings = DORNEMEX.GameState.Settings;

namespace DORNEMEX.UI.Screens.RaceLoader
{
public class RaceLoaderConfigurator : MonoBehaviour
{
    //Asset loading
    [SerializeField]
    private AssetBundleAdditiveSceneLoader m_loader;

    /// <summary>
    /// The bundle path is Tracks/ followed by the day assets bundle name, so bundle x gives
    /// Tracks/x; the scene name is copied unchanged.
    /// </summary>
    private void configure_loader() 
    {
        var info = DORNEMEXOptionsHub.GetGlobal().GetEventInfo();

        m_loader.sceneBundle = "Tracks/" + info.track.dayAssets.assetBundle;
        m_loader.sceneName = info.track.dayAssets.sceneName;
    }


    //functions to convert from track settings codes to game codes
    private static bool are_showcase_races_enabled()
    {
        return true;
    }

    /// <summary>
    /// Only the two PRACTICE_ modes enable practice; any other value, listed or not, gives false.
    /// </summary>
    private static bool is_practice_enabled(GSSettings.PQRSetting mode) 
    {
        switch (mode) 
        {
            case GSSettings.PQRSetting.PRACTICE_QUICK_QUALIFY :
            case GSSettings.PQRSetting.PRACTICE_QUALIFY :
                return true;
            case GSSettings.PQRSetting.QUICK_QUALIFY :
            case GSSettings.PQRSetting.QUALIFY :
            case GSSettings.PQRSetting.RACE_ONLY :
                return false;
        }
        return false;
    }

    /// <summary>
    /// Quick qualify modes map to classic and full qualify modes to modern, and race-only disables
    /// qualifying; an unlisted value falls back to classic.
    /// </summary>
    private static DORNEMEXOptionsHub.QualifyType get_qualify_type (GSSettings.PQRSetting mode) 
    {
        switch (mode) 
        {
            case GSSettings.PQRSetting.PRACTICE_QUICK_QUALIFY :
            case GSSettings.PQRSetting.QUICK_QUALIFY :
                return DORNEMEXOptionsHub.QualifyType.QT_CLASSIC;
            case GSSettings.PQRSetting.PRACTICE_QUALIFY :
            case GSSettings.PQRSetting.QUALIFY :
                return DORNEMEXOptionsHub.QualifyType.QT_MODERN;
            case GSSettings.PQRSetting.RACE_ONLY :
                return DORNEMEXOptionsHub.QualifyType.QT_DISABLED;
        }
        return DORNEMEXOptionsHub.QualifyType.QT_CLASSIC;
    }

    /// <summary>
    /// Light damage maps to the normal physics damage mode; an unlisted value gives damage off.
    /// </summary>
    private static PhysType.DamageMode convert_damage_mode (TrackSettingsConfig.DamageSettings ds) 
    {
        switch (ds) 
        {
            case TrackSettingsConfig.DamageSettings.NO_DAMAGE :
                return PhysType.DamageMode.DMG_OFF;
            case TrackSettingsConfig.DamageSettings.LIGHT_DAMAGE :
                return PhysType.DamageMode.DMG_NORMAL;
            case TrackSettingsConfig.DamageSettings.FULL_DAMAGE :
                return PhysType.DamageMode.DMG_FULL;
        }
        return PhysType.DamageMode.DMG_OFF;
    }

    /// <summary>
    /// Maps each flag setting one to one onto physics rules; an unlisted value gives no flags.
    /// </summary>
    private static PhysType.Rules convert_rules (TrackSettingsConfig.FlagSettingsType fs) 
    {
        switch (fs) 
        {
            case TrackSettingsConfig.FlagSettingsType.NO_FLAGS :
                return PhysType.Rules.FLAGS_NONE;
            case TrackSettingsConfig.FlagSettingsType.BLACK_FLAGS :
                return PhysType.Rules.FLAGS_BLACK_ONLY;
            case TrackSettingsConfig.FlagSettingsType.ALL_FLAGS :
                return PhysType.Rules.FLAGS_ALL;
            case TrackSettingsConfig.FlagSettingsType.ALL_FLAGS_STRICT_YELLOWS :
                return PhysType.Rules.FLAGS_ALL_STRICT_YELLOWS;
            case TrackSettingsConfig.FlagSettingsType.ALL_FLAGS_MANUAL :
                return PhysType.Rules.FLAGS_ALL_MANUAL;
        }
        return PhysType.Rules.FLAGS_NONE;
    }

    /// <summary>
    /// Looks up the player's record for the event's track in the current league and wraps it with
    /// the track and event ids.
    /// </summary>
    private static DORNEMEX.Game.RaceResultsHandler make_race_results_handler(DORNEMEXOptionsHub options_hub) 
    {
        IEventInfo ei = options_hub.GetEventInfo();
        TrackId track_id = ei.track.id;
        LeagueId league_id = LeagueManager.GetCurrentLeagueId();
           
        TrackRecord tr = GSProxy.playerState.GetTrackRecord(league_id, track_id, 0);

        DORNEMEX.Game.RaceResultsHandler h = new DORNEMEX.Game.RaceResultsHandler(track_id, ei.id, tr);
        return h;
    }

    private static void install_shared_options_hub_elements(DORNEMEXOptionsHub options_hub) 
    {
        options_hub.SetRaceResultsHandler(make_race_results_handler(options_hub));
    }


    private static void setup_singleplayer_options(DORNEMEXOptionsHub options_hub) 
    {
        install_shared_options_hub_elements(options_hub);

        bool competitionModeEnabled = CompetitionMode.IsCompetitionModeEnabled();

        // A current scenario replaces this whole block, so track settings for damage, flags, wear,
        // laps, drafting and stages are not applied here.
        if (GSProxy.gameState.GetScenarioManager() != null 
            && GSProxy.gameState.GetScenarioManager().GetCurrentScenario() != null) 
        {
            options_hub.SetScenario(GSProxy.gameState.GetScenarioManager().GetCurrentScenario());
        }
        else 
        {
            TrackSettings.Data tsd = GSProxy.gameState.GetTrackSettingsData();
            GSSettings.Data sd = GSProxy.playerState.GetSettingsData();

            PhysType.DamageMode dm = convert_damage_mode(tsd.damage);
            // Damage mode goes to both the car blender and the hub; the competition block below
            // overrides both in the same way.
            CarManager.CarBlender.SetDamageMode(dm);
            options_hub.SetDamageMode(dm);
            options_hub.SetRules(convert_rules(tsd.flag));
            options_hub.SetWearFactor(tsd.wearFactor);
            options_hub.SetPlayerTireWear(tsd.playerTireWear);
            options_hub.SetPlayerTireWearGripFalloff(tsd.playerTireWearGripFalloff);

            var rli = TrackSettingsConfig.GetRaceLengthInfo(tsd.raceLength);
            IEventInfo ei = options_hub.GetEventInfo();

            // Lap counts come from the race length setting resolved for this event.
            LapCounts lc = rli.GetLapCountForEvent(ei);
            options_hub.SetRaceLaps (lc);

            // Superspeedway tracks use the player's superspeedway draft factor; every other track
            // type uses draftFactorOther.
            bool ssw = ei.track.trackType == TrackData.TrackType.SUPERSPEEDWAY;
            if (ssw) 
            {
                options_hub.SetDraftInfluenceFactor(sd.draftFactorSuperSpeedway);
            }
            else 
            {
                options_hub.SetDraftInfluenceFactor(sd.draftFactorOther);
            }

            PhysType.StageConfiguration sc;
            if (tsd.enableStages == TrackSettingsConfig.EnableStagesType.ENABLED)
            {
                // Stages are built from the main event lap count, so they follow the chosen race
                // length.
                sc = PhysType.StageConfiguration.CreateFromEventInfo(ei, lc.GetMainEventLaps());   
            }
            else 
            {
                sc = PhysType.StageConfiguration.CreateEmpty();
            }
                
            options_hub.SetStageConfiguration(sc);

            // A missing career progress leaves the race marked as not a showcase.
            if (are_showcase_races_enabled())
            {
                bool is_showcase = false;
                ICareerProgress cp = GSProxy.gameState.GetCareerProgress();
                if (cp != null) 
                {
                    is_showcase = cp.IsNextRaceShowcase();
                }
                options_hub.SetIsShowcase(is_showcase);
            }

                //forced setups for competition mode
            if (competitionModeEnabled)
            {
                CarManager.CarBlender.SetDamageMode(PhysType.DamageMode.DMG_FULL);
                options_hub.SetDamageMode(PhysType.DamageMode.DMG_FULL);

                options_hub.SetPlayerTireWear(PhysType.PlayerTireWear.PTW_FASTER);
                options_hub.SetPlayerTireWearGripFalloff(PhysType.PlayerTireWearGripFalloff.PTG_MORE);

                if (ssw)
                {
                    options_hub.SetDraftInfluenceFactor(PhysType.DraftInfluenceFactor.DIF_LOW);
                }
                else
                {
                    options_hub.SetDraftInfluenceFactor(PhysType.DraftInfluenceFactor.DIF_LOWEST);
                }
            }
        }

        // Runs whether or not a scenario is active: an empty backwards rule, no tournament, and
        // practice and qualifying taken from the game state policy.
        options_hub.SetDrivingBackwardsRule("");

        options_hub.SetMPTournament(false);

        GSSettings.PQRSetting pqrSetting = GSProxy.gameState.GetGameStatePolicy().pqrSetting;
        options_hub.SetPracticeEnabled(is_practice_enabled(pqrSetting));
        options_hub.SetQualifyType(get_qualify_type(pqrSetting));

        var gs_settings = GSProxy.playerState.GetSettingsData();
        // Competition mode forces a loose AI pack spread, while AI fuel consumption and tire wear
        // still come from player settings.
        options_hub.SetMiscellaneousAIOptions(
            competitionModeEnabled ? PhysType.AIPackSpread.AIPS_LOOSE : gs_settings.aiPackSpread,
            gs_settings.aiFuelConsumption, gs_settings.aiTireWear
        );
    }

    /// <summary>
    /// Every value here comes from the lobby or is fixed, so the player's local settings play no
    /// part.
    /// </summary>
    private static void setup_multiplayer_options(DORNEMEXOptionsHub options_hub) 
    {
        install_shared_options_hub_elements(options_hub);
        INetLobby lobby = GSProxy.gameState.GetNetGameModel().GetCachedGameInfo();

        PhysType.DamageMode dm = convert_damage_mode(lobby.damageMode);
        CarManager.CarBlender.SetDamageMode(dm);
        options_hub.SetDamageMode(dm);

        options_hub.SetRules(convert_rules(lobby.flagSetting));

        options_hub.SetWearFactor(lobby.wearFactor);

        // The lobby gives one lap count, and SetAll applies it to every entry of LapCounts.
        LapCounts lc = new LapCounts();
        lc.SetAll(lobby.numLaps);
        options_hub.SetRaceLaps (lc);

        options_hub.SetDrivingBackwardsRule(lobby.drivingBackwardsRule);

        // Tournament mode is on for any lobby class other than Invalid.
        options_hub.SetMPTournament (lobby.tournamentClass != TournamentClass.Invalid);

        options_hub.SetStageConfiguration(lobby.stageCfg);

        options_hub.SetMiscellaneousAIOptions(
            PhysType.AIPackSpread.AIPS_NORMAL, 
            PhysType.AIFuelConsumption.AFC_NORMAL, 
            PhysType.AITireWear.ATW_NORMAL
        );

        options_hub.SetPlayerTireWear(PhysType.PlayerTireWear.PTW_NORMAL);
        options_hub.SetPlayerTireWearGripFalloff(PhysType.PlayerTireWearGripFalloff.PTG_NORMAL);
        options_hub.SetDraftInfluenceFactor(PhysType.DraftInfluenceFactor.DIF_NORMAL);

        options_hub.SetPracticeEnabled(false);
        options_hub.SetQualifyType(DORNEMEXOptionsHub.QualifyType.QT_DISABLED);
    }


    /// <summary>
    /// Whether a net game model exists is the only thing that selects the multiplayer path.
    /// </summary>
    private static bool is_multiplayer() 
    {
        return GSProxy.gameState.GetNetGameModel() != null;
    }

    private static void setup_options_hub() 
    {
        DORNEMEXOptionsHub ooo = DORNEMEXOptionsHub.GetGlobal();
        if (is_multiplayer())
            setup_multiplayer_options(ooo);
        else setup_singleplayer_options(ooo);
    }
        

    /// <summary>
    /// The loader is configured before the options are set up; both read the event info of the
    /// global options hub.
    /// </summary>
    void Awake()
    {
        configure_loader();
        setup_options_hub();
    }
}
}
