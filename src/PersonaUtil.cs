/*
 * Helpers that decide whether two personas may appear together and whether a persona is unlocked.
 * Two filters copy the unlocked personas from a list into a new list.
 */
using System;
using System.Collections.Generic;

// DORNEMEX
using DORNEMEX;

public static class PersonaUtil
{
	public static bool PersonasAreExclusive(IPersona a, IPersona b)
	{
		// A player persona never conflicts with another persona, whichever argument it is passed
		// as.
		if (PersonaId.IsPlayerPersonaId(a.assetId)
			|| PersonaId.IsPlayerPersonaId(b.assetId))
		{
			return false;
		}

		// Personas that share number strings are not simultaenously allowed.
		return a.carNumberString == b.carNumberString;
	}

	public static bool PersonaIsUnlocked(IPersona p)
	{
		// Always unlocked outside of gameproject
		if (DORNEMEX.Globals.AppManager.AppRunModeIsGameProject() == false)
		{
			return true;
		}

		// Base game personas unlock key is "".
		if (p.unlockKey == null || p.unlockKey == "") return true;

		// Any other key is checked under the "Persona" category of the DLC unlock manager
		// singleton.
		return DORNEMEX.Types.BaseSingleton<DLCUnlockManager>.Instance.IsUnlocked("Persona", p.unlockKey);
	}
	static public List<IPersona> FilterLockedPersonas(List<IPersona> src)
	{
		// Reserves room for the full source count; the result keeps source order and may be
		// shorter.
		var ret = new List<IPersona>(src.Count);
		foreach (var s in src)
		{
			if (PersonaIsUnlocked(s))
			{
				ret.Add(s);
			}
		}
		return ret;
	}
	static public List<IPersona> FilterLockedPersonas(IPersonaList src)
	{
		var ret = new List<IPersona>(src.Count);
		foreach (IPersona s in src)
		{
			if (PersonaIsUnlocked(s))
			{
				ret.Add(s);
			}
		}
		return ret;
	}
}
