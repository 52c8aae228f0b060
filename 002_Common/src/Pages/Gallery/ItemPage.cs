/*
 * Shows one gallery photo loaded from "gallery/photo" by id, with a row of zoom, share, download,
 * comments and like buttons. A profile toolbar button comes either from the member item given to
 * the constructor or from the loaded photo's owner id. A single shared image view is given the
 * photo's URL and resized as the page gets its size. Relative photo paths are turned into gallery
 * URLs before use.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Members;

using Xamarin.Essentials;

using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Common.Pages.Gallery
{
	internal class ItemPage : GenericBaseThreadPage<AlbumPhotoItem>
	{
		/// <summary>
		/// One image instance reused across content builds, starting at screen height with
		/// aspect-fit scaling.
		/// </summary>
		private readonly AppImage _photo = new AppImage {HeightRequest = App.ScreenSize.Height, Aspect = Aspect.AspectFit, IsOpaque = true};
		
		public ItemPage(long id, string title = null, MemberListItem item = null) : base(new RouteRequest("gallery/photo", new RouteParams().Set("id", id)),  Translation.T("Parašyk komentarą..."))
		{
			Helpers.Reports.Page(GetType(), TitleReports = "Galerija - nuotrauka");
			
			Title = title ?? Settings.DefaultTitle;
			
			// With no member item the toolbar is left alone here, and the profile button can come
			// later from the loaded data.
			if (item == null)
			{
				return;
			}
			
			// Clearing first leaves the profile button as the only toolbar item, which also stops
			// _Content from adding a second one.
			ToolbarItems.Clear();
			ToolbarItems.Add(new ToolbarItem(Translation.T("Profilis"),
				PropertyStorage.IsDarkModeEnabled ? "ico_people_toolbar_white.png" : "ico_people_toolbar.png",
				async () =>
				{
					Helpers.Reports.Click(GetType(), "Profilis");
					await Navigation.PushAsync(new Members.ProfilePage(item));
				}));
		}

		protected override string FilterPrefix()
		{
			return "Album";
		}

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

			if (data.Data != null)
			{
				_Content(data.Data);
			}
			else
			{
				NoResultsPage();
			}
		}
		

		private void _Content(AlbumPhotoItem data)
		{
			if (data == null)
			{
				return;
			}

			// The owner's profile button is added only when the toolbar is still empty and the
			// photo carries a user id.
			if (!ToolbarItems.Any())
			{
				if (data.Item?.UserId != null)
				{
					ToolbarItems.Add(new ToolbarItem(Translation.T("Profilis"),
						PropertyStorage.IsDarkModeEnabled ? "ico_people_toolbar_white.png" : "ico_people_toolbar.png",
						async () =>
						{
							Helpers.Reports.Click(GetType(), "Profilis");
							await Navigation.PushAsync(new ProfilePage(data.Item.UserId.Value));
						}));	
				}
			}

			if (data.Item == null)
			{
				NoResultsPage();
				return;
			}

			View photoView = new PhotoView(_Photo(data.Item.Photo), null, _Line(data.Item));

			BackgroundColor = ColorPalette.Black.Background;

			if (Settings.IsDebugLogEnabled)
			{
				Content = new DebugLogLayoutView(photoView, GetType());
			}
			else
			{
				Content = photoView;
			}
		}
		
		/// <summary>
		/// On Android the image height only grows; for example, with a requested height of 800, an
		/// allocation of 600 keeps 800 and an allocation of 1000 raises it to 1000. Other platforms
		/// always take the allocated height.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			if (_photo == null)
			{
				return;
			}
			if (Device.RuntimePlatform == Device.Android)
			{
				if (_photo.HeightRequest < height)
				{
					_photo.HeightRequest = height;
				}
			}
			else
			{
				_photo.HeightRequest = height;
			}
		}
		
		private StackLayout _Line(AlbumListItem item)
		{
			// A missing item is reported through the assert helper and then rendered as an empty
			// layout instead of throwing.
			Helpers.Reports.Assert(item != null, typeof(ItemPage), nameof(_Line), "item == null");
			
			if (item == null)
			{
				return new StackLayout();
			}
			
			var line = new StackLayout
			{
				VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.EndAndExpand,
				Orientation = StackOrientation.Horizontal
			};

			// The zoom button is added only when the device version check passes and the platform
			// is not UWP.
			if (Helpers.DeviceInfo.IsVersionOptimized() && Device.RuntimePlatform != Device.UWP)
			{
				line.Children.Add(AlbumListButton.ZoomIn(async () => await Navigation.PushModalAsync(new PhotoZoomPage(Title, item.Photo))));
			}
			
			line.Children.Add(AlbumListButton.Share(item, AlbumListButton.ButtonSize.Normal));

			// Download resolves the same URL as the displayed image and does nothing when the
			// photo path is empty.
			line.Children.Add(AlbumListButton.Download(async () =>
			{
				string url = _Url(item.Photo);

				if (string.IsNullOrEmpty(url))
				{
					return;
				}
				
				await SavePhotoToAlbum(new Uri(url));
			}, AlbumListButton.ButtonSize.Normal));
			
			line.Children.Add(AlbumListButton.Comments(item, async () =>
			{
				await Navigation.PushAsync(new CommentsPage(item.Id, Translation.T("Komentarai")));
			}, AlbumListButton.ButtonSize.Normal));
			
			line.Children.Add(AlbumListButton.Like(item, AlbumListButton.ButtonSize.Normal));

			return line;
		}
		
		/// <summary>
		/// Sets the source on the shared field and returns that same instance, so size changes
		/// reach the image on screen.
		/// </summary>
		private AppImage _Photo(string item)
		{
			_photo.Source = _Url(item);

			return _photo;
		}
		
		/// <summary>
		/// Returns null for an empty path. A path that is still not absolute after schema fixing
		/// goes through the gallery URL helper with the "profile" argument; an absolute one is
		/// returned schema-fixed.
		/// </summary>
		private static string _Url(string item)
		{
			if (string.IsNullOrEmpty(item))
			{
				return null;
			}
			
			return !Helpers.Media.IsAbsolute(Helpers.StringHelpers.FixSchema(item))
				? Helpers.Media.Gallery(item, null, null, "profile")
				: Helpers.StringHelpers.FixSchema(item);
		}
	}
}
