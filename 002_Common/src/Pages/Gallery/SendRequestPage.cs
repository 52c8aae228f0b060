/*
 * Confirmation screen for asking to view an album, showing the album title with cancel and send
 * buttons. Sending checks connectivity, disables the button, posts the request through
 * GalleryModel and shows the result. It then drops the message caches for the album owner and the
 * message lists, flags the messages profile page to reload, and pops back.
 */
using Common.Models.Locale;
using System.Linq;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    internal class SendRequestPage : BaseContentPage
    {
        private readonly DataModels.AlbumListItem _item;

        public SendRequestPage(DataModels.AlbumListItem item)
        {
            Helpers.Reports.Page(this.GetType(), TitleReports = "Leidimo prašymas");

            // The field must be set before _Content runs, because the label reads _item.Title
            // while it is built and the send handler later reads Id and UserId.
            this._item = item;
            Title = Translation.T("Prašyti leidimo");

            _Content();
        }

        private void _Content()
        {
            var outp = new Label
            {
                Style = Models.StyleKit.ContentLabelStyle(),
                Text = string.Format(Translation.T("Siųsti prašymą peržiūrėti \"{0}\" albumą."), _item.Title)
            };

            var reject = Models.Views.AppButton.Default(Translation.T("Atšaukti"), async (sender, args) => await this.NavigationPopAsync());
            var send = Models.Views.AppButton.Primary(Translation.T("Siųsti"), async (sender, args) =>
            {
                if (Helpers.Connectivity.IsConnected == false)
                {
                    await this.DisplayNoInternetAlert();
                    return;
                }

                if (sender is Button button)
                {
                    // Disabling the button stops a second tap from sending another request while
                    // the first is pending, and the handler never enables it again before the page
                    // is popped.
                    button.IsEnabled = false;
                }

                var res = await Models.Service.GalleryModel.SendAlbumViewRequest(_item.Id);
                // The result is shown whatever it is, and the caches below are dropped regardless
                // of res.
                await this.Notify(res, Title);

                // The album owner's message profile and the all, unread and important message
                // lists are dropped, and the messages ProfilePage is flagged, so those screens
                // load fresh data next time.
                await Models.Db.CacheDbModel.Instance.DropAsync(Models.RouterRequestCacheKey.MessageProfile, _item.UserId);
                await Models.Db.CacheDbModel.Instance.DropAsync(new[]
                {
                    Models.RouterRequestCacheKey.MessageAll, Models.RouterRequestCacheKey.MessageUnread, Models.RouterRequestCacheKey.MessageImportant
                }.ToList());

                Models.PropertyStorage.SetShouldReloadPage(typeof(Pages.Messages.ProfilePage));
                await this.NavigationPopAsync();
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Siųsti");

            var scroll = new ScrollView
            {
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(20, 10),
                    Spacing = 10,
                    Children = {
                        outp,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { reject, send }
                        }
                    }
                },
            };

            BackgroundColor = Models.StyleKit.ContentBackgroundColor;

            var layout = new Models.Views.NotifyLayoutView(this, scroll, position: Models.NotifyLayoutPosition.Bottom);
            if (Models.Settings.IsDebugLogEnabled)
            {
                Content = new Models.Views.DebugLogLayoutView(layout, this.GetType());
            }
            else
            {
                Content = layout;
            }
        }
    }
}
