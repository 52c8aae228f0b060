/*
 * Shows and saves the user's notification choices for votes (profile, gallery, feed) and comments
 * (gallery, feed). ContentCallback receives the loaded container, checks data.User, and then
 * either builds the form through _Content or shows the no-results page. _Content creates five
 * switches and wires their Toggled handlers so that in each group the last switch still on is
 * disabled and cannot be turned off. The save button sends the current switch states, passes the
 * reply to Notify, and then calls Update(false).
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.UserSettings
{
    internal class StatsNotificationsPage : GenericJsonContentPage<GenericContainer<StatsNotificationSettings>>
    {
        public const string RouterRequestPath = "usersettings/statsnotifications";
        /// <summary>
        /// When nav is null, the RouteRequest is still built from that null value. The
        /// parameterless constructor uses RouterRequestPath instead.
        /// </summary>
        public StatsNotificationsPage(RouterNavigation? nav = null) : base(new RouteRequest(nav))
        {
            _Constructor();
        }
        public StatsNotificationsPage() : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        #region Callbacks
        protected async override Task ContentCallback(GenericContainer<StatsNotificationSettings> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            // A null container returns quietly and leaves the page as it was. A null data.Data, by
            // contrast, shows the no-results page.
            if (data == null) return;
            if (await IsContentCallbackValid(data.User) == false) return;

            if (data.Data != null)
            {

                _Content(data.Data, type);
            }
            else NoResultsPage();
        }
        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Anketos statistika");
            Title = Translation.T("Veiksmai anketoje");
        }
        private void _Content(StatsNotificationSettings data, ContentCallbackType type)
        {
            if (data == null) return;

            // The check on the next line returns whatever Assert does, so missing vote or comment
            // settings leave Content unchanged.
            Reports.Assert(data.VotingSettings != null, typeof(StatsNotificationsPage), nameof(_Content), $"{nameof(data)}.{nameof(data.VotingSettings)} == null");
            if (data.VotingSettings == null) return;

            Reports.Assert(data.CommentSettings != null, typeof(StatsNotificationsPage), nameof(_Content), $"{nameof(data)}.{nameof(data.CommentSettings)} == null");
            if (data.CommentSettings == null) return;

            StackLayout content = new() { Spacing = 12, Padding = new Thickness(12, 12) };

            content.Children.Add(new Label()
            {
                Text = Translation.T("Nustatyk, apie kokius balsavimus ir komentarus nori būti informuotas meniu sąraše."),
                Style = StyleKit.ContentLabelStyle(),
                Margin = new Thickness(4)
            });

            AppForm.TitleLabel(content, Translation.T("Balsavimai"));
            Switch votingProfile = AppForm.Switcher(content, Translation.T("Nario anketa"), data.VotingSettings.Profile);
            Switch votingGallery = AppForm.Switcher(content, Translation.T("Galerija"), data.VotingSettings.Gallery);
            Switch votingFeed = AppForm.Switcher(content, Translation.T("Srautas"), data.VotingSettings.Feed);

            AppForm.TitleLabel(content, Translation.T("Komentarai"));
            Switch galleryComment = AppForm.Switcher(content, Translation.T("Galerija"), data.CommentSettings.Gallery);
            Switch feedComment = AppForm.Switcher(content, Translation.T("Srautas"), data.CommentSettings.Feed);

            // Initial lock state: a switch is disabled only when it is on and both other switches
            // are off. Example: profile on, gallery off, feed off gives profile.IsEnabled = false
            // || false || false = false, while gallery and feed stay enabled.
            votingProfile.IsEnabled = votingProfile.IsToggled == false || votingGallery.IsToggled || votingFeed.IsToggled;
            votingGallery.IsEnabled = votingProfile.IsToggled || votingGallery.IsToggled == false || votingFeed.IsToggled;
            votingFeed.IsEnabled = votingProfile.IsToggled || votingGallery.IsToggled || votingFeed.IsToggled == false;

            // Each handler changes only the switch that has become, or stops being, the sole one
            // still on. Turning profile off while only gallery remains on disables gallery, and
            // turning profile back on re-enables it. The work is queued onto the main thread.
            votingProfile.Toggled += (s, e) => ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                if (votingProfile.IsToggled == false)
                {
                    if (votingGallery.IsToggled && votingFeed.IsToggled == false) votingGallery.IsEnabled = false;
                    if (votingGallery.IsToggled == false && votingFeed.IsToggled) votingFeed.IsEnabled = false;
                }

                if (votingProfile.IsToggled)
                {
                    if (votingGallery.IsToggled && votingFeed.IsToggled == false) votingGallery.IsEnabled = true;
                    if (votingGallery.IsToggled == false && votingFeed.IsToggled) votingFeed.IsEnabled = true;
                }
            });

            votingGallery.Toggled += (s, e) => ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                if (votingGallery.IsToggled == false)
                {
                    if (votingProfile.IsToggled && votingFeed.IsToggled == false) votingProfile.IsEnabled = false;
                    if (votingProfile.IsToggled == false && votingFeed.IsToggled) votingFeed.IsEnabled = false;
                }

                if (votingGallery.IsToggled)
                {
                    if (votingProfile.IsToggled && votingFeed.IsToggled == false) votingProfile.IsEnabled = true;
                    if (votingProfile.IsToggled == false && votingFeed.IsToggled) votingFeed.IsEnabled = true;
                }
            });

            votingFeed.Toggled += (s, e) => ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                if (votingFeed.IsToggled == false)
                {
                    if (votingProfile.IsToggled && votingGallery.IsToggled == false) votingProfile.IsEnabled = false;
                    if (votingProfile.IsToggled == false && votingGallery.IsToggled) votingGallery.IsEnabled = false;
                }

                if (votingFeed.IsToggled)
                {
                    if (votingProfile.IsToggled && votingGallery.IsToggled == false) votingProfile.IsEnabled = true;
                    if (votingProfile.IsToggled == false && votingGallery.IsToggled) votingGallery.IsEnabled = true;
                }
            });

            // The same rule applies to the two comment switches: a switch is disabled when it is
            // on and the other one is off.
            galleryComment.IsEnabled = galleryComment.IsToggled == false || feedComment.IsToggled;
            feedComment.IsEnabled = feedComment.IsToggled == false || galleryComment.IsToggled;

            // Turning gallery off while feed is on locks feed. Turning gallery on always
            // re-enables feed.
            galleryComment.Toggled += (s, e) => ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                if (galleryComment.IsToggled == false)
                {
                    if (feedComment.IsToggled) feedComment.IsEnabled = false;
                }

                if (galleryComment.IsToggled) feedComment.IsEnabled = true;
            });

            feedComment.Toggled += (s, e) => ExtendedMainThread.BeginInvokeOnMainThread(() =>
            {
                if (feedComment.IsToggled == false)
                {
                    if (galleryComment.IsToggled) galleryComment.IsEnabled = false;
                }

                if (feedComment.IsToggled) galleryComment.IsEnabled = true;
            });

            string label = Translation.T("Išsaugoti");
            // The save action reads the switch states at tap time, not the values that were
            // loaded.
            EventHandler handler = new(async (sender, args) =>
            {
                // When offline, an alert is shown and no request is sent.
                if (Connectivity.IsConnected == false)
                {
                    await DisplayNoInternetAlert();
                    return;
                }

                PreloaderPage();
                // The second argument is a constant false, so no switch on this page controls it.
                GenericContainer<string>? data = await UserSettingsModel.StatsNotifications(votingProfile.IsToggled, false, votingGallery.IsToggled, votingFeed.IsToggled, galleryComment.IsToggled, feedComment.IsToggled);

                // A null reply skips Notify, but the page still calls Update(false).
                if (data == null)
                {
                    await Update(false);
                    return;
                }
                await Notify(data, Title);

                await Update(false);
            });

            content.Children.Add(AppButton.Primary(label, handler, null, FontAttributes.None, "ButtonPrimary", GetType(), "Išsaugoti"));
            BackgroundColor = StyleKit.ContentBackgroundColor;
            // The scroll view is wrapped in a NotifyLayoutView, which is given the callback type
            // and a bottom position. With debug logging on, that layout is wrapped once more in
            // DebugLogLayoutView.
            NotifyLayoutView layout = new NotifyLayoutView(this, new ScrollView() { Content = new StackLayout() { Spacing = 5, Children = { content } } }, type: type, position: NotifyLayoutPosition.Bottom);
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(layout, GetType());
                return;
            }
            Content = layout;
        }
        #endregion
    }
}
