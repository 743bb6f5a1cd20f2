/*
 * Builds cache filenames for generated textures from a name, the game year suffix, a cache version
 * and a hash. The hash is an MD5 of a paint kit or outfit definition with the target resolutions
 * folded into its first 16 bytes, so changing either the definition or a resolution gives a
 * different file.
 */
using System.IO;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.UI.TextureBuilder;
using UnityEngine;

namespace DORNEMEX
{
public static class TexCacheHelper
{
    /// <summary>
    /// Raising this number renames every cache file, so files written under an older version are no
    /// longer found.
    /// </summary>
    const int CACHE_VER = 9;

    static void encode_resolution_into_hash(byte[] original_hash, Vector2Int res_one, Vector2Int res_two)
    {
        // XORs each 32-bit component into four hash bytes, low byte first; e.g. a width of 2048
        // (0x800) leaves byte 0 unchanged and flips 0x08 in byte 1. The hash must be at least 16
        // bytes long.
        original_hash[0] ^= (byte)((res_one.x) & 0xff);
        original_hash[1] ^= (byte)((res_one.x >> 0x08) & 0xff);
        original_hash[2] ^= (byte)((res_one.x >> 0x10) & 0xff);
        original_hash[3] ^= (byte)((res_one.x >> 0x18) & 0xff);

        original_hash[4] ^= (byte)((res_one.y) & 0xff);
        original_hash[5] ^= (byte)((res_one.y >> 0x08) & 0xff);
        original_hash[6] ^= (byte)((res_one.y >> 0x10) & 0xff);
        original_hash[7] ^= (byte)((res_one.y >> 0x18) & 0xff);


        original_hash[8] ^= (byte)((res_two.x) & 0xff);
        original_hash[9] ^= (byte)((res_two.x >> 0x08) & 0xff);
        original_hash[10] ^= (byte)((res_two.x >> 0x10) & 0xff);
        original_hash[11] ^= (byte)((res_two.x >> 0x18) & 0xff);

        original_hash[12] ^= (byte)((res_two.y) & 0xff);
        original_hash[13] ^= (byte)((res_two.y >> 0x08) & 0xff);
        original_hash[14] ^= (byte)((res_two.y >> 0x10) & 0xff);
        original_hash[15] ^= (byte)((res_two.y >> 0x18) & 0xff);

    }

    public static byte[] HashPaintkitDefinition(TextureBuilder.PaintKitDefinition pkdef, TextureBuilder.PaintkitMode mode)
    {
        byte[] hash = NewsfeedCacheData.MD5HashCalculator.CalcHash(pkdef);

        // NOTE the hash needs to encode the resolution as well!
        // this was the only way to make multiple size TBs makable 
        Vector2Int res1 = TextureBuilder.GetPaintjobResolution(pkdef, mode);
        Vector2Int res2 = TextureBuilder.GetCarNumberResolution();
        
        encode_resolution_into_hash(hash, res1, res2);

        return hash;
    }

    public static byte[] HashOutfitDefinition(TextureBuilder.OutfitDefinition outfit_def)
    {
        byte[] hash = NewsfeedCacheData.MD5HashCalculator.CalcHash(outfit_def);

        Vector2Int res1 = TextureBuilder.GetCaptureHelmetRes();
        Vector2Int res2 = TextureBuilder.GetCaptureOutfitRes();
        
        encode_resolution_into_hash(hash, res1, res2);

        return hash; 
    }

    public static string GetCacheFilename(string subdir, string name, byte[] hash, TextureBuilder.PaintkitMode mode)
    {

        string year = LazySingleton<GameYearManager>.Instance.GetCurrentYearResourceSuffix();
        name = $"{name}{year}_v{CACHE_VER}_";

        for(int i=0; i<hash.Length; i++)
        {
            // Appends each byte as two uppercase hex digits, e.g. 0x0A then 0xFF gives 0AFF; the
            // mode's enum name and .dat follow.
            name += $"{hash[i]:X2}";
        }
        return Path.Combine(subdir, name) + mode + ".dat";
    }
}
}
