namespace DORNEMEX
{
    /// <summary>
    /// Read-only custom team logo list, by position or by id.
    /// </summary>
    public interface ICustomTeamLogoList : IDataList<ICustomTeamLogo, CustomTeamLogoId>
    {
    }
}
