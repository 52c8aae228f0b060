/*
 * Edits the member's hobby tags. The base page loads account/tags through a cache entry under
 * AccountProfileTag, and ContentCallback hands the list to _Content. _Content shows an intro
 * label, an autocomplete box for adding tags and the current tags as wrapping buttons. Adding or
 * deleting a tag swaps in the preloader, calls the account service, drops the tag cache on success
 * and reloads with Update(false). On leaving, a MainPage below this page is asked to Update(true).
 */
using Common.DataModels;
using Common.Extensions;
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

namespace Common.Pages.Account
{
    internal class TagsPage : GenericJsonContentPage<GenericContainer<List<MemberTagListItem>>>
    {
        public TagsPage(MemberItem item)
            : base(new RouteRequest("account/tags",
                cache: new RouteRequestCache(RouterRequestCacheKey.AccountProfileTag)))
        {
            Reports.Page(GetType(), TitleReports = "Profilio žymių redagavimas");
            
            Title = Translation.T("Pomėgiai");
        }

        /// <summary>
        /// Drops the same cache key the route is built with, so the next load cannot come from that
        /// entry; with the database cache off nothing is dropped.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled)
            {
                return;
            }

            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfileTag);
        }

        /// <summary>
        /// A null container or a rejected user ends here without changing the page; missing data
        /// shows the no-results page.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<List<MemberTagListItem>>? data,
            ContentCallbackType type = ContentCallbackType.Default)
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
        
        private void _Content(List<MemberTagListItem>? data, ContentCallbackType type)
        {
            if (data == null)
            {
                return;
            }

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(20, 10),
                Spacing = 20,
                Children =
                {
                    new Label
                    {
                        Style = StyleKit.ContentLabelStyleH3(),
                        Text =
                            "\"Pomėgių\" žymės - tai smagus ir lengvas būdas išsamiau apibūdinti save ir rasti tuos pačius pomėgius turinčius klubo narius.",
                }
                },
            };

            // Tapping a suggestion adds its tag; the box starts empty and its text color follows
            // dark mode.
            layout.Children.Add(new TagsAutocompleteView(string.Empty,
                async (tapped) =>
                {
                    // The connection is checked before the preloader replaces the content, so an
                    // offline tap leaves the form in place.
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }
                    // The preloader replaces the content. On a failed add, Update restores the list
                    // as it was.
                    PreloaderPage();

                    if (await AccountModel.AddTag(tapped.Id) == null)
                    {
                        await Update(false);
                        return;
                    }

                    // The cache entry is dropped before reloading so Update(false) does not read
                    // the list from before the add.
                    await DropCache();

                    await Update(false);
                },
                null,
                Translation.T("Įvesk pomėgį"),
                textColor:
                    PropertyStorage.IsDarkModeEnabled
                        ? ColorPalette.Grey600.Background
                        : ColorPalette.White.Background));

            layout.Children.Add(_Tags(data));

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var view = new NotifyLayoutView(this,
                new ScrollView { Content = layout },
                key: null,
                action: null,
                type,
                NotifyLayoutPosition.Bottom);

            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(view, GetType());
                return;
            }

            Content = view;
        }

        /// <summary>
        /// Returns an empty layout for a null or empty list, so the page then shows only the intro
        /// and the add box; otherwise the tags sit under a bold heading in a row that wraps.
        /// </summary>
        private StackLayout _Tags(List<MemberTagListItem>? data)
        {
            if (data == null)
            {
                return new StackLayout();
            }

            if (!data.Any())
            {
                return new StackLayout();
            }

            var layout = new FlexLayout
            {
                Direction = FlexDirection.Row,
                Wrap = FlexWrap.Wrap,
            };

            foreach (var items in data)
            {
                // Each tag button deletes its tag after a confirmation; a tag without a TagId does
                // nothing when tapped.
                var view = AppButton.Tag(items.Name, items.CategorySlug, false, async (sender, args) =>
                {
                    if (!items.TagId.HasValue)
                    {
                        return;
                    }

                    if (!await DisplayAlert(items.Name, Translation.T("Ar tikrai norite ištrinti?"),
                            Translation.T("Taip"), Translation.T("Ne")))
                    {
                        return;
                    }

                    // The connection is checked only after the user confirms, so an offline user
                    // still sees the confirmation first.
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }

                    // A failed delete also restores the list as it was, as with a failed add.
                    PreloaderPage();

                    if (await AccountModel.DeleteTag(items.TagId.Value) == null)
                    {
                        await Update(false);
                        return;
                    }

                    // As with an add, the tag cache is dropped before the reload.
                    await DropCache();

                    await Update(false);
                }, true, 1000);

                layout.Children.Add(view);
            }

            var tagLabel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.Start,
                        Style = StyleKit.ContentLabelStyle(),
                        Text = Translation.T("Pomėgiai") + ":",
                    },
                },
            };

            tagLabel.Children.Add(layout);

            return tagLabel;
        }

        /// <summary>
        /// Runs whenever the page goes away, so MainPage also reloads after changes made only
        /// through tags, which have no save button.
        /// </summary>
        protected override void OnDisappearing()
        {
            Navigation.GetPreviousPage<MainPage>(p => _ = p.Update(true));

            base.OnDisappearing();
        }
    }
}
