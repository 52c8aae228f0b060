/*
 * Builds a form for editing the member's about text and the kinds of acquaintance they want, from
 * JSON content loaded by the generic base page, and saves it through AccountModel. ContentCallback
 * checks the loaded container and either renders the form with _Content or shows the no-results
 * page. _Interested seeds the shared _selected list from the data and keeps the switches in step
 * with it, and the save button reads that list together with the editor text. A successful save
 * marks MainPage for reload, drops the cached profile, notifies and pops the page, and
 * OnDisappearing then asks the previous MainPage to update.
 */
using System;
using Common.DataModels;
using Xamarin.Forms;
using Common.Models;
using Common.Models.Views;
using Common.Models.Service;
using Common.Models.Route;
using System.Threading.Tasks;
using Common.Models.Locale;
using System.Collections.Generic;
using System.Linq;
using Common.Models.Db;
using Common.Extensions;
using Common.Helpers;

namespace Common.Pages.Account
{
	internal class AboutPage: GenericJsonContentPage<GenericContainer<MemberAboutItem>>
	{
		public const string RouterRequestPath = "account/interested";

		/// <summary>
		/// Caps the editor input and is checked again on save with ValidateMaxLength.
		/// </summary>
		private const int TextMaxLength = 500;

		private const int KeyInterestedAny = 18;
		private const int KeyInterestedNone = 19;

		List<int> _selected;

		public AboutPage(RouterNavigation nav = null) : base(new RouteRequest(RouterRequestPath))
		{
			_Constructor();
		}

		public AboutPage() : base(new RouteRequest(RouterRequestPath))
		{
			_Constructor();
		}

		protected async override Task DropCache(long? id = null)
		{
			// With the database cache off there is nothing to drop; the id argument is ignored
			// either way, and only the AccountProfile key is removed.
			if(!Settings.IsDbCacheEnabled)
			{
				return;
			}

			await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
		}

		protected async override Task ContentCallback(GenericContainer<MemberAboutItem> data, ContentCallbackType type = ContentCallbackType.Default)
		{
			if (data == null)
			{
				return;
			}

			// Stops rendering when the base check on the returned user fails.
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

		private void _Content(MemberAboutItem data, ContentCallbackType type)
		{
			if (data == null)
			{
				return;
			}

			var layout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(20, 10),
				Spacing = 20,
			};

			var editorAbout = AppForm.Editor(layout, title: Translation.T("Užpildyk šį laukelį ir pasidalink savo lūkesčiais. Gali nurodyti, kokios asmeninės ar charakterio savybės, pomėgiai ar vertybės tau svarbios."), value: data.About);
			// MaxLength limits typing, but the save handler still re-validates the text before
			// sending.
			editorAbout.MaxLength = TextMaxLength;

			AppForm.Label(layout, text: Translation.T("Pasirink, kokios pažintys tave domina. Pagal tai galėsi matyti narius su tokiais pat tikslais narius sąrašuose."));

			// _Interested must run before the save button can be pressed, because it is what
			// assigns _selected.
			layout.Children.Add(_Interested(new StackLayout(), data.InterestedIn));

			layout.Children.Add(AppButton.Primary(
				Translation.T("Išsaugoti"),
				new EventHandler(async (sender, args) =>
				{
					// Save runs its checks in order (connectivity, text length, at least one
					// selection) and stops at the first failure, after showing a message.
					if (!Connectivity.IsConnected)
					{
						await DisplayNoInternetAlert();
						return;
					}

					if (!AppForm.ValidateMaxLength(editorAbout.Text, TextMaxLength, async () => await Notify(string.Format(Translation.T("Laukelio maksimalus ilgis turi būti '{0}'."), TextMaxLength), Title)))
					{
						return;
					}

					if (!AppForm.Validate(_selected.Any(), async () => await Notify(Translation.T("Klaida! Pažymėk, kokios pažintys domina."), Title)))
					{
						return;
					}

					// Key 23 is appended after the non-empty check, so it never counts toward that
					// check but is always sent.
					if(!_selected.Contains(23))
					{
						_selected.Add(23);
					}

					var result = await AccountModel.UpdateAbout(editorAbout.Text, _selected.ToArray());

					// A null result means nothing was saved, so the page stays open and the cache
					// is kept.
					if (result == null)
					{
						return;
					}

					// Marks MainPage for reload so it refreshes its data when shown again.
					PropertyStorage.SetShouldReloadPage(typeof(MainPage), nameof(_Content));

					await DropCache();

					await Notify(result, Title); // notify before popping page
					await NavigationPopAsync();
				}),
				null,
				FontAttributes.None,
				"ButtonPrimary",
				GetType(),
				"Išsaugoti"
			));

			var scroll = new ScrollView()
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = layout,
			};

			BackgroundColor = StyleKit.ContentBackgroundColor;
			var content = new NotifyLayoutView(this, scroll, position: NotifyLayoutPosition.Bottom, key: null, type: type);

			// In debug log mode the same content is wrapped in a logging view.
			if (Settings.IsDebugLogEnabled)
			{
				Content = new DebugLogLayoutView(content, GetType());
			}
			else
			{
				Content = content;
			}
		}

		private void _Constructor()
		{
			Reports.Page(GetType(), TitleReports = "Atnaujinti noriu susipažinti duomenų redagavimas");

			Title = Translation.T("Su kuo noriu susipažinti");
		}

		private StackLayout _Interested(StackLayout layout, ListPropertyItem list)
		{
			// Replaces _selected on each render with the keys the server marked as selected.
			_selected = list.ListKeySelected();
			Dictionary<int, Switch> elements = new();

			foreach (var key in list.Values.Keys)
			{
				var value = list.Values[key];
				var desc = list.Descriptions[key];

				var swtch = AppForm.Switcher(layout, title: Translation.T(value), isToggled: _selected.Contains(key), handler: new EventHandler<ToggledEventArgs>(async (sender, args) =>
				{
					// Turning a switch on clears the list first, so only one key stays selected;
					// e.g. with {5} selected, turning on 7 gives {7}.
					if (args.Value)
					{
						_selected.Clear(); // fix, from Any to None for example, Any should be deselected when another select was made
						if (!_selected.Contains(key))
						{
							_selected.Add(key);
						}
					}
					else
					{
						if (_selected.Contains(key))
						{
							_selected.Remove(key);
						}
					}

					// Syncs every switch to the list, setting IsToggled only where it differs so
					// switches already matching are left alone.
					foreach (var item in elements)
					{
						bool isVisible = _selected.Contains(item.Key);
						if (item.Value.IsToggled != isVisible)
						{
							item.Value.IsToggled = isVisible;
						}
					}
				}), description: Translation.T(desc) + ".");

				elements.Add(key, swtch);
			}

			return layout;
		}

		// go back to main page and update it
		protected override void OnDisappearing()
		{
			// Runs on every disappearance, not only after a save, and awaits Update on the
			// previous MainPage when one is found.
			Navigation.GetPreviousPage<MainPage>(new Action<MainPage>(async page =>
			{
				await page.Update();
			}));

			base.OnDisappearing();
		}
	}
}
