/*
 * Empty subclass that fixes IdResourceList's type arguments to the persona types so it can be
 * created as an asset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// DORNEMEX
using DORNEMEX;

[Serializable]
[CreateAssetMenu(fileName = "New Persona List.asset", menuName = "DORNEMEX/Persona List")]
public class PersonaResourceList : IdResourceList<Persona, IPersona, PersonaId>
{
}
