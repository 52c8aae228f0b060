namespace Common.DataModels
{
    /// <summary>
    /// Width and Height stay 0 unless the source supplies them.
    /// </summary>
    public class GiphyItem
    {
        public string Id { get; set; }
        public string Url { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
