/*
 * Tag with an id, a name and a category. It computes a display title and an icon file name, and
 * Json.NET skips both.
 */
using Newtonsoft.Json;

namespace Common.DataModels
{
    public class MemberTagItem
    {
        /// <summary>
        /// Name "Chess" with CategoryName "Games" gives "Chess (Games)".
        /// </summary>
        [JsonIgnore]
        public string Title => Name + " (" + CategoryName + ")";

        /// <summary>
        /// CategorySlug "games" gives "tag_games.png", and a null slug gives "tag_.png".
        /// </summary>
        [JsonIgnore]
        public string Icon => "tag_" + CategorySlug + ".png";

        public int Id { get; set; }

        public string Name { get; set; }

        public string CategorySlug { get; set; }

        public string CategoryName { get; set; }
    }
}
