/*
 * Builds the circular avatar shown beside a thread message. The photo URL is chosen in order:
 * user.Photo when it is absolute after FixSchema, an inactive placeholder for deleted users, or
 * the Media.Profile URL. Tapping runs the callback through a SingleRunCommand, except for deleted
 * users.
 */
using System;
using Common.Helpers;
using Common.DataModels;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Common.Models.Views.Thread
{
    public class PhotoView : AppImage
    {
        private readonly int _profileImageSourceSize;

        public PhotoView(MemberListItem user, bool isMe, Action callback)
        {
            _profileImageSourceSize = StyleKit.ThreadProfileImageSourceSize;

            // A null user is reported, and the constructor then leaves an unconfigured image with
            // no source.
            Reports.Assert(user != null, typeof(PhotoView), nameof(PhotoView), "user == null");

            if (user == null)
            {
                return;
            }

            // FixSchema is called with "http" both in the test and in the chosen value, so the
            // value used is the one that was tested.
            var photo = Media.IsAbsolute(StringHelpers.FixSchema(user.Photo, "http"))
               ? StringHelpers.FixSchema(user.Photo, "http")
               : user.IsDeleted
                   ? Media.DefaultImgInactive(user.Sex, _profileImageSourceSize, _profileImageSourceSize, "profile")
                   : Media.Profile(user.Photo, user.Sex, _profileImageSourceSize, _profileImageSourceSize, "profile");


            Transformations.Add(new CircleTransformation());
            HeightRequest = StyleKit.ThreadProfileImageSize;
            WidthRequest = StyleKit.ThreadProfileImageSize;
            Aspect = Aspect.AspectFill;
            IsOpaque = true;
            VerticalOptions = LayoutOptions.End;
            // The current user's avatar is aligned to the start, and everyone else's to the end.
            HorizontalOptions = isMe ? LayoutOptions.Start : LayoutOptions.End;
            Source = ImageSource.FromUri(new Uri(photo));
            LoadingPlaceholder = PropertyStorage.IsDarkModeEnabled ?  "ico_bg_grey_dark.png" : "ico_bg_light.png";

            // Deleted users keep their placeholder image but get no tap handler.
            if (user.IsDeleted)
            {
                return;
            }

            var command = SingleRunCommand.Create(() => { callback?.Invoke(); });
            var tapGestureRecognizer = new TapGestureRecognizer { Command = command };
            GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
