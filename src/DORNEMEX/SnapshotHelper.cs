/*
 * Produces and reuses 512x512 car paint snapshots, stored in persistent local storage under a name
 * built from the appearance, chassis and a paint kit hash. GetSnapshot first reads the cached file
 * asynchronously and, only when nothing is loaded, sets the league, applies the appearance and
 * renders a new snapshot in the garage UI. The coroutines hand back their texture as the last
 * value they yield, which the callers here collect with ProductiveCoroutine and
 * NestedCoroutineIterator.
 */
using System.Collections;
using DORNEMEX;
using DORNEMEX.GameState;
using DORNEMEX.UI;
using DORNEMEX.UI.TextureBuilder;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;
using UnityEngine.Rendering;

namespace DORNEMEX
{
public static class SnapshotHelper
{

    public enum TextureUsage
    {
        SAVE,
        LOAD
    }

    const int                       SNAPSHOT_W = 512;
    const int                       SNAPSHOT_H = 512;
    const bool                      SNAPSHOT_MIPS = true;
    const bool                      SNAPSHOT_LINEAR = true;

    public static Texture2D CreateSnapshotTexture(TextureUsage u)
    {
        // Saved snapshots are built uncompressed as RGB24 while loaded ones are DXT1, so cached
        // bytes must already be in DXT1 layout with mipmaps for LoadRawTextureData to accept them.
        TextureFormat format = (u==TextureUsage.SAVE) ? TextureFormat.RGB24 : TextureFormat.DXT1;
        Texture2D snapshot = new Texture2D(SNAPSHOT_W, SNAPSHOT_H, format, SNAPSHOT_MIPS, SNAPSHOT_LINEAR);
        snapshot.name = "SnapshotTexture";
        return snapshot;
    }

    public static RenderTexture CreateSnapshotRenderTexture(int wid, int hit)
    {
        RenderTextureDescriptor rtd = new RenderTextureDescriptor(wid, hit, RenderTextureFormat.ARGB32);
        rtd.autoGenerateMips = true; 
        rtd.depthBufferBits = 0;
        rtd.dimension = TextureDimension.Tex2D;
        rtd.enableRandomWrite = false;
        rtd.useMipMap = true;
        rtd.autoGenerateMips = true;
        // The texture comes from Unity's temporary pool, so it is returned with
        // DestroySnapshotRenderTexture rather than destroyed.
        return RenderTexture.GetTemporary(rtd); 
    }

    public static void               DestroySnapshotRenderTexture(ref RenderTexture rt)
    {
        RenderTexture.ReleaseTemporary(rt);
        // Clearing the caller's reference keeps it from using the texture after it goes back to
        // the pool.
        rt = null; 
    }

    public static Texture2D GetCachedSnapshot(CarAppearanceId app_id, ChassisId chassis_id, TextureBuilder.PaintkitMode mode)
    {
        string look_for_file = app_id.ToString();
        byte[] empty_hash = new byte[1];
        // Stock appearances are looked up by their id string with a one-byte hash; custom and
        // career ones by chassis, mode and a hash of the current paint kit, so editing the kit
        // changes the filename.
        if (CarAppearanceId.IsCustomOrCareerId(app_id))
        {
            var pkdef = GSProxy.playerState.GetPaintKitDefinition(chassis_id);
            string ctype = (mode == TextureBuilder.PaintkitMode.CareerSinglePlayer) ? "_career" : "_normal";
            look_for_file = pkdef.chassis.ToString() + ctype + "_snapshot";
            empty_hash    = TexCacheHelper.HashPaintkitDefinition(pkdef, mode);
        }

        string filename = TexCacheHelper.GetCacheFilename("snapshots", look_for_file, empty_hash, mode);
        // Reads synchronously and returns null when no file exists.
        if (LocalStorageHelper.DoesFileExistInCache(filename, LocalStorageType.PERSISTENT))
        {
            byte[] data = LocalStorageHelper.ReadFromCache(filename, LocalStorageType.PERSISTENT);
            Texture2D loaded = CreateSnapshotTexture(TextureUsage.LOAD);
            loaded.LoadRawTextureData(data);
            loaded.Apply();
            return loaded; 
        }
   
        return null; 
    }

    static string get_custom_appearance_snapshot_cache_name(CarAppearanceId app_id, LeagueId league, out byte[] hash)
    {
        ChassisId chassis_id = LeagueManager.GetChassisForLeague(league).id;  
        var pkdef = GSProxy.playerState.GetPaintKitDefinition(chassis_id);
        // The career id selects the career mode and the _career suffix; any other custom id uses
        // single player and _normal.
        TextureBuilder.PaintkitMode mode = (app_id == CarAppearanceId.CAREER_ID) ? TextureBuilder.PaintkitMode.CareerSinglePlayer : TextureBuilder.PaintkitMode.Singleplayer;
        string ctype = (mode == TextureBuilder.PaintkitMode.CareerSinglePlayer) ? "_career" : "_normal";
        string cache_name_prefix = chassis_id.ToString() + ctype + "_snapshot";
        hash = TexCacheHelper.HashPaintkitDefinition(pkdef, mode);
        return cache_name_prefix;
    }
    
    static string get_snapshot_cache_path(CarAppearanceId app_id, LeagueId league)
    {
        string look_for_file = app_id.ToString();
        byte[] empty_hash = new byte[1];
        if (CarAppearanceId.IsCustomOrCareerId(app_id))
        {
            look_for_file = get_custom_appearance_snapshot_cache_name(app_id, league, out empty_hash);
        }

        // Unlike the name suffix, the filename's mode stays career unless the id is not the career
        // id and there is no career company; a custom id during a career therefore still gets the
        // career mode.
        TextureBuilder.PaintkitMode mode = TextureBuilder.PaintkitMode.CareerSinglePlayer;
        if (app_id != CarAppearanceId.CAREER_ID && GSProxy.gameState.GetCareerCompany()==null )
        {
            mode = TextureBuilder.PaintkitMode.Singleplayer; 
        }
        return TexCacheHelper.GetCacheFilename("snapshots", look_for_file, empty_hash, mode);
    }

    public static string GetCareerCarSnapshotPath()
    {
        LeagueId league = LeagueManager.GetCurrentLeagueId();
        return get_snapshot_cache_path(CarAppearanceId.CAREER_ID, league);
    }

    public static IEnumerator GenerateSnapshot(LeagueId league)
    {
        // Sets the current league as a side effect, so the league stays changed after the
        // snapshot.
        InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.SetCurrentLeague(league);
        CarAppearanceId appearance = GSProxy.gameState.GetCareerProgress().GetPlayerCarAppearance(league);
        if (appearance==null)
        {
            appearance = CarAppearanceId.CAREER_ID;
        }

        yield return UICar.SetCarAppearance(appearance, null);

        var generation = UIGarage.GetGarageUIScript().TakeSnapshot(UIGarageScene.SNAPSHOT_STYLE.PAINTKIT);
        var snapshot_gen = new ProductiveCoroutine<Texture2D>(generation);
        var nest = new NestedCoroutineIterator(snapshot_gen);
        // Steps the garage capture one frame at a time until it finishes, then yields its texture
        // only if it produced one.
        while (nest.Update())
        {
            yield return null;
        }

        if (snapshot_gen.HasValue())
        {
            yield return snapshot_gen.Value();
        }
    }

    static IEnumerator get_cached_snapshot_texture(CarAppearanceId app_id, LeagueId league)
    {
        LocalStorageHelper.AsyncIO io = new LocalStorageHelper.AsyncIO();

        string filename = get_snapshot_cache_path(app_id, league); 

        Texture2D   loaded_texture  = null;
        bool        finished_read   = false; 
        // The callback runs when the read completes; null data leaves the texture null, and
        // finished_read is set either way so the wait below ends.
        io.Read(filename, (byte[] data) =>
        {
            if (data != null)
            {
                loaded_texture = CreateSnapshotTexture(TextureUsage.LOAD);
                loaded_texture.LoadRawTextureData(data);
                loaded_texture.Apply();
            }
            finished_read = true; 
        }, LocalStorageType.PERSISTENT);

        while(finished_read==false)
        {
            yield return null; 
        }
        yield return loaded_texture; 
    }
    
    public static IEnumerator GetSnapshot(CarAppearanceId app_id, LeagueId league)
    {
        Texture2D saved_snapshot = null;
        var snapshot_gen       = new ProductiveCoroutine<Texture2D>(get_cached_snapshot_texture(app_id, league)); 
        var nest               = new NestedCoroutineIterator(snapshot_gen);
        while (nest.Update())
        {
            yield return null;
        }

        if (snapshot_gen.HasValue())
        {
            saved_snapshot = snapshot_gen.Value();
        }

        // A null result from the cache falls back to rendering a new snapshot for the league.
        if (saved_snapshot==null)
        {
            // no cached snapshot exists, generate a new one.
            snapshot_gen = new ProductiveCoroutine<Texture2D>(GenerateSnapshot(league));
            nest = new NestedCoroutineIterator(snapshot_gen);
            while (nest.Update())
            {
                yield return null;
            }

            if (snapshot_gen.HasValue())
            {
                saved_snapshot = snapshot_gen.Value();
            }
        }
        
        // The final yielded value is the texture, or null if both the cache and generation
        // produced nothing.
        yield return saved_snapshot; 
    }
}
}
