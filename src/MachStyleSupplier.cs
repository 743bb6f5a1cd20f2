/*
 * Gathers the UI's look into one singleton: a palette object, colour arrays, TextMeshPro fonts,
 * sprites, a grayscale material and font sizes, all set in the inspector. Every public member is
 * static and reads the matching field through Instance each time it is called, so Instance must
 * resolve before any of them is read, and nothing is cached. Most colour getters map a UI role
 * onto a slot of the MachStyleSupplierInstance in m_style_supplier, so several roles change
 * together when one slot is retinted. String getters build TextMeshPro rich-text tags from those
 * colours and sizes. GetButtonTag picks a controller sprite tag by platform.
 */
using DORNEMEX;
using TrackData = DORNEMEX.TrackData;
using DORNEMEX.Input;
using static DORNEMEX.PlatformType;
using DORNEMEX.Types;
using TMPro;
using UnityEngine;

public class MachStyleSupplier : MonoPersistentSingleton<MachStyleSupplier>
{
    /// <summary>
    /// Palette object behind nearly every Color getter and colour-tag string below. It defaults to
    /// null, so it must be assigned in the inspector; otherwise every getter that reads a slot from
    /// it throws a NullReferenceException. uiStylePalette is the only getter that hands it back
    /// without reading a slot.
    /// </summary>
    [Header("Colors")]
    [SerializeField] MachStyleSupplierInstance m_style_supplier = null;


    /// <summary>
    /// Both font getters return these assets as they are, so either one is null if it was left
    /// unassigned.
    /// </summary>
    [Header("TextMeshPro Fonts")]
    [SerializeField] TMP_FontAsset m_tmpro_primary_regular_font = null;
    [SerializeField] TMP_FontAsset m_tmpro_primary_italic_font = null;

    /// <summary>
    /// Handed out as the raw arrays, not copies, so a caller that writes into a returned array
    /// changes the serialized data that every other reader sees. m_paint_kit_palette backs two
    /// getters.
    /// </summary>
    [Header("Paint Kit Palettes")]
    [SerializeField] Color[] m_paint_kit_palette;
    [SerializeField] Color[] m_hair_defaults_palette;
    [SerializeField] Color[] m_skin_palette;
    [SerializeField] Color[] m_skin_basement_palette;
    [SerializeField] Color[] m_eye_defaults_palette;
    [SerializeField] Color[] m_outfit_defaults_palette;
    [SerializeField] Color[] m_car_defaults_palette;

    [Header("Materials")]
    [SerializeField] Material m_grayscale_ui_material = null;

    /// <summary>
    /// Some sprites fill more than one role. m_checkmark_icon backs both carPartOwnedSprite and
    /// seriesActiveSprite. The four banking icons are read by their own getters and by
    /// GetBankingSprite.
    /// </summary>
    [Header("Sprites")]
    [SerializeField] Sprite m_replay_restart_splash = null;
    [SerializeField] Sprite m_replay_next_clip_splash = null;
    [SerializeField] Sprite m_replay_clip_count_empty = null;
    [SerializeField] Sprite m_replay_clip_count_filled = null;
    [SerializeField] Sprite m_icon_engine = null;
    [SerializeField] Sprite m_icon_aero = null;
    [SerializeField] Sprite m_icon_suspension = null;
    [SerializeField] Sprite m_icon_tire = null;
    [SerializeField] Sprite m_icon_chassis = null;
    [SerializeField] Sprite m_icon_wings = null;
    [SerializeField] Sprite m_icon_tools = null;
    [SerializeField] Sprite m_icon_start = null;
    [SerializeField] Sprite m_icon_settings = null;
    [SerializeField] Sprite m_icon_paintkit = null;
    [SerializeField] Sprite m_icon_competition_mode = null;
    [SerializeField] Sprite m_icon_budget_brand = null;
    [SerializeField] Sprite m_icon_durability_brand = null;
    [SerializeField] Sprite m_icon_performance_brand = null;
    [SerializeField] Sprite m_icon_premium_brand = null;
    [SerializeField] Sprite m_failed_icon = null;
    [SerializeField] Sprite m_deactivated_icon = null;
    [SerializeField] Sprite m_checkmark_icon = null;
    [SerializeField] Sprite m_tod_sun_icon = null;
    [SerializeField] Sprite m_tod_moon_icon = null;
    [SerializeField] Sprite m_banking_low_icon = null;
    [SerializeField] Sprite m_banking_mid_icon = null;
    [SerializeField] Sprite m_banking_high_icon = null;
    [SerializeField] Sprite m_banking_multiple_icon = null;
    [SerializeField] Sprite m_multiplayer_competition_a_rank_image = null;
    [SerializeField] Sprite m_multiplayer_competition_b_rank_image = null;
    [SerializeField] Sprite m_multiplayer_competition_c_rank_image = null;
    [SerializeField] Sprite m_multiplayer_competition_d_rank_image = null;
    [SerializeField] Sprite m_agent_pic = null;
    [SerializeField] Sprite m_friend_pic = null;
    [SerializeField] Sprite m_grunge_none = null;
    [SerializeField] Sprite m_grunge_light = null;
    [SerializeField] Sprite m_grunge_medium = null;
    [SerializeField] Sprite m_grunge_heavy = null;

    /// <summary>
    /// m_list_font_size is the only source for all seven verticalList*TextSize getters. The two
    /// tile sizes are only spliced into the gridStat rich-text strings, as a number followed by px.
    /// </summary>
    [Header("Font Sizes")]
    [SerializeField] float m_list_font_size;
    [SerializeField] float m_tile_label_font_size;
    [SerializeField] float m_tile_amount_font_size;



    public static TMP_FontAsset primaryRegularFont
    {
        get => MachStyleSupplier.Instance.m_tmpro_primary_regular_font;
    }

    public static TMP_FontAsset primaryItalicFont
    {
        get => MachStyleSupplier.Instance.m_tmpro_primary_italic_font;
    }

    /// <summary>
    /// Gives callers the palette object itself, for slots that no named role below covers.
    /// </summary>
    public static MachStyleSupplierInstance uiStylePalette
    {
        get => MachStyleSupplier.Instance.m_style_supplier;
    }

    /// <summary>
    /// Colour roles share a handful of slots. mainTextColor, titleColor, tileTitleTextColor,
    /// fillbarFillColor and others all read baseLight, so changing baseLight changes all of them.
    /// Color is a struct, so each call returns a copy taken from the palette at that moment.
    /// </summary>
    public static Color mainTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color mainTextColorSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralLight;
    }

    public static Color mainTextColorSelectedAlt
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color mainTextColorDisabled
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    /// <summary>
    /// titleColorHighlightForFont reads this getter, not the slot, so remapping it here also
    /// changes that tag string.
    /// </summary>
    public static Color titleColorSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralLight;
    }

    /// <summary>
    /// titleColorForFont is built from this getter, so the plain Color and its tag stay in step.
    /// </summary>
    public static Color titleColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color titleColorAlt
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralBlack;
    }

    public static Color tileTitleTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color tileTitleSelectedTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color tileDisabledTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    /// <summary>
    /// Uses statusBad, the same slot as badStateColor, so warning text matches the bad-state
    /// colour.
    /// </summary>
    public static Color tileWarningTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.statusBad;
    }

    public static Color tileWarningTextUnselectedColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseDark;
    }

    public static Color tileBackgroundColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseDark;
    }

    public static Color tileBackgroundSelectedColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusAccent;
    }

    public static Color tileAltBackgroundSelectedColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusDark;
    }

    public static Color fillbarFillColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color fillbarFillColorSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralLight;
    }

    public static Color fillbarFillColorSelectedAlt
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusAccent;
    }

    public static Color fillbarFillColorDisabled
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    /// <summary>
    /// The back of a fill bar reads baseMid both selected and unselected, so only the fill colour
    /// shows a change in selection.
    /// </summary>
    public static Color fillbarBackColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color fillbarBackColorSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color fillbarBackColorDisabled
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    public static Color buttonSelectedColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusAccent;
    }

    public static Color buttonColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color graphPointColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralMid;
    }

    /// <summary>
    /// The highlighted graph point reads careerShowcase, the same slot as careerShowcaseColor.
    /// </summary>
    public static Color graphPointColorHighlighted
    {
        get => MachStyleSupplier.Instance.m_style_supplier.careerShowcase;
    }

    public static Color graphLabelColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    public static Color verticalListTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralLight;
    }

    public static Color verticalListSelectedTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color verticalListDisabledTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    /// <summary>
    /// The in-game list differs from verticalList*: selected text is neutralBlack, not
    /// neutralWhite, and disabled text is focusLight, not neutralDark.
    /// </summary>
    public static Color inGameVerticalListTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralLight;
    }

    public static Color inGameVerticalListSelectedTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralBlack;
    }

    public static Color inGameVerticalListDisabledTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusLight;
    }

    /// <summary>
    /// Control backs read neutralDark in all three states; only the front changes, and it is
    /// neutralWhite only when selected.
    /// </summary>
    public static Color controlBackColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    public static Color controlFrontColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralMid;
    }

    public static Color controlBackSelectedColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    public static Color controlFrontSelectedColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color controlBackDisabledColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    public static Color controlFrontDisabledColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralMid;
    }

    public static Color panelColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color iconColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color iconColorSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusAccent;
    }

    public static Color iconColorSelectedAlt
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralLight;
    }

    public static Color iconColorDisabled
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    public static Color buttonPromptTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color buttonPromptDisabledTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralMid;
    }

    public static Color careerShowcaseColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.careerShowcase;
    }

    public static Color careerShowcaseColorDisabled
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    public static Color careerShowcaseTextColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralBlack;
    }

    public static Color careerBusinessManagerColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.careerBusinessManager;
    }

    public static Color careerFacilityManagerColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.careerFacilityManager;
    }

    public static Color careerManagerColorDisabled
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    /// <summary>
    /// The four car-part states each read a different slot: focusLight, baseMid, neutralBlack and
    /// statusGood.
    /// </summary>
    public static Color careerCarPartUnpurchasedSelectedBackground
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusLight;
    }

    public static Color careerCarPartUnpurchasedBackground
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color careerCarPartUnaffordableBackground
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralBlack;
    }

    public static Color careerCarPartOwnedBackground
    {
        get => MachStyleSupplier.Instance.m_style_supplier.statusGood;
    }

    public static Color seasonEventListingUnlocked
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralMid;
    }

    public static Color seasonEventListingLocked
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralDark;
    }

    /// <summary>
    /// Four status levels, each read from its own slot; other roles, such as tileWarningTextColor
    /// and careerCarUpgradedFont, reuse them.
    /// </summary>
    public static Color goodStateColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.statusGood;
    }

    public static Color normalStateColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.statusNormal;
    }

    public static Color poorStateColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.statusPoor;
    }

    public static Color badStateColor
    {
        get => MachStyleSupplier.Instance.m_style_supplier.statusBad;
    }

    public static Color[] paintKitPalette
    {
        get => MachStyleSupplier.Instance.m_paint_kit_palette;
    }

    /// <summary>
    /// Returns the same array as paintKitPalette, so both names see one set of colours and share
    /// any writes.
    /// </summary>
    public static Color[] characterCreatorPalette
    {
        get => MachStyleSupplier.Instance.m_paint_kit_palette;
    }

    public static Color[] hairDefaultsPalette
    {
        get => MachStyleSupplier.Instance.m_hair_defaults_palette;
    }

    public static Color[] skinPalette
    {
        get => MachStyleSupplier.Instance.m_skin_palette;
    }

    public static Color[] basementSkinPalette
    {
        get => MachStyleSupplier.Instance.m_skin_basement_palette;
    }

    public static Color[] eyeDefaultsPalette
    {
        get => MachStyleSupplier.Instance.m_eye_defaults_palette;
    }

    public static Color[] outfitDefaultsPalette
    {
        get => MachStyleSupplier.Instance.m_outfit_defaults_palette;
    }

    public static Color[] carDefaultsPalette
    {
        get => MachStyleSupplier.Instance.m_car_defaults_palette;
    }

    /// <summary>
    /// Race-flow text uses neutralWhite for the current step, baseDark or baseMid for past steps
    /// and baseLight for future or deselected ones.
    /// </summary>
    public static Color raceflowPanelTextSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color raceflowPanelTextDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color raceflowPanelTextPastSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseDark;
    }

    public static Color raceflowPanelTextPastDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color raceflowPanelTextFuture
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color raceflowPanelPastSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color raceflowPanelSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusAccent;
    }

	/// <summary>
	/// The full leaderboard's deselected bar reads neutralClear, while the mini leaderboard's
	/// deselected bar reads neutralWhite.
	/// </summary>
	public static Color ingameOverlaysLeaderboardBarSelected
	{
        get => MachStyleSupplier.Instance.m_style_supplier.focusAccent;
	}

    public static Color ingameOverlaysLeaderboardTextSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color ingameOverlaysMiniLeaderboardBarDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color ingameOverlaysLeaderboardBarDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralClear;
    }

    public static Color ingameOverlaysLeaderboardTextDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color garageTileDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseDark;
    }

    public static Color garageTileSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusAccent;
    }

    public static Color garageTitleDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color garageTitleSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color garageOptionDisabled
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    /// <summary>
    /// Disabled and deselected garage options both read baseLight, so the two states look the same
    /// here.
    /// </summary>
    public static Color garageOptionDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseLight;
    }

    public static Color garageOptionSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralBlack;
    }

    public static Color garageOptionHighlighted
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color garageCategoryDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color garageCategorySelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.baseMid;
    }

    public static Color garageTitleStripesDeselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    public static Color garageTitleStripesSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralWhite;
    }

    /// <summary>
    /// ToHtmlStringRGB gives six hex digits with no '#' and no alpha, so the '#' is added here and
    /// the colour's alpha is dropped. Pure red gives "&lt;color=#FF0000&gt;". Only an opening tag
    /// is built, so the colour stays in effect for the rest of the text unless the caller adds
    /// &lt;/color&gt;.
    /// </summary>
    public static string titlebarTextColor
    {
        get => "<color=#" + ColorUtility.ToHtmlStringRGB(MachStyleSupplier.Instance.m_style_supplier.focusAccent) + ">";
    }

    public static string titlebarAltTextColor
    {
        get => "<color=#" + ColorUtility.ToHtmlStringRGB(MachStyleSupplier.Instance.m_style_supplier.neutralLight) + ">";
    }

    /// <summary>
    /// Built from the titleColorSelected getter, so it follows any remapping of that getter.
    /// </summary>
    public static string titleColorHighlightForFont
    {
        get => "<color=#" + ColorUtility.ToHtmlStringRGB(titleColorSelected) + ">";
    }

    public static string titleColorForFont
    {
        get => "<color=#" + ColorUtility.ToHtmlStringRGB(titleColor) + ">";
    }

    /// <summary>
    /// Starts with &lt;/b&gt;, which closes bold opened earlier, such as by gridStatAmountFont.
    /// Then it sets the size and an alpha for the text that follows. With m_tile_label_font_size at
    /// 18 it yields "&lt;/b&gt;&lt;size=18px&gt;&lt;alpha=#60&gt;".
    /// </summary>
    public static string gridStatLabelFont
    {
        get => "</b><size=" + MachStyleSupplier.Instance.m_tile_label_font_size + "px><alpha=#60>";
    } 

    /// <summary>
    /// Opens bold and never closes it, so the text after it stays bold until a later &lt;/b&gt;,
    /// such as the one gridStatLabelFont begins with. A size of 24 gives
    /// "&lt;b&gt;&lt;size=24px&gt;".
    /// </summary>
    public static string gridStatAmountFont
    {
        get => "<b><size=" + MachStyleSupplier.Instance.m_tile_amount_font_size + "px>";
    }

    /// <summary>
    /// These sizes are fixed in the strings and do not come from the serialized font-size fields,
    /// so inspector changes do not reach them. numberedListNumberFont and
    /// challengePackCompleteNumberFont build identical strings.
    /// </summary>
    public static string numberedListNumberFont
    {
        get => "<size=32px><color=#" + ColorUtility.ToHtmlStringRGB(MachStyleSupplier.Instance.m_style_supplier.neutralWhite) + ">";
    }

    public static string numberedListTextFont
    {
        get => "<size=26px><color=#" + ColorUtility.ToHtmlStringRGB(MachStyleSupplier.Instance.m_style_supplier.neutralWhite) + ">";
    }

    public static string challengePackCompleteNumberFont
    {
        get => "<size=32px><color=#" + ColorUtility.ToHtmlStringRGB(MachStyleSupplier.Instance.m_style_supplier.neutralWhite) + ">";
    }

    public static string challengePackTotalNumberFont
    {
        get => "<size=24px><color=#" + ColorUtility.ToHtmlStringRGB(MachStyleSupplier.Instance.m_style_supplier.neutralWhite) + ">";
    }

    /// <summary>
    /// Uses statusGood, the same slot as goodStateColor and careerCarPartOwnedBackground.
    /// </summary>
    public static string careerCarUpgradedFont
    {
        get => "<color=#" + ColorUtility.ToHtmlStringRGB(MachStyleSupplier.Instance.m_style_supplier.statusGood) + ">";
    }

    public static Color verticalListWrapperSelected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.focusAccent;
    }

    /// <summary>
    /// Unselected and disabled wrappers both read neutralClear, so only the selected state gets a
    /// visible colour.
    /// </summary>
    public static Color verticalListWrapperUnselected
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralClear;
    }

    public static Color verticalListWrapperDisabled
    {
        get => MachStyleSupplier.Instance.m_style_supplier.neutralClear;
    }

    /// <summary>
    /// This getter and the six after it all return m_list_font_size, so they cannot be sized apart
    /// without new fields.
    /// </summary>
    public static float verticalListWrapperSelectedTextSize
    {
        get => MachStyleSupplier.Instance.m_list_font_size;
    }

    public static float verticalListWrapperDisabledTextSize
    {
        get => MachStyleSupplier.Instance.m_list_font_size;
    }

    public static float verticalListWrapperUnselectedTextSize
    {
        get => MachStyleSupplier.Instance.m_list_font_size;
    }

    public static float verticalListSwitchSelectedTextSize
    {
        get => MachStyleSupplier.Instance.m_list_font_size;
    }

    public static float verticalListSwitchUnselectedTextSize
    {
        get => MachStyleSupplier.Instance.m_list_font_size;
    }

    public static float verticalListResultsTextSize
    {
        get => MachStyleSupplier.Instance.m_list_font_size;
    }

    public static float verticalListResultsSelectedTextSize
    {
        get => MachStyleSupplier.Instance.m_list_font_size;
    }

    /// <summary>
    /// Sprite getters return the serialized reference as it is, so each one is null if its field
    /// was left unassigned.
    /// </summary>
    public static Sprite todSunIcon { get => MachStyleSupplier.Instance.m_tod_sun_icon; }
    public static Sprite todMoonIcon { get => MachStyleSupplier.Instance.m_tod_moon_icon; }

    // NOTE: for race workflow controller
    public static Sprite StartRaceIcon { get => MachStyleSupplier.Instance.m_icon_start; }
    public static Sprite SettingsIcon { get => MachStyleSupplier.Instance.m_icon_settings; }
    public static Sprite PaintJobIcon { get => MachStyleSupplier.Instance.m_icon_paintkit; }
    public static Sprite CompetitionIcon { get => MachStyleSupplier.Instance.m_icon_competition_mode; }

    // NOTE: for garage controller
    public static Sprite carEngineSprite { get => MachStyleSupplier.Instance.m_icon_engine; }
    public static Sprite carAeroSprite { get => MachStyleSupplier.Instance.m_icon_aero; }
    public static Sprite carSuspensionSprite { get => MachStyleSupplier.Instance.m_icon_suspension; }
    public static Sprite carTireSprite { get => MachStyleSupplier.Instance.m_icon_tire; }
    public static Sprite carChassisSprite { get => MachStyleSupplier.Instance.m_icon_chassis; }
    public static Sprite carWingsSprite { get => MachStyleSupplier.Instance.m_icon_wings; }
    public static Sprite carPartInstalledSprite { get => MachStyleSupplier.Instance.m_icon_tools; }
    /// <summary>
    /// Shares m_checkmark_icon with seriesActiveSprite. carPartCantAffordSprite and
    /// seriesAbandonedSprite use the failed and deactivated icons.
    /// </summary>
    public static Sprite carPartOwnedSprite { get => MachStyleSupplier.Instance.m_checkmark_icon; }
    public static Sprite carPartCantAffordSprite { get => MachStyleSupplier.Instance.m_failed_icon; }
    public static Sprite carBudgetBrandSprite { get => MachStyleSupplier.Instance.m_icon_budget_brand; }
    public static Sprite carDurabilityBrandSprite { get => MachStyleSupplier.Instance.m_icon_durability_brand; }
    public static Sprite carPerformanceBrandSprite { get => MachStyleSupplier.Instance.m_icon_performance_brand; }
    public static Sprite carPremiumBrandSprite { get => MachStyleSupplier.Instance.m_icon_premium_brand; }

    // NOTE: for career mode
    public static Sprite seriesActiveSprite { get => MachStyleSupplier.Instance.m_checkmark_icon; }
    public static Sprite seriesAbandonedSprite { get => MachStyleSupplier.Instance.m_deactivated_icon; }

    /// <summary>
    /// One sprite per rank, from A to D; nothing here picks a rank, so callers choose the getter.
    /// </summary>
    public static Sprite multiplayerCompetitionARankSprite { get => MachStyleSupplier.Instance.m_multiplayer_competition_a_rank_image; }
    public static Sprite multiplayerCompetitionBRankSprite { get => MachStyleSupplier.Instance.m_multiplayer_competition_b_rank_image; }
    public static Sprite multiplayerCompetitionCRankSprite { get => MachStyleSupplier.Instance.m_multiplayer_competition_c_rank_image; }
    public static Sprite multiplayerCompetitionDRankSprite { get => MachStyleSupplier.Instance.m_multiplayer_competition_d_rank_image; }

    /// <summary>
    /// Replay sprites: the two splashes and a clip-count pair, used in the empty and filled states.
    /// </summary>
    public static Sprite replayRestartSplash { get => MachStyleSupplier.Instance.m_replay_restart_splash; }
    public static Sprite replayNextClipSplash { get => MachStyleSupplier.Instance.m_replay_next_clip_splash; }
    public static Sprite replayClipCountEmpty { get => MachStyleSupplier.Instance.m_replay_clip_count_empty; }
    public static Sprite replayClipCountFilled { get => MachStyleSupplier.Instance.m_replay_clip_count_filled; }

    /// <summary>
    /// Four grunge levels, each with its own field.
    /// </summary>
    public static Sprite grungeSpriteNone { get => MachStyleSupplier.Instance.m_grunge_none; }
    public static Sprite grungeSpriteLight { get => MachStyleSupplier.Instance.m_grunge_light; }
    public static Sprite grungeSpriteMedium { get => MachStyleSupplier.Instance.m_grunge_medium; }
    public static Sprite grungeSpriteHeavy { get => MachStyleSupplier.Instance.m_grunge_heavy; }

    /// <summary>
    /// These read the same four fields that GetBankingSprite switches over.
    /// </summary>
    public static Sprite bankingLowIcon { get => MachStyleSupplier.Instance.m_banking_low_icon; }
    public static Sprite bankingMidIcon { get => MachStyleSupplier.Instance.m_banking_mid_icon; }
    public static Sprite bankingHighIcon { get => MachStyleSupplier.Instance.m_banking_high_icon; }
    public static Sprite bankingMultipleIcon { get => MachStyleSupplier.Instance.m_banking_multiple_icon; }

    /// <summary>
    /// Maps a banking type to its icon by reading the four banking fields directly. For example,
    /// MID returns m_banking_mid_icon. The result is the same as calling bankingMidIcon.
    /// </summary>
    public static Sprite GetBankingSprite(TrackData.TrackBankingType tbt)
    {
        // Stays null for any banking value the switch does not list, so callers get null rather
        // than an exception and must check for it.
        Sprite res = null;

        switch(tbt)
        {
            case TrackData.TrackBankingType.LOW:
                res = MachStyleSupplier.Instance.m_banking_low_icon;
                break;

            case TrackData.TrackBankingType.MID:
                res = MachStyleSupplier.Instance.m_banking_mid_icon;
                break;

            case TrackData.TrackBankingType.HIGH:
                res = MachStyleSupplier.Instance.m_banking_high_icon;
                break;

            case TrackData.TrackBankingType.MULTIPLE:
                res = MachStyleSupplier.Instance.m_banking_multiple_icon;
                break;
        }

        return res;
    }

    /// <summary>
    /// Returned as the shared serialized material, so any change a caller makes to it affects every
    /// user of this reference.
    /// </summary>
    public static Material grayscaleUIMaterial
    {
        get => MachStyleSupplier.Instance.m_grayscale_ui_material;
    }

    /// <summary>
    /// A fixed constant, not a serialized field, so it cannot be tuned in the inspector and is the
    /// same on every call.
    /// </summary>
    public static float bloopTime { get => 0.125f; }

    public static Sprite agentPic { get => MachStyleSupplier.Instance.m_agent_pic; }

    public static Sprite friendPic { get => MachStyleSupplier.Instance.m_friend_pic; }

    /// <summary>
    /// Builds a TextMeshPro sprite tag that shows the controller glyph for a digital control. The
    /// tag uses the form &lt;sprite="asset" name="sprite"&gt;. The asset depends on the platform,
    /// and the sprite name depends on the control.
    /// </summary>
    public static string GetButtonTag(GameDigitalControlType c)
    {
        // Defaults to WINDOWS, so when PlatformProxy does not exist yet, the non-PS4 branch is
        // used.
        var platformType = Platform.WINDOWS;
        // Checks isInstantiated first, so PlatformProxy.platformFeatures is only read once the
        // proxy exists.
        if (BaseSingleton<PlatformProxy>.isInstantiated)
        {
            var platformFeatures = PlatformProxy.platformFeatures;
            // When the command line asks to hide prompts, returns an empty string instead of a
            // tag, so callers that concatenate the result insert nothing.
            if (platformFeatures.GetCommandLineParams().ShouldHideButtonPrompts())
            {
                return "";
            }
            platformType = platformFeatures.GetPlatformType().platform;
        }

        var spritePath = "";
        var spriteName = "";
        // Only PS4 gets its own sprite asset and face-button names; every other platform goes to
        // the controller_buttons branch.
        if (platformType == Platform.PS4)
        {
            spritePath = "ps4_controller_buttons";
            switch (c) {
                case GameDigitalControlType.UI_ACCEPT:
                    spriteName = "button_x";
                    break;
                case GameDigitalControlType.UI_CANCEL:
                    spriteName = "button_circle";
                    break;
                case GameDigitalControlType.UI_UP:
                    spriteName = "dpad_up";
                    break;
                case GameDigitalControlType.UI_DOWN:
                    spriteName = "dpad_down";
                    break;
                case GameDigitalControlType.UI_LEFT:
                    spriteName = "dpad_left";
                    break;
                case GameDigitalControlType.UI_RIGHT:
                    spriteName = "dpad_right";
                    break;
                // On PS4, UI_ALT_1 is button_square. Note that button_x is UI_ACCEPT here but
                // UI_ALT_1 in the other branch; the name is the same, but the assets differ.
                case GameDigitalControlType.UI_ALT_1:
                    spriteName = "button_square";
                    break;
                case GameDigitalControlType.UI_ALT_2:
                    spriteName = "button_triangle";
                    break;
                case GameDigitalControlType.UI_START:
                    spriteName = "button_start";
                    break;
                case GameDigitalControlType.HELP:
                    spriteName = "button_select";
                    break;
                // A control not listed still produces a tag, with the asset set and an empty
                // sprite name.
                default:
                    spriteName = "";
                    break;
            }
        }
        else
        {
            spritePath = "controller_buttons";
            switch (c) {
                case GameDigitalControlType.UI_ACCEPT:
                    spriteName = "button_a";
                    break;
                case GameDigitalControlType.UI_CANCEL:
                    spriteName = "button_b";
                    break;
                case GameDigitalControlType.UI_UP:
                    spriteName = "dpad_up";
                    break;
                case GameDigitalControlType.UI_DOWN:
                    spriteName = "dpad_down";
                    break;
                case GameDigitalControlType.UI_LEFT:
                    spriteName = "dpad_left";
                    break;
                case GameDigitalControlType.UI_RIGHT:
                    spriteName = "dpad_right";
                    break;
                // On the non-PS4 path, button_x means UI_ALT_1, while UI_ACCEPT uses button_a.
                case GameDigitalControlType.UI_ALT_1:
                    spriteName = "button_x";
                    break;
                case GameDigitalControlType.UI_ALT_2:
                    spriteName = "button_y";
                    break;
                case GameDigitalControlType.UI_START:
                    spriteName = "button_start";
                    break;
                case GameDigitalControlType.HELP:
                    spriteName = "button_select";
                    break;
                default:
                    spriteName = "";
                    break;
            }
        }

        // On PS4, UI_ACCEPT yields <sprite="ps4_controller_buttons" name="button_x">. Elsewhere it
        // yields <sprite="controller_buttons" name="button_a">.
        return string.Format("<sprite=\"{0}\" name=\"{1}\">", spritePath, spriteName);
    }
}
