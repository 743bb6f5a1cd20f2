namespace DORNEMEX
{
    /// <summary>
    /// Read-only showcase list, by position or by id.
    /// </summary>
    public interface IShowcaseInfoList : IDataList<IShowcaseInfo, ShowcaseId>
    {
    }
}
