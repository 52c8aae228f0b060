namespace Common.DataModels
{
    /// <summary>
    /// An image by its id and address, as the emotion panels list them; GiphyItem adds the size.
    /// </summary>
    public class UrlItem
    {
        public UrlItem()
        {
        }

        public UrlItem(string id, string url)
        {
            Id = id;
            Url = url;
        }

        public string Id { get; set; }
        public string Url { get; set; }
    }
}
