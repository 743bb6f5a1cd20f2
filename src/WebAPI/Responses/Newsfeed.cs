namespace WebAPI.Responses
{
    /// <summary>
    /// A news post. Id and Version name it; a new Version replaces the cached copy.
    /// </summary>
    public class NewsItem
    {
        public int Id;
        public int Version;
        public int Order;
        public string Title;
        public string Text;
        public string TextAttribution;
        public string TextSource;
        public byte[] ImageData;
    }

    public class NewsfeedItemVersion
    {
        public int Id;
        public int Version;
    }

    public class NewsfeedListResponse
    {
        public bool is_store_enabled;
        public string[] available_dlc_keys;
        public NewsfeedItemVersion[] version;
    }

    public class NewsfeedItemResponse
    {
        public NewsItem post;
    }
}
