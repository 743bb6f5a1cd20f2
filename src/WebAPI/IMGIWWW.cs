namespace WebAPI
{
    /// <summary>
    /// One HTTP request in flight, started when it is created and polled through IsDone.
    /// </summary>
    interface IMGIWWW
    {
        bool IsDone();

        /// <summary>
        /// The response body, once IsDone is true and Failed is false.
        /// </summary>
        string GetData();

        bool Failed();

        /// <summary>
        /// True when the failure is transient and the same request may be sent again.
        /// </summary>
        bool TryAgainShortly();

        string DescribeError();

        /// <summary>
        /// The status the server reports for the operation; zero or less when none came back.
        /// </summary>
        int ActualStatusCode();
    }
}
