/*
 * Pairs a name text entry with the ID of the field it came from.
 */
namespace DORNEMEX.UI.Screens.Common_CharacterCreator
{
    using UnityEngine;

    internal struct NamePacket
    {
        public string fieldId;
        public string nameEntry;

        public NamePacket(string field_id, string name_entry)
        {
            fieldId = field_id;
            nameEntry = name_entry;
        }
    }
}
