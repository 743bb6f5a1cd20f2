using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;
using DORNEMEX.Debug;
using DORNEMEX.Utility.AssetBundles;
using DORNEMEX.UI;
using DORNEMEX.Types;
using DORNEMEX.Globals;
using DORNEMEX.GameState;
using DORNEMEX.UI.TextureBuilder;

/// <summary>
/// m_warehouse is filled once by Setup. m_loaded_assets is filled per league by LoadAssetsForLeague
/// and emptied by UnloadAssets.
/// </summary>
public class PersonaAssetWarehouse : Singleton<PersonaAssetWarehouse>
{
    const string MASTER_MAP_ASSET = "MasterPersonaAssetMap.asset";
    const string PERSONA_BUNDLE_FOLDER = "PersonaAssets/";
    const string MASTER_MAP_BUNDLE = PERSONA_BUNDLE_FOLDER + "MasterPersonaAssetMap.rab";

    // persona id <-> asset map
    Dictionary<PersonaId, PersonaAssetContainer> m_loaded_assets = new Dictionary<PersonaId, PersonaAssetContainer>();

    // league id <-> warehouse map
    Dictionary<LeagueId, List<PersonaAssetWarehouseInfo>> m_warehouse = new Dictionary<LeagueId,List<PersonaAssetWarehouseInfo>>();

    #region helper functions

    /// <summary>
    /// Returns null when the asset is missing or is not a T.
    /// </summary>
    T get_abr_value<T>(AssetBundleRequest abr) where T:class
    {
        return abr.asset as T;
    }

    /// <summary>
    /// Only used outside the game project. A missing prefab is logged and skipped; otherwise the
    /// copy is parented under the app manager object.
    /// </summary>
    IEnumerator instantiate_track_prefab()
    {
        string name = "TrackPersonaAssetWarehouse";
        var req = DORNEMEXUnityResources.LoadAsyncGameYearAgnostic(name);
        yield return req;

        // instantiate each one of the prefabs, attach them to the track manager
        var obj = req.asset;
        if (obj == null)
        {
            Log.LogReportFormat("AppManager: {0} is null", name);
        }
        else
        {
            GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
            go.transform.SetParent(AppManager.GetAppManagerGameObject().transform);
        }
    }

    // this is used to get around a chicken/egg problem where we have a player
    // team with no persona(s) so we can preview the team.
    // we had planned to get personas for every team, however that was unrealistic
    // at the time this was introduced so alternative is to allow the loading step
    // to demand nop personas for the specified league
    static bool allow_leagues_without_personas()
    {
        // Always true, so LoadAssetsForLeague never indexes a league that has no persona list.
        return true;
    }

    // this makes it safe to allow persona-less leagues, because we don't really
    // ever want to have to ensure the list is non-null elsewhere
    void ensure_league_persona_list_exists(LeagueId league)
    {
        // Without this, indexing m_warehouse by a league that has no entries would throw
        // KeyNotFoundException.
        if (!m_warehouse.ContainsKey(league))
        {
            m_warehouse.Add(league, new List<PersonaAssetWarehouseInfo>());
        }
    }

    #endregion

    // load the master index map. this contains the dictionary of params
    // required to figure out persona id <-> league <-> bundle name mappings
    public static IEnumerator Setup()
    {
        // special shortcut for when running from track
        if (! AppManager.AppRunModeIsGameProject())
        {
            yield return Instance.instantiate_track_prefab();
            yield break;
        }

        // Setup must finish before any league is loaded; otherwise every league loads as empty.
        yield return AssetBundleManager.LoadBundleAsync(MASTER_MAP_BUNDLE);

        // pull down the static class that associates persona ids with league ids
        var abr = AssetBundleManager.GetAssetFromBundleAsync<MasterPersonaAssetMap>(MASTER_MAP_BUNDLE, MASTER_MAP_ASSET);
        yield return abr;
        MasterPersonaAssetMap master_map = abr.asset as MasterPersonaAssetMap;

        // for each key/value pair, construct the league to personas and personas to league maps
        for (int x=0 ; x < master_map.map.Count ; x++)
        {
            // The list is created before the first Add, since rows for one league can appear
            // anywhere in the map.
            Instance.ensure_league_persona_list_exists(master_map.map[x].league);
            Instance.m_warehouse[master_map.map[x].league].Add(master_map.map[x]);
        }

        // this bundle isn't needed any longer
        AssetBundleManager.UnloadBundle(MASTER_MAP_BUNDLE);

        // Releases the master map data now that the bundle holding it is gone.
        yield return Resources.UnloadUnusedAssets();
    }

    static IEnumerator wait_for_abr(string what, AssetBundleRequest abr)
    {
        yield return abr;
        // Keeps yielding one frame at a time until the request reports done.
        while (! abr.isDone)
        {
            yield return null;
        }
    }

    // downloads the assets needed for a particular league
    public static IEnumerator LoadAssetsForLeague(LeagueId league)
    {
        // so we don't blow up from not having bundles when running from track
        if (! AppManager.AppRunModeIsGameProject())
        {
            yield break;
        }

        if (allow_leagues_without_personas())
        {
            // Creates an empty list, so a league without personas loads nothing instead of
            // throwing.
            Instance.ensure_league_persona_list_exists(league);
        }

        // Each persona has its own bundle: it is loaded, its three sprites are read, then it is
        // unloaded. Dictionary.Add throws if a persona is already loaded, so a league must not
        // load twice without UnloadAssets in between.
        for (int x=0 ; x < Instance.m_warehouse[league].Count ; x++)
        {
            string bundle_name = PERSONA_BUNDLE_FOLDER + Instance.m_warehouse[league][x].bundleName;
            yield return AssetBundleManager.LoadBundleAsync(bundle_name);
            // get the headshot
            AssetBundleRequest abr = AssetBundleManager.GetAssetFromBundleAsync<Sprite>(bundle_name, Instance.m_warehouse[league][x].headshotName);
            // Any sprite whose name is missing from the bundle is stored as null.
            yield return wait_for_abr("headshotName", abr);
            var headshot = Instance.get_abr_value<Sprite>(abr);

            // get the logo
            abr = AssetBundleManager.GetAssetFromBundleAsync<Sprite>(bundle_name, Instance.m_warehouse[league][x].teamLogoName);
            yield return wait_for_abr("teamLogoName", abr);
            var team_logo = Instance.get_abr_value<Sprite>(abr);

            // get the car number
            abr = AssetBundleManager.GetAssetFromBundleAsync<Sprite>(bundle_name, Instance.m_warehouse[league][x].carNumberName);
            yield return wait_for_abr("carNumberName", abr);
            var car_number = Instance.get_abr_value<Sprite>(abr);

            // associate the proper assets with this persona id
            Instance.m_loaded_assets.Add(Instance.m_warehouse[league][x].id, new PersonaAssetContainer(headshot, team_logo, car_number));

            // done with this asset bundle
            AssetBundleManager.UnloadBundle(bundle_name);
        }

        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// DestroyImmediate with asset destruction allowed removes the sprites themselves. Anything
    /// still holding one is left with a destroyed object.
    /// </summary>
    public static IEnumerator UnloadAssets()
    {
        foreach (var asset in Instance.m_loaded_assets.Values)
        {
            asset.Unload();
        }

        Instance.m_loaded_assets.Clear();
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Uses assetId so a player persona shows its base persona's art. Custom and career ids use the
    /// character snapshot, or the generic custom headshot if there is none. Any other id must
    /// belong to a loaded league, or the lookup throws.
    /// </summary>
    public static Sprite GetHeadshot(IPersona persona)
    {
        PersonaId id = persona.assetId;

        if (! AppManager.AppRunModeIsGameProject())
        {
            return TrackPersonaAssetWarehouse.GetPersonaHeadshot();
        }

        if (id == PersonaId.CUSTOM_PLAYER_ID ||
            id == PersonaId.CAREER_PERSONA_ID)
        {
            Sprite custom_sprite = CareerCharacterState.GetCharacterSnapshot();
            if (custom_sprite == null)
            {
                custom_sprite = UIAssetWarehouse.GetCustomHeadshot();
            }
            return custom_sprite;
        }

        return Instance.m_loaded_assets[id].headshot;
    }

    public static Sprite GetTeamLogo(IPersona persona)
    {
        PersonaId id = persona.assetId;

        if (! AppManager.AppRunModeIsGameProject())
        {
            return TrackPersonaAssetWarehouse.GetPersonaTeamLogo();
        }

        // Callers must handle the null returned for the career persona.
        if (id == PersonaId.CAREER_PERSONA_ID)
        {
            // for the origin personas, the team logo should come from the master decal warehouse
            return null;
        }
        else if (id == PersonaId.CUSTOM_PLAYER_ID)
        {
            // should use the custom team logo, not the generic version
            return UIAssetWarehouse.GetCustomTeamLogo();
        }

        return Instance.m_loaded_assets[id].team_logo;
    }

    static Sprite get_custom_car_number_image(LeagueId league)
    {
        var chassis = LeagueManager.GetChassisForLeague(league);
        return TextureBuilder.Instance.GetRenderedCarNumberSprite(chassis.id);
    }

    static Sprite get_custom_car_number_image()
    {
        return get_custom_car_number_image(LeagueManager.GetCurrentLeagueId());
    }

    /// <summary>
    /// The league argument only affects custom and career personas; every other id uses the loaded
    /// assets.
    /// </summary>
    public static Sprite GetCarNumberImagePerfersLeague(IPersona persona, LeagueId league)
    {
        PersonaId id = persona.assetId;

        if (! AppManager.AppRunModeIsGameProject())
        {
            return TrackPersonaAssetWarehouse.GetPersonaCarNumber();
        }

        if (id == PersonaId.CAREER_PERSONA_ID ||
            id == PersonaId.CUSTOM_PLAYER_ID)
        {
            return get_custom_car_number_image(league);
        }

        return GetCarNumberImageByPersonaId(id);
    }

    /// <summary>
    /// Custom and career personas get the number rendered for the current league's chassis.
    /// </summary>
    public static Sprite GetCarNumberImage(IPersona persona)
    {
        PersonaId id = persona.assetId;

        if (! AppManager.AppRunModeIsGameProject())
        {
            return TrackPersonaAssetWarehouse.GetPersonaCarNumber();
        }

        if (id == PersonaId.CAREER_PERSONA_ID ||
            id == PersonaId.CUSTOM_PLAYER_ID)
        {
            return get_custom_car_number_image();
        }

        return GetCarNumberImageByPersonaId(id);
    }

    /// <summary>
    /// The multiplayer custom id is not tied to a league, so it gets the generic icon.
    /// </summary>
    public static Sprite GetCarNumberImageByPersonaId(PersonaId id)
    {
        if (id == PersonaId.CUSTOM_PLAYER_ID ||
            id == PersonaId.CAREER_PERSONA_ID)
        {
            return get_custom_car_number_image();
        }
        else if (id == PersonaId.MULTIPLAYER_CUSTOM_PLAYER_ID)
        {
            // we dont track what league the dude is from, but the serialized param has little importance here 
            // and is not shown to the user
            return UIAssetWarehouse.GetGenericCarNumberIcon();
        }

        return Instance.m_loaded_assets[id].car_number;
    }

    /// <summary>
    /// Custom ids get no special case here, so only ids from a loaded league work.
    /// </summary>
    public static Sprite GetHeadshotImageByPersonaId(PersonaId id)
    {
        return Instance.m_loaded_assets[id].headshot;
    }

    #region PersonaAssetContainer

    /// <summary>
    /// Sprites for one persona. Unload destroys the assets themselves, not copies of them.
    /// </summary>
    class PersonaAssetContainer
    {
        readonly Sprite m_headshot;
        readonly Sprite m_team_logo;
        readonly Sprite m_car_number;

        void unload_obj(UnityEngine.Object o)
        {
            UnityEngine.Object.DestroyImmediate(o, true);
        }

        public Sprite headshot { get { return m_headshot; } }
        public Sprite team_logo { get { return m_team_logo; } }
        public Sprite car_number { get { return m_car_number; } }

        public PersonaAssetContainer(Sprite _headshot, Sprite _team_logo, Sprite _car_number)
        {
            m_headshot = _headshot;
            m_team_logo = _team_logo;
            m_car_number = _car_number;
        }

        public void Unload()
        {
            unload_obj(m_headshot);
            unload_obj(m_team_logo);
            unload_obj(m_car_number);
        }
    }
    #endregion
}
