/*
 * Numbered states of an album permission request: None, Pending, Granted or Denied.
 */
namespace Common.Models
{
    public enum AlbumPermissionStatus
    {
        None = 0,
        Pending = 1,
        Granted = 2,
        Denied = 3,
    }
}
