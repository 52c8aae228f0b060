/*
 * Holds news feed data: link and photo attachment shapes, one feed entry with its author,
 * counters, raw data and message, and a wrapper pairing an entry with its paged comments.
 */
using Common.Models;
using SkiaSharp;
using System;

namespace Common.DataModels
{
    /// <summary>
    /// Internal, so it can be used only inside this assembly.
    /// </summary>
    internal class NewsfeedAttachmentTypeLink
    {
        public string Link { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
    }

    public class NewsfeedAttachmentTypePhoto
    {
        public int Height { get; set; }
        public int Width { get; set; }
        public string Src { get; set; }
    }

    public class NewsfeedFeedItem
    {
        /// <summary>
        /// Comments are paged with the same generic paginator used for thread list items.
        /// </summary>
        public GenericPaginator<ThreadListItem> Comments { get; set; }

        public NewsfeedListItem Item { get; set; }
    }

    public class NewsfeedListItem
    {
        public MemberListItem User { get; set; }
        public int Id { get; set; }
        public int Type { get; set; }
        public int TotalComments { get; set; }
        public int TotalLikes { get; set; }
        public string Data { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The date stays a string and is not parsed here.
        /// </summary>
        public string Date { get; set; }
    }
}
