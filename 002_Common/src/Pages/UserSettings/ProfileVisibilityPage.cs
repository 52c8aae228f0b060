/*
 * Shows a single-choice setting for who may see the profile, and saves the choice. ContentCallback
 * passes the loaded ListPropertyItem to _Content after the null and user checks, or shows the
 * no-results page when there is no data. _Content lays out a prompt, a picker set to the current
 * selection and a save button inside a notify layout. The save handler sends the picked value
 * through UserSettingsModel.ProfileVisibility.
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
    class ProfileVisibilityPage : GenericJsonContentPage<GenericContainer<ListPropertyItem>>
    {
        public const string RouterRequestPath = "usersettings/profilevisibility";

		/// <summary>
		/// Built from router navigation. new ProfileVisibilityPage() with no argument resolves to
		/// the parameterless constructor, which uses the fixed route path.
		/// </summary>
		public ProfileVisibilityPage(RouterNavigation nav = null) : base(new RouteRequest(nav))
        {
            _Constructor();
        }

        public ProfileVisibilityPage() : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        protected override async Task ContentCallback(GenericContainer<ListPropertyItem> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

			if (!await IsContentCallbackValid(data.User))
            {
                return;
			}

			// Null data in a valid container is shown as no results rather than as an empty form.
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
			// The untranslated title goes to the report and is kept in TitleReports, while Title
			// shows the translated form.
			Helpers.Reports.Page(GetType(), TitleReports = "Anketos rodymas");

			Title = T("Anketos rodymas");
		}

        private void _Content(ListPropertyItem data, ContentCallbackType type)
		{
            if (data == null)
            {
                return;
            }

            var container = new StackLayout() { Spacing = 12d, Padding = new Thickness(12d, 12d) };

            container.Children.Add(new Label() { Text = T("Pasirink, kas galės matyti tavo anketą."), Style = StyleKit.ContentLabelStyle(), Margin = new Thickness(4d) });
            var picker = container.Picker(string.Empty, data.ToList(), data.ListSelected());

            container.Children.Add(AppButton.Primary(T("Išsaugoti"), async (sender, args) =>
            {
                // Tested before the content is saved or replaced, so being offline only shows an
                // alert and leaves the form untouched.
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert(); return;
                }

                // A null result restores the form shown before the preloader. Only a non-null result
                // reaches Notify and the Update(false) reload.
                var previousContent = Content;
                PreloaderPage();

                var result = await UserSettingsModel.ProfileVisibility(data.PickerSelected(picker));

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

            // With debug logging on, the notify layout is wrapped in a debug log view instead of
            // being set as Content directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyLayout, GetType());
                return;
            }

            Content = notifyLayout;
		}
    }
}
