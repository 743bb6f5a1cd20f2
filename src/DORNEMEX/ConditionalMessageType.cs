namespace DORNEMEX
{
    /// <summary>
    /// Explicit numbers keep the value of each existing type fixed; new types go before MAX so
    /// stored values stay valid.
    /// </summary>
    public enum ConditionalMessageType
    {
        TWEET = 0,
        MENTOR = 1,
        INCIDENT = 2,
        AGENT = 3,
    	NEWS = 4,

        //add new types at the end!

        MAX
    }
}
