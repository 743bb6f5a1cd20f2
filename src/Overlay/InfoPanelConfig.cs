/*
 * Serializable record naming a default panel, a no-panel panel, and left/right panel sets.
 */
using System;

namespace Overlay {
    [Serializable]
    class InfoPanelConfig {
        public string default_panel;
        public string nopanel_panel;  
        public string[] left_set, right_set;
    }
}
