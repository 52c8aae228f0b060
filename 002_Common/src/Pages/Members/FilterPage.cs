/*
 * Builds the member search filter form inside a scroll view from a MemberFilterItem. Each property
 * group becomes a collapsible rounded card with a header, a count badge and a column of switches,
 * alongside cards for a name entry and a tag autocomplete. Every edit writes straight into
 * FilterParams under that group's request key, and PropertyStorage also keeps the tag text. For
 * adult users, groups that already have a selection list are rendered at once and the rest wait
 * behind a button that builds them on tap; otherwise the form is empty. When the filter closes,
 * the member listing pages are flagged for reload and their cached responses are dropped, so they
 * refetch with the new parameters.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Common.Models.Views.Popup;
using Common.Pages.Payments;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Frame = Xamarin.Forms.Frame;

namespace Common.Pages.Members
{
    /// <summary>
    /// Member-specific filter page that supplies the form, the state prefix, the item wrapper and
    /// the close behaviour to GenericBaseFilterPage.
    /// </summary>
    internal class FilterPage : GenericBaseFilterPage<MemberFilterItem>
    {
        /// <summary>
        /// Request parameter keys written into FilterParams. Each switch group reaches its key
        /// through _propertiesMap, while the name and tag blocks use theirs directly.
        /// </summary>
        private const string KeyParamTagSearch = "pomegis2";
        private const string KeyParamName = "vardas";
        private const string KeyParamInterested = "domina";
        private const string KeyParamRelationship = "seima";
        private const string KeyParamKids = "vaikai";
        private const string KeyParamHeight = "ugis";
        private const string KeyParamBody = "sudejimas";
        private const string KeyParamEyes = "akys";
        private const string KeyParamHairs = "plaukai";
        private const string KeyParamEducation = "issilavinimas";
        private const string KeyParamSmoking = "rukymas";
        private const string KeyParamDrinking = "alkoholi";
        private const string KeyParamZodiac = "zodiakas";

        /// <summary>
        /// Group keys as they appear in data.Properties. They are used to look up both the request
        /// key and the block title; Name and TagSearch have titles only, because they get their own
        /// blocks.
        /// </summary>
        private const string KeyGroupInterested = "Interested";
        private const string KeyGroupRelationship = "Relationship";
        private const string KeyGroupKids = "Kids";
        private const string KeyGroupHeight = "Height";
        private const string KeyGroupBody = "Body";
        private const string KeyGroupEyes = "Eyes";
        private const string KeyGroupHairs = "Hairs";
        private const string KeyGroupEducation = "Education";
        private const string KeyGroupSmoking = "Smoking";
        private const string KeyGroupDrinking = "Drinking";
        private const string KeyGroupZodiac = "Zodiac";
        private const string KeyGroupName = "Name";
        private const string KeyGroupTagSearch = "TagSearch";

        /// <summary>
        /// Kept untranslated here, because it is translated when the button is built and is also
        /// passed as the report text.
        /// </summary>
        private const string moreCriteria = "Daugiau kriterijų";

        /// <summary>
        /// Group key to request key. RenderPropertyBlock indexes this map directly, so every group
        /// rendered as a switch card needs an entry here.
        /// </summary>
        private readonly Dictionary<string, string> _propertiesMap = new Dictionary<string, string>
        {
            {KeyGroupInterested, KeyParamInterested},
            {KeyGroupRelationship, KeyParamRelationship},
            {KeyGroupKids, KeyParamKids},
            {KeyGroupHeight, KeyParamHeight},
            {KeyGroupBody, KeyParamBody},
            {KeyGroupEyes, KeyParamEyes},
            {KeyGroupHairs, KeyParamHairs},
            {KeyGroupEducation, KeyParamEducation},
            {KeyGroupSmoking, KeyParamSmoking},
            {KeyGroupDrinking, KeyParamDrinking},
            {KeyGroupZodiac, KeyParamZodiac},
        };

        /// <summary>
        /// Block titles, translated once when the page instance is created. The map also decides
        /// which groups from data.Properties get rendered at all, since _Properties filters on
        /// ContainsKey here.
        /// </summary>
        private readonly Dictionary<string, string> _propertiesTitleMap = new Dictionary<string, string>
        {
            {KeyGroupName, Translation.T("Vardas")},
            {KeyGroupInterested, Translation.T("Domina")},
            {KeyGroupZodiac, Translation.T("Zodiakas")},
            {KeyGroupRelationship, Translation.T("Šeimyninė padėtis")},
            {KeyGroupKids, Translation.T("Vaikai")},
            {KeyGroupHeight, Translation.T("Ūgis")},
            {KeyGroupBody, Translation.T("Sudėjimas")},
            {KeyGroupEyes, Translation.T("Akys")},
            {KeyGroupHairs, Translation.T("Plaukai")},
            {KeyGroupEducation, Translation.T("Išsilavinimas")},
            {KeyGroupSmoking, Translation.T("Rūkymas")},
            {KeyGroupDrinking, Translation.T("Alkoholis")},
            {KeyGroupTagSearch, Translation.T("Pomėgiai")},
        };

        /// <summary>
        /// Lets a subclass supply its own route. Every constructor reports the page view under the
        /// same report title.
        /// </summary>
        protected FilterPage(RouteRequest req) : base(req)
        {
            Reports.Page(GetType(), TitleReports = "Nariai - filtras");
        }

        public FilterPage() : base(new RouteRequest("members/filter"))
        {
            Reports.Page(GetType(), TitleReports = "Nariai - filtras");
        }

        /// <summary>
        /// The page argument is not used; the route is the same fixed one.
        /// </summary>
        public FilterPage(TabbedPage page) : base(new RouteRequest("members/filter"))
        {
            Reports.Page(GetType(), TitleReports = "Nariai - filtras");
        }

        public FilterPage(Page page) : base(new RouteRequest("members/filter"))
        {
            Reports.Page(GetType(), TitleReports = "Nariai - filtras");
        }

        /**
         * Return the filter prefix (page state class prefix)
         * To allow specific page state persistence
         */
        protected override string FilterPrefix()
        {
            // Prefix that keeps this page's saved filter state apart from the state of other
            // filter pages.
            return "Member";
        }

        /// <summary>
        /// Members need no preparation of the filter item, so this override is empty.
        /// </summary>
        protected override void PrepareFilter(MemberFilterItem data)
        {
        }

        protected override async Task CloseCallback()
        {
            // Flag each member listing page so that it reloads the next time it is shown.
            PropertyStorage.SetShouldReloadPage(typeof(AllPage));
            PropertyStorage.SetShouldReloadPage(typeof(OnlinePage));
            PropertyStorage.SetShouldReloadPage(typeof(PopularPage));
            PropertyStorage.SetShouldReloadPage(typeof(NewestPage));
            PropertyStorage.SetShouldReloadPage(typeof(UnseenPage));
            PropertyStorage.SetShouldReloadPage(typeof(AroundPage));
            PropertyStorage.SetShouldReloadPage(typeof(BirthdayPage));

            // Drop the cached listing responses, so a reload goes to the router again instead of
            // returning results built from the old filter. UnseenPage is flagged above but has no
            // cache key in this list.
            await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
            {
                RouterRequestCacheKey.MemberAll,
                RouterRequestCacheKey.MemberOnline,
                RouterRequestCacheKey.MemberPopular,
                RouterRequestCacheKey.MemberNewest,
                RouterRequestCacheKey.MemberAround,
                RouterRequestCacheKey.MemberBirthday,
            });
        }

        protected override FilterItem FilterItem(MemberFilterItem data)
        {
            return new FilterItem(data);
        }

        protected override StackLayout Form(ScrollView parent, MemberFilterItem data)
        {
            // A null item yields an empty form instead of a failure.
            if (data is null)
            {
                return new StackLayout();
            }

            // Seeds the tag parameter from the stored item, so an untouched tag search is still
            // sent with the request. The display name TagName is what goes to PropertyStorage
            // here, whereas the autocomplete callbacks store the tapped or typed text.
            if (!string.IsNullOrEmpty(data.TagSearch))
            {
                FilterParams.Set(KeyParamTagSearch, data.TagSearch);
                PropertyStorage.TagSearch = data.TagName;
            }

            return _Properties(parent, data);
        }

        /// <summary>
        /// Wraps a view in a rounded, bordered card whose header toggles the content's visibility.
        /// expanded sets the initial state, callback receives the new visibility after each header
        /// tap, and spacing separates header from content. When enabled is false the content still
        /// renders, but tapping it opens the VIP popup.
        /// </summary>
        private PancakeView RenderBlock(string title, View view, StackLayout badge, bool expanded,
            Action<bool> callback = null, int spacing = 0, bool enabled = true)
        {
            if (view is null) throw new ArgumentNullException(nameof(view));

            var content = new StackLayout
            {
                IsVisible = expanded,
                Children =
                {
                    view,
                }
            };

            if (!enabled)
            {
                // The recognizer sits on the content stack, so a tap on the disabled controls
                // inside it lands here instead.
                content.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = SingleRunCommand.Create(() =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            // The popup's action closes the popup first and then pushes the VIP
                            // purchase page, both marshalled to the main thread.
                            await Navigation.OpenPopup(new NotVipPopup(Navigation,
                                () =>
                                {
                                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                                    {
                                        await Navigation.ClosePopupAsync();
                                        await Navigation.PushAsync(Payments.BasePage.CreateVipPage());
                                    });
                                },
                                Translation.T("\"Detalia paieška\" gali naudotis tik VIP nariai.")));
                        });
                    })
                });
            }

            // The header receives the same content instance it sits above, so its tap can flip
            // that content's IsVisible directly.
            var container = new StackLayout
            {
                Padding = 0,
                Margin = 0,
                Spacing = spacing,
                Children =
                {
                    _Header(title, expanded, badge, content, callback),
                    content,
                }
            };

            var block = new PancakeView
            {
                CornerRadius = 10,
                Padding = 10,
                Margin = new Thickness(0, 0, 0, 10),
                BackgroundColor = PropertyStorage.IsDarkModeEnabled
                    ? ColorPalette.Grey800.Background
                    : ColorPalette.Grey100.Background,
                Border = new Border
                {
                    // Bug: Only IOS can have Thickness lesser than ~ 2.55. Linux + Android have a bad value
                    Thickness = Device.RuntimePlatform == Device.iOS ? 1 : 2,
                    Color = Color.LightGray,
                },
                Content = container,
            };

            return block;
        }

        /// <summary>
        /// Name entry card: each text change overwrites the name parameter with the entry's current
        /// text. It starts expanded only when a name is already set, and for non-VIP users the
        /// entry is disabled.
        /// </summary>
        private PancakeView RenderNameBlock(MemberFilterItem data)
        {
            var name = data.Name;
            var label = Translation.T("Vardas");
            Action<Entry> changedCallback = entry => FilterParams.Set(KeyParamName, entry.Text);
            var back = PropertyStorage.IsDarkModeEnabled
                ? Common.Models.ColorPalette.Grey600.Background
                : ColorPalette.White.Background;

            var entryView = new EntryView(name, label, changedCallback, backgroundColor: back)
            {
                IsEnabled = PropertyStorage.IsVip,
                Margin = new Thickness(0, 5, 0, 0),
                Padding = 0,
            };

            // The header callback ignores the new state, so for VIP users both expanding and
            // collapsing focus the entry.
            return RenderBlock(_propertiesTitleMap[KeyGroupName], entryView, new StackLayout(),
                !string.IsNullOrEmpty(data.Name), active =>
                {
                    if (PropertyStorage.IsVip)
                    {
                        entryView.Focus();
                    }
                }, spacing: 10, enabled: PropertyStorage.IsVip);
        }

        /// <summary>
        /// Returns an outer StackLayout instead of the card itself, so the text-changed handler has
        /// a stable element to scroll to.
        /// </summary>
        private StackLayout RenderTagBlock(ScrollView scrollView, MemberFilterItem data)
        {
            var layout = new StackLayout();

            var tagView = new TagsAutocompleteView(data.TagSearch,
                tapped =>
                {
                    // A tapped suggestion's Name becomes both the request parameter and the stored
                    // tag search.
                    FilterParams.Set(KeyParamTagSearch, tapped.Name);
                    PropertyStorage.TagSearch = tapped.Name;
                },
                async (textChanged) =>
                {
                    // Clearing the text writes an empty parameter and removes the stored tag, so
                    // the previous tag is not kept.
                    if (string.IsNullOrEmpty(textChanged))
                    {
                        FilterParams.Set(KeyParamTagSearch, "");
                        PropertyStorage.RemoveTagSearch();
                    }
                    else
                    {
                        FilterParams.Set(KeyParamTagSearch, textChanged);
                        PropertyStorage.TagSearch = textChanged;
                    }

                    // After each change it waits 1500 ms and then scrolls the outer layout to the
                    // top of the scroll view. Any exception from the delay or the scroll is
                    // swallowed, so it does not escape the async handler.
                    try
                    {
                        await Task.Delay(1500);
                        await scrollView.ScrollToAsync(layout, ScrollToPosition.Start, true);
                    }
                    catch
                    {
                    }
                })
            {
                IsEnabled = PropertyStorage.IsVip,
            };

            layout.Children.Add(RenderBlock(_propertiesTitleMap[KeyGroupTagSearch],
                tagView,
                new StackLayout(),
                !string.IsNullOrEmpty(data.TagSearch) || !string.IsNullOrEmpty(data.TagName), (active) =>
                {
                    if (PropertyStorage.IsVip)
                    {
                        tagView.Focus();
                    }
                }, spacing: 10, enabled: PropertyStorage.IsVip));

            return layout;
        }

        /// <summary>
        /// One card per property group, with one switch per value. Existing selections are copied
        /// into FilterParams before the switches are built, so they are sent even if the user never
        /// touches them.
        /// </summary>
        private PancakeView RenderPropertyBlock(KeyValuePair<string, ListPropertyItem> sub1)
        {
            var key = _propertiesMap[sub1.Key];
            var badge = new StackLayout();
            var content = new StackLayout
            {
                Padding = 0,
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 0,
            };
            // VIP users get every group enabled; other users only get the Interested group, and
            // only when PropertyStorage.Sex is 1.
            var enabled = PropertyStorage.IsVip || (PropertyStorage.Sex == 1 && sub1.Key == KeyGroupInterested);

            if (sub1.Value.Selected != null)
            {
                foreach (var number in sub1.Value.Selected)
                {
                    FilterParams.Set(key, number, false);
                }
            }

            // total is captured by every switch handler below, so all toggles share one counter.
            // Example: with two values preselected the badge reads 2; toggling a third on makes it
            // 3, and toggling one off returns it to 2.
            int total = 0;
            foreach (var prop in sub1.Value.Values.ToList())
            {
                // Values is iterated over a ToList copy, and each switch starts on only if its key
                // is in Selected.
                var isActive = sub1.Value.Selected != null && sub1.Value.Selected.Contains(prop.Key);

                if (isActive)
                {
                    total++;
                }

                _ = AppForm.Switcher(content, prop.Value, isActive, (eventSender, eventArgs) =>
                {
                    if (!(eventSender is Switch v))
                    {
                        return;
                    }

                    if (v.IsToggled)
                    {
                        // On toggle the value is added to or removed from the group's request
                        // parameter before the badge is redrawn.
                        FilterParams.Set(key, prop.Key, false);
                        _UpdateBadge(badge, ++total);
                    }
                    else
                    {
                        FilterParams.Remove(key, prop.Key);
                        _UpdateBadge(badge, --total);
                    }
                }, isEnabled: enabled);
            }

            _UpdateBadge(badge, total);

            // The card starts expanded when at least one value is selected.
            return RenderBlock(_propertiesTitleMap[sub1.Key],
                content,
                badge,
                total > 0, enabled: enabled);
        }

        /// <summary>
        /// Rebuilds the badge from scratch: it clears any old pill and adds a new one only when
        /// total is positive, so zero leaves the badge empty.
        /// </summary>
        private void _UpdateBadge(StackLayout badge, int total)
        {
            if (badge.Children.Any())
            {
                badge.Children.Clear();
            }

            if (total > 0)
            {
                var children = badge.Children;

                var totalBadge = new PancakeView
                {
                    CornerRadius = 10,
                    Padding = new Thickness(10, 2),
                    BackgroundColor = ColorPalette.White.Background,
                    Border = new Border
                    {
                        // Bug: Only IOS can have Thickness lesser than ~ 2.55. Linux + Android have a bad value
                        Thickness = Device.RuntimePlatform == Device.iOS ? 1 : 2,
                        Color = StyleKit.DangerBackgroundColor,
                    },
                    Content = new Label
                    {
                        Style = StyleKit.ContentLabelStyleH6(),
                        TextColor = StyleKit.DangerBackgroundColor,
                        Text = $"{Translation.T("Pasirinkau")} {total}",
                    },
                };

                children.Add(totalBadge);
            }
        }

        /// <summary>
        /// Header row in four columns: the arrow icon, the bold title, a star-width spacer that
        /// pushes the badge to the right edge, and the badge.
        /// </summary>
        private Grid _Header(string title, bool expanded, StackLayout badge, StackLayout content,
            Action<bool> callback = null, int size = 20)
        {
            var header = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star), }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto, },
                    new ColumnDefinition { Width = GridLength.Auto, },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), },
                    new ColumnDefinition { Width = GridLength.Auto, },
                },

                Padding = 0,
                Margin = 0,
            };

            var image = new AppImage
            {
                WidthRequest = size,
                HeightRequest = size,
                Source = _Icon(expanded),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Transparent,
            };

            header.Children.Add(image, 0, 0);
            header.Children.Add(new Label
            {
                Margin = new Thickness(0, 0, size, 0),
                VerticalTextAlignment = TextAlignment.Center,
                Style = StyleKit.ContentLabelStyle(),
                FontAttributes = FontAttributes.Bold,
                Text = title,
            }, 1, 0);
            header.Children.Add(badge, 3, 0);

            header.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Flips content visibility first, then picks the icon from the new state
                        // and passes that same state to the callback.
                        image.Source = _Icon(content.IsVisible = !content.IsVisible);
                        callback?.Invoke(content.IsVisible);
                    });
                })
            });

            return header;
        }

        /// <summary>
        /// Assembles the whole form. Non-adult users, or data without properties, get an empty
        /// layout.
        /// </summary>
        private StackLayout _Properties(ScrollView scrollView, MemberFilterItem data)
        {
            if (data is null) return new StackLayout();

            if (data.Properties is null || !data.Properties.Any()) return new StackLayout();

            var layout = new StackLayout { Padding = 0, Margin = 0 };
            if (PropertyStorage.Adult)
            {
                // Adult users

                // #1 First default name and tags
                if (!string.IsNullOrEmpty(data.Name)) FilterParams.Set(KeyParamName, data.Name);
                // A preset name gets its card here; without one, the name card only appears behind
                // the more-criteria button.
                if (!string.IsNullOrEmpty(data.Name)) layout.Children.Add(RenderNameBlock(data));

                // #2 Then VIP groups
                foreach (var sub1 in data.Properties.Where(x =>
                    _propertiesTitleMap.ContainsKey(x.Key) && x.Value.Selected != null))
                {
                    // The split is on whether Selected is null, not on whether it is empty. A
                    // group with an empty Selected list still shows up front, and each listed
                    // group appears in exactly one of the two places.
                    layout.Children.Add(RenderPropertyBlock(sub1));
                }

                // #3 Predefined tags
                if (!string.IsNullOrEmpty(data.TagSearch) || !string.IsNullOrEmpty(data.TagName))
                {
                    // A tag card appears here only when a tag is preset.
                    layout.Children.Add(RenderTagBlock(scrollView, data));
                }

                // #4 Tik ilgalaikius santykius
                if (PropertyStorage.Sex == 1 && data.Properties.ContainsKey(KeyGroupInterested) &&
                    data.Properties[KeyGroupInterested] != null)
                {
                    var interestedProperty = data.Properties[KeyGroupInterested];
                    if (interestedProperty == null ||
                        interestedProperty.Selected == null ||
                        !interestedProperty.Selected.Any())
                    {
                        if (interestedProperty.Values != null && interestedProperty.Values.Any())
                        {
                            // FirstOrDefault returns a default pair when no key matches, so a null
                            // Value means the value is absent and nothing is rendered.
                            var prop = interestedProperty.Values.FirstOrDefault(x => x.Key == 15);
                            if (prop.Value != null)
                            {
                                // In this branch Selected is null or empty, so the switch always
                                // starts off.
                                var isActive = interestedProperty.Selected != null &&
                                               interestedProperty.Selected.Contains(prop.Key);

                                var container = new StackLayout
                                {
                                    Margin = new Thickness(0, 0, 0, 20)
                                };

                                AppForm.Switcher(container,
                                    Translation.T("Ieškantys ilgalaikių santykių"), isActive,
                                    (eventSender, eventArgs) =>
                                    {
                                        if (!(eventSender is Switch v))
                                        {
                                            return;
                                        }

                                        // The shortcut writes and removes the same request key as
                                        // the Interested group card. It does not update that
                                        // card's switches or badge.
                                        if (!_propertiesMap.TryGetValue(KeyGroupInterested, out var key))
                                        {
                                            return;
                                        }

                                        if (v.IsToggled)
                                        {
                                            FilterParams.Set(key, prop.Key, false);
                                        }
                                        else
                                        {
                                            FilterParams.Remove(key, prop.Key);
                                        }
                                    });

                                layout.Children.Add(container);
                            }
                        }
                    }
                }

                // #5 The Daugiau kriterijų button
                layout.Children.Add(AppButton.Simple(Translation.T(moreCriteria), (sender, args) =>
                    {
                        if (sender is Button b)
                        {
                            b.IsVisible = false;

                            var moreLayout = new StackLayout
                            {
                                Margin = new Thickness(0, 10, 0, 0)
                            };

                            // The name card is added only when no name was preset, since a preset
                            // one is already shown above.
                            if (string.IsNullOrEmpty(data.Name))
                            {
                                moreLayout.Children.Add(RenderNameBlock(data));
                            }

                            // Add other VIP filters
                            foreach (var sub in data.Properties.Where(sub =>
                                _propertiesTitleMap.ContainsKey(sub.Key) && sub.Value.Selected == null))
                            {
                                moreLayout.Children.Add(RenderPropertyBlock(sub));
                            }

                            // A tag card is always added here, even when one was already rendered
                            // in step #3.
                            moreLayout.Children.Add(RenderTagBlock(scrollView, data));

                            layout.Children.Add(moreLayout);

                            // Re-lays out the scroll view so it accounts for the new content
                            // height.
                            scrollView?.ForceLayout();
                        }
                    }, reportsType: GetType(), reportsText: moreCriteria)
                );
            }

            layout.ForceLayout();

            return layout;
        }

        /// <summary>
        /// Down arrow when expanded and right arrow when collapsed, with white variants when dark
        /// mode is on.
        /// </summary>
        private static string _Icon(bool expanded)
        {
            return PropertyStorage.IsDarkModeEnabled
                ? (expanded
                    ? "ico_arrow_down_white.png"
                    : "ico_arrow_right_white.png")
                : (expanded
                    ? "ico_arrow_down.png"
                    : "ico_arrow_right.png");
        }
    }
}
