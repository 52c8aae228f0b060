/*
 * Shows a gallery photo's comment thread on top of the shared thread page, loading the photo and
 * its comments by id on the "gallery/photo" route. ContentCallback stores the loaded photo in
 * _item, attaches delete handlers and passes the comment list to the base paginator. The
 * long-press menu, FormCallback, Send and SendSticker all read _item, so they depend on a
 * successful load having happened first. Draft input is cached per photo id, and deleting always
 * goes through a confirmation before the thread is refreshed.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Models.Views.Thread;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.Gallery
{
	/**
	 * Gallery photo comments page
	 */
	internal class CommentsPage : GenericBaseThreadPage<AlbumPhotoItem>
	{
		/**
		 * Avatar size
		 */
		private const int ImageSize = 100;

		/**
		 * Cache key format
		 */
		private const string DefaultInputTextCacheKeyFormat = "MessageGallery{0}";

		/**
		 * Data
		 */
		private readonly long _id;

		/*
		 * Data
		 */
		private AlbumPhotoItem _item;

		/**
		 * Constructor
		 */
		public CommentsPage(long id, string title = null) : base(
			// Route
			new RouteRequest("gallery/photo", new RouteParams().Set("id", id)),

			// Send input placeholder
			T("Parašyk komentarą..."),

			// Send image
			null,

			// Enable input cache
			true,

			false,

			// Don't scroll to bottom on append
			false,

			// Hide send input when no comments
			true
		)
		{
			_id = id;
			this.TitleReports = "Nuotraukos komentarai";
			Reports.Page(GetType(), this.TitleReports);
			// Falls back to the app's default title when the caller gives none.
			Title = title ?? Settings.DefaultTitle;
		}

		/**
		 * Set default input text
		 */
		protected override void SetDefaultInputText(string input)
		{
			// The key holds the photo id, e.g. id 42 gives "MessageGallery42", so drafts from
			// different photos don't mix.
			PropertyStorage.SetTmp(_DefaultInputTextCacheKey(), input);
		}

		/**
		 * Get default input text from cache
		 */
		protected override string DefaultInputText()
		{
			var input = PropertyStorage.Tmp(_DefaultInputTextCacheKey());
			// With no cached draft, the base page's default text is used.
			return input != null ? input.ToString() : base.DefaultInputText();
		}

		/*
		 * Long pressed action
		 */
		protected override void LongPressedCallback(ThreadListItem item, bool isMe, bool isMessageEditForVipMembersOnly)
		{
			// Action sheet actions
			var actions = new List<string>();

			// Open ActionSheet in main thread
			ExtendedMainThread.BeginInvokeOnMainThread(async () => {
				// Title
				var title = T("Komentaras");

				// Can add report
				if (long.TryParse(Auth.Id, out var myUid) && myUid != item.User.Id)
				{
					// Report appears only when Auth.Id parses as a number that differs from the
					// comment author's id; if parsing fails, only delete is offered.
					actions.Add(ActionSheetReport);
				}

				// Can add delete
				actions.Add(ActionSheetDelete);

				// ActionSheet
				var action = await DisplayActionSheet(title, ActionSheetClose, null, actions.ToArray());

				/**
				 * Report this comment
				 */
				if (action == ActionSheetReport)
				{
					// Reporting has no confirmation step; the alert follows once the report call
					// finishes.
					await CommentModel.Report(item.Id);

					await DisplayAlert(title,
						T("Apie netinkamą komentarą buvo pranešta."),
						T("Uždaryti")
					);

					return;
				}

				/**
				 * Delete comment
				 */
				if (action == ActionSheetDelete)
				{
					// Uses the photo id from _item, which is set only in ContentCallback.
					await _DeleteComment(item.Id, _item.Item.Id);

					return;
				}
			});
		}

		/**
		 * Confirm and delete comment
		 */
		private async Task _DeleteComment(long id, long photoId)
		{
			// Declining returns before any delete call is made.
			var confirmation = await DisplayAlert(T("Komentarai"), T("Ar tikrai norite ištrinti?"), T("Taip"), T("Ne"));
			if (!confirmation)
			{
				return;
			}

			await GalleryModel.DeleteComment(id, photoId);
			// Reloads the thread so the deleted comment disappears.
			await Update(false);
		}

		/**
		 * Content callback
		 */
		protected override async Task ContentCallback(GenericContainer<AlbumPhotoItem> data, ContentCallbackType type = ContentCallbackType.Default)
		{
			if (data == null)
			{
				return;
			}

			if (!await IsContentCallbackValid(data.User))
			{
				return;
			}

			// Has results
			if (data.Data != null)
			{
				// Comments reading is restricted
				if (!data.Data.CanReadComments)
				{
					// The notice replaces the thread, and _item stays unset on this path.
					NoticePage(T("Šiam albumui apribotas komentarų rodymas"));
					return;
				}

				// Store data
				_item = data.Data;

				// Events
				foreach (var item in _item.Comments.List)
				{
					// A handler is attached only if the viewer wrote the comment or owns the
					// photo; e.g. viewer 5 on a photo owned by 7 gets one for their own comments
					// but not for comment author 9.
					if (item.User.Id != data.User.Id && data.Data.Item.UserId != data.User.Id)
					{
						continue;
					}

					// On delete
					item.OnDelete += async (object s, EventArgs e) => {
						// Possible to delete
						await _DeleteComment(item.Id, data.Data.Item.Id);
					};
				}

				// The base page pages and renders the comments.
				PaginatorCallback(_item.Comments, data.User);
				return;
			}

			NoResultsPage();
		}

		/**
		 * Content layout
		 */
		protected override StackLayout Prepend()
		{
			// Nothing is shown above the comment list.
			return new StackLayout();
		}

		/**
		 * No result layout
		 */
		protected override View NoResult()
		{
			var layout = new StackLayout
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = new Thickness(20, 40),
				Spacing = 20,
				Children = {
					new CircleImage
					{
						// The placeholder image switches with dark mode.
						Aspect = Aspect.AspectFill,
						IsOpaque = true,
						WidthRequest = ImageSize,
						HeightRequest = ImageSize,
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = LayoutOptions.Center,
						Source = PropertyStorage.IsDarkModeEnabled
							? "ico_unknown_large.png"
							: "ico_unknown_large_white.png"
					},

					// Label
					new Label
					{
						Style = StyleKit.ContentLabelStyleH1(),
						TextColor = StyleKit.ThreadTextOverBackgroundColor,
						VerticalTextAlignment = TextAlignment.Center,
						HorizontalTextAlignment = TextAlignment.Center,
						Text = T("Komentarų nėra."),
					},
				}
			};

			// Scrollable and filling so the empty state centers on any screen size.
			return new ScrollView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = layout,
			};
		}

		/**
		 * Form layout
		 */
		protected override void FormCallback(FormView layout, ButtonsView buttons, IGenericPaginator<ThreadListItem> paginator)
		{
			// With writing blocked, any existing form children are cleared and a notice is shown
			// instead of the base input form.
			if (!_item.CanWriteComments)
			{
				// Clear messages
				if (layout.Children.Any())
				{
					layout.Children.Clear();
				}

				layout.Children.Add(new NoticeLayoutView(T("Šiam albumui apribotas komentarų rašymas")));
				return;
			}

			base.FormCallback(layout, buttons, paginator);
		}

		/**
		 * Is text input valid?
		 */
		protected override bool IsValid(string message)
		{
			return AppForm.ValidateBannedContent(message, async () => {
				await Notify(
					T("Komentare aptikome į \"juodąjį sąrašą\" įtrauktą informaciją. Prašome pataisyti komentarą!"),
					T("Klaida")
				);
			});
		}

		/**
		 * Send message callback
		 */
		protected override async Task<GenericContainer<ThreadListItem>> Send(string message, long? quotedMessageId = null)
		{
			// Returns null without a request when the photo or its album id is missing; the cast
			// runs only after that check.
			var result = _item?.Item?.AlbumId == null ? null : await GalleryModel.CreateComment(_item.Item.Id, (long) _item.Item.AlbumId, message);

			if (result?.Data != null)
			{
				// The new comment is the viewer's own, so it gets a delete handler, run on the
				// main thread.
				result.Data.OnDelete += (object s, EventArgs e) => {
					ExtendedMainThread.BeginInvokeOnMainThread(async () => {
						// Possible to delete
						await _DeleteComment(result.Data.Id, _item.Item.Id);
					});
				};
			}

			return result;
		}

		/**
		 * Send sticker callback
		 */
		protected override async Task<GenericContainer<ThreadListItem>> SendSticker(long pack, long name, long? quotedMessageId = null)
		{
			// Sends only the photo id, pack and name, and attaches no delete handler.
			return await GalleryModel.CreateCommentSticker(_item.Item.Id, pack, name);
		}

		/**
		 * Default input text cache key
		 */
		private string _DefaultInputTextCacheKey()
		{
			// Fills the format with this page's photo id.
			return string.Format(DefaultInputTextCacheKeyFormat, _id);
		}
	}
}
