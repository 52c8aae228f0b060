/*
 * Shows the comment thread of one newsfeed entry and lets the user add, report and delete
 * comments. The base thread page loads the route "newsfeed/item" for the given id and passes the
 * result to ContentCallback. ContentCallback stores the entry in _item, and Send, SendSticker and
 * the long-press delete all read the entry id from it, so they depend on content having loaded
 * first. Unsent input is kept in temporary storage under a key built from the entry id. Each
 * delete path asks for confirmation, calls NewsfeedModel.DeleteComment and then reloads the list
 * with Update(false).
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Common.Pages.Newsfeed
{
    internal class CommentsPage : GenericBaseThreadPage<NewsfeedFeedItem>
    {
        /// <summary>
        /// Used as both the width and the height of the placeholder image in NoResult.
        /// </summary>
        private const int ImageSize = 100;

        /// <summary>
        /// Filled with _id, so entry 42 gives "MessageNewsfeed42" and each entry keeps its own
        /// draft.
        /// </summary>
        private const string DefaultInputTextCacheKeyFormat = "MessageNewsfeed{0}";

        /// <summary>
        /// Entry id given to the constructor; here it only builds the draft cache key.
        /// </summary>
        private readonly long _id;

        /// <summary>
        /// Stays null until ContentCallback receives data; Send returns null while it is null.
        /// </summary>
        private NewsfeedFeedItem _item;

        /// <summary>
        /// Requests the "newsfeed/item" route with the entry id as the "id" parameter and passes a
        /// translated placeholder for the input box.
        /// </summary>
        public CommentsPage(long id) : base(new RouteRequest(
            "newsfeed/item", new RouteParams().Set("id", id), null, null, true
        ), Translation.T("Parašyk komentarą..."), null, true, false, false, true)
        {
            _id = id;
            // The assignment sets TitleReports and passes that same value on to the page report.
            Helpers.Reports.Page(GetType(), TitleReports = "Srauto įrašo komentarai");

            // Set title
            Title = Translation.T("Komentarai");
        }

        /// <summary>
        /// Saves the draft under this entry's key so that DefaultInputText can restore it later.
        /// </summary>
        protected override void SetDefaultInputText(string input)
        {
            PropertyStorage.SetTmp(_DefaultInputTextCacheKey(), input);
        }

        /// <summary>
        /// Returns the saved draft when one exists and otherwise the base default.
        /// </summary>
        protected override string DefaultInputText()
        {
            var tmp = PropertyStorage.Tmp(_DefaultInputTextCacheKey());

            return tmp != null ? tmp.ToString() : base.DefaultInputText();
        }

        /// <summary>
        /// FilterPage in this namespace returns the same prefix.
        /// </summary>
        protected override string FilterPrefix()
        {
            return "Newsfeed";
        }
        /// <summary>
        /// Offers a report and a delete action for the long-pressed comment; both actions are added
        /// every time, whoever wrote the comment.
        /// </summary>
        protected override void LongPressedCallback(ThreadListItem item, bool isMe, bool isMessageEditForVipMembersOnly)
        {
            var actions = new List<string>();
            // The action sheet and alerts are UI calls, so the whole flow is queued on the main
            // thread.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {

                var title = Translation.T("Komentaras");

                actions.Add(ActionSheetReport);
                actions.Add(ActionSheetDelete);


                // DisplayActionSheet returns the text of the chosen button, so the result is
                // matched against the same constants; closing the sheet matches neither branch.
                var action = await DisplayActionSheet(title, ActionSheetClose, null, actions.ToArray());

                if (action == ActionSheetReport)
                {
                    // The report is sent first, and the confirmation alert is shown only after it
                    // completes.
                    await CommentModel.Report(item.Id);

                    await DisplayAlert(title, Translation.T("Apie netinkamą komentarą buvo pranešta."), Translation.T("Uždaryti"));
                }

                if (action == ActionSheetDelete)
                {
                    // The entry id comes from _item, which the most recent ContentCallback set.
                    await _DeleteComment(item.Id, _item.Item.Id);
                }

            });
        }

        /// <summary>
        /// Shows a confirmation first; DisplayAlert returns true only for the accept button, so
        /// choosing "Ne" leaves the comment untouched.
        /// </summary>
        private async Task _DeleteComment(long id, long entryId)
        {
            if (!await DisplayAlert(
                Translation.T("Komentarai"),
                Translation.T("Ar tikrai norite ištrinti?"),
                Translation.T("Taip"), Translation.T("Ne")
            ))
            {
                return;
            }
            await NewsfeedModel.DeleteComment(id, entryId);

            // Reloads the thread so that the deleted comment leaves the list.
            await Update(false);
        }

        /// <summary>
        /// Ignores a null result and results that fail the user check. With data present, it stores
        /// the entry, attaches delete handlers and passes the comments to the paginator; without
        /// data it shows the empty page.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<NewsfeedFeedItem> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

            if (!await IsContentCallbackValid(data.User))
            {
                return;
            }

            if (data.Data != null)
            {
                _item = data.Data;

                // A handler is attached only when the viewer wrote the comment or owns the entry.
                // For example, if viewer 7 opens an entry by user 3, only 7's comments get one; if
                // viewer 3 opens it, every comment does.
                foreach (var item in _item.Comments.List)
                {
                    if (item.User.Id == data.User.Id || data.Data.Item.User.Id == data.User.Id)
                    {
                        // The handler dispatches to the main thread because _DeleteComment shows
                        // an alert.
                        item.OnDelete += delegate {
                            ExtendedMainThread.BeginInvokeOnMainThread(async () => { await _DeleteComment(item.Id, data.Data.Item.Id); });
                        };
                    }
                }

                // Runs after the handlers are attached, so the items it receives are already
                // wired.
                PaginatorCallback(data.Data.Comments, data.User);
            }
            else
            {
                // Reached when the response carries no entry, and shows the placeholder from
                // NoResult.
                NoResultsPage();
            }
        }

        protected override View NoResult()
        {
            // The ScrollView and the CenterAndExpand stack keep the image and label centred while
            // still allowing scrolling on small screens.
            return new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(20, 40),
                    Spacing = 20,
                    Children =
                    {
                        new CircleImage
                        {
                            Aspect = Aspect.AspectFill,
                            IsOpaque = true,
                            WidthRequest = ImageSize,
                            HeightRequest = ImageSize,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Source = PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png"
                        },
                        new Label
                        {
                            Style = StyleKit.ContentLabelStyleH1(),
                            TextColor = StyleKit.ThreadTextOverBackgroundColor,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            Text = Translation.T("Komentarų nėra.")
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Returns the result of AppForm's banned-content check. The callback handed to it only
        /// shows an error notice and does not change the result.
        /// </summary>
        protected override bool IsValid(string message)
        {
            return AppForm.ValidateBannedContent(
                message,
                async () =>
                {
                    await Notify(
                        Translation.T("Komentare aptikome į \"juodąjį sąrašą\" įtrauktą informaciją. Prašome pataisyti komentarą!"),
                        Translation.T("Klaida")
                    );
                }
            );
        }

        /// <summary>
        /// Creates a text comment on the loaded entry and returns null when no entry has loaded.
        /// The new item gets a delete handler with the same confirm, delete and reload steps as
        /// _DeleteComment.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> Send(string message, long? quotedMessageId = null)
        {
            if (_item?.Item == null)
            {
                return null;
            }

            var result = await NewsfeedModel.CreateComment(_item.Item.Id, message);

            if (result?.Data != null)
            {
                // The handler is attached only when the server returned the created item.
                result.Data.OnDelete += delegate
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (!await DisplayAlert(
                            Translation.T("Komentarai"),
                            Translation.T("Ar tikrai norite ištrinti?"),
                            Translation.T("Taip"), Translation.T("Ne")
                        ))
                        {
                            return;
                        }

                        // _item is read when the delete runs, not when the comment was sent, so it
                        // uses the entry loaded at that moment.
                        await NewsfeedModel.DeleteComment(result.Data.Id, _item.Item.Id);

                        await Update(false);
                    });
                };
            }

            // The result is returned even when its Data is null, and the base page decides what to
            // do with it.
            return result;
        }

        /// <summary>
        /// Posts a sticker as a comment. pack and name identify the sticker, and the entry id comes
        /// from _item.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> SendSticker(long pack, long name, long? quotedMessageId = null)
        {
            return await NewsfeedModel.CreateCommentSticker(_item.Item.Id, pack, name);
        }

        /// <summary>
        /// Builds the per-entry temporary-storage key used for saving and restoring drafts.
        /// </summary>
        private string _DefaultInputTextCacheKey()
        {
            return string.Format(DefaultInputTextCacheKeyFormat, _id);
        }
    }
}
