/*
 * Defines two settings shapes. The first is an album's title with option sets for viewing price in
 * credits, viewing permission, and comment read and write permissions. The second is a named
 * setting with a title and flags for checked and enabled.
 */
namespace Common.DataModels
{
    class AlbumPermissionItem
    {
        public string Title { get; set; }
        public ListPropertyItem VisiblePriceCredits { get; set; }
        public ListPropertyItem VisiblePermission { get; set; }
        public ListPropertyItem CommentsReadPermission { get; set; }
        public ListPropertyItem CommentsWritePermission { get; set; }
    }
    public class CometSettingsItem
    {
        public string Title { get; set; }
        public string SettingName { get; set; }
        public bool IsChecked { get; set; }
        public bool IsEnabled { get; set; }
    }
}
