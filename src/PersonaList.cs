// DORNEMEX
using DORNEMEX;

/// <summary>
/// Passes the resource list unchanged to the IdDataList base constructor.
/// </summary>
public class PersonaList : IdDataList<PersonaResourceList, Persona, IPersona, PersonaId>,
	IPersonaList
{
	public PersonaList(PersonaResourceList prl) : base(prl) { }
}
