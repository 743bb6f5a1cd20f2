/*
 * Describes a palette color as a palette type, a rainbow flag, a color index and a shading index,
 * and resolves it to a Unity Color on demand. The palette type and rainbow flag choose a palette
 * array from MachStyleSupplier, the color index picks an entry, and GetShadedColor darkens or
 * lightens that entry by the shading index. The display and basement lookups differ only for Skin,
 * which reads skinPalette versus basementSkinPalette. A lookup on an out-of-range color writes
 * corrected indices back into the public fields, so reading a color can change the object's state.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

namespace DORNEMEX
{
[Serializable]
public class DORNEMEXColorPickerColor : IMGIColor
{
    public const int SHADE_STEPS = 7;

    /// <summary>
    /// Newtonsoft.Json uses this constructor when deserializing.
    /// </summary>
    [JsonConstructor]
    public DORNEMEXColorPickerColor(int color_array_idx, int color_shading_idx, PaletteType palette_type, bool is_rainbow_color = false)
    {
        color_idx = color_array_idx;
        shading_idx = color_shading_idx;
        rainbow_color = is_rainbow_color;
        m_palette_type = palette_type;
    }

    /// <summary>
    /// Copies all four fields, giving an independent color that later CopyColor or Randomize calls
    /// on either object do not affect.
    /// </summary>
    public DORNEMEXColorPickerColor(DORNEMEXColorPickerColor copy_color)
    {
        color_idx = copy_color.color_idx;
        shading_idx = copy_color.shading_idx;
        rainbow_color = copy_color.rainbow_color;
        m_palette_type = copy_color.m_palette_type;
    }

    public void CopyColor(DORNEMEXColorPickerColor color_to_copy)
    {
        color_idx = color_to_copy.color_idx;
        shading_idx = color_to_copy.shading_idx;
        rainbow_color = color_to_copy.rainbow_color;
        m_palette_type = color_to_copy.m_palette_type;
    }    

    /// <summary>
    /// Every default uses shading index 18, which lies outside the valid 0..14 range, so the first
    /// color lookup resets it to 7, the unshaded base color. Any constructor type not listed here
    /// returns null, so callers must handle that.
    /// </summary>
    public static DORNEMEXColorPickerColor MakeDefault(CharacterCreatorConstructorType palette_type)
    {
        switch(palette_type)
        {
            case CharacterCreatorConstructorType.Hair:
            {
                return new DORNEMEXColorPickerColor(2, 18, PaletteType.Hair, false);
            }
            case CharacterCreatorConstructorType.Eye:
            {
                return new DORNEMEXColorPickerColor(19, 18, PaletteType.Eye, false);
            }
            case CharacterCreatorConstructorType.Skin:
            {
                return new DORNEMEXColorPickerColor(24, 18, PaletteType.Skin, false);
            }
            case CharacterCreatorConstructorType.Uniform1:
            {
                return new DORNEMEXColorPickerColor(2, 18, PaletteType.Outfit, false);
            }
            case CharacterCreatorConstructorType.Uniform2:
            {
                return new DORNEMEXColorPickerColor(4, 18, PaletteType.Outfit, false);
            }
            case CharacterCreatorConstructorType.Uniform3:
            {
                return new DORNEMEXColorPickerColor(6, 18, PaletteType.Outfit, false);
            }
            case CharacterCreatorConstructorType.Pattern:
            {         
                return new DORNEMEXColorPickerColor(22, 18, PaletteType.Outfit, false);
            }
        }
        return null;
    }

    private int get_max_color_idx()
    {
        // The range is taken from the display palette even when the basement palette is being
        // read; for Skin the two arrays can differ in length.
        return get_display_palette().Length;
    }

    private int get_max_shading_idx()
    {
        // 15 shadings, because there are two sets of 7 (above and below base color),
        // plus one base color. See 'GetShadedColor' below.
        const int TOTAL_SHADES = 7;
        // TOTAL_SHADES matches SHADE_STEPS, so index 7 is the centre: 0..6 darken, 7 is the base
        // color and 8..14 lighten.
        return TOTAL_SHADES * 2 + 1; 
    }

    // Is value in range?
    public bool IsValid()
    {
        // Both indices must lie in range: color in 0 up to the display palette length, shading in
        // 0..14.
        return is_shading_idx_valid() && is_color_idx_valid();
    }

    #region Item_Creation

    private bool is_color_idx_valid()
    {
        return color_idx >= 0 && color_idx < get_max_color_idx();
    }

    private bool is_shading_idx_valid()
    {
        return shading_idx >= 0 && shading_idx < get_max_shading_idx();
    }

    private Color[] get_display_palette()
    {
        switch(m_palette_type)
        {
            case PaletteType.Hair:
            {
                if(rainbow_color)
                {
                    return MachStyleSupplier.paintKitPalette;
                }
                else
                {
                    return MachStyleSupplier.hairDefaultsPalette;
                }
            }
            case PaletteType.PaintKit:
            {
                return MachStyleSupplier.paintKitPalette;
            }
            case PaletteType.Skin:
            {
                // Blend out the skin color
                return MachStyleSupplier.skinPalette;
            }
            case PaletteType.Eye:
            {
                if(rainbow_color)
                {
                    return MachStyleSupplier.paintKitPalette;
                }
                else
                {
                    return MachStyleSupplier.eyeDefaultsPalette;
                }
            }
            case PaletteType.Outfit:
            {
                if(rainbow_color)
                {
                    return MachStyleSupplier.paintKitPalette;
                }
                else
                {
                    return MachStyleSupplier.outfitDefaultsPalette;
                }
            }
            case PaletteType.Car:
            {
                if(rainbow_color)
                {
                    return MachStyleSupplier.paintKitPalette;
                }
                else
                {
                    return MachStyleSupplier.carDefaultsPalette;
                }
            }
            default:
            {
                return MachStyleSupplier.paintKitPalette;
            }
        }
    }

    private Color[] get_basement_palette()
    {
        switch(m_palette_type)
        {
            case PaletteType.Hair:
            {
                if(rainbow_color)
                {
                    return MachStyleSupplier.paintKitPalette;
                }
                else
                {
                    return MachStyleSupplier.hairDefaultsPalette;
                }
            }
            case PaletteType.PaintKit:
            {
                return MachStyleSupplier.paintKitPalette;
            }
            case PaletteType.Skin:
            {
                // no blend out for skin
                return MachStyleSupplier.basementSkinPalette;
            }
            case PaletteType.Eye:
            {
                if(rainbow_color)
                {
                    return MachStyleSupplier.paintKitPalette;
                }
                else
                {
                    return MachStyleSupplier.eyeDefaultsPalette;
                }
            }
            case PaletteType.Outfit:
            {
                if(rainbow_color)
                {
                    return MachStyleSupplier.paintKitPalette;
                }
                else
                {
                    return MachStyleSupplier.outfitDefaultsPalette;
                }
            }
            case PaletteType.Car:
            {
                if(rainbow_color)
                {
                    return MachStyleSupplier.paintKitPalette;
                }
                else
                {
                    return MachStyleSupplier.carDefaultsPalette;
                }
            }
            default:
            {
                return MachStyleSupplier.paintKitPalette;
            }
        }
    }
    #endregion

    #region Get_Color
    /// <summary>
    /// Index 7 returns the base color unchanged. Below 7 it blends toward black by (1 - idx/7) *
    /// 0.7, so idx 3 gives 4/7 * 0.7 = 0.4 and idx 0 gives 0.7. Above 7 it blends toward white by
    /// (idx - 7)/7 * 0.55, so idx 10 gives about 0.236 and idx 14 gives 0.55.
    /// </summary>
    public Color GetShadedColor(Color base_color, int shading_idx)
    {
        if (shading_idx == SHADE_STEPS)
        {
            return base_color;
        }
        else if (shading_idx < SHADE_STEPS)
        {
            return Color.Lerp(base_color, Color.black, (1.0f - (float)shading_idx 
                /(float)SHADE_STEPS ) * 0.7f );
        }
        else
        {
            return Color.Lerp(base_color, Color.white, ( (float)shading_idx 
                - (float)SHADE_STEPS ) 
                / SHADE_STEPS * 0.55f );
        }
    }    

    public Color GetColorDisplay()
    {
        return get_color_from_palette( get_display_palette() );
    }

    public Color GetColorBasement()
    {
        return get_color_from_palette( get_basement_palette() );
    }

    /// <summary>
    /// When the color is invalid, the shading index is reset to 7 and stored. A color index greater
    /// than the palette length is clamped to the last entry and stored too. An index exactly equal
    /// to the length is only stepped back for this read, in the local copy. For example, with a
    /// 20-entry palette, a color index of 25 becomes 19 in the field, while 20 reads entry 19 and
    /// leaves the field at 20.
    /// </summary>
    private Color get_color_from_palette(Color[] palette)
    {
        if (!IsValid())
        {
            shading_idx = SHADE_STEPS;
            if(color_idx > palette.Length)
                color_idx = palette.Length - 1;
        }

        int color_idx_wrapped = color_idx;
        if (color_idx_wrapped == palette.Length)
            color_idx_wrapped--;

		return GetShadedColor(palette[color_idx_wrapped], shading_idx);
    }
    #endregion

    /////////////////////////////////////
    // Misc
    /////////////////////////////////////

    public void Randomize(System.Random r, bool allow_invalid = true)
    {
        // With allow_invalid the color index is drawn from 0..30 and the shading index from 0..29,
        // which can exceed the palette ranges. Such values are later corrected by
        // get_color_from_palette. Without it, both stay within the ranges that IsValid accepts.
        color_idx = r.Next(0, allow_invalid ? mystery_shading_number : get_max_color_idx());
        shading_idx = r.Next(0, allow_invalid ? MystryIdx :  get_max_shading_idx());
    }

    public int color_idx;
    public int shading_idx;
    public bool rainbow_color;
    
    /// <summary>
    /// Selects the palette family in get_display_palette and get_basement_palette. Any type those
    /// switches do not list falls back to paintKitPalette.
    /// </summary>
    public PaletteType m_palette_type;

    // PaintKit Colors Only - Incredibly gross, but we hardcode invalid/mystery colors in the assets
    const int mystery_shading_number = 31; //If it's this manual color choice, it's a mystery
    /// <summary>
    /// Exclusive upper bound for the random shading index in Randomize, while
    /// mystery_shading_number bounds the color index.
    /// </summary>
    const int MystryIdx = 30;
}

    /// <summary>
    /// Rotation and zoom applied to the character view for a camera shot.
    /// </summary>
    [Serializable]
    public class CharacterCameraPositionInfo
    {
        public float character_rotation;
        public float character_zoom;
    }

/// <summary>
/// Per-slot outfit decal data: materials for square and rectangular decals, a camera framing and
/// the panel variants.
/// </summary>
[Serializable]
public class OutfitDecalSlotInfo
{
    public string name;
    public Material square_material;
    public Material rect_material;
    public CharacterCameraPositionInfo cam_pos;
    public DecalPanelsInfo[] panel_infos;
}

/// <summary>
/// Scene component holding inspector-assigned outfit decal slots plus the full-body and
/// preset-select camera framings.
/// </summary>
class OutfitDecalSet : MonoBehaviour
{
    [SerializeField] public OutfitDecalSlotInfo[] m_decals;
    [SerializeField] public CharacterCameraPositionInfo full_body;
    [SerializeField] public CharacterCameraPositionInfo preset_select;
}
}
