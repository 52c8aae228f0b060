using System.Collections.Generic;

namespace Common.DataModels
{
    /// <summary>
    /// Thread message attachments: ThreadListItem.Attachment holds one of these as JSON, chosen by
    /// ThreadListItem.AttachmentType. A link attachment is a NewsfeedAttachmentTypeLink.
    /// </summary>
    public class ThreadAttachmentTypeGift
    {
        public string Image { get; set; }
    }

    /// <summary>
    /// Message is the sender's note. Accepted is read only on the answer (type 25).
    /// </summary>
    public class ThreadAttachmentTypeFriendshipRequest
    {
        public string Message { get; set; }
        public bool Accepted { get; set; }
    }

    /// <summary>
    /// The view offers to grant or refuse only when Type is 1 and the request is not answered.
    /// </summary>
    public class ThreadAttachmentTypeAlbumRequest
    {
        public int AlbumId { get; set; }
        public string Title { get; set; }
        public int Type { get; set; }
        public bool Answered { get; set; }
    }

    /// <summary>
    /// Size of the GIF in pixels; the message text is the giphy id.
    /// </summary>
    public class ThreadAttachmentTypeGiphy
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// Size of the sticker in pixels; the message text is "[pack-name]".
    /// </summary>
    public class ThreadAttachmentTypeSticker
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// A conversation summary, the questions offered as replies and whether to ask for a rating.
    /// </summary>
    public class ThreadAttachmentTypeSummary
    {
        public string Summary { get; set; }
        public List<string> Questions { get; set; }
        public bool Rate { get; set; }
    }

    /// <summary>
    /// A paid album the other member viewed, and the credits paid for it.
    /// </summary>
    public class ThreadAttachmentTypePaidAlbum
    {
        public int AlbumId { get; set; }
        public string Title { get; set; }
        public int Credits { get; set; }
    }

    public class ThreadAttachmentTypeGameButtons
    {
        public bool QuestionGameVoted { get; set; }
    }

    /// <summary>
    /// A "be mine" game vote. Number 1 is the first vote, 2 the answering one; the tag is
    /// carried in a female and a male form.
    /// </summary>
    public class BeMineVoteAttachment
    {
        public int Number { get; set; }
        public string TagNameFemale { get; set; }
        public string TagNameMale { get; set; }

        /// <summary>
        /// The female form for sex 1, the male form otherwise.
        /// </summary>
        public string GetPersonalizedTagName(int sex)
        {
            return sex == 1 ? TagNameFemale : TagNameMale;
        }
    }

    /// <summary>
    /// A "would like" game wish, carried in a female and a male form.
    /// </summary>
    public class WouldLikeVoteAttachment
    {
        public string NameFemale { get; set; }
        public string NameMale { get; set; }

        /// <summary>
        /// The female form for sex 1, the male form otherwise.
        /// </summary>
        public string GetPersonalizedName(int sex)
        {
            return sex == 1 ? NameFemale : NameMale;
        }
    }
}
