/*
 * Declares shared audio types: spotter phrase IDs and overrides, mixer channels, transmission
 * sounds, jingle categories, surface sounds and UI loops, plus two interfaces for on-screen
 * diagnostics. Mixer, TransmissionSound, JingleCategory, SurfaceSound and UILoop each end in a MAX
 * member whose value equals the number of members before it. In the diagnostics pair, an
 * IDiagnosticDisplay supplies its title and hotkey and draws itself by calling into the
 * IDiagnosticOutputContext passed to ShowDiagnostics.
 */
using System.Runtime.InteropServices;

namespace DORNEMEX.AudioSystem
{
    /// <summary>
    /// NONE is -1, so CC_C starts at 0 and MAX equals five, the count of real overrides. The enum's
    /// zero default is CC_C, not NONE.
    /// </summary>
    public enum SpotterPhraseOverride
    {
        NONE = -1,
        CC_C,
        CC_B,
        CH_WIN,
        CH_TOP5,
        CH_TOP10,

        //Always add new override types before this!
        MAX,
    }

    /// <summary>
    /// Values count up from SP_NONE = 0 in declaration order. Inserting a member shifts every value
    /// after it up to SP_CAR_FIRST, and the trailing numeric comments then no longer match.
    /// </summary>
    public enum SpotterPhraseID
    {
        SP_NONE = 0,

        // Lapped Traffic Section
        SP_CAR_LEFT,//1
        SP_CAR_RIGHT,
        SP_CAR_BOTH,
        SP_CLEAR_LEFT,
        SP_CLEAR_RIGHT,
        SP_CLEAR,
        SP_CLEAR_ALL,
        SP_X_CAR_LEFT,
        SP_X_CAR_RIGHT,
        SP_STILL_THERE,//10
        SP_STAY_LEFT,
        SP_STAY_RIGHT,
        SP_HOLD_LINE,
        SP_WATCH_IT,

        // Flag status section
        SP_GREEN_FLAG,
        SP_YELLOW_FLAG,
        SP_GREEN_FLAG_RACING,
        SP_CLEAR_OF_PITLANE,
        SP_WRONG_PITLANE,
        SP_SLOW_DOWN,//20

        // Car status section
        SP_LOW_FUEL,
        SP_WORN_TIRES,
        SP_ENGINE_DAMAGED,
        SP_RADIATOR_DAMAGED,
        SP_TIRE_BLOWN,
        SP_BRAKE_DAMAGE,
        SP_CLUTCH_FAILURE,
        SP_GRILLE_DEBRIS,
        SP_POWER_STEERING,

        // In-race progress / achievement section
        SP_BEST_LAP_EVER,//30
        SP_BEST_LAP,
        SP_LAST_LAP,
        SP_TWO_TO_GO,
        SP_FIVE_TO_GO,
        SP_TEN_TO_GO,
        SP_TWENTY_TO_GO,
        SP_HALF_WAY,
        SP_WON,
        SP_TOP_FIVE,
        SP_TOP_TEN,//40
        SP_TOP_TWENTY,
        SP_BAD_FINISH,
        SP_DONE_QUALIFY,
        SP_QUALIFY_LAP,
        SP_GOT_LEAD,
        SP_LOST_LEAD,

        // Game related section
        SP_PITTING_CAR,
        SP_LEADER_IS_PITTING,
        SP_X_IS_PITTING,
        SP_PITS_ARE_OPEN,//50
        SP_PITS_ARE_CLOSED,
        SP_RESTART_IS_IMMINENT,
        SP_BLACK_FLAG,
        SP_WRONG_WAY,

        // Race start section
        SP_GO,
        SP_GETSET,
        SP_GETREADY,

        SP_HERE_COME_LAPPED_CARS,
        SP_PACECAR_LEAVING_TRACK,
        SP_PACECAR_ENTERING_TRACK,//60

        // Wrecks/incidents section
        SP_X_HAS_CRASHED,
        SP_THERES_A_WRECK_X,
        SP_THERES_A_SPIN_X,

        // Pre/Post Fuzz section
        SP_PRE_FUZZ1,
        SP_PRE_FUZZ2,
        SP_PRE_FUZZ3,
        SP_POST_FUZZ1,
        SP_POST_FUZZ2,
        SP_POST_FUZZ3,

        SP_CAR_FIRST,//70 (not used for output, used for SpotterPhrase.IsCarPos() function only)

        /// <summary>
        /// The explicit 113 fixes SP_CAR_LAST and every later member, so SP_TURN1 stays 114
        /// whatever comes earlier. Values 71 to 112 have no names. Adding a member before
        /// SP_CAR_FIRST raises it and narrows the 70 to 113 span.
        /// </summary>
        SP_CAR_LAST = 113,//113 (also not used for output, used for SpotterPhrase.IsCarPos() function only)


        // Road course turns 1-4
        SP_TURN1,//114 
        SP_TURN2,//115 
        SP_TURN3,//116 
        SP_TURN4,//117

        SP_CAR_LEFT_ROAD_COURSE,
        SP_CAR_RIGHT_ROAD_COURSE,
        SP_CLEAR_LEFT_ROAD_COURSE,
        SP_CLEAR_RIGHT_ROAD_COURSE,
        SP_STAY_LEFT_ROAD_COURSE,
        SP_STAY_RIGHT_ROAD_COURSE,//123

        // Stage Results
        SP_STAGE_WON,//124
        SP_STAGE_TOP_FIVE,//125
        SP_STAGE_TOP_TEN,//126
        SP_STAGE_OUTSIDE_TOP_TEN,//127

        // Goal
        SP_GOAL_ACHIEVED,//128

        /// <summary>
        /// SP_MAX is 129, one past SP_GOAL_ACHIEVED at 128.
        /// </summary>
        SP_MAX,
    }

    /// <summary>
    /// MAX is 4, the number of mixers from MUSIC through JINGLE.
    /// </summary>
    public enum Mixer
    {
        MUSIC = 0,
        EFFECTS,
        SPOTTER,
        JINGLE,
        MAX,
    }

    public enum TransmissionSound
    {
        IN,
        OUT,
        MAX
    }

    /// <summary>
    /// Drawing surface handed to IDiagnosticDisplay.ShowDiagnostics. It provides text lines, value
    /// graphs, scrolling graphs and a label-width override named as a Begin/End pair. Toggle and
    /// HSlider each take the current value plus a hotkey and return a value of the same type.
    /// </summary>
    public interface IDiagnosticOutputContext
    {
        void PrintLn(string s);
        void PrintLnBold(string s);
        void PrintLnHilite(string s);

        void NewColumn(string s);

        void ValueGraph(string label, float t);
        void ThruZeroValueGraph(string label, float t);

        void DrawScrollingGraph(DORNEMEXAudioDiagnostics.IScrollingGraph graph);

        void BeginOverrideGraphLabelWidth(string s);
        void EndOverrideGraphLabelWidth();

        bool Toggle(string label, bool state, DORNEMEX.Input.DORNEMEXKeyCode hotkey);
        float HSlider(string label, float value, float min, float max, float step, string format, DORNEMEX.Input.DORNEMEXKeyCode activation_key);
    }

    public interface IDiagnosticDisplay
    {
        string GetTitle();
        void ShowDiagnostics(IDiagnosticOutputContext output);
        DORNEMEX.Input.DORNEMEXKeyCode GetHotKey();
    }


    /// <summary>
    /// None is 0, so an unset JingleCategory reads as None. MAX is 9.
    /// </summary>
    public enum JingleCategory
    {
        None,
        Rock,
        Country,
        HipHop,
        Pop,
        Electronic,
        Disco,
        Funk,
        Misc,
        MAX,
    }

    /// <summary>
    /// MAX is 5, one per surface sound.
    /// </summary>
    public enum SurfaceSound
    {
        ROLL_ASPHALT,
        ROLL_DIRT,
        SKID_ASPHALT,
        SKID_DIRT,
        ROLL_RUMBLESTRIP,

        MAX,
    }

    public enum UILoop
    {
        Typing,

        MAX,
    }
}
