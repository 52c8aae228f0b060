/*
 * Shows a form for renaming a gallery album whose id is passed in and sent on the
 * "gallery/changetitle" route. When the album loads, ContentCallback builds the form through
 * _Content: one entry prefilled with the current title, a save button and a cancel button. Saving
 * checks the entry, then connectivity, then calls GalleryModel.ChangeAlbumTitle, flags MyPage for
 * reload and pops back.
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
using static Common.Models.Locale.Translation;

namespace Common.Pages.Gallery
{
	internal class ChangeTitlePage : GenericJsonContentPage<GenericContainer<AlbumPermissionItem>>
	{
		/// <summary>
		/// Kept for the save handler, which sends it with the new title.
		/// </summary>
		private readonly long _id;

		public ChangeTitlePage(long id) : base(new RouteRequest("gallery/changetitle", new RouteParams().Set("id", id)))
		{
			this.TitleReports = "Galerija - albumo pavadinimo keitimas";
			Reports.Page(this.GetType(), this.TitleReports);
			_id = id;

			Title = T("Keisti pavadinimą");
		}

		/// <inheritdoc />
		protected override async Task ContentCallback(GenericContainer<AlbumPermissionItem> data, ContentCallbackType type = ContentCallbackType.Default)
		{
			if (data == null)
			{
				return;
			}

			// Stops here when the base page rejects the response's user.
			if (!await IsContentCallbackValid(data.User))
			{
				return;
			}

			// Has results
			if (data.Data != null)
			{
				_Content(data, type);
				return;
			}

			// Reached when the response has no album record.
			NoResultsPage();
		}

		private void _Content(GenericContainer<AlbumPermissionItem> data, ContentCallbackType type = ContentCallbackType.Default)
		{
			if (data == null) {
				return;
			}

			var form = new StackLayout
			{
				Padding = new Thickness(20, 10),
				Spacing = 20,
			};

			// Prefilled with the album's current title so an unchanged save keeps it.
			var title = AppForm.Entry(form, T("Pavadinimas"), data.Data.Title, 30);

			var primaryButton = AppButton.Primary(T("Išsaugoti"), async (object sender, EventArgs args) => {
				if (!AppForm.Validate(title.Text, async () => {
					await Notify(T("Nurodykite albumo pavadinimą"), Title);
				}))
				{
					return;
				}

				// Internet connection
				if (!Connectivity.IsConnected)
				{
					await DisplayNoInternetAlert();
					return;
				}

				(sender as Button).IsEnabled = false;
				PreloaderPage();

				await GalleryModel.ChangeAlbumTitle(_id, title.Text);

				// Tells MyPage, keyed with this method's name, that it should reload so the new
				// title can appear there.
				PropertyStorage.SetShouldReloadPage(typeof(MyPage), nameof(_Content));
				await NavigationPopAsync();
			});

			var defaultButton = AppButton.Default(T("Atšaukti"), async (object sender, EventArgs args) => {
				// The pattern match means a sender that isn't a Button just skips the disable and
				// still navigates back.
				if (sender is Button button)
				{
					button.IsEnabled = false;
				}
				await NavigationPopAsync();
			});

			// FormLayout
			form.Children.Add(new StackLayout
			{
				Children = {
					primaryButton, defaultButton,
				},
			});

			// Scroll
			var scrollView = new ScrollView
			{
				Content = form,
			};

			BackgroundColor = StyleKit.ContentBackgroundColor;

			// Wraps the scrolling form so notifications show at the bottom.
			var notifyLayout = new NotifyLayoutView(this, scrollView, null, null, type, NotifyLayoutPosition.Bottom);

			// Debug
			if (Settings.IsDebugLogEnabled) {
				// With debug logging on, the layout is wrapped once more in a debug log view.
				Content = new DebugLogLayoutView(notifyLayout, this.GetType());
			} else {
				Content = notifyLayout;
			}
		}
	}
}
