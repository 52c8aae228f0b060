/*
 * Two plain data holders for a message game: one result entry tied to a member with its text,
 * success flag and count, and a pair of flags for help and its popup.
 */
using Common.DataModels;
using SkiaSharp;
using Xamarin.Forms;

namespace Common.DataModels
{
    public class MessageGameItem
    {
        public int Id { get; set; }
        public MemberListItem User { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; }
        public int Count { get; set; }
    }

    public class MessageGameHelpInfo
    {
        public bool IsVisible { get; set; }
        public bool IsPopupVisible { get; set; }
    }
}
