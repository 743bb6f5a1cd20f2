namespace WebAPI
{
    /// <summary>
    /// The outcome of one web request: the HTTP status, the parsed response on success, or the
    /// error (Error is null exactly when the request succeeded).
    /// </summary>
    public interface IWWWResult
    {
        int StatusCode();

        object Data();

        IWWWError Error();
    }
}
