namespace Common.Helpers.HttpClient
{
    /// <summary>
    /// The kind of client a request asks for: Cached for reads whose answer may be kept in the
    /// cache, Default for every other request.
    /// </summary>
    public enum HttpClientTypes
    {
        Default = 0,
        Cached = 1
    }
}
