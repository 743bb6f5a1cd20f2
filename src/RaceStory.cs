/*
 * Two VSSelectDriver components write the focused race story into the sibling TextMeshProUGUI: one
 * shows only the title, the other a bold enlarged title followed by the story's effect text on the
 * next line. The base class calls refresh on enable and whenever an unlocked focus changes.
 */
using UnityEngine;
using TMPro;
using DORNEMEX.Types;
using DORNEMEX;


// show race story title when tag is race story.
[RequireComponent(typeof(TextMeshProUGUI))]
public class VSRaceStoryTitle : VSSelectDriver
{
    protected override void refresh()
    {
        TextMeshProUGUI text_item = GetComponent<TextMeshProUGUI>();
        if (text_item != null)
        {
            // Null unless the focus is a race story whose index is below the active story count;
            // in that case the text keeps its previous value.
            IRaceStory story = get_focused_race_story();
            if (story != null)
            {
                text_item.text = story.GetTitle();
            }
        }
    }
}

[RequireComponent(typeof(TextMeshProUGUI))]
public class VSRaceStoryTitleDescriptionCombined : VSSelectDriver
{
    protected override void refresh()
    {
        TextMeshProUGUI text_item = GetComponent<TextMeshProUGUI>();
        if (text_item != null)
        {
            IRaceStory story = get_focused_race_story();
            if (story != null)
            {
                // this title needs to have line-height settings.
                text_item.text = "<b><size=120%>" + story.GetTitle() + "<line-height=125%><size=100%></b>" + "\n<line-height=100%>" + story.GetEffectText();
            }
        }
    }
}
