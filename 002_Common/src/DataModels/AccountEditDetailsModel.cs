/*
 * A plain settable container for eleven account profile attributes, from Relationship to
 * Occupation, each held as a ListPropertyItem; it has no logic, so any attribute not yet assigned
 * stays null.
 */
namespace Common.DataModels
{
    public class AccountEditDetailsModel
    {
        public ListPropertyItem Relationship { get; set; }
        public ListPropertyItem Kids { get; set; }
        public ListPropertyItem Height { get; set; }
        public ListPropertyItem BodyType { get; set; }
        public ListPropertyItem Eyes { get; set; }
        public ListPropertyItem Hair { get; set; }
        public ListPropertyItem Education { get; set; }
        public ListPropertyItem Smoking { get; set; }
        public ListPropertyItem Drinking { get; set; }
        public ListPropertyItem Income { get; set; }
        public ListPropertyItem Occupation { get; set; }
    }
}
