namespace DORNEMEX
{
    /// <summary>
    /// Read-only team list, by position or by id.
    /// </summary>
    public interface ITeamList : IDataList<ITeamInfo, TeamId>
    {
    }
}
