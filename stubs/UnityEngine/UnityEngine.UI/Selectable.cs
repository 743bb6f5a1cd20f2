// Stand-in for the engine's Selectable, Button and Navigation: they hold the navigation the game
// sets; no input reaches them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        public Mode mode { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public Navigation navigation { get; set; }
    }

    public class Button : Selectable
    {
    }
}
