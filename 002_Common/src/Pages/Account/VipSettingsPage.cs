using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.Account
{
    /// <summary>
    /// VIP settings. The server supplies one switch per setting, shown by group; each switch saves
    /// at once through its Action. The message filter switch also opens the form that chooses who
    /// may write to the user, saved with its own button.
    /// </summary>
    public class VipSettingsPage : GenericJsonContentPage<GenericContainer<List<VipSettingsItem>>>
    {
        /// <summary>
        /// Filter form keys; they are the property names of VipFilterFormItem.
        /// </summary>
        const string KeyParamSex = "Sex";
        const string KeyParamAgeFrom = "AgeFrom";
        const string KeyParamAgeTo = "AgeTo";
        const string KeyParamPhotoWithFace = "PhotoWithFace";
        const string KeyParamNoShortTermRelationship = "NoShortTermRelationship";
        const string KeyParamNoMarriage = "NoMarriage";

        public const string RouterRequestPath = "account/vipsettings";

        private StackLayout _filterLayout;

        public VipSettingsPage(RouterNavigation nav = null) : base(new RouteRequest(nav))
        {
            _Constructor();
        }

        /// <summary>
        /// Used when the page is pushed directly. It loads the settings route.
        /// </summary>
        public VipSettingsPage() : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        protected override async Task ContentCallback(GenericContainer<List<VipSettingsItem>> data, ContentCallbackType type = ContentCallbackType.Default)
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

        private void _Constructor()
        {
            Helpers.Reports.Page(GetType(), TitleReports = "VIP nustatymai");

            Title = T("VIP nustatymai");
        }

        private void _Content(List<VipSettingsItem> data, ContentCallbackType type)
        {
            var container = new StackLayout() { Spacing = 5d, Padding = new Thickness(15d, 5d) };

            // Groups are shown in this order; an item whose Group is missing here never appears,
            // and a group without items is left out.
            var groups = new Dictionary<VipSettingsGroupType, string>
            {
                { VipSettingsGroupType.ProfileInList, T("Anketa narių sąrašuose") },
                { VipSettingsGroupType.ProfileStats, T("Anketos statistika") },
                { VipSettingsGroupType.Messages, T("Žinutės") },
            };

            _filterLayout = null;

            foreach (var group in groups)
            {
                var items = data.Where(sub => sub.Group == group.Key).ToList();
                if (!items.Any())
                {
                    continue;
                }

                AppForm.TitleLabel(container, group.Value, new Thickness(0d, 10d), true);

                // Each group keeps the server's item order.
                foreach (var item in items)
                {
                    _Element(container, item);
                }
            }

            var scrollView = new ScrollView();

            scrollView.Content = new StackLayout { Spacing = 5d, Children = { container } };

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var notifyLayout = new NotifyLayoutView(this, scrollView, type: type, position: NotifyLayoutPosition.Bottom);

            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyLayout, GetType());
                return;
            }

            Content = notifyLayout;
        }

        private void _Element(StackLayout container, VipSettingsItem item)
        {
            container.Switcher(item.Text, item.Enabled, async (sender, args) =>
            {
                await _Toggle(item, args.Value);
            });

            if (item.Type != VipSettingsType.Filter)
            {
                return;
            }

            // The filter form sits right under its switch and is shown only while the filter is
            // on.
            _filterLayout = new StackLayout { Spacing = 5d, IsVisible = item.Enabled };
            container.Children.Add(_filterLayout);

            if (item.Enabled)
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () => await _LoadFilterForm());
            }
        }

        /// <summary>
        /// Turning the filter on only opens its form, which saves it; turning it off saves at once.
        /// Every other setting is saved through its Action with the new value.
        /// </summary>
        private async Task _Toggle(VipSettingsItem item, bool value)
        {
            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();
                return;
            }

            item.Enabled = value;

            GenericContainer<string> result;

            if (item.Type == VipSettingsType.Filter)
            {
                if (_filterLayout != null)
                {
                    _filterLayout.IsVisible = value;
                }

                if (value)
                {
                    await _LoadFilterForm();
                    return;
                }

                result = await AccountModel.SetVipFilter(false, new RouteParams());
                await _DropCache();
            }
            else
            {
                result = await AccountModel.SetVipSetting(item.Action, value);
            }

            await Notify(result, Title);

            // The menu footer shows some of these settings, so it is loaded again.
            await _DropNavigationCache();
        }

        private async Task _LoadFilterForm()
        {
            if (_filterLayout == null)
            {
                return;
            }

            _filterLayout.Children.Clear();
            _filterLayout.Children.Add(new PreloaderLayoutView());

            var form = await AccountModel.VipFilterForm();

            _filterLayout.Children.Clear();

            if (form?.Data == null)
            {
                return;
            }

            _FilterForm(_filterLayout, form.Data);
        }

        /// <summary>
        /// The parameters start from the loaded form, so saving without touching a control sends
        /// the current values.
        /// </summary>
        private void _FilterForm(StackLayout layout, VipFilterFormItem data)
        {
            var filterParams = new RouteParams()
                .Set(KeyParamSex, data.Sex ?? 0, true)
                .Set(KeyParamPhotoWithFace, data.PhotoWithFace, true)
                .Set(KeyParamNoShortTermRelationship, data.NoShortTermRelationship, true)
                .Set(KeyParamNoMarriage, data.NoMarriage, true);

            // Sex 0 means both, so each switch starts on for 0 and for its own value.
            var female = layout.Switcher(T("Moterys"), data.Sex == 1 || (data.Sex ?? 0) == 0);
            var male = layout.Switcher(T("Vyrai"), data.Sex == 2 || (data.Sex ?? 0) == 0);

            female.Toggled += (sender, args) => filterParams.Set(KeyParamSex, _Sex(male.IsToggled, female.IsToggled), true);
            male.Toggled += (sender, args) => filterParams.Set(KeyParamSex, _Sex(male.IsToggled, female.IsToggled), true);

            if (data.AgeFrom != null && data.AgeTo != null)
            {
                filterParams.Set(KeyParamAgeFrom, data.AgeFrom.Selected?.FirstOrDefault(), true);
                filterParams.Set(KeyParamAgeTo, data.AgeTo.Selected?.FirstOrDefault(), true);

                var ages = new StackLayout { Orientation = StackOrientation.Horizontal };
                var ageFrom = ages.Picker(T("Amžius nuo"), data.AgeFrom.ToList(), data.AgeFrom.ListSelected());
                var ageTo = ages.Picker(T("Amžius iki"), data.AgeTo.ToList(), data.AgeTo.ListSelected());

                ageFrom.SelectedIndexChanged += (sender, args) => filterParams.Set(KeyParamAgeFrom, data.AgeFrom.PickerSelected(ageFrom), true);
                ageTo.SelectedIndexChanged += (sender, args) => filterParams.Set(KeyParamAgeTo, data.AgeTo.PickerSelected(ageTo), true);

                layout.Children.Add(ages);
            }

            layout.Switcher(T("Tik su nuotrauka"), data.PhotoWithFace, (sender, args) => filterParams.Set(KeyParamPhotoWithFace, args.Value, true));

            // The marriage and short-term options are offered to women only, as the requests page
            // tells them.
            if (PropertyStorage.Sex == 1)
            {
                layout.Switcher(T("Tik nevedę"), data.NoMarriage, (sender, args) => filterParams.Set(KeyParamNoMarriage, args.Value, true));
                layout.Switcher(T("Tik tie, kurių nedomina trumpalaikiai santykiai"), data.NoShortTermRelationship, (sender, args) => filterParams.Set(KeyParamNoShortTermRelationship, args.Value, true));
            }

            layout.Children.Add(AppButton.Primary(T("Išsaugoti"), async (sender, args) =>
            {
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return;
                }

                var result = await AccountModel.SetVipFilter(true, filterParams);
                await Notify(result, Title);
                await _DropCache();
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Išsaugoti"));
        }

        /// <summary>
        /// Both switches on, or both off, map to 0 (both genders).
        /// </summary>
        private static int _Sex(bool isMaleToggled, bool isFemaleToggled)
        {
            if (!isMaleToggled && isFemaleToggled)
            {
                return 1;
            }

            if (isMaleToggled && !isFemaleToggled)
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// The filter decides which new senders reach the user, so the request list is loaded again.
        /// </summary>
        private static async Task _DropCache()
        {
            PropertyStorage.SetShouldReloadPage(typeof(Messages.RequestsPage));

            if (Settings.IsDbCacheEnabled)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageAll);
            }
        }

        private static async Task _DropNavigationCache()
        {
            if (Settings.IsDbCacheEnabled)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
            }

            PropertyStorage.SetShouldReloadPage(typeof(MenuPage));
        }
    }
}
