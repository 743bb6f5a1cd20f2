using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Common_GridMainMenu
{
    /// <summary>
    /// The return type for the Common_GridMainMenu screen.
    /// </summary>
    public class Common_GridMainMenuReturn : HandlerReturn
    {
        /// <summary>
        /// An identifier for the return type.
        /// </summary>
        public enum ReturnValue
        {
            /// <summary>
            /// Payloads are these names via ToString and are compared as strings, so renaming a
            /// member changes the payload.
            /// </summary>
            NONE,
            RACE,
            RACE_SPLITSCREEN,
            CHAMPIONSHIP,
            CHALLENGES,
            CAREER,
            MULTIPLAYER,
            NEWS_FEED,
            OPTIONS,
            MY_DRIVER,
            MY_CARS,
            DLC_PACKS,
            TROPHIES,
            SWITCH_TO_PRESENT,
            SWITCH_TO_FUTURE
        }

        //	Public field to store the player's choice
        public ReturnValue selection;
        /// <summary>
        /// Starts at -1, which is outside any article index.
        /// </summary>
        public int news_article_highlighted = -1;

        public Common_GridMainMenuReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }
    
}
