using DORNEMEX;
using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.UI;

// create a class that derives from this to control exactly what
// FocusType means to you.
public abstract class VSSelectDriver : MonoBehaviour, IVSSelectableDriver
{
    /// <summary>
    /// Keep RACE_STORY_1..3 contiguous and in order, because a story index is its offset from
    /// RACE_STORY_1.
    /// </summary>
    public enum FocusType
    {
        // these values come from DORNEMEXMessageManager::BroadcastDriverFocusChange.
        PLAYER_0,  // that's focused on the player (1-player mode), so use the player car.
        RACE_STORY_1,  // this driver is focused on a story1, so use that car.
        RACE_STORY_2,  // story 2
        RACE_STORY_3   // story 3
    }
    const FocusType RACE_STORY_FIRST = FocusType.RACE_STORY_1;
    const FocusType RACE_STORY_LAST = FocusType.RACE_STORY_3;
    [SerializeField] FocusType m_focus;
    /// <summary>
    /// When set, SetFocus is ignored and the serialized focus stays fixed.
    /// </summary>
    [SerializeField] bool m_locked;
    protected abstract void refresh();

    // all helper functions.
    static bool is_race_story_type(FocusType f)
    {
        return f >= RACE_STORY_FIRST && f <= RACE_STORY_LAST;
    }
    static int get_focus_race_story_idx(FocusType f)
    {
        // Example: RACE_STORY_3 minus RACE_STORY_1 gives story index 2.
        return (int)(f - RACE_STORY_FIRST);
    }
    /// <summary>
    /// car must be a valid index into CarList.GetGlobal().
    /// </summary>
    static IPersona get_persona_for_car(int car)
    {
        return CarList.GetGlobal()[car].persona;
    }
    static IRaceStory get_race_story(int story_idx)
    {
        // An index at or past the active story count returns null instead of calling
        // GetActiveStory.
        if (story_idx < RaceStoryManager.Instance.GetNumActiveStories())
        {
            return RaceStoryManager.Instance.GetActiveStory(story_idx);
        }
        return null;
    }
    static int get_race_story_car(int story_idx)
    {
        IRaceStory story = get_race_story(story_idx);
        if (story != null)
        {
            return story.GetTargetCar();
        }
        // A slot with no active story falls back to car 0.
        return 0;
    }
    int get_car_idx()
    {
        switch (m_focus)
        {
            case FocusType.PLAYER_0:
                {
                    // 1 player mode.
                    return DORNEMEXGameMaster.GetGlobal().GetPlayerCar(0);
                }
            case FocusType.RACE_STORY_1:
            case FocusType.RACE_STORY_2:
            case FocusType.RACE_STORY_3:
                {
                    // race story.
                    return get_race_story_car(get_focus_race_story_idx(m_focus));
                }
        }
        // unknown.
        return 0;
    }

    // derived classes may not be able to see FocusType, since it's defined here.
    // if derived class needs this, they may call it with this function.
    protected FocusType get_focus_enum() { return m_focus; }
    // this helper reads the person info of driver/focus.
    protected IPersona get_persona_info() { return get_persona_for_car(get_car_idx()); }
    // this helper function returns the focused story if the current driver focus is on a race story.
    // otherwise this function returns null.
    protected IRaceStory get_focused_race_story()
    {
        if (is_race_story_type(m_focus))
        {
            return get_race_story(get_focus_race_story_idx(m_focus));
        }
        return null;
    }

    void OnEnable()
    {
        // Refreshes on every enable, so the display reads the current focus and data each time it
        // is shown.
        refresh();
    }

    // from IVSSelectableDriver, called by DORNEMEXMessageManager when driver changes.
    void IVSSelectableDriver.SetFocus(FocusType s)
    {
        if (!m_locked)
        {
            m_focus = s;
            // Refresh runs after the new focus is stored, so the helpers read the new value.
            refresh();
        }
    }
}
