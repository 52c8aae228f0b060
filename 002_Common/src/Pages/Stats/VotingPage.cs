/*
 * Lists voting statistics for the user's profile using the member list base page, with responses
 * cached under the StatsVoting key for the short validity period. Access is decided per response:
 * the user counts as forbidden unless they are VIP or younger than 18. While forbidden, the header
 * becomes a VIP offer, the empty view is blank and every tap opens the VIP purchase page.
 * Otherwise a tapped title routes by the item's SubType to a gallery item, web item, album, own
 * gallery, profile or photo page, after clearing the cache when the item is new.
 */
using System;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Common.Pages.Gallery;
using Common.Pages.Members;
using Common.Pages.Newsfeed;
using Common.Pages.PhotoCompetition;
using Common.Pages.Payments;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.Stats
{
    public class VotingPage : Members.BasePage
    {
        public const string RouterRequestPath = "voting/index2";

        /// <summary>
        /// Set from each loaded response and read through Forbidden; false until the first response
        /// arrives.
        /// </summary>
        private bool _forbidden;

        public VotingPage() : base(new RouteRequest(RouterRequestPath, null, new RouteRequestCache(RouterRequestCacheKey.StatsVoting, RouteRequestCache.ShortCacheValidity, null), null, false))
        {

            Title = T("Balsavimai");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Reports.Page(GetType(), TitleReports = "Anketos statistika - balsavimai");
        }

        /// <summary>
        /// A null container or null user returns early, leaving _forbidden at its previous value
        /// and skipping the base call and badge reload.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<MemberListPaginator> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

            Reports.Assert(data.User != null, typeof(VotingPage), nameof(ContentCallback), "data.User == null");

            if (data.User == null)
            {
                return;
            }

            // For a non-VIP user aged 25, (false || false) negated gives forbidden; a non-VIP aged
            // 16 gives true, so not forbidden. The flag is set before the base call so anything it
            // triggers sees the new value.
            _forbidden = !(data.User.IsVip || data.User.Age < 18);

            await base.ContentCallback(data, type);

            ReloadNavigationBadges(0);
        }

        /// <summary>
        /// Not forbidden keeps the base header; forbidden replaces it with a notice whose button
        /// pushes the VIP page.
        /// </summary>
        protected override View HeaderTemplate()
        {
            if (!Forbidden())
            {
                return base.HeaderTemplate();
            }

            var view = new NoticeLayoutView(T("Norėtum matyti išsamią savo anketos, nuotraukų, srauto balsavimų ir peržiūrų statistiką?"), null, null, null, AppButton.Primary(T("Tapk VIP nariu!"), async (sender, e) =>
            {

                await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false, null));
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Tapk VIP nariu!"), true);

            return view;
        }

        /// <summary>
        /// Forbidden users go to the VIP page before the null check, so a null item still opens it.
        /// </summary>
        protected override async Task ItemTitleTappedCallback(MemberListItem data)
        {
            if (Forbidden())
            {
                await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false, null));
                return;
            }

            if (data == null)
            {
                return;
            }

            // A new item marks this page type for reload and clears the cached list, so the next
            // load fetches fresh data.
            if (data.IsNew)
            {
                PropertyStorage.SetShouldReloadPage(typeof(VotingPage));

                await DropCache();
            }

            // Cases 1, 2, 5 and 8 need SubId and do nothing without it; 6 and 7 do not use it. Any
            // other SubType leaves the user on this page.
            switch(data.SubType)
            {
                case 1:
                    if (!data.SubId.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new Gallery.ItemPage(data.SubId.Value, Title, data));
                    break;
                case 2:
                    if (!data.SubId.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new ItemWebPage(data.SubId.Value, Title, data));
                    break;
                case 5:
                    if (!data.SubId.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new AlbumPage(new AlbumListItem
                    {
                        Id = data.SubId.Value,
                    }));
                    break;
                case 6:
                    await Navigation.PushAsync(new Gallery.MyPage());
                    break;
                case 7:
                    await Navigation.PushAsync(new Members.ProfilePage(data));
                    break;
                case 8:
                    if (!data.SubId.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new PhotoPage(T("Fotokonkursai"), "RedirectPhoto", data.SubId.Value));
                    break;
            }
        }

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
        /// When forbidden an empty layout is returned, so the header's VIP notice is the only
        /// message shown.
        /// </summary>
        protected override View EmptyView()
        {
            if (Forbidden())
            {
                return new StackLayout();
            }

            // With dark mode the icon without the "_white" suffix is used, otherwise the white
            // variant.
            return NoticeImageView(PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png", T("Balsavimų nėra."), null, null, null, null, null);
        }

        /// <summary>
        /// The id argument is ignored; the whole StatsVoting cache entry is dropped, and nothing
        /// happens when the database cache is disabled.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled)
            {
                return;
            }

            await Models.Db.CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.StatsVoting);
        }
    }
}
