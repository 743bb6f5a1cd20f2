/*
 * Lists one decal as a menu entry: the decal's sprite is the image and the given name is the
 * label, while the base label holds the id. GetImage reads decal.sprite on each call, so decal
 * must be set.
 */
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.Screens.Common_PaintKit;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachDecalListDataElement : MachBasicMenuDataElement
    {
        public PaintKitSpriteChooserData decal;
        public string name;

        public MachDecalListDataElement(string id, string name, PaintKitSpriteChooserData decal) : base(id)
        {
            m_id = id;
            this.name = name;
            this.decal = decal;
        }

        public override string GetId()
        {
            return m_id;
        }

        public override Sprite GetImage()
        {
            return decal.sprite;
        }

        public override string GetLabel()
        {
            return name;
        }
    }
}
