/*
 * Offers game shortcuts in a thread, but only when isMe is true and the attachment parses. A
 * centred caption and a ButtonGameView for item.OtherUser sit in a transparent, shadowless frame.
 * Two of the handlers push a game page: when the active flag is set, the page is built for that
 * user; otherwise it is built without a user id. The third handler records a vote for that user
 * through QuestionGameModel and then drops the cached message-profile entry for them. Each handler
 * first flags ProfilePage for reload and logs a click. The class derives directly from Frame, not
 * BaseThreadListView.
 */
using System;
using Common.DataModels;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Models.Views.Profile;
using Common.Pages.Games;
using Common.Pages.Messages;
using Newtonsoft.Json;
using Xamarin.Forms;
using Dictionary = System.Collections.Generic.Dictionary<string, string>;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
	internal class ThreadListAttachmentTypeGameButtonsView: Frame
	{
		public ThreadListAttachmentTypeGameButtonsView(ThreadListItem item, bool isMe)
        {
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeGameButtonsView), nameof(ThreadListAttachmentTypeGameButtonsView), "item == null");
            if (item == null) { return; }
            

            // Returning here leaves a Frame with default styling, because the frame properties
            // below are set only at the end.
            if (string.IsNullOrEmpty(item.Attachment) || !isMe) { return; }

            ThreadAttachmentTypeGameButtons json = JsonConvert.DeserializeObject<ThreadAttachmentTypeGameButtons>(item.Attachment);
            if (json == null) { return; }

            StackLayout containerLayout = new StackLayout { BackgroundColor = Color.Transparent, };
            containerLayout.Children.Add(
                new Label { Text = Translation.T("Patiko narys? Parodyk dėmesį žaidimuose!"), TextColor = StyleKit.ThreadTextOverBackgroundColor, Style = StyleKit.ContentLabelStyle(), FontSize = 16, BackgroundColor = Color.Transparent, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.CenterAndExpand, });
            containerLayout.Children.Add(
                new ButtonGameView(
                    item.OtherUser,
                    json.QuestionGameVoted,
                    async (active) =>
                    {
                        // active chooses the constructor: either the other user's id plus the
                        // fixed number, or the fixed number alone. The page's TitleReports is then
                        // used as the click label.
                        TaggingGamePage page = active
                            ? new TaggingGamePage(item.OtherUser.Id, 1661)
                            : new TaggingGamePage(1661);

                        PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                        Reports.Click(GetType(), page.TitleReports);
                        await Navigation.PushAsync(page);
                    },
                    async (active) =>
                    {
                        var page = active 
                            ? new WouldLikeGamePage(item.OtherUser.Id, 1662) 
                            : new WouldLikeGamePage(1662);

                        PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                        Reports.Click(GetType(), page.TitleReports);
                        await Navigation.PushAsync(page);
                    },
                    async () =>
                    {
                        PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                        Reports.Click(GetType(), "Noriu susitikti");
                        // The vote is awaited before the cache drop, so the cached profile is
                        // removed only after Vote completes. If Vote throws, the drop does not
                        // happen.
                        await QuestionGameModel.Vote(item.OtherUser.Id, 1660);

                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageProfile, item.OtherUser.Id);
                    }
                )
            );

            // The frame is hidden unless the other user's profile is visible and item.User has a
            // photo with a face. It is fully built either way.
            IsVisible = item.OtherUser.IsProfileVisible && item.User.HasPhotoWithFace;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Transparent;
            Padding = new Thickness(0, 10);
            Margin = 0;
            HasShadow = false;

            Content = containerLayout;
        }
	}
}
