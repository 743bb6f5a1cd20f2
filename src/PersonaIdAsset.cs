/*
 * Asset holding a string-keyed PersonaId; each Persona reads its id from one.
 */
using DORNEMEX.Debug;
using DORNEMEX.Utility;

public class PersonaIdAsset : BaseIdAsset<string, PersonaId>
{
}
