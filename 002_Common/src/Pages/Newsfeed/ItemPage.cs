/*
 * Shows one newsfeed entry, requested through the "newsfeed/item" route, and builds its view once
 * the base page hands the loaded data to ContentCallback. The callback stores the entry in _item,
 * and _Content then stacks a column from it: an author header from _Member, the message as HTML or
 * plain text, an attachment block picked by the entry's Type in _Data, and a row of actions from
 * _Actions. _item is shared state, so _Content and its helpers may only run after ContentCallback
 * has set it. The action handlers open comments, send a like, or delete the entry and reload the
 * page through Update.
 */
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using NewtonsoftHelper = Newtonsoft.Json.JsonConvert;

namespace Common.Pages.Newsfeed
{
	internal class ItemPage : GenericBaseThreadPage<NewsfeedFeedItem>
	{

		private const int ProfileImageSize = 40;

		private const string RegexHtml = @"<[^>]*>";

		private NewsfeedListItem _item;

        /// <summary>
        /// The entry id goes into the route request, and the translated text goes to the base page
        /// as its comment-input prompt; a given member adds a profile button.
        /// </summary>
        public ItemPage(long id, string title, MemberListItem item = null) : base(new RouteRequest("newsfeed/item", new RouteParams().Set("id", id)), Translation.T("Parašyk komentarą..."))
        {
            // Assigns TitleReports inside the call, so the same text is both stored and reported.
            Helpers.Reports.Page(GetType(), TitleReports = "Srautas - įrašas");

            Title = title ?? Settings.DefaultTitle;

            // Without a member, the toolbar the base page set up is left untouched.
            if (item == null)
                return;

            // Clearing first leaves the profile button as the only toolbar item.
            ToolbarItems.Clear();
            ToolbarItems.Add(new ToolbarItem(Translation.T("Nario profilis"), PropertyStorage.IsDarkModeEnabled ? "ico_people_toolbar_white.png" : "ico_people_toolbar.png", () =>
            {
                Helpers.Reports.Click(GetType(), "Nario profilis");
                // The push is posted to the main thread instead of running inside the toolbar
                // callback.
                ExtendedMainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new Members.ProfilePage(item)));
            }));
        }


        /// <summary>
        /// Supplies the prefix the base page asks for; for this page it is always "Newsfeed".
        /// </summary>
        protected override string FilterPrefix()
		{
			return "Newsfeed";
		}
		/// <summary>
		/// A null container is ignored, and the user check must pass before anything is drawn; a
		/// container with no Data shows the no-results page instead.
		/// </summary>
		protected override async Task ContentCallback(GenericContainer<NewsfeedFeedItem> data, ContentCallbackType type = ContentCallbackType.Default)
		{
			if (data == null)
				return;

			if (!await IsContentCallbackValid(data.User))
				return;

			if (data.Data != null)
			{
				// _item is set before _Content because _Content and the builders it calls read
				// this field rather than the container.
				_item = data.Data.Item;
				_Content(data);
			}
			else
				NoResultsPage();
		}

		private void _Content(GenericContainer<NewsfeedFeedItem> data)
		{
			if (data == null)
				return;

			StackLayout children = new StackLayout
			{
				Padding = new Thickness(10, 0),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			StackLayout box = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 10
			};

			box.Children.Add(_Member(_item));

			// An empty or null message adds no message view at all.
			if (!string.IsNullOrEmpty(_item.Message))
			{
				// The pattern matches any "<...>" span, so "Hi <b>you</b>" goes to the WebView,
				// while "a < b" with no closing ">" stays a plain label.
				Match matches = Regex.Match(_item.Message, RegexHtml);
				if (matches.Success)
				{
					WebView web = new WebView
					{
						WidthRequest = 600,
						HeightRequest = 450,
						Source = new HtmlWebViewSource
						{
							Html = Helpers.Media.Message(_item.Message)
						}
					};


					Frame frame = new Frame
					{
						HorizontalOptions = LayoutOptions.Start,
						Padding = 12,
						BackgroundColor = StyleKit.PrimaryBackgroundColor,
						HasShadow = false,
						Content = web
					};

					box.Children.Add(frame);
				}
				else
				{
					// Only this plain branch trims the message; the HTML branch passes it through
					// untrimmed.
					Label message = new Label
					{
						Text = Helpers.Media.Message(_item.Message.Trim()),
						Style = StyleKit.ContentLabelStyle()
					};

					box.Children.Add(message);
				}

			}

			// Types 1, 2 and 3 are the ones _Data has builders for; other types get no attachment
			// block.
			List<int> allowedTypeDataList = new List<int>() { 1, 2, 3 };
			if (allowedTypeDataList.Contains(_item.Type))
			{
				box.Children.Add(_Data(_item));
			}

			// The delete button appears only when the entry's author id equals the current user's
			// id.
			box.Children.Add(_Actions(_item, _item.User.Id == data.User.Id));

			children.Children.Add(new StackLayout
			{
				Padding = 10,
				BackgroundColor = ColorPalette.White.Background,
				Children = { box }
			});

			// With debug logging on, the content is wrapped in a view that carries the page type.
			if (Settings.IsDebugLogEnabled)
				Content = new DebugLogLayoutView(children, GetType());
			else
				Content = children;
		}

		/// <summary>
		/// Builds the horizontal action row: a comments button with its count, a like button, and a
		/// delete button when isMe is true. A null item is reported and yields an empty layout.
		/// </summary>
		private StackLayout _Actions(NewsfeedListItem item, bool isMe)
		{
			Helpers.Reports.Assert(item != null, typeof(ItemPage), "_Actions", "item == null");
			if (item == null)
				return new StackLayout();

			StackLayout box = new StackLayout
			{
				HorizontalOptions = LayoutOptions.Start,
				Spacing = 10,
				Orientation = StackOrientation.Horizontal
			};

			// The label reads like "Komentarai (5)"; tapping opens the comments page for this
			// entry id.
			box.Children.Add(AppButton.Simple(string.Format(Translation.T("Komentarai") + " ({0})", item.TotalComments),
				async (sender, args) => await Navigation.PushAsync(new CommentsPage(item.Id)), null, 13, FontAttributes.None, "ButtonSimple", GetType(), "Komentarai"));

			// The like handler needs a connection, then updates the screen before sending the
			// like.
			box.Children.Add(_ButtonLike(item.TotalLikes, async (sender, args) =>
			{
				if (!Helpers.Connectivity.IsConnected)
				{
					await DisplayNoInternetAlert();
					return;
				}

				// The button's parent is the wrapper built by _ButtonLike, which is why the like
				// button is wrapped in its own layout.
				StackLayout parent = (sender as Button)?.Parent as StackLayout;
				if (parent != null)
				{
					if (parent.Children.Any())
						parent.Children.Clear();

					// The count is raised locally without waiting for the server: 4 likes show
					// "Patiko (5)". The new button has no handler, so further taps do nothing; a
					// null TotalLikes stays null and shows "Patiko ()".
					parent.Children.Add(_ButtonLikeContent(item.TotalLikes + 1));
				}

				await NewsfeedModel.Like(item.Id);
			}));

			StackLayout content = box;

			if (isMe)
				content.Children.Add(AppButton.Simple(Translation.T("Ištrinti"), async (sender, args) =>
				{
					if (!Helpers.Connectivity.IsConnected)
					{
						await DisplayNoInternetAlert();
						return;
					}

					// After confirmation the preloader is shown, the entry is deleted, and
					// Update(false) reloads the page.
					if (await Confirm(Translation.T("Ar tikrai norite ištrinti?")))
					{
						PreloaderPage();
						await NewsfeedModel.Delete(item.Id);
						await Update(false);
					}
				}, null, 13, FontAttributes.None, "ButtonSimple", GetType(), "Ištrinti"));

			return content;
		}

		/// <summary>
		/// Wraps the like button in its own StackLayout so the like handler can find it through
		/// Parent and swap it.
		/// </summary>
		private StackLayout _ButtonLike(int? total, EventHandler handler = null)
		{
			StackLayout box = new StackLayout
			{
				Spacing = 0
			};
			box.Children.Add(_ButtonLikeContent(total, handler));
			return box;
		}

		private Button _ButtonLikeContent(int? total, EventHandler handler = null)
		{
			return AppButton.Simple(string.Format(Translation.T("Patiko") + " ({0})", total), handler, null, 13, FontAttributes.None, "ButtonSimple", GetType(), "Patiko");
		}

		/// <summary>
		/// Deserializes the JSON in item.Data into the attachment model for its Type: 1 link, 2
		/// photo, 3 album. Empty Data or any other type yields an empty layout.
		/// </summary>
		private StackLayout _Data(NewsfeedListItem item)
		{
			Helpers.Reports.Assert(item != null, typeof(ItemPage), "_Data", "item == null");
			if (item == null)
				return new StackLayout();

			if (string.IsNullOrEmpty(item.Data))
				return new StackLayout();

			if (item.Type == 1)
				return _DataTypeLink(NewtonsoftHelper.DeserializeObject<NewsfeedAttachmentTypeLink>(item.Data));

			if (item.Type == 2)
				return _DataTypePhoto(NewtonsoftHelper.DeserializeObject<NewsfeedAttachmentTypePhoto>(item.Data));

			if (item.Type == 3)
				return _DataTypeAlbum(NewtonsoftHelper.DeserializeObject<NewsfeedAttachmentTypeAlbum>(item.Data));

			return new StackLayout();
		}

		/// <summary>
		/// Builds a header row and a row of thumbnails; the whole block is one tap target that
		/// opens the album by AlbumId.
		/// </summary>
		private StackLayout _DataTypeAlbum(NewsfeedAttachmentTypeAlbum item)
		{
			Helpers.Reports.Assert(item != null, typeof(ItemPage), "_DataTypeAlbum", "item == null");
			if (item == null)
				return new StackLayout();

			StackLayout content = new StackLayout
			{
				Spacing = 10,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical
			};

			StackLayout box = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal
			};

			string h1 = "";
			// When NewAlbum is false, the first label is kept but with empty text.
			if (item.NewAlbum)
				h1 = Translation.T("Sukūrė naują albumą");

			box.Children.Add(new Label
			{
				Style = StyleKit.ContentLabelStyle(),
				FontAttributes = FontAttributes.Bold,
				TextColor = StyleKit.SecondaryTextColor,
				LineBreakMode = LineBreakMode.NoWrap,
				Text = h1
			});

			box.Children.Add(new Label
			{
				Style = StyleKit.ContentLabelStyle(),
				FontAttributes = FontAttributes.Bold,
				TextColor = StyleKit.PrimaryBackgroundColor,
				LineBreakMode = LineBreakMode.NoWrap,
				Text = item.AlbumName
			});

			content.Children.Add(box);

			StackLayout photosBox = new StackLayout
			{
				Spacing = 10,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal
			};

			// Each photo becomes a 70-wide thumbnail whose URL comes from Helpers.Media.Gallery.
			foreach (NewsFeedAlbumPhoto photo in item.Photos)
				photosBox.Children.Add(new AppImage
				{
					WidthRequest = 70,
					Aspect = Aspect.AspectFit,
					IsOpaque = true,
					Source = ImageSource.FromUri(new Uri(Helpers.Media.Gallery(photo.Value)))
				});

			TapGestureRecognizer tapGestureRecognizerAlbum = new TapGestureRecognizer
			{
				Command = SingleRunCommand.Create(async () => await Navigation.PushAsync(new Gallery.AlbumPage(new AlbumListItem
				{
					Id = item.AlbumId
				})))
			};
			content.GestureRecognizers.Add(tapGestureRecognizerAlbum);

			content.Children.Add(photosBox);

			return content;
		}

		/// <summary>
		/// Builds an optional 70-wide image beside a column of title, link and description; tapping
		/// anywhere opens the link in a WebPage titled with the link's title.
		/// </summary>
		private StackLayout _DataTypeLink(NewsfeedAttachmentTypeLink item)
		{
			Helpers.Reports.Assert(item != null, typeof(ItemPage), "_DataTypeLink", "item == null");
			if (item == null)
				return new StackLayout();

			StackLayout content = new StackLayout
			{
				Spacing = 10,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal
			};

			if (!string.IsNullOrEmpty(item.Image))
			{
				content.Children.Add(new AppImage
				{
					WidthRequest = 70,
					Aspect = Aspect.AspectFit,
					IsOpaque = true,
					Source = ImageSource.FromUri(new Uri(Helpers.Media.Gallery(item.Image)))
				});
			}

			StackLayout box = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0
			};

			box.Children.Add(new Label
			{
				Style = StyleKit.ContentLabelStyle(),
				FontAttributes = FontAttributes.Bold,
				TextColor = StyleKit.PrimaryBackgroundColor,
				LineBreakMode = LineBreakMode.WordWrap,
				Text = item.Title
			});

			box.Children.Add(new Label
			{
				Style = StyleKit.ContentLabelStyleH5(),
				TextColor = ColorPalette.Grey.Background,
				LineBreakMode = LineBreakMode.WordWrap,
				Text = item.Link
			});

			box.Children.Add(new Label
			{
				Style = StyleKit.ContentLabelStyleH5(),
				TextColor = ColorPalette.Grey.Background,
				LineBreakMode = LineBreakMode.WordWrap,
				Text = item.Description
			});

			content.Children.Add(box);

			TapGestureRecognizer tapGestureRecognizerLink = new TapGestureRecognizer
			{
				Command = SingleRunCommand.Create(async () => await Navigation.PushAsync(new WebPage(item.Link, item.Title)))
			};
			content.GestureRecognizers.Add(tapGestureRecognizerLink);

			return content;
		}

		/// <summary>
		/// Static because it reads only its argument. Every "/s_" in Src becomes "/" before the
		/// scheme is fixed, so ".../s_a.jpg" loads ".../a.jpg".
		/// </summary>
		private static StackLayout _DataTypePhoto(NewsfeedAttachmentTypePhoto item)
		{
			Helpers.Reports.Assert(item != null, typeof(ItemPage), "_DataTypePhoto", "item == null");
			if (item == null)
				return new StackLayout();

			return new StackLayout
			{
				BackgroundColor = ColorPalette.Black.Background,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new AppImage
					{
						Aspect = Aspect.AspectFit,
						IsOpaque = true,
						Source = ImageSource.FromUri(new Uri(Helpers.StringHelpers.FixSchema(item.Src.Replace(@"/s_", "/"))))
					}
				}
			};
		}

		/// <summary>
		/// Builds the author header: a round profile photo on the left, then a column with a status
		/// dot and name above the date.
		/// </summary>
		private StackLayout _Member(NewsfeedListItem item)
		{
			Helpers.Reports.Assert(item != null, typeof(ItemPage), "_Member", "item == null");
			if (item == null)
				return new StackLayout();

			Label h1 = new Label
			{
				Style = StyleKit.ContentLabelStyleH3(),
				VerticalTextAlignment = TextAlignment.Start,
				TextColor = StyleKit.PrimaryBackgroundColor,
				LineBreakMode = LineBreakMode.TailTruncation,
				Text = item.User.Title
			};

			Label h2 = new Label
			{
				Style = StyleKit.ContentLabelStyleH5(),
				VerticalTextAlignment = TextAlignment.Start,
				TextColor = ColorPalette.Grey.Background,
				LineBreakMode = LineBreakMode.TailTruncation,
				Text = item.Date
			};

			// A photo path that is absolute once its scheme is fixed is used as is; otherwise a
			// 40x40 profile URL is built from the path and the user's Sex.
			Uri uri = Helpers.Media.IsAbsolute(Helpers.StringHelpers.FixSchema(item.User.Photo)) ?
				new Uri(Helpers.StringHelpers.FixSchema(item.User.Photo)) :
				new Uri(Helpers.Media.Profile(item.User.Photo, item.User.Sex, ProfileImageSize, ProfileImageSize));

			// Only Android draws a border, 2 wide; other platforms use 0.
			int borderWidth = 0;
			if (Device.RuntimePlatform == Device.Android)
				borderWidth = 2;

			CircleImage profilePhotoImage = new CircleImage(borderWidth, StyleKit.SecondaryBackgroundColor)
			{
				Aspect = Aspect.AspectFill,
				IsOpaque = true,
				WidthRequest = 40,
				HeightRequest = 40,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Start,
				Source = ImageSource.FromUri(uri)
			};
			// Tapping the photo opens the web profile of the entry's author.
			TapGestureRecognizer tapGestureRecognizerProfile = new TapGestureRecognizer
			{
				Command = SingleRunCommand.Create(async () => await Navigation.PushAsync(new ProfileWebPage(item.User.Id)))
			};
			profilePhotoImage.GestureRecognizers.Add(tapGestureRecognizerProfile);

			// The dot is visible only for status 1 (green) or 2 (darker grey); any other status
			// hides it and sets no source.
			CircleImage status = new CircleImage
			{
				Aspect = Aspect.AspectFill,
				IsOpaque = true,
				WidthRequest = 10,
				HeightRequest = 10,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				IsVisible = new List<int>() { 1, 2 }.Contains(item.User.Status)
			};

			if (item.User.Status == 1)
				status.Source = "ico_bg_green.png";
			else if (item.User.Status == 2)
				status.Source = "ico_bg_grey_darker.png";

			StackLayout content = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Padding = new Thickness(5, 0, 0, 0),
				Spacing = 0,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Children =
				{
					new StackLayout
					{
						Orientation = StackOrientation.Horizontal,
						Children =
						{
							status,
							h1
						}
					},
					h2
				}
			};

			return new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					profilePhotoImage,
					content
				}
			};
		}
	}
}
