/*
 * Describes one album entry in a list, with owner, counts, photo paths, permission and type, price
 * and access flags. It can be serialized with MessagePack and copied through ICloneable.
 */
using System;
using Common.Models;
using MessagePack;

namespace Common.DataModels
{
    /// <summary>
    /// With true, MessagePack keys each public member by its property name instead of by an integer
    /// index.
    /// </summary>
    [MessagePackObject(true)]
    public class AlbumListItem : ICloneable
    {
        public long Id { get; set; }
        public long? UserId { get; set; }
        public long? AlbumId { get; set; }
        public int? Sex { get; set; }
        public string Title { get; set; }
        public string Photo { get; set; }
        public string PlaceholderPhoto { get; set; }
        public int? Total { get; set; }
        public int? TotalLikes { get; set; }
        public int? TotalComments { get; set; }
        public AlbumPermissionType Type { get; set; }
        public AlbumType AlbumType { get; set; }
        public bool Liked { get; set; }
        public int Price { get; set; }
        public bool IsAllowed { get; set; }
        public bool NoPhoto { get; set; }

        /// <summary>
        /// Makes a shallow copy, one member at a time. A property added to the class must also be
        /// added here, or the clone leaves it at its default.
        /// </summary>
        public object Clone()
        {
            return new AlbumListItem
            {
                Id = Id,
                UserId = UserId,
                AlbumId = AlbumId,
                Sex = Sex,
                Title = Title,
                Photo = Photo,
                PlaceholderPhoto = PlaceholderPhoto,
                Total = Total,
                TotalLikes = TotalLikes,
                TotalComments = TotalComments,
                Type = Type,
                AlbumType = AlbumType,
                Liked = Liked,
                Price = Price,
                IsAllowed = IsAllowed,
                NoPhoto = NoPhoto
            };
        }
    }
}
