/*
 * Lists profile watchers with the member list base page, caching responses under the StatsWatcher
 * key for the short validity period. Each response decides whether the user is forbidden, which
 * applies unless they are VIP or younger than 18, and may carry a total watcher count in its
 * Parent field. While forbidden, the header becomes a VIP offer that can mention that count, the
 * empty view is blank and taps open the VIP purchase page; otherwise the base behaviour applies.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Common.Pages.Members;
using Common.Pages.Payments;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.Stats
{
    public class WatchersPage : Members.BasePage
    {
        public const string RouterRequestPath = "watchers/index2";

        /// <summary>
        /// Updated on each loaded response and read through Forbidden; false before the first one.
        /// </summary>
        private bool _forbidden;

        /// <summary>
        /// Watcher count parsed from the response; null until a response carries a parsable number.
        /// </summary>
        private int? _total;

        /// <summary>
        /// Builds the same request as the parameterless constructor; nav is not read.
        /// </summary>
        public WatchersPage(RouterNavigation nav = null) : base(new RouteRequest(RouterRequestPath, null, new RouteRequestCache(RouterRequestCacheKey.StatsWatcher, RouteRequestCache.ShortCacheValidity, null), null, false))
        {

            Title = T("Peržiūros");
        }

        public WatchersPage() : base(new RouteRequest(RouterRequestPath, null, new RouteRequestCache(RouterRequestCacheKey.StatsWatcher, RouteRequestCache.ShortCacheValidity, null), null, false))
        {

            Title = T("Peržiūros");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Reports.Page(GetType(), TitleReports = "Anketos statistika - peržiūros");
        }

        /// <summary>
        /// Returns early on a null container or user, keeping the previous flag and total and
        /// skipping the base call and badge reload.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<MemberListPaginator> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

            Reports.Assert(data.User != null, typeof(WatchersPage), nameof(ContentCallback), "data.User == null");

            if (data.User == null)
            {
                return;
            }

            // Non-VIP aged 30 gives forbidden; VIP at any age, or anyone under 18, does not.
            _forbidden = !(data.User.IsVip || data.User.Age < 18);

            // A Parent of "12" stores 12; empty or non-numeric text leaves the previous total in
            // place rather than clearing it.
            if (!string.IsNullOrEmpty(data.Parent) && int.TryParse(data.Parent, out var total))
            {
                _total = total;
            }

            await base.ContentCallback(data, type);

            ReloadNavigationBadges(0);
        }

        protected override View HeaderTemplate()
        {
            if (!Forbidden())
            {
                return base.HeaderTemplate();
            }

            // The second line appears only for a positive total: 12 fills {0} with 12, while null
            // or 0 passes null and shows no count.
            var view = new NoticeLayoutView(T("Norėtum matyti išsamią savo anketos, nuotraukų, srauto balsavimų ir peržiūrų statistiką?"), _total.HasValue && _total.Value > 0 ? string.Format(T("Tavo anketą peržiūrėjo {0} klubo nariai."), _total.GetValueOrDefault()) : null, null, null, AppButton.Primary( T("Tapk VIP nariu!"), async (sender, e) =>
            {

                await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false, null));
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Tapk VIP nariu!"), true);

            return view;
        }

        /// <summary>
        /// Forbidden users are sent to the VIP page instead of the tapped member.
        /// </summary>
        protected override async Task ItemTappedCallback(MemberListItem data, IGenericPaginator<MemberListItem> list)
        {
            if (Forbidden())
            {
                await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false, null));

                return;
            }

            await base.ItemTappedCallback(data, list);
        }

        protected override bool Forbidden()
        {
            return _forbidden;
        }

        /// <summary>
        /// Blank when forbidden so only the VIP notice shows; otherwise the dark-mode choice picks
        /// the icon without the "_white" suffix.
        /// </summary>
        protected override View EmptyView()
        {
            if (Forbidden())
            {
                return new StackLayout();
            }

            return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png", T("Peržiūrų nėra."), null, null, null, null, null);
        }
    }
}
