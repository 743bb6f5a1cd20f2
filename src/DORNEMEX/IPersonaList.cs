namespace DORNEMEX
{
    /// <summary>
    /// Read-only persona list, by position or by id.
    /// </summary>
    public interface IPersonaList : IDataList<IPersona, PersonaId>
    {
    }
}
