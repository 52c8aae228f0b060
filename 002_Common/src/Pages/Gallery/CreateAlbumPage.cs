/*
 * Builds the album-creation form from permission options loaded from the "gallery/createalbum"
 * route. The form has a title entry, a visibility picker, a credit-price picker, pickers for
 * comment read and write rights, and a create button. The price picker and a help label are shown
 * or hidden as the visibility choice changes. On create, the handler checks each field in order
 * and then connectivity. It maps each selected label back to its option key by matching display
 * text, calls GalleryModel.CreateAlbum, saves the returned id and the title in PropertyStorage,
 * and closes the page.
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
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
	/// <summary>
	/// Page that receives a container wrapping an AlbumPermissionItem, whose four option sets feed
	/// the form's pickers.
	/// </summary>
	internal class CreateAlbumPage : GenericJsonContentPage <GenericContainer<AlbumPermissionItem>>
	{
		/// <summary>
		/// Visibility option key whose selection reveals the price picker and makes the create call
		/// send a price.
		/// </summary>
		private const int NeedToPayId = 5;

		public CreateAlbumPage(): base(new RouteRequest("gallery/createalbum"))
		{
			Helpers.Reports.Page(GetType(), TitleReports = "Galerija - kurti albumą");
			
			Title = Translation.T("Kurti albumą");
		}

		/// <summary>
		/// Ignores a null response, stops when the user check fails, and shows the no-results page
		/// when the payload is missing.
		/// </summary>
		protected override async Task ContentCallback(GenericContainer<AlbumPermissionItem> data, ContentCallbackType type = ContentCallbackType.Default)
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
				_Content(data.Data, type);
			}
			else
			{
				NoResultsPage();
			}
		}
		

		/// <summary>
		/// Rebuilds the whole page content each time it is called, so every callback produces a
		/// fresh form.
		/// </summary>
		private void _Content(AlbumPermissionItem data, ContentCallbackType type)
		{
			if (data == null)
			{
				return;
			}
			
			var layout = new StackLayout { Padding = new Thickness(20, 10), Spacing = 10 };
			
			AppEntry title = AppForm.Entry(layout, Translation.T("Pavadinimas"), null, 30);
			
			// Each picker gets its option set plus the first option's label (null when the set is
			// empty) as its starting value.
			Picker visible = AppForm.Picker(layout, Translation.T("Albumas matomas"),
				data.VisiblePermission.ToList(), (from x in data.VisiblePermission.Values.ToList() select x.Value).FirstOrDefault());
			
			Label visibleHelp = AppForm.Label(layout);
			visibleHelp.TextColor = StyleKit.DangerBackgroundColor;
			visibleHelp.IsVisible = false;
			
			Picker visiblePriceCredits = AppForm.Picker(layout, Translation.T("Kaina kreditais"),
				data.VisiblePriceCredits.ToList(), (from x in data.VisiblePriceCredits.Values.ToList() select x.Value).FirstOrDefault());

			// Hides the picker's parent view rather than the picker itself; the visibility handler
			// and the create handler both check this same parent.
			if (visiblePriceCredits.Parent != null)
			{
				((View) visiblePriceCredits.Parent).IsVisible = false;
			}

			visible.SelectedIndexChanged += (s, args) =>
			{
				// The handler's work is posted to the main thread.
				ExtendedMainThread.BeginInvokeOnMainThread(() =>
				{
					// Maps the selected label back to its key by text; a label with no match gives
					// the int default of 0, which has no help and does not show the price picker.
					int id = (from x in data.VisiblePermission.Values.ToList() 
						where x.Value == visible.SelectedItem.ToString() 
						select x.Key).FirstOrDefault();

					// Both the help label and the price container are reset before the checks
					// below, so switching to another option hides what the previous one showed.
					visibleHelp.IsVisible = false;
					if (visiblePriceCredits.Parent != null)
					{
						((View) visiblePriceCredits.Parent).IsVisible = false;
					}

					// Example: choosing an option with key 5 shows the price container, and
					// choosing any other key keeps it hidden.
					if (id.Equals(NeedToPayId) && visiblePriceCredits.Parent != null)
					{
						((View) visiblePriceCredits.Parent).IsVisible = true;
					}

					if (data.VisiblePermission.HelpAvailable(id))
					{
						visibleHelp.IsVisible = true;
						visibleHelp.Text = data.VisiblePermission.HelpValue(id);
					}
				});
				
			};
			
			Picker commentsRead = AppForm.Picker(layout, Translation.T("Komentarus gali skaityti"),
				data.CommentsReadPermission.ToList(), (from x in data.CommentsReadPermission.Values.ToList() select x.Value).FirstOrDefault());
			
			Picker commentsWrite = AppForm.Picker(layout, Translation.T("Komentarus gali rašyti"),
				data.CommentsWritePermission.ToList(), (from x in data.CommentsWritePermission.Values.ToList() select x.Value).FirstOrDefault());
			
			var cts = Translation.T("Sukurti");
			// Checks run in order: title, visibility, comment read, comment write, then
			// connectivity. The first failure shows its message and ends the handler before
			// anything is sent.
			var dat = new EventHandler(async (sender, args) =>
			{
				string titleText = title.Text;
				if (!AppForm.Validate(titleText, async () =>
				{
					await Notify(Translation.T("Nurodykite albumo pavadinimą"), Title);
				}))
				{
					return;
				}

				if (!AppForm.Validate(visible, async () =>
				{
					await Notify(Translation.T("Nurodykite albumo matomumą"), Title);
				}))
				{
					return;
				}

				if (!AppForm.Validate(commentsRead, async () =>
				{
					await Notify(Translation.T("Nurodykite kas gali skaityti komentarus"), Title);
				}))
				{
					return;
				}

				if (!AppForm.Validate(commentsWrite, async () =>
				{
					await Notify(Translation.T("Nurodykite kas gali rašyti komentarus"), Title);
				}))
				{
					return;
				}

				if (!Helpers.Connectivity.IsConnected)
				{
					await DisplayNoInternetAlert();
					return;
				}

				// These index reads assume every picker but the price picker has a selection. The
				// price picker is read even when it is hidden.
				string visibleSelected = visible.Items[visible.SelectedIndex];
				string visiblePriceCreditsSelected = visiblePriceCredits.SelectedIndex >= 0 ? visiblePriceCredits.Items[visiblePriceCredits.SelectedIndex] : null;
				string commentsReadSelected = commentsRead.Items[commentsRead.SelectedIndex];
				string commentsWriteSelected = commentsWrite.Items[commentsWrite.SelectedIndex];

				// A label found under more than one key resolves to the first key, and a label
				// found nowhere resolves to 0.
				int visibleId = (from x in data.VisiblePermission.Values.ToList()
					where x.Value == visibleSelected
					select x.Key).FirstOrDefault();
				
				// With no price selection the looked-up label is null, so the id is 0 unless an
				// option's label is itself null.
				int visiblePriceCreditsId = (from x in data.VisiblePriceCredits.Values.ToList()
					where x.Value == visiblePriceCreditsSelected
					select x.Key).FirstOrDefault();
			
				int commentReadId = (from x in data.CommentsReadPermission.Values.ToList()
					where x.Value == commentsReadSelected
					select x.Key).FirstOrDefault();
				
				int commentWriteId = (from x in data.CommentsWritePermission.Values.ToList()
					where x.Value == commentsWriteSelected
					select x.Key).FirstOrDefault();

				((Button) sender).IsEnabled = false;
				
				GenericContainer<string> create;
				// The price id is sent only when the price container is visible, that is when
				// visibility key 5 was last selected; otherwise null is passed.
				if (((View) visiblePriceCredits.Parent).IsVisible)
				{
					 create = await GalleryModel.CreateAlbum(title.Text, commentReadId, commentWriteId, visibleId, visiblePriceCreditsId);
				}
				else
				{
					 create = await GalleryModel.CreateAlbum(title.Text, commentReadId, commentWriteId, visibleId, null);
				}

				// The new album id and name are saved only when the response carries a non-empty
				// id. The page is popped whether or not the call succeeded.
				if (create != null && !string.IsNullOrEmpty(create.Data))
				{
					PropertyStorage.LastAlbumId = create.Data;
					PropertyStorage.LastAlbumName = title.Text;
				}

				await NavigationPopAsync();
			});
			
			Button create2;
			var layout2 = new StackLayout();
			layout2.Children.Add(create2 = AppButton.Primary(cts, dat, null, FontAttributes.None, "ButtonPrimary", GetType(), "Sukurti", 1000));
			
			layout.Children.Add(layout2);
			
			// Info panel under the form, with one icon row about locked albums and one about paid
			// albums.
			var text = new StackLayout { Spacing = 15.0 };
			text.Padding = 25.0;
			text.Margin = new Thickness(0, 20, 0, 0);
			text.BackgroundColor = StyleKit.SecondaryBackgroundColor;
			
			text.Children.Add(new Label
			{
				Style = StyleKit.ContentLabelStyle(), 
				Text = Translation.T("Ar žinai, kad:"),
				FontAttributes = FontAttributes.Bold
			});
			
			// Each icon switches to its white variant when dark mode is enabled.
			text.Children.Add(new MediaListItemView(new Label
				    {
					    Style = StyleKit.ContentLabelStyle(),
					    Text = Translation.T("Gali sukurti užrakintą albumą, kurį kiti nariai matys, tik gavę tavo leidimą. Rinkis „Albumo matomumas“ - „Tik su leidimais“.")
				    },
				    PropertyStorage.IsDarkModeEnabled ? "ico_lock_white.png" : "ico_lock.png"));
			
			text.Children.Add(new MediaListItemView(new Label
				    {
					    Style = StyleKit.ContentLabelStyle(),
					    Text = Translation.T("Gali sukurti mokamą albumą ir už jo peržiūrą gauti kreditų į savo sąskaitą! Rinkis „Albumo matomumas“ - „Tik už kreditus“.")
				    },
				    PropertyStorage.IsDarkModeEnabled ? "ico_moneta_white.png" : "ico_moneta.png"));

			layout.Children.Add(text);

			ScrollView create3;
			var scrollview = create3 = new ScrollView {Content = layout};
			
			BackgroundColor = StyleKit.ContentBackgroundColor;
			
			View create4 = new NotifyLayoutView(this, create3, null, null, type);

			// When debug logging is enabled, the notify view is wrapped in a debug log view.
			if (Settings.IsDebugLogEnabled)
			{
				Content = new DebugLogLayoutView(create4, GetType());
			}
			else
			{
				Content = create4;
			}
		}
	}
}
