/*
 * One smiley category with its id, title, sticker flag, and a default pack and icon.
 */
namespace Common.DataModels
{
    public class SmileCategoryItem
    {
        public long Id { get; set; }
        /// <summary>
        /// Both defaults are nullable, so a category may have neither.
        /// </summary>
        public long? DefaultPack { get; set; }
        public long? DefaultIcon { get; set; }
        public string Title { get; set; }
        public bool IsSticker { get; set; }
    }
}
