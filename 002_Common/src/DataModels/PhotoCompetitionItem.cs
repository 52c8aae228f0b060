/*
 * One photo competition entry: its id, title, photo and rating, the member who posted it, and the
 * viewer's own photo and rating.
 */
namespace Common.DataModels
{
    public class PhotoCompetitionItem
    {
        public long Id { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }
        public string MyPhoto { get; set; }
        public double Rating { get; set; }
        /// <summary>
        /// Nullable, unlike Rating, so a missing own rating stays distinct from zero.
        /// </summary>
        public double? MyRating { get; set; }
        public int Total { get; set; }
        public MemberItem Member { get; set; }
    }
}
