/*
 * Shows a single-choice setting for whether received gifts appear on the profile, and saves the
 * choice. ContentCallback receives the loaded container and stops on null data or a failed user
 * check. It then passes the ListPropertyItem to _Content, or shows the no-results page when there
 * is none. _Content builds a prompt, a picker preset to the current selection and a save button
 * inside a notify layout. Saving checks connectivity, shows the preloader and sends the picked
 * value through UserSettingsModel.Gifts.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.UserSettings
{
    class GiftsPage : GenericJsonContentPage<GenericContainer<ListPropertyItem>>
    {
        public const string RouterRequestPath = "usersettings/gifts";

		/// <summary>
		/// Router entry point. A plain new GiftsPage() binds to the parameterless constructor
		/// below, because C# prefers an overload that needs no default arguments.
		/// </summary>
		public GiftsPage(RouterNavigation nav = null) : base(new RouteRequest(nav))
        {
            _Constructor();
        }

        public GiftsPage() : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        protected override async Task ContentCallback(GenericContainer<ListPropertyItem> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

			// A failed user check leaves the page as it is, without the no-results page.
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

        private void _Constructor()
		{
			// The assignment both stores the report title in TitleReports and passes it to
			// Reports.Page. The reported name stays untranslated, while Title goes through T.
			Helpers.Reports.Page(GetType(), TitleReports = "Gautų dovanų rodymas anketoje");

			Title = T("Gautų dovanų rodymas anketoje");
		}

        private void _Content(ListPropertyItem data, ContentCallbackType type)
		{
            if (data == null)
            {
                return;
            }

            var container = new StackLayout() { Spacing = 12d, Padding = new Thickness(12d, 12d) };

            container.Children.Add(new Label() { Text = T("Pasirink, ar nori gautas dovanas rodyti savo anketoje."), Style = StyleKit.ContentLabelStyle(), Margin = new Thickness(4d) });
            // The picker is kept in a local so the save handler can read its selection with
            // PickerSelected when the button is pressed.
            var picker = container.Picker(string.Empty, data.ToList(), data.ListSelected());

            container.Children.Add(AppButton.Primary(T("Išsaugoti"), async (sender, args) =>
            {
                // Checked before the preloader, so without a connection the form stays in place
                // and only an alert is shown.
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert(); return;
                }

                // The preloader replaces the content before the request. A null result rebuilds
                // the page from the current data; otherwise Notify and Update(false) restore
                // it.
                PreloaderPage();

                var result = await UserSettingsModel.Gifts(data.PickerSelected(picker));

                if (result == null)
                {
                    _Content(data, type);
                    return;
                }

                await Notify(result, Title);

                await Update(false);

            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Išsaugoti"));

            var scrollView = new ScrollView();

            scrollView.Content = new StackLayout { Spacing = 5d, Children = { container } };

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var notifyLayout = new NotifyLayoutView(this, scrollView, type: type, position: NotifyLayoutPosition.Bottom);

            // With debug logging on, the notify layout is wrapped in a debug log view instead of
            // being set directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyLayout, GetType());
                return;
            }

            Content = notifyLayout;
		}
    }
}
