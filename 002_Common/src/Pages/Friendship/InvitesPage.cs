/*
 * Shows incoming friendship invitations as a member list whose rows accept or ignore an invite,
 * with a toolbar entry to the Friendship filter page. Both row actions check connectivity, show
 * the preloader and call the account service. On a non-null result they drop the affected cache
 * entries before reloading the list. A "fromfilter" key in the Friendship filter switches both the
 * header and the empty notice to filter-aware versions.
 */
using Common.Models;
using Common.Models.DataTemplates;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Pages.Members;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Common.DataModels.MemberListItem;

namespace Common.Pages.Friendship
{
    internal class InvitesPage : BasePage
    {
        public const string RouterRequestPath = "friendship/invites";

        /// <summary>
        /// Unlike the other friendship lists, neither constructor hands the base a
        /// RouteRequestCache, and both pass false as its second argument.
        /// </summary>
        public InvitesPage(RouterNavigation nav = null) : base(new RouteRequest(nav), false)
        {
            this._Constructor();
        }
        public InvitesPage() : base(new RouteRequest(RouterRequestPath), false)
        {
            this._Constructor();
        }

        protected override string FilterPrefix() => "Friendship";

        protected override async Task DropCache(long? id = null)
        {
            // With the database cache off there is nothing to drop, so the method returns at once.
            if (Settings.IsDbCacheEnabled == false)
            {
                return;
            }

            // When an id is given, that member's cached profile goes too; for example, accepting
            // member 42 drops MemberProfile for 42 before the shared lists.
            if (id != null)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, id);
            }

            // The friend, invite and all member list keys are dropped together, so none of them
            // keeps the invite's old state.
            await CacheDbModel.Instance.DropAsync(new[]
            {
                RouterRequestCacheKey.FriendshipFriend,
                RouterRequestCacheKey.FriendshipInvite,
                RouterRequestCacheKey.MemberAll,
                RouterRequestCacheKey.MemberNewest,
                RouterRequestCacheKey.MemberBirthday,
                RouterRequestCacheKey.MemberOnline,
                RouterRequestCacheKey.MemberPopular,
            }.ToList());
        }

        protected override View Prepend()
        {
            // An empty list gets an empty header, and EmptyView then supplies its own button
            // instead.
            if (List == null || List.Count == 0)
            {
                return new StackLayout();
            }

            var filter = Router.Filter(this.FilterPrefix());
            // The fromfilter key marks a list loaded through the filter, and in that case the
            // header offers a button that clears the filter.
            if (filter.ContainsKey("fromfilter"))
            {
                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Models.StyleKit.ContentBackgroundColor,
                    Padding = 10,
                    Children = {
                        AppButton.Primary(Translation.T("Išjungti filtrą"), async (sender, args) =>
                        {
                            // Without a connection the filter is left as it is and only the alert
                            // shows.
                            if (Helpers.Connectivity.IsConnected == false)
                            {
                                await this.DisplayNoInternetAlert();
                                return;
                            }

                            // The filter is reset before Update, so the reload no longer sees the
                            // fromfilter key and Prepend falls back to the base header.
                            Router.ResetFilter(this.FilterPrefix());

                            await Update(true, true);
                        }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Išjungti filtrą")
                    }
                };
            }

            return base.Prepend();
        }

        protected override View EmptyView()
        {
            var filter = Router.Filter(this.FilterPrefix());
            // This is the same fromfilter check as in Prepend: a filtered empty result offers to
            // change the filter, while an unfiltered one only says that there are no invites.
            if (filter.ContainsKey("fromfilter"))
            {
                return NoticeImageView(
                    image: PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
                    text: Translation.T("Nėra klubo narių atitinkančių pasirinktus kriterijus."),
                    append: this.AppendButtons()
                );
            }

            return NoticeImageView(
                image: PropertyStorage.IsDarkModeEnabled ? "ico_unknown_large.png" : "ico_unknown_large_white.png",
                text: Translation.T("Kvietimų draugauti kol kas nėra, tačiau tavęs laukia daugybė draugiškų klubo narių, su kuriais galėtum susipažinti!")
            );
        }

        private View AppendButtons() => new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = 5,
            Children =
            {
                AppButton.Primary(Translation.T("Keisti filtrą"), async (sender, args) =>
                {
                    await Navigation.PushAsync(new FilterPage());
                }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Keisti filtrą")
            }
        };

        private void _Constructor()
        {
            Helpers.Reports.Page(this.GetType(), TitleReports = "Mano pažintys - Kvietimai");
            Title = Translation.T("Kvietimai");

            // The filter page opens from here; the list's own filter buttons show only once a
            // filter is set.
            ToolbarItems.Add(new ToolbarItem(Translation.T("Filtras"), PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", async () =>
            {
                Helpers.Reports.Click(GetType(), "Filtras");
                await Navigation.PushAsync(new FilterPage());
            }));
        }

        protected override DataTemplate DataTemplate(CollectionView view)
        {
            // The three callbacks are, in order, the row's action sheet, accepting the invite and
            // ignoring it.
            return new DataTemplate(() => new MemberListItemInviteDataTemplateViewModel(GetType(), App.ScreenSize, this.ScreenCellSize(), async (obj) =>
            {
                await this.ActionSheetAlert(obj);
            }, async (obj) =>
            {
                if (Helpers.Connectivity.IsConnected == false)
                {
                    await this.DisplayNoInternetAlert();
                    return;
                }

                // The preloader is shown before the call. If the result is null, the list is shown
                // again without dropping the cache.
                this.PreloaderPage();

                var res = await AccountModel.AgreeInvite(obj.Id);
                if (res == null)
                {
                    await Update(false, true);
                    return;
                }

                // On success the member's profile and the shared lists are dropped before Update,
                // so the reload cannot serve the handled invite from the cache.
                await DropCache(obj.Id);
                await Update(false, true);
            }, async (obj) =>
            {
                // Ignoring follows the same steps as accepting, calling IgnoreInvite in place of
                // AgreeInvite.
                if (Helpers.Connectivity.IsConnected == false)
                {
                    await this.DisplayNoInternetAlert();
                    return;
                }

                this.PreloaderPage();

                var res = await AccountModel.IgnoreInvite(obj.Id);
                if (res == null)
                {
                    await Update(false, true);
                    return;
                }

                await DropCache(obj.Id);
                await Update(false, true);
            }));
        }
    }
}
