/*
 * A ScriptableObject asset holding a driver's name fields, home town, car number text, character
 * preset, AI skill and DLC unlock key, exposed read-only through IPersona and the DLC unlock
 * interfaces. Its id is read from a linked PersonaIdAsset, so id and assetId are the same here,
 * unlike PlayerPersona, whose assetId points at its base persona. The DLC members build
 * identifiers from the fixed "Persona" category. SortByLastName orders personas for list sorting,
 * and InitNewPersonaInEditor prepares a fresh asset in the editor.
 */
using System;
using UnityEngine;
using DORNEMEX;
using DORNEMEX.Debug;
using DORNEMEX.Utility;

[Serializable]
public class Persona : ScriptableObject, IDLCUnlockableInfo, IPersona, IDLCUnlockable, IIdResourceType<PersonaId>
{
	const string DLC_CATEGORY = "Persona";

    [SerializeField] PersonaIdAsset _id_asset;
    [SerializeField] string _full_name;
    [SerializeField] string _first_name;
    [SerializeField] string _last_name;
    [SerializeField] string _home_town;
    [SerializeField] string _twitter_handle;
    [SerializeField] string _car_number_string;
    [SerializeField] string _starDriverAssetName;
    [SerializeField] TextAsset _characterPreset;
    [SerializeField] AISkill _ai_skill;
    [SerializeField] bool _playerSelectable;
    [SerializeField] string _unlock_key;

    /// <summary>
    /// Both id and assetId dereference _id_asset, so an asset with no id asset assigned throws
    /// here.
    /// </summary>
    public PersonaId id { get { return _id_asset.id; } }

    public PersonaId assetId { get { return _id_asset.id; } }

    public string driverName { get { return _full_name; } }
    public string firstName { get { return _first_name; } }
    public string lastName { get { return _last_name; } }
    public string twitterHandle { get { return _twitter_handle; } }
    /// <summary>
    /// Persona assets are never verified players; PlayerPersona takes this flag from its config.
    /// </summary>
    public bool isVerifiedPlayer { get { return false; } }

    public string homeTown { get { return _home_town; } }

    public string carNumberString { get { return _car_number_string; } }

    public string starDriverAssetName { get { return _starDriverAssetName; } }
    public TextAsset characterPreset { get { return _characterPreset; } }
    public AISkill aiSkill { get { return _ai_skill; } }
    public bool playerSelectable { get { return _playerSelectable; } }
    public string unlockKey { get { return _unlock_key; } }

    string IDLCUnlockable.GetUniqueUnlockableId()
    {
        // Joins the category and the id's string form with '#', keeping unlock ids distinct from
        // other DLC categories that use the same scheme.
        return string.Format("{0}#{1}", DLC_CATEGORY, id.ToString());
    }

    IDLCUnlockableInfo IDLCUnlockable.GetInfo() { return this; }

    string IDLCUnlockableInfo.GetDLCCategory() 
    { 
        return DLC_CATEGORY;
    }
    
    string IDLCUnlockableInfo.GetDLCId() 
    { 
        return unlockKey;
    }

    string IDLCUnlockableInfo.GetCategoryDescription()
    {
        return "Driver";
    }

    string IDLCUnlockableInfo.GetItemDescription()
    {
        return driverName;
    }

    /// <summary>
    /// Comparison-style result for sorting: custom ids sort before non-custom ones. When both or
    /// neither are custom, it compares last names, then first names. string.Compare is
    /// culture-sensitive and orders null before any string.
    /// </summary>
    public static int SortByLastName(IPersona a, IPersona b)
    {
        // custom persona ids always go first
        if (PersonaId.IsCustomPersonaId(a.id) && !PersonaId.IsCustomPersonaId(b.id))
            return -1;

        if (PersonaId.IsCustomPersonaId(b.id) && !PersonaId.IsCustomPersonaId(a.id))
            return 1;

        var cmp = string.Compare(a.lastName, b.lastName);
        if (cmp != 0)
            return cmp;

        return string.Compare(a.firstName, b.firstName);
    }

    /// <summary>
    /// The Conditional attribute removes calls to this method from builds without UNITY_EDITOR.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")] 
    public void InitNewPersonaInEditor(PersonaIdAsset id_asset)
    {
        _id_asset = id_asset;
        // Replaces any existing AI skill with an all-default instance.
        _ai_skill = new AISkill();
    }
}
