/*
 * Lets the user choose whether profile details may be included in internet search engines, and
 * saves that choice. ContentCallback drops null data and containers that fail the user check. It
 * then builds the form from the ListPropertyItem, or shows the no-results page when there is none.
 * _Content places a prompt, a picker preset from ListSelected and a save button in a scrolling
 * notify layout. On save, the handler shows the preloader and sends the picked value through
 * UserSettingsModel.SearchEngines.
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
    class SearchEnginesPage : GenericJsonContentPage<GenericContainer<ListPropertyItem>>
    {
        public const string RouterRequestPath = "usersettings/searchengines";

		/// <summary>
		/// nav may be null. A call with no argument at all binds to the parameterless constructor
		/// instead, which uses RouterRequestPath.
		/// </summary>
		public SearchEnginesPage(RouterNavigation nav = null) : base(new RouteRequest(nav))
        {
            _Constructor();
        }

        public SearchEnginesPage() : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        protected override async Task ContentCallback(GenericContainer<ListPropertyItem> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

			// When the user check fails, the method returns without changing the page.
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
			Helpers.Reports.Page(GetType(), TitleReports = "Anketos duomenų rodymas paieškos sistemose");

			Title = T("Anketos duomenų rodymas paieškos sistemose");
		}

        private void _Content(ListPropertyItem data, ContentCallbackType type)
		{
            if (data == null)
            {
                return;
            }

            var container = new StackLayout() { Spacing = 12d, Padding = new Thickness(12d, 12d) };

            container.Children.Add(new Label() { Text = T("Pasirink, ar nori savo anketos duomenis (vardą, pseudonimą, amžių, miestą ir kt.) įtraukti į internetines paieškos sistemas."), Style = StyleKit.ContentLabelStyle(), Margin = new Thickness(4d) });
            // The options and the initial selection both come from the same item, and
            // PickerSelected on that item maps the picker back to the value to send.
            var picker = container.Picker(string.Empty, data.ToList(), data.ListSelected());

            container.Children.Add(AppButton.Primary(T("Išsaugoti"), async (sender, args) =>
            {
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert(); return;
                }

                // The preloader covers the page during the request. A null result skips Notify and
                // Update(false) and puts the previous content back.
                var previousContent = Content;

                PreloaderPage();

                // The value is read from the picker when the button is tapped, so it reflects the
                // user's latest choice.
                var result = await UserSettingsModel.SearchEngines(data.PickerSelected(picker));

                if (result == null)
                {
                    Content = previousContent;
                    return;
                }

                await Notify(result, Title);

                await Update(false);

            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Išsaugoti"));

            var scrollView = new ScrollView();

            scrollView.Content = new StackLayout { Spacing = 5d, Children = { container } };

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var notifyLayout = new NotifyLayoutView(this, scrollView, type: type, position: NotifyLayoutPosition.Bottom);

            // In debug mode the notify layout is shown inside a debug log view instead of being
            // set directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyLayout, GetType());
                return;
            }

            Content = notifyLayout;
		}
    }
}
