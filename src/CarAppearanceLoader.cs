/*
 * Turns car appearance IDs into ICarAppearance objects through coroutines, drawing on three
 * sources. Network IDs come from the current net game model, with a one-pixel cyan appearance when
 * it has none. Career and local custom IDs are rendered by the TextureBuilder from the player's
 * paint kit, plus manufacturer war-wagon textures from a shared bundle. Every other ID is looked
 * up in the master list, and its textures are read from that entry's own bundle. SetupLoader must
 * finish before a listed ID is loaded or named, since m_list is null until then.
 * DestroyCarAppearance frees textures of all but career and local custom appearances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using DORNEMEX.Utility.AssetBundles;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.UI.TextureBuilder;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX;
using DORNEMEX.UI;

public class CarAppearanceLoader
{
    /// <summary>
    /// Used when a list entry leaves its spoiler color as Color.clear, and for every custom
    /// appearance.
    /// </summary>
    public static readonly Color DEFAULT_SPOILER_COLOR = new Color(0.118f, 0.118f, 0.118f, 1.0f);
    /// <summary>
    /// NONE skips uniform and helmet; SMALL and LARGE choose between the two texture-name variants
    /// in the list entry.
    /// </summary>
    public enum PitCrewLoadOptions {NONE, LARGE, SMALL};

    /// <summary>
    /// Assigned by SetupLoader; null before it completes.
    /// </summary>
    private MasterCarAppearanceList m_list;

    private const string MASTER_BUNDLE_NAME = "MasterCarAppearanceList.rab";
    private const string LIST_ASSET_NAME = "MasterCarAppearanceList.asset";
    private const string BUNDLE_FOLDER_NAME = "CarAppearances/";
    private const string CAREER_TIRE_COLOR = "BlackYellow";

    private const string CUSTOM_DISPLAY_NAME = "My Car";
    private const string NET_DISPLAY_NAME = "Net Car";
    /// <summary>
    /// Shown when a list entry has no display name.
    /// </summary>
    private const string DEFAULT_DISPLAY_NAME = "Null Paint Job Name";

    //**************************************************************************************************/

    private static T get_abr_value<T>( AssetBundleRequest abr) where T : class
    {
        // A missing asset or one not of type T gives null, so callers store null instead of
        // failing.
        return abr.asset as T;
    }

    //**************************************************************************************************/

    private static Texture load_texture_override( string filename )
    {
        byte[] data;

        // Any read failure, such as a missing file or denied access, returns null rather than
        // throwing.
        try
        {
            data = File.ReadAllBytes(filename);
        }
        catch(System.Exception)
        {
            return null;
        }

        if (data != null)
        {
            Texture2D t = new Texture2D(4, 4, TextureFormat.DXT1, true, false);   // format doesn't matter
            // LoadImage decodes the JPG or PNG bytes into the texture, replacing its size and
            // format; Apply then uploads the pixel data.
            ImageConversion.LoadImage(t, data);
            t.Apply();
            return t;
        }

        return null;
    }

    //**************************************************************************************************/

    private static string make_display_name( string base_name )
    {
        // Returns the name unchanged; every display name in this class passes through here.
        return base_name;
    }

    //**************************************************************************************************/

    private static IEnumerator load_car_appearance(CarAppearanceLoaderInfo info, PitCrewLoadOptions load_pit_crew_assets)
    {
        // The bundle is loaded before every asset request below and unloaded only after the last
        // one has been awaited.
        string bundle_name = BUNDLE_FOLDER_NAME + info.bundleName;
        yield return AssetBundleManager.LoadBundleAsync(bundle_name);

        CarAppearance car_appearance = new CarAppearance();

        bool allow_overrides = false;    // force to false for iOS, since you can't look in the SD card directory

	    car_appearance.id = info.id;
        car_appearance.chassis = info.chassis;
        car_appearance.manufacturer = info.manufacturer;
        car_appearance.carNumber = info.carNumber;
        // Color.clear in the entry means no color was set, so the dark grey default is used.
        car_appearance.spoilerColor = info.spoilerColor == Color.clear ? DEFAULT_SPOILER_COLOR : info.spoilerColor;
        car_appearance.displayName = make_display_name(info.displayName != null ? info.displayName : DEFAULT_DISPLAY_NAME);
        
        // The chassis and manufacturer resource ids form the override suffix, e.g.
        // "_<chassis>_<manufacturer>.jpg" after paintjob, warwagon_primary, warwagon_logo or crew.
        IChassisInfo chassis_info = ChassisManager.GetChassisInfo(info.chassis);
        string chassis_name = chassis_info.resourceId;
		string manufacturer_name = chassis_info.GetManufacturer(info.manufacturer).resourceId;
        string overrides_directory = Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.Common), "CarOverride");
        string postfix = "_" + chassis_name + "_" + manufacturer_name + ".jpg";
        string car_body_texture_override = Path.Combine(overrides_directory, "paintjob" + postfix);
        string war_wagon_primary_texture_override = Path.Combine(overrides_directory, "warwagon_primary" + postfix);
        string war_wagon_logo_texture_override = Path.Combine(overrides_directory, "warwagon_logo" + postfix);
        string crew_texture_override = Path.Combine(overrides_directory, "crew" + postfix);

        AssetBundleRequest abr;
	    // With allow_overrides false, each File.Exists check is skipped and every texture below
	    // comes from the bundle.
	    if(allow_overrides && File.Exists( war_wagon_primary_texture_override ))
	    {
	        car_appearance.warWagonPrimary = load_texture_override(war_wagon_primary_texture_override);
	    }
	    else
	    {
	        abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(bundle_name, info.warWagonPrimary);
	        yield return abr;
            car_appearance.warWagonPrimary = get_abr_value<Texture>(abr);
	    }

        if (allow_overrides && File.Exists(war_wagon_logo_texture_override))
	    {
	        car_appearance.warWagonLogo = load_texture_override(war_wagon_logo_texture_override);
	    }
	    else
	    {
	        abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(bundle_name, info.warWagonLogo);
	        yield return abr;
            car_appearance.warWagonLogo = get_abr_value<Texture>(abr);
	    }
	
	    // Only a pit crew option loads uniform and helmet; with NONE both are set to null, and
	    // CarInstanceUI then keeps the driver textures it already has.
	    if(load_pit_crew_assets == PitCrewLoadOptions.LARGE || load_pit_crew_assets == PitCrewLoadOptions.SMALL)
	    {
	        if(allow_overrides && File.Exists( crew_texture_override ))
	        {
	            car_appearance.uniform = load_texture_override( crew_texture_override );
	        }
	        else
	        {
		        abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(bundle_name, (load_pit_crew_assets == PitCrewLoadOptions.SMALL) ? info.pitCrewUniformSmall : info.pitCrewUniform);
		        yield return abr;
                car_appearance.uniform = get_abr_value<Texture>(abr);
	        }

	        abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(bundle_name, (load_pit_crew_assets == PitCrewLoadOptions.SMALL) ? info.helmetSmallName : info.helmetName);
	        yield return abr;
            car_appearance.helmet = get_abr_value<Texture>(abr);
	    }
	    else
	    {
	        car_appearance.uniform = null;
	        car_appearance.helmet = null;
	    }

	    if(allow_overrides && File.Exists( car_body_texture_override ))
	    {
	        car_appearance.paintjob = load_texture_override( car_body_texture_override );
	    }
	    else
	    {
	        abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(bundle_name, info.paintjobName);
	        yield return abr;
            car_appearance.paintjob = get_abr_value<Texture>(abr);
	    }

	    // Material, combined and normal maps are optional: an empty name leaves the field
	    // unassigned, and CarInstanceUI restores the body's original map when given null.
	    if (!string.IsNullOrEmpty(info.matmapName))
	    {
	        abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(bundle_name, info.matmapName);
	        yield return abr;
	        car_appearance.matmap = get_abr_value<Texture>(abr);
	    }

	    if (!string.IsNullOrEmpty(info.combinedmapName))
	    {
	        abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(bundle_name, info.combinedmapName);
	        yield return abr;
	        car_appearance.combinedmap = get_abr_value<Texture>(abr);
	    }

	    if (!string.IsNullOrEmpty(info.normalmapName))
	    {
	        abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(bundle_name, info.normalmapName);
	        yield return abr;
	        car_appearance.normalmap = get_abr_value<Texture>(abr);
	    }

	    abr = AssetBundleManager.GetAssetFromBundleAsync<Sprite>(bundle_name, info.carNumberSprite);
	    yield return abr;
        car_appearance.car_number_sprite = get_abr_value<Sprite>(abr);

	    AssetBundleManager.UnloadBundle(bundle_name);

        // The appearance is the last value yielded, which the coroutine started in
        // LoadCarAppearance takes as its result.
        yield return car_appearance;
    }

    /// <summary>
    /// Builds a custom appearance from a paint kit: war-wagon textures for its manufacturer, then
    /// rendered body, number, outfit and hat textures.
    /// </summary>
    static IEnumerator load_local_custom_car(CarAppearanceId id, TextureBuilder.PaintKitDefinition pkdef)
    {
        IChassisInfo ci = ChassisManager.GetChassisInfo(pkdef.chassis);
        ManufacturerInfo manufacturer_info = ci.GetManufacturer(pkdef.manufacturer);
        // The shared bundle is loaded, read and unloaded here, because
        // CustomCarWarWagonHelper.LoadTextures does not load it itself.
        yield return CustomCarWarWagonHelper.LoadBundle();
        var ie = CustomCarWarWagonHelper.LoadTextures(manufacturer_info);
        yield return ie;
        // Value() returns the Textures object that load_textures yielded last.
        var ww_tex = ie.Value();
        CustomCarWarWagonHelper.UnloadBundle();

        yield return Resources.UnloadUnusedAssets();

        if(id == CarAppearanceId.CAREER_ID || CarAppearanceId.IsLocalCustomAppearanceId(id))
        {
            // Refreshes the cached render for this chassis, so the textures read below reflect the
            // current paint kit.
            yield return TextureBuilder.Instance.UpdateCachedPaintKitTexture(pkdef.chassis);
        }

        Texture paintjobTexture = TextureBuilder.Instance.GetRenderedCarTexture(pkdef.chassis);
	    Texture2D carnumberTexture = TextureBuilder.Instance.GetRenderedCarNumberTexture(pkdef.chassis);
	    Texture uniformTexture = TextureBuilder.Instance.GetRenderedOutfitTexture();
	    Texture helmetTexture = TextureBuilder.Instance.GetRenderedHatTexture();
	
        yield return MakeCustomCarAppearance(pkdef, id, ww_tex.Primary, ww_tex.Logo, paintjobTexture, carnumberTexture, uniformTexture, helmetTexture);
    }

    private static IEnumerator return_car_appearance(ICarAppearance ap)
    {
        yield return ap;
    }

    /// <summary>
    /// Used when a net ID cannot be resolved: a 1x1 cyan texture fills every texture slot except
    /// the helmet, on the player's current league chassis and paint kit.
    /// </summary>
    private static ICarAppearance make_bogus_car_appearance(CarAppearanceId id)
    {
        ChassisId current_chassis_id = LeagueManager.GetCurrentLeagueChassisInfo().id;
        TextureBuilder.PaintKitDefinition cur_pkdef = GSProxy.playerState.GetPaintKitDefinition(current_chassis_id);
        Texture2D tex = new Texture2D(1, 1);
        tex.SetPixel(0, 0, Color.cyan);
        tex.Apply();
        return MakeCustomCarAppearance(cur_pkdef, id, tex, tex, tex, tex, tex, null);
    }

    /// <summary>
    /// Must complete before LoadCarAppearance or GetDisplayName receive a listed ID, because both
    /// dereference m_list.
    /// </summary>
    public IEnumerator SetupLoader()
    {
        yield return AssetBundleManager.LoadBundleAsync(BUNDLE_FOLDER_NAME + "MasterCarAppearanceList.rab");
        AssetBundleRequest abr = AssetBundleManager.GetAssetFromBundleAsync<MasterCarAppearanceList>(BUNDLE_FOLDER_NAME + "MasterCarAppearanceList.rab", LIST_ASSET_NAME);
        yield return abr;
        m_list = get_abr_value<MasterCarAppearanceList>(abr);
        AssetBundleManager.UnloadBundle(BUNDLE_FOLDER_NAME + "MasterCarAppearanceList.rab");
    }

    public DORNEMEXCoroutine<ICarAppearance> LoadCarAppearance(CarAppearanceId id, PitCrewLoadOptions load_pit_crew_assets)
    {
        if (CarAppearanceId.IsNetCustomAppearanceId(id))   // don't use the master list, we're just getting it from the attached game state
        {
            INetGameModel net = GSProxy.gameState.GetNetGameModel();
            // A missing net model and a missing appearance both end in make_bogus_car_appearance.
            if (net != null)
            {
                var ap = net.GetCarAppearance(id);
                if (ap != null)
                {
                    // Wrapping an already-built appearance in a coroutine lets every branch return
                    // the same coroutine type.
                    return DORNEMEXCoroutine<ICarAppearance>.Start("Returning car appearance", return_car_appearance(ap));
                }
            }
            return DORNEMEXCoroutine<ICarAppearance>.Start("Returning bogus car appearance", return_car_appearance(make_bogus_car_appearance(id)));
        }

        // These IDs ignore the pit crew option and use the current league chassis's paint kit, not
        // the chassis named inside a custom ID.
        if (id == CarAppearanceId.CAREER_ID || CarAppearanceId.IsLocalCustomAppearanceId(id))
        {
            ChassisId chassis_id = LeagueManager.GetCurrentLeagueChassisInfo().id;
            TextureBuilder.PaintKitDefinition cur_pkdef = GSProxy.playerState.GetPaintKitDefinition(chassis_id);
            return DORNEMEXCoroutine<ICarAppearance>.Start("Loading Custom Car Appearance", load_local_custom_car(id, cur_pkdef));
        }

        // All remaining IDs, including PACE_CAR_ID and INVALID_ID, are resolved through the master
        // list.
        return DORNEMEXCoroutine<ICarAppearance>.Start("Loading Car Appearance: " + id.ToString(), load_car_appearance(m_list.GetById(id), load_pit_crew_assets));
    }

    public static void DestroyCarAppearance(ICarAppearance appearance)
    {
        if (appearance == null) { return; }

        CarAppearanceId id = appearance.id;
        // Career and local custom appearances are left alone; their textures come from
        // TextureBuilder and the shared war-wagon bundle.
        if (id == CarAppearanceId.CAREER_ID || CarAppearanceId.IsLocalCustomAppearanceId(id))
        {
            return;
        }

        // Passing true lets DestroyImmediate destroy textures that are assets loaded from bundles.
        Object.DestroyImmediate(appearance.warWagonPrimary, true);
        Object.DestroyImmediate(appearance.warWagonLogo, true);
        Object.DestroyImmediate(appearance.uniform, true);
        Object.DestroyImmediate(appearance.helmet, true);
        Object.DestroyImmediate(appearance.paintjob, true);

        Object.DestroyImmediate(appearance.matmap, true);
        Object.DestroyImmediate(appearance.combinedmap, true);
        Object.DestroyImmediate(appearance.normalmap, true);

        if (appearance.car_number_sprite != UIAssetWarehouse.GetGenericCarNumberIcon())  // These are loaded from our generic bundle
        {
            Object.DestroyImmediate(appearance.car_number_sprite.texture, true);
            Object.DestroyImmediate(appearance.car_number_sprite, true);
        }
    }

    /// <summary>
    /// Callers must run LoadBundle before LoadTextures and UnloadBundle afterwards, as
    /// load_local_custom_car does.
    /// </summary>
    public class CustomCarWarWagonHelper
    {
        public class Textures
        {
            public ManufacturerId ManufacturerId;

            public Texture Primary;
            public Texture Logo;
            /// <summary>
            /// Only drops the references; the textures themselves are not destroyed.
            /// </summary>
            public void Destroy()
            {
                Primary = Logo = null;
            }
        };
        const string BUNDLE = "warwagoncareerdefaults.rab";
        /// <summary>
        /// Asset names add the manufacturer resource id, e.g. PIT_CAREER_GENERIC_X and
        /// PIT_CAREER_GENERIC_LOGO_X for resource id X.
        /// </summary>
        const string PRIMARY_NAME = "PIT_CAREER_GENERIC_";
        const string LOGO_NAME = PRIMARY_NAME + "LOGO_";

        static string get_bundle_name() { return BUNDLE_FOLDER_NAME + BUNDLE; }

        static IEnumerator load_textures(ManufacturerInfo manufacturer)
        {
            string model_name = manufacturer.resourceId;

            Textures ret = new Textures();
            {
                AssetBundleRequest abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(get_bundle_name(), PRIMARY_NAME + model_name);
                // Yields one frame per pass until the request completes.
                while (!abr.isDone)
                {
                    yield return null;
                }
                ret.Primary = get_abr_value<Texture>(abr);

                abr = AssetBundleManager.GetAssetFromBundleAsync<Texture>(get_bundle_name(), LOGO_NAME + model_name);
                while (!abr.isDone)
                {
                    yield return null;
                }
                ret.Logo = get_abr_value<Texture>(abr);
            }

            ret.ManufacturerId = manufacturer.id;

            // Yielded last so ProductiveCoroutine.Value() returns it.
            yield return ret;
        }
        public static IEnumerator LoadBundle()
        {
            yield return AssetBundleManager.LoadBundleAsync(get_bundle_name());
        }
        public static void UnloadBundle()
        {
            AssetBundleManager.UnloadBundle(get_bundle_name());
        }
        public static ProductiveCoroutine<Textures> LoadTextures(ManufacturerInfo manufacturer)
        {
            return new ProductiveCoroutine<Textures>(load_textures(manufacturer));
        }
    }

    public string GetDisplayName(CarAppearanceId id)
    {
        // Local custom IDs show the platform user's name, although MakeCustomCarAppearance labels
        // them "My Car"; the career ID has no custom prefix and falls through to the master list.
        if(CarAppearanceId.IsLocalCustomAppearanceId(id))
        {
            return make_display_name(PlatformProxy.platformUserFeatures.GetUserInfo().name);
        }
        if(CarAppearanceId.IsNetCustomAppearanceId(id))
        {
            return make_display_name(NET_DISPLAY_NAME);
        }
        return m_list.GetById(id).displayName;
    }

    //**************************************************************************************************/

    public static CarAppearance MakeCustomCarAppearance(TextureBuilder.PaintKitDefinition pkdef, CarAppearanceId id, Texture warWagonPrimaryTexture, Texture warWagonLogoTexture, Texture paintjobTexture, Texture2D carnumberTexture, Texture uniformTexture = null, Texture helmetTexture = null)
    {
        // Custom appearances carry no matmap, combined or normal map, so CarInstanceUI restores
        // the body's original maps. The number sprite covers the whole number texture, pivoted at
        // its centre, so carnumberTexture must not be null.
        return new CarAppearance()
        {
            id = id,
            chassis = pkdef.chassis,
            manufacturer = pkdef.manufacturer,
            warWagonPrimary = warWagonPrimaryTexture,
            warWagonLogo = warWagonLogoTexture,
            uniform = uniformTexture,
            helmet = helmetTexture,
            paintjob = paintjobTexture,
            matmap = null,
            combinedmap = null,
            normalmap = null,
            spoilerColor = DEFAULT_SPOILER_COLOR,
            carNumber = pkdef.GetTextSafeCarNumberString(),
            car_number_sprite = Sprite.Create(carnumberTexture, new Rect(0f, 0f, carnumberTexture.width, carnumberTexture.height), new Vector2(0.5f, 0.5f)),
            displayName = make_display_name(CUSTOM_DISPLAY_NAME)
        };
    }
}
