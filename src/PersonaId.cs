/*
 * A string-backed id type with fixed sentinel ids and forty numbered custom ids, all built once
 * when the type is first used. IsCustomPersonaId and IsPlayerPersonaId classify an id by comparing
 * it against these; the career id counts as a player id but not as a custom one.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PersonaId : BaseIdType<string, PersonaId>
{
    public static readonly PersonaId CUSTOM_PLAYER_ID	        = new PersonaId("CUSTOM_PLAYER_PERSONA");
    public static readonly PersonaId MULTIPLAYER_CUSTOM_PLAYER_ID = new PersonaId("MULTIPLAYER_CUSTOM_PLAYER_PERSONA");
    public static readonly PersonaId CAREER_PERSONA_ID	        = new PersonaId("CAREER_PERSONA");

    public static readonly PersonaId INVALID_PERSONA_ID          = new PersonaId("INVALID");

    public static readonly List<PersonaId> CustomPersonaIds;

    // needed for serialization
    public PersonaId() {}

    static PersonaId()
    {
        CustomPersonaIds = new List<PersonaId>(40);
        // The list is created with capacity 40, so this loop adds exactly forty ids, numbered 0 to
        // 39.
        for (int i = 0; i < CustomPersonaIds.Capacity; ++i)
        {
            // The "000" format pads to three digits: i = 7 gives "PERSONA_ID_007", i = 39 gives
            // "PERSONA_ID_039".
            CustomPersonaIds.Add(new PersonaId(String.Format("PERSONA_ID_{0:000}", i)));
        }
    }

    PersonaId(string val) : base(val) {}

    public static PersonaId FabricatePersonaId(string val) 
    { 
        return new PersonaId(val); 
    }  

    public static PersonaId GetCustomPersonaResourcePersonaId(LeagueId l)
    {
        var li = LeagueManager.Instance.GetLeagueInfo(l);
        // Prefixes the league's resourceId and '_' to the custom-player id text, giving each
        // league its own custom persona resource id.
        return new PersonaId(string.Format("{0}_{1}", li.resourceId, CUSTOM_PLAYER_ID.ToString()));
    }

    public static bool IsValid(PersonaId p)
    {
        // Rejects both the INVALID sentinel and null.
        return p != INVALID_PERSONA_ID && p != null;
    }
    
    public static bool IsCustomPersonaId(PersonaId p)
    {
        if (p == MULTIPLAYER_CUSTOM_PLAYER_ID)
            return true;
        else if (p == CUSTOM_PLAYER_ID)
            return true;

        // Linear scan of up to forty comparisons.
        for(int i=0 ; i<CustomPersonaIds.Count ; ++i)
        {
            if(CustomPersonaIds[i]==p)
                return true;
        }

        return false;
    }

    public static bool IsPlayerPersonaId(PersonaId p)
    {
        // the career persona counts as a player persona as well as the custom ones
        if (p == PersonaId.CAREER_PERSONA_ID)
        {
            return true;
        }
        else
        {
            return PersonaId.IsCustomPersonaId(p);
        }
    }
}
