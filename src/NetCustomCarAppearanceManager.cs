/*
 * Builds and caches car appearances for remote players whose appearance id points at a custom
 * paint job that exists only on their own machine. Startup loads a texture bundle and one
 * war-wagon texture set per manufacturer of the current league's chassis, and only then creates
 * the cache list. MakeCarAppearances turns on the paint kit builder and handles each such player
 * in turn: it renders their paint kit and car number from JSON, builds an appearance under a
 * translated id, and caches it. GetCarAppearance later finds these appearances by id. Shutdown
 * releases the textures and the bundle, so Startup must have finished before the other instance
 * methods are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static CarAppearanceLoader;
using DORNEMEX.GameState;
using DORNEMEX.UI.TextureBuilder;
using DORNEMEX.UI;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;


#region comm package stuff
class NetCustomCarAppearanceManager
{
    // internal structure, for the manager.
    private class CachedAppearance
    {
        /// <summary>
        /// Owned by this entry and released in Destroy; the car number texture passed to the
        /// appearance is not tracked here.
        /// </summary>
        public Texture              paintkit_tex;
        public ICarAppearance       car_appearance;

        public CachedAppearance(Texture tex, ICarAppearance ap)
        {
            paintkit_tex   = tex;
            car_appearance = ap;
        }

        /// <summary>
        /// Only the paint kit texture is handed to Unity's Object.Destroy; the appearance object is
        /// just dereferenced.
        /// </summary>
        public void Destroy()
        {
            if (paintkit_tex != null)
                UnityEngine.Object.Destroy(paintkit_tex);
            paintkit_tex = null;
            car_appearance = null;
        }
    }

    /// <summary>
    /// Null until Startup finishes and again after Shutdown; Shutdown and GetCarAppearance test
    /// this to tell whether the manager is running.
    /// </summary>
    List<CachedAppearance>  m_list;


    // warwagon textures applied to custom cars.
    List<CustomCarWarWagonHelper.Textures> m_warwagon_textures;

    /// <summary>
    /// Texture sets are loaded one manufacturer at a time, in the chassis info's order, each
    /// awaited before the next is requested.
    /// </summary>
    IEnumerator load_warwagon_textures()
    {
        yield return CustomCarWarWagonHelper.LoadBundle();

        m_warwagon_textures = new List<CustomCarWarWagonHelper.Textures>();

        var chassis_info = LeagueManager.GetCurrentLeagueChassisInfo();
        for (int i = 0; i < chassis_info.manufacturers.Count; ++i)
        {
            var op = CustomCarWarWagonHelper.LoadTextures(chassis_info.manufacturers[i]);
            yield return op;
            m_warwagon_textures.Add(op.Value());
        }
    }

    void destroy_warwagon_textures()
    {
        for (int i = 0; i < m_warwagon_textures.Count; ++i)
            m_warwagon_textures[i].Destroy();
        m_warwagon_textures = null;

        CustomCarWarWagonHelper.UnloadBundle();
    }

    void destroy_paintjobs()
    {
        for(int i = 0; i < m_list.Count; ++i)
            m_list[i].Destroy();
        m_list.Clear();
        m_list = null;
    }

    /// <summary>
    /// List.Find returns the element type's default value when no loaded set has this manufacturer.
    /// </summary>
    CustomCarWarWagonHelper.Textures get_warwagon_textures(ManufacturerId mfr)
    {
        return m_warwagon_textures.Find(x => x.ManufacturerId == mfr);
    }

    public IEnumerator Startup()
    {
        // The list is created only after every texture set has loaded, so a non-null m_list also
        // means the war-wagon textures exist.
        yield return load_warwagon_textures();

        m_list = new List<CachedAppearance>(256);
    }

    public void Shutdown()
    {
        // Both destroy helpers run only after a full Startup; destroy_paintjobs nulls m_list, so a
        // second Shutdown returns here.
        if(m_list == null)
            return;

        destroy_warwagon_textures();
        destroy_paintjobs();
    }

    // these are the custom car appearances.  the client player passes her local car appearance so as to 
    // maintain a consistent appearance.

    public static bool UserNeedsCustomAppearance(NetUser u)
    {
        // The local player's own appearance is always used unchanged.
        if (u.isLocalUser)
            return false;

        return CarAppearanceId.IsLocalCustomAppearanceId(u.appearanceId);
    }

    public static CarAppearanceId TranslateCarAppearanceId(NetUser u)
    {
        if(!UserNeedsCustomAppearance(u))
            return u.appearanceId;

        // MakeCarAppearances stores its cache entries under this same translated id, so callers
        // who translate a user here get the key GetCarAppearance matches.
        return CarAppearanceId.CreateNetCustomAppearanceId(u.mpIdx);
    }

    /// <summary>
    /// pkd_json is read by the same index as ul, so pkd_json[i] must hold the paint kit of ul[i];
    /// entries for players without a custom appearance are never read. A null or empty list returns
    /// before the paint kit builder is enabled.
    /// </summary>
    public IEnumerator MakeCarAppearances(List<NetUser> ul, string[] pkd_json, LeagueId lt)
    {
        if(ul == null || ul.Count == 0)
            yield break;

        ChassisId chassis_id = LeagueManager.GetChassisForLeague(lt).id;

        var pkb = TextureBuilder.Instance;

        // The builder stays enabled for the whole loop and is disabled once after it, in
        // Multiplayer mode both times.
        yield return pkb.EnablePaintKit(
            chassis_id,
            null,
            TextureBuilder.PaintkitMode.Multiplayer
            );

        for(int i = 0; i < ul.Count; ++i)
        {
            var u = ul[i];

            if(UserNeedsCustomAppearance(u))
            {
                // load their paintkit
                var pkd = TextureBuilder.PaintKitDefinition.DeserializeFromJSON(
                    pkd_json[i], 
                    chassis_id
                    );
                // Its Primary and Logo textures go into the appearance below.
                var wwtex = get_warwagon_textures(pkd.manufacturer);

                var op = new ProductiveCoroutine<Texture>(
                    pkb.CreateCapturedPaintKitCar(
                        pkd, 
                        TextureBuilder.PaintkitMode.Multiplayer
                        )
                    );
                yield return op;
                var paintkit_texture = op.Value();


                // load their car number
                var car_num = new ProductiveCoroutine<Texture2D>(
                    pkb.CreateMultiplayerCarNumberTexture(pkd)
                    );
                yield return car_num;
                var car_num_tex = car_num.Value();

                
                // make their car appearance
                var car_app_id = TranslateCarAppearanceId(u);

                var ca =  CarAppearanceLoader.MakeCustomCarAppearance(
                    pkd, 
                    car_app_id, 
                    wwtex.Primary, 
                    wwtex.Logo, 
                    paintkit_texture,
                    car_num_tex,
                    null, 
                    null
                    );
                // The car number icon is always replaced with the generic one.
                ca.car_number_sprite = UIAssetWarehouse.GetGenericCarNumberIcon();

                // fill the cache    
                m_list.Add(new CachedAppearance(paintkit_texture,ca));

                // Single mode closes every currently loaded scene, and this happens once after
                // each custom player is built.
                yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(
                    "EmptyScene",
                    UnityEngine.SceneManagement.LoadSceneMode.Single
                    );
            }
        }

        yield return pkb.DisablePaintKit();
    }

    /// <summary>
    /// A linear search that returns the first cached appearance with a matching id, or null when
    /// nothing matches or the manager isn't running.
    /// </summary>
    public ICarAppearance GetCarAppearance(CarAppearanceId id)
    {
        if(m_list == null)
            return null;

        for(int i = 0; i < m_list.Count; ++i)
        {
            if(m_list[i].car_appearance.id == id)
                return m_list[i].car_appearance;
        }

        return null;
    }
}
#endregion comm package stuff
