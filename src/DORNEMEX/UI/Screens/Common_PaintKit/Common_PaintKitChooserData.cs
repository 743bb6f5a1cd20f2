/*
 * Menu payload types for the paint-kit screen: a decal choice with its sprite finder, panel set,
 * sprite and name, and a series/make entry with two images.
 */
using UnityEngine;

using DORNEMEX.Types;
using DORNEMEX.UI.TextureBuilder;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.Common_PaintKit {
    public class PaintKitSpriteChooserData : AMachListDataElement {
        public TextureBuilder.TextureBuilder.SpriteFinderData sfd;
        public int panel_set;
        public Sprite sprite;
        public string name;
        /// <summary>
        /// Id and label both return name, so a decal with a null name has neither.
        /// </summary>
        public override string GetId() { return name; }
        public override Sprite GetImage() { return sprite; }
        public override string GetLabel() { return name; }
    }

    public class SeriesMakeChooserData : AMachListDataElement {
        public Sprite series_sprite;
        public Sprite make_sprite;
        public override string GetId() { return ""; }
        public override Sprite GetImage() { return series_sprite; }
        public override Sprite GetImage2() { return make_sprite; }
    }
}
