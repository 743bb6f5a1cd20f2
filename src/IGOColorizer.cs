/*
 * Ties UI text and image colours in a hierarchy to a style palette, working in two directions.
 * ApplyScripts scans every TextMeshProUGUI and Image under this object, inactive ones included.
 * When an element's colour equals a palette entry, it attaches the matching IGO_UIStyle_*
 * component and replaces any IGO_ColorSetter already there. Colorize works the other way: it finds
 * those attached components and writes the palette colour each one names back onto the element.
 * Both public entry points load the palette with GetStylePalette before anything reads
 * m_style_palette and call DestroyStylePalette afterwards, so the private helpers assume the
 * palette is already loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NORRIMEX.UI;

/// <summary>
/// GetStylePalette, DestroyStylePalette and m_style_palette are not declared in this class and are
/// used as members reached through UIStyleBehaviour.
/// </summary>
public class IGOColorizer : UIStyleBehaviour
{
    /// <summary>
    /// Running tallies kept by add_color_script: one for setters it destroyed and one for setters
    /// it added. Each apply pass resets both to zero when it starts, so they only ever describe the
    /// most recent pass.
    /// </summary>
    int colorizers_removed = 0;
    int colorizers_added = 0;

    /// <summary>
    /// Order matters here: the palette must be loaded before either scan compares colours and
    /// released only after both scans have run.
    /// </summary>
    public void ApplyScripts()
    {
        GetStylePalette();

        apply_scripts_to_text();
        // The image pass runs second and resets the tallies, so after this call they count image
        // changes only.
        apply_scripts_to_images();

        DestroyStylePalette();
    }

    /// <summary>
    /// Re-applies palette colours to every element that already carries a style component, so
    /// changing the palette and calling this recolours the UI without scanning raw colours again.
    /// </summary>
    public void Colorize()
    {
        GetStylePalette();

        // Sums how many styled elements were found across all text and image types; a single
        // element can be counted more than once if it carries several style components.
        int colorized = 0;
        // Each line pairs one style type with the palette entry of the same name. Adding a palette
        // entry means adding a text line here, an image line below, and a branch in each apply
        // method.
        colorized += set_text_color<IGO_UIStyle_Text_NeutralWhite>(m_style_palette.neutralWhite);
        colorized += set_text_color<IGO_UIStyle_Text_NeutralLight>(m_style_palette.neutralLight);
        colorized += set_text_color<IGO_UIStyle_Text_NeutralMid>(m_style_palette.neutralMid);
        colorized += set_text_color<IGO_UIStyle_Text_NeutralDark>(m_style_palette.neutralDark);
        colorized += set_text_color<IGO_UIStyle_Text_NeutralBlack>(m_style_palette.neutralBlack);
        colorized += set_text_color<IGO_UIStyle_Text_NeutralClear>(m_style_palette.neutralClear);
        colorized += set_text_color<IGO_UIStyle_Text_BaseAccent>(m_style_palette.baseAccent);
        colorized += set_text_color<IGO_UIStyle_Text_BaseLight>(m_style_palette.baseLight);
        colorized += set_text_color<IGO_UIStyle_Text_BaseMid>(m_style_palette.baseMid);
        colorized += set_text_color<IGO_UIStyle_Text_BaseDark>(m_style_palette.baseDark);
        colorized += set_text_color<IGO_UIStyle_Text_FocusAccent>(m_style_palette.focusAccent);
        colorized += set_text_color<IGO_UIStyle_Text_FocusLight>(m_style_palette.focusLight);
        colorized += set_text_color<IGO_UIStyle_Text_FocusMid>(m_style_palette.focusMid);
        colorized += set_text_color<IGO_UIStyle_Text_FocusDark>(m_style_palette.focusDark);
        colorized += set_text_color<IGO_UIStyle_Text_StatusGood>(m_style_palette.statusGood);
        colorized += set_text_color<IGO_UIStyle_Text_StatusNormal>(m_style_palette.statusNormal);
        colorized += set_text_color<IGO_UIStyle_Text_StatusPoor>(m_style_palette.statusPoor);
        colorized += set_text_color<IGO_UIStyle_Text_StatusBad>(m_style_palette.statusBad);
        
        // Image styles reuse the same palette entries as text styles, so a text and an image
        // tagged with the same name end up with the same colour.
        colorized += set_image_color<IGO_UIStyle_Image_NeutralWhite>(m_style_palette.neutralWhite);
        colorized += set_image_color<IGO_UIStyle_Image_NeutralLight>(m_style_palette.neutralLight);
        colorized += set_image_color<IGO_UIStyle_Image_NeutralMid>(m_style_palette.neutralMid);
        colorized += set_image_color<IGO_UIStyle_Image_NeutralDark>(m_style_palette.neutralDark);
        colorized += set_image_color<IGO_UIStyle_Image_NeutralBlack>(m_style_palette.neutralBlack);
        colorized += set_image_color<IGO_UIStyle_Image_NeutralClear>(m_style_palette.neutralClear);
        colorized += set_image_color<IGO_UIStyle_Image_BaseAccent>(m_style_palette.baseAccent);
        colorized += set_image_color<IGO_UIStyle_Image_BaseLight>(m_style_palette.baseLight);
        colorized += set_image_color<IGO_UIStyle_Image_BaseMid>(m_style_palette.baseMid);
        colorized += set_image_color<IGO_UIStyle_Image_BaseDark>(m_style_palette.baseDark);
        colorized += set_image_color<IGO_UIStyle_Image_FocusAccent>(m_style_palette.focusAccent);
        colorized += set_image_color<IGO_UIStyle_Image_FocusLight>(m_style_palette.focusLight);
        colorized += set_image_color<IGO_UIStyle_Image_FocusMid>(m_style_palette.focusMid);
        colorized += set_image_color<IGO_UIStyle_Image_FocusDark>(m_style_palette.focusDark);
        colorized += set_image_color<IGO_UIStyle_Image_StatusGood>(m_style_palette.statusGood);
        colorized += set_image_color<IGO_UIStyle_Image_StatusNormal>(m_style_palette.statusNormal);
        colorized += set_image_color<IGO_UIStyle_Image_StatusPoor>(m_style_palette.statusPoor);
        colorized += set_image_color<IGO_UIStyle_Image_StatusBad>(m_style_palette.statusBad);
        
        DestroyStylePalette();
    }

    /// <summary>
    /// Each text is tested against the palette in a fixed order and the first equal entry wins. If
    /// two palette entries hold the same colour, the one earlier in the chain decides which
    /// component is added. A text that matches nothing keeps whatever IGO_ColorSetter it had, and
    /// only such texts are counted in colorizers_already_added.
    /// </summary>
    void apply_scripts_to_text()
    {
        int text_count = 0;

        // Reset here so the tallies describe this pass alone.
        colorizers_removed = 0;
        colorizers_added = 0;

        int colorizers_already_added = 0;

        // Find any elements with color matching a UIStyleBehaviour colorizer
        // Add the corresponding UIStyleBehaviour colorizer
        TextMeshProUGUI[] texts = GetComponentsInChildren<TextMeshProUGUI>(true);
        // The search above passes true, so texts on inactive children are included, as well as any
        // text on this object itself.
        for (int i = 0; i < texts.Length; i++)
        {
            TextMeshProUGUI text = texts[i];
            GameObject game_obj = text.gameObject;
            
            // For example, a text whose colour equals m_style_palette.baseMid falls past the six
            // neutral checks plus baseAccent and baseLight, matches at baseMid, and gets
            // IGO_UIStyle_Text_BaseMid after any earlier setter on it is destroyed.
            if (text.color == m_style_palette.neutralWhite)
                add_color_script<IGO_UIStyle_Text_NeutralWhite>(game_obj);
            else if (text.color == m_style_palette.neutralLight)
                add_color_script<IGO_UIStyle_Text_NeutralLight>(game_obj);
            else if (text.color == m_style_palette.neutralMid)
                add_color_script<IGO_UIStyle_Text_NeutralMid>(game_obj);
            else if (text.color == m_style_palette.neutralDark)
                add_color_script<IGO_UIStyle_Text_NeutralDark>(game_obj);
            else if (text.color == m_style_palette.neutralBlack)
                add_color_script<IGO_UIStyle_Text_NeutralBlack>(game_obj);
            else if (text.color == m_style_palette.neutralClear)
                add_color_script<IGO_UIStyle_Text_NeutralClear>(game_obj);
            else if (text.color == m_style_palette.baseAccent)
                add_color_script<IGO_UIStyle_Text_BaseAccent>(game_obj);
            else if (text.color == m_style_palette.baseLight)
                add_color_script<IGO_UIStyle_Text_BaseLight>(game_obj);
            else if (text.color == m_style_palette.baseMid)
                add_color_script<IGO_UIStyle_Text_BaseMid>(game_obj);
            else if (text.color == m_style_palette.baseDark)
                add_color_script<IGO_UIStyle_Text_BaseDark>(game_obj);
            else if (text.color == m_style_palette.statusGood)
                add_color_script<IGO_UIStyle_Text_StatusGood>(game_obj);
            else if (text.color == m_style_palette.focusAccent)
                add_color_script<IGO_UIStyle_Text_FocusAccent>(game_obj);
            else if (text.color == m_style_palette.focusLight)
                add_color_script<IGO_UIStyle_Text_FocusLight>(game_obj);
            else if (text.color == m_style_palette.focusMid)
                add_color_script<IGO_UIStyle_Text_FocusMid>(game_obj);
            else if (text.color == m_style_palette.focusDark)
                add_color_script<IGO_UIStyle_Text_FocusDark>(game_obj);
            else if (text.color == m_style_palette.statusGood)
                add_color_script<IGO_UIStyle_Text_StatusGood>(game_obj);
            else if (text.color == m_style_palette.statusNormal)
                add_color_script<IGO_UIStyle_Text_StatusNormal>(game_obj);
            else if (text.color == m_style_palette.statusPoor)
                add_color_script<IGO_UIStyle_Text_StatusPoor>(game_obj);
            else if (text.color == m_style_palette.statusBad)
                add_color_script<IGO_UIStyle_Text_StatusBad>(game_obj);
            else if (game_obj.GetComponent<IGO_ColorSetter>() != null)
                colorizers_already_added++;

            // Counts every text scanned, whether it matched or not.
            text_count++;
        }
    }

    /// <summary>
    /// Same first-match scan as the text pass, but over Image components and the image style types.
    /// An image that matches no palette entry and has no setter is then tested for plain white,
    /// either opaque or at zero alpha.
    /// </summary>
    void apply_scripts_to_images()
    {
        int imgs_count = 0;

        // Resetting here discards the text pass's tallies.
        colorizers_removed = 0;
        colorizers_added = 0;

        int colorizers_already_added = 0;
        int transparent_count = 0;

        // Find any elements with color matching a UIStyleBehaviour colorizer
        // Add the corresponding UIStyleBehaviour colorizer
        Image[] images = GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++)
        {
            Image img = images[i];
            GameObject game_obj = img.gameObject;
            if (img.color == m_style_palette.neutralWhite)
                add_color_script<IGO_UIStyle_Image_NeutralWhite>(game_obj);
            else if (img.color == m_style_palette.neutralLight)
                add_color_script<IGO_UIStyle_Image_NeutralLight>(game_obj);
            else if (img.color == m_style_palette.neutralMid)
                add_color_script<IGO_UIStyle_Image_NeutralMid>(game_obj);
            else if (img.color == m_style_palette.neutralDark)
                add_color_script<IGO_UIStyle_Image_NeutralDark>(game_obj);
            else if (img.color == m_style_palette.neutralBlack)
                add_color_script<IGO_UIStyle_Image_NeutralBlack>(game_obj);
            else if (img.color == m_style_palette.neutralClear)
                add_color_script<IGO_UIStyle_Image_NeutralClear>(game_obj);
            else if (img.color == m_style_palette.baseAccent)
                add_color_script<IGO_UIStyle_Image_BaseAccent>(game_obj);
            else if (img.color == m_style_palette.baseLight)
                add_color_script<IGO_UIStyle_Image_BaseLight>(game_obj);
            else if (img.color == m_style_palette.baseMid)
                add_color_script<IGO_UIStyle_Image_BaseMid>(game_obj);
            else if (img.color == m_style_palette.baseDark)
                add_color_script<IGO_UIStyle_Image_BaseDark>(game_obj);
            else if (img.color == m_style_palette.focusAccent)
                add_color_script<IGO_UIStyle_Image_FocusAccent>(game_obj);
            else if (img.color == m_style_palette.focusLight)
                add_color_script<IGO_UIStyle_Image_FocusLight>(game_obj);
            else if (img.color == m_style_palette.focusMid)
                add_color_script<IGO_UIStyle_Image_FocusMid>(game_obj);
            else if (img.color == m_style_palette.focusDark)
                add_color_script<IGO_UIStyle_Image_FocusDark>(game_obj);
            else if (img.color == m_style_palette.statusGood)
                add_color_script<IGO_UIStyle_Image_StatusGood>(game_obj);
            else if (img.color == m_style_palette.statusNormal)
                add_color_script<IGO_UIStyle_Image_StatusNormal>(game_obj);
            else if (img.color == m_style_palette.statusPoor)
                add_color_script<IGO_UIStyle_Image_StatusPoor>(game_obj);
            else if (img.color == m_style_palette.statusBad)
                add_color_script<IGO_UIStyle_Image_StatusBad>(game_obj);
            else if (game_obj.GetComponent<IGO_ColorSetter>() != null)
                colorizers_already_added++;
            else if (ColorUtility.ToHtmlStringRGBA(img.color) == "FFFFFFFF" || ColorUtility.ToHtmlStringRGBA(img.color) == "FFFFFF00")
                transparent_count++;

            imgs_count++;
        }
    }

    /// <summary>
    /// Finds every component of type T under this object, including inactive ones, sets the text
    /// colour of each one's object to c, and returns how many it found. T has to be an
    /// IGO_ColorSetter subtype for the array cast to yield the components, and each match is
    /// expected to sit on an object with a TextMeshProUGUI.
    /// </summary>
    int set_text_color<T>(Color c)
    {
        IGO_ColorSetter[] colorizers = GetComponentsInChildren<T>(true) as IGO_ColorSetter[];
        for (int i = 0; i < colorizers.Length; i++)
            set_text_color(colorizers[i].gameObject, c);

        return colorizers.Length;
    }

    /// <summary>
    /// Image counterpart of the generic set_text_color: it writes c into the Image on each object
    /// carrying a T and returns the count.
    /// </summary>
    int set_image_color<T>(Color c)
    {
        IGO_ColorSetter[] colorizers = GetComponentsInChildren<T>(true) as IGO_ColorSetter[];
        for (int i = 0; i < colorizers.Length; i++)
            set_image_color(colorizers[i].gameObject, c);

        return colorizers.Length;
    }
    
    /// <summary>
    /// Removes the first IGO_ColorSetter found on the object before adding T, so an element moves
    /// from one style to another instead of collecting several. DestroyImmediate takes it off at
    /// once rather than at the end of the frame, so the old setter is gone before the new one is
    /// added; this also works in the editor outside play mode.
    /// </summary>
    void add_color_script<T>(GameObject obj) where T : Component
    {
        IGO_ColorSetter colorizer = obj.GetComponent<IGO_ColorSetter>();
        
        if (colorizer != null)
        {
            colorizers_removed++;
            DestroyImmediate(colorizer);
        }
        
        obj.AddComponent<T>();
        // Incremented on every call, whether or not a setter was removed first.
        colorizers_added++;
    }

    /// <summary>
    /// Assigns only when the colour differs, so text already at the target colour is left
    /// untouched.
    /// </summary>
    void set_text_color(GameObject game_obj, Color color)
    {
        TextMeshProUGUI text = game_obj.GetComponent<TextMeshProUGUI>();
        if (text.color != color)
            text.color = color;
    }

    /// <summary>
    /// Same guard as for text: the Image colour is written only when it differs from the target.
    /// </summary>
    void set_image_color(GameObject game_obj, Color color)
    {
        Image img = game_obj.GetComponent<Image>();
        if (img.color != color)
            img.color = color;
    }
}
