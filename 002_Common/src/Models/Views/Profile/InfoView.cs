/*
 * Assembles a member profile as a vertical stack of sections. Each section is a header
 * (InfoGroupView) followed by InfoPropertiesView rows, with 22-high InfoPropertiesView spacers
 * between sections. The MemberListItem constructor builds a reduced layout in which every
 * attribute shows the same text. The MemberItem constructor builds the epithet, location,
 * attributes, "about" text, interests and tags, and gates many fields on PropertyStorage flags.
 * Update and Update2 only append to Children, so the order of calls sets where the gallery,
 * statistics and gifts sections appear. They also read the padding and gift callbacks stored by
 * the MemberItem constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Pages.Account;
using Xamarin.Forms;

namespace Common.Models.Views.Profile {
    public class InfoView : StackLayout {
        /// <summary>
        /// These three fields are set only by the MemberItem constructor and are read by Update.
        /// After any other constructor they stay null and 0.
        /// </summary>
        private readonly Action<MemberGiftsItem> _giftItemCallback;
        private readonly Action _giftCallback;
        private readonly int _padding;

        public InfoView() {
        }

        /// <summary>
        /// Shows the location followed by all eight "about" labels, each with value as its text
        /// ("..." by default). The rows come out in the same order the full constructor uses.
        /// </summary>
        public InfoView(MemberListItem item, int padding, string value = "...") {
            // The assert reports a null item. The early return then leaves the view with no
            // children.
            Reports.Assert(item != null, typeof(InfoView), nameof(InfoView), "item == null");
            if (item == null) {
                return;
            }

            Margin = new Thickness(0, 0, 0, 10);
            Spacing = 0;

            var location = new InfoGroupView(Translation.T("Vietovė"), PropertyStorage.IsDarkModeEnabled ? "ico_place_white.png" : "ico_place.png", padding) {
                Margin = new Thickness(0, 20, 0, 0),
            };

            Children.Add(location);
            // In this layout the location is a text button whose tap does nothing.
            Children.Add(new InfoPropertiesView(_FormatLocation(item), padding));

            var data = new Dictionary<string, object> {
                {
                    Translation.T("Domina"), value
                }, {
                    Translation.T("Santykiai"), value
                }, {
                    Translation.T("Išvaizda"), value
                }, {
                    Translation.T("Karjera"), value
                }, {
                    Translation.T("Zodiakas"), value
                }, {
                    Translation.T("Gimimo data"), value
                }, {
                    Translation.T("Rūkymas"), value
                }, {
                    Translation.T("Alkoholis"), value
                },
            };
            Children.Add(new InfoPropertiesView(padding));

            Children.Add(new InfoGroupView(
                Translation.T("Apie mane"),
                PropertyStorage.IsDarkModeEnabled ? "ico_info_white.png" : "ico_info.png",
                padding));
            Children.Add(new InfoPropertiesView(data, padding));
        }

        public InfoView(MemberItem item, NavigationUserItem me, Action<MemberTagListItem> tagsCallback, Action<MemberItem> tagsMoreCallback, Action<MemberItem> cityCallback, Action<MemberItem> regionCallback, Action<MemberItem> countryCallback, Action<MemberGiftsItem> giftItemCallback, Action giftCallback, Action<int> epithetGivenCallback, int padding) {
            _giftItemCallback = giftItemCallback;
            _giftCallback = giftCallback;
            _padding = padding;

            Reports.Assert(item != null, typeof(InfoView), nameof(InfoView), "item == null");
            if (item == null) {
                return;
            }

            Margin = new Thickness(0, 0, 0, 10);
            Spacing = 0;

            // True only when me is given and has the same Id as the member being shown, meaning
            // the viewer is looking at their own profile.
            var my = me != null && me.Id == item.Id;
            if (EpithetView.Enabled(item)) {
                Children.Add(new EpithetView(item, epithetGivenCallback));
            }

            var location = new InfoGroupView(Translation.T("Vietovė"), PropertyStorage.IsDarkModeEnabled ? "ico_place_white.png" : "ico_place.png", padding) {
                Margin = new Thickness(0, 20, 0, 0),
            };

            Children.Add(location);
            Children.Add(new InfoPropertiesView(_FormatLocation(item, cityCallback, regionCallback, countryCallback), padding));

            var info = new Dictionary<string, object>();
            // Adds whichever of nickname or real name is not already shown as Name. For example,
            // Nickname "Bob", RealName "Robert" and Name "Robert" add a nickname row "Bob". If
            // Name matches neither, no row is added.
            if (!string.IsNullOrEmpty(item.Nickname) && !string.IsNullOrEmpty(item.RealName) && item.Nickname != item.RealName) {
                if (item.Name == item.RealName) {
                    info.Add(Translation.T("Pseudonimas"), item.Nickname);
                }

                if (item.Name == item.Nickname) {
                    info.Add(Translation.T("Vardas"), item.RealName);
                }
            }

            if (PropertyStorage.Restrictions.IsNotRestricted(RestrictedArea.All)) {
                if (!string.IsNullOrEmpty(item.InterestedIn)) {
                    info.Add(Translation.T("Domina"), item.InterestedIn.ToLower());
                }
            }

            // Relationship, appearance, career, smoking and drinking need
            // PropertyStorage.IsProfileComplete, while zodiac and birthday are shown whenever they
            // are set. The helper formatters return null when no part is set, which skips the row.
            if (PropertyStorage.IsProfileComplete) {
                var relationship = _FormatRelationshipText(item);
                if (relationship != null) {
                    info.Add(Translation.T("Santykiai"), relationship);
                }
            }

            if (PropertyStorage.IsProfileComplete) {
                var body = _FormatBodyText(item);
                if (body != null) {
                    info.Add(Translation.T("Išvaizda"), body);
                }
            }

            if (PropertyStorage.IsProfileComplete) {
                var career = _FormatCareerText(item);
                if (career != null) {
                    info.Add(Translation.T("Karjera"), career);
                }
            }

            if (!string.IsNullOrEmpty(item.Zodiac)) {
                info.Add(Translation.T("Zodiakas"), item.Zodiac);
            }

            if (!string.IsNullOrEmpty(item.Birthday)) {
                info.Add(Translation.T("Gimimo data"), item.Birthday);
            }

            if (PropertyStorage.IsProfileComplete && !string.IsNullOrEmpty(item.Smoking)) {
                info.Add(Translation.T("Rūkymas"), item.Smoking.ToLower());
            }

            if (PropertyStorage.IsProfileComplete && !string.IsNullOrEmpty(item.Drinking)) {
                info.Add(Translation.T("Alkoholis"), item.Drinking.ToLower());
            }

            // The "want to meet" section appears only for non-empty AboutMe. Its text is passed
            // through Media.Message before it is shown.
            if (!string.IsNullOrEmpty(item.AboutMe)) {
                Children.Add(new InfoPropertiesView(padding));
                Children.Add(new InfoGroupView(
                    Translation.T("Noriu susipažinti"),
                    PropertyStorage.IsDarkModeEnabled ? "ico_friend_white.png" : "ico_friend.png",
                    padding));
                Children.Add(new InfoPropertiesView(
                    new Label {
                        Style = StyleKit.ContentLabelStyle(),
                        FontSize = 17,
                        Text = Media.Message(item.AboutMe)
                    }, padding));
            }

            Children.Add(new InfoPropertiesView(padding));

            Children.Add(new InfoGroupView(
                Translation.T("Apie mane"),
                PropertyStorage.IsDarkModeEnabled ? "ico_info_white.png" : "ico_info.png",
                padding));

            // Own profiles and complete-profile viewers get the hobbies dictionary as
            // InfoPropertiesView's `more` argument, which shows it only when no restriction
            // applies. Everyone else sees the basic attributes plus a button that pushes
            // ChooseDetailsPage.
            if (my || PropertyStorage.IsProfileComplete) {
                var info2 = new Dictionary<string, object>();

                if (!string.IsNullOrEmpty(item.Music)) {
                    info2.Add(Translation.T("Muzika"), item.Music);
                }
                if (!string.IsNullOrEmpty(item.BookMovie)) {
                    info2.Add(Translation.T("Knyga, filmas"), item.BookMovie);
                }
                if (!string.IsNullOrEmpty(item.Sport)) {
                    info2.Add(Translation.T("Sporto šaka"), item.Sport);
                }
                if (!string.IsNullOrEmpty(item.Hobby)) {
                    info2.Add(Translation.T("Hobis, pomėgiai"), item.Hobby);
                }
                if (!string.IsNullOrEmpty(item.Character)) {
                    info2.Add(Translation.T("Charakteris"), item.Character);
                }

                Children.Add(new InfoPropertiesView(info, padding, info2));
            } else {
                var button = AppButton.Primary($"{Translation.T("Daugiau apie narį")}", async (sender, args) => {
                    await Navigation.PushAsync(new ChooseDetailsPage());
                });
                button.Padding = new Thickness(20, 0);
                button.HeightRequest = 30;
                Children.Add(new InfoPropertiesView(info, padding));
                Children.Add(new InfoPropertiesView(new StackLayout {
                            HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0, 20, 0, 0),
                            Children = {button}
                        },
                        padding));
            }

            // Tags are appended last, so every section added later by Update or Update2 follows
            // them.
            _InfoPropertiesAppendTags(item, my, tagsCallback, tagsMoreCallback, padding);
        }

        /// <summary>
        /// A gallery with at least 3 photos is inserted with a 20-unit vertical margin. A spacer
        /// goes before the statistics only when no gallery was inserted. The gifts get a spacer if
        /// statistics were appended or no gallery was inserted. For example, with a gallery but no
        /// statistics, the gifts follow the gallery directly. With no gallery, both sections are
        /// preceded by a spacer.
        /// </summary>
        public void Update(MemberItem item, bool my, GalleryPhotoListView list = null) {
            if (item == null) {
                return;
            }

            var lv = list != null && list.Total() >= 3;
            if (lv) {
                list.Margin = new Thickness(0, 20);
                Children.Add(list);
            }

            var appended = _InfoPropertiesAppendStats(item, my, _padding, !lv);
            _InfoPropertiesAppendGifts(item, _giftItemCallback, _giftCallback, _padding, appended || !lv);
        }

        /// <summary>
        /// Adds a "photo galleries" header and the list only when the list has items and either
        /// holds at least 5 photos or the member has locked or pay-required albums. The list gets
        /// no spacer before it.
        /// </summary>
        public void Update2(MemberItem item, GalleryPhotoListView list = null) {
            if (item == null) {
                return;
            }

            if (list != null && list.Any()) {
                if (list.Total() >= 5 || item.HasLockedAlbums || item.HasNeedToPayAlbums) {
                    Children.Add(new InfoGroupView(
                        Translation.T("Fotogalerijos"),
                        PropertyStorage.IsDarkModeEnabled ? "ico_photo_white.png" : "ico_photo.png",
                        _padding) {
                            Margin = new Thickness(0, 25, 0, 3)
                        });
                    Children.Add(list);
                }
            }
        }

        View _FormatLocation(MemberListItem info) {
            return AppButton.Text(info.Location, (sender, args) => { }, null, TextDecorations.None, 17);
        }

        /// <summary>
        /// The layout depends on which ids are set. With none set, it is a plain row of the city
        /// text and the distance. With only a city id, it is a tappable city. With only a country
        /// id, it is a tappable country. In every other case it shows city, region and country,
        /// each tappable and given the ", " argument. When a distance is known it is appended in
        /// parentheses, for example " (5 km)"; otherwise an empty Label fills that slot.
        /// </summary>
        View _FormatLocation(MemberItem info, Action<MemberItem> cityCallback, Action<MemberItem> regionCallback, Action<MemberItem> countryCallback) {
            if (info.LocationCountryId == null && info.LocationRegionId == null && info.LocationCityId == null) {
                return info.DistanceToCurrentUser != null
                    ? new RowView(null, info.LocationCity + $" ({info.DistanceToCurrentUser})")
                    : new RowView(null, info.LocationCity);
            }

            var distanceLabel = new Label();
            if (info.DistanceToCurrentUser != null) {
                distanceLabel = new Label {
                    Text = $" ({info.DistanceToCurrentUser})",
                    FontSize = 17,
                    TextColor = StyleKit.ContentTextColor
                };
            }

            if (info.LocationCountryId == null && info.LocationRegionId == null) {
                var layout = new FlexLayout {Direction = FlexDirection.Column, Wrap = FlexWrap.Wrap};

                layout.Children.Add(AppButton.Text(info.LocationCity, (sender, args) => {
                    cityCallback?.Invoke(info);
                }, null, TextDecorations.None, 17));

                layout.Children.Add(distanceLabel);

                return layout;
            }

            if (info.LocationCityId == null && info.LocationRegionId == null) {
                var layout = new FlexLayout {Direction = FlexDirection.Column, Wrap = FlexWrap.Wrap};

                layout.Children.Add(AppButton.Text(info.LocationCountry, (sender, args) => {
                    countryCallback?.Invoke(info);
                }, null, TextDecorations.None, 17));

                layout.Children.Add(distanceLabel);

                return layout;
            }

            var cityLabel = AppButton.Text(info.LocationCity, (sender, args) => {
                cityCallback?.Invoke(info);
            }, null, TextDecorations.None, 17, ", ");
            var regionLabel = AppButton.Text(info.LocationRegion,
                    (sender, args) => { regionCallback?.Invoke(info); },
                    null, TextDecorations.None, 17, ", ");
            var countryLabel = AppButton.Text(info.LocationCountry,
                (sender, args) => { countryCallback?.Invoke(info); }, null, TextDecorations.None, 17);

            var sel = new FlexLayout {Direction = FlexDirection.Column, Wrap = FlexWrap.Wrap};
            sel.Children.Add(cityLabel);
            sel.Children.Add(regionLabel);
            sel.Children.Add(countryLabel);
            sel.Children.Add(distanceLabel);
            return sel;
        }

        /// <summary>
        /// Returns false and adds nothing when Popularity, Responsibility, Connection, LastAction,
        /// Updated and Registered are all empty; ViewsCountText is not part of that check. The
        /// return value tells Update whether the gifts section needs its own spacer. Empty values
        /// that still reach data are dropped by InfoPropertiesView when it builds rows.
        /// </summary>
        bool _InfoPropertiesAppendStats(MemberItem info, bool my, int padding, bool placeholder) {
            if (string.IsNullOrEmpty(info.Popularity)
                && string.IsNullOrEmpty(info.Responsibility)
                && string.IsNullOrEmpty(info.Connection)
                && string.IsNullOrEmpty(info.LastAction)
                && string.IsNullOrEmpty(info.Updated)
                && string.IsNullOrEmpty(info.Registered)) {
                return false;
            }

            if (placeholder) {
                Children.Add(new InfoPropertiesView(padding));
            }

            var data = new Dictionary<string, object>();
            data.Add(Translation.T("Populiarumas"), info.Popularity);
            // The response figure is shown plainly on one's own profile or to VIP users. Anyone
            // else gets a NotVipLinkViewModel row that shows a lowercased "find out" link and
            // opens the VIP prompt when tapped.
            if (my || PropertyStorage.IsVip) {
                data.Add(Translation.T("Atsakė"), info.Responsibility);
            } else {
                data.Add(Translation.T("Atsakė"), new NotVipLinkViewModel(info.Responsibility, Translation.T("Sužinoti").ToLowerInvariant()));
            }
            data.Add(Translation.T("Anketa žiūrima"), info.ViewsCountText);
            data.Add(Translation.T("Prisijungta"), info.Connection);
            data.Add(Translation.T("Paskutinis veiksmas"), info.LastAction);
            data.Add(Translation.T("Atnaujinta"), info.Updated);
            data.Add(Translation.T("Registruota"), info.Registered);
            Children.Add(new InfoGroupView(
                Translation.T("Anketos statistika"),
                PropertyStorage.IsDarkModeEnabled ? "ico_stats_white.png" : "ico_stats.png",
                padding));
            Children.Add(new InfoPropertiesView(data, padding));
            return true;
        }

        void _InfoPropertiesAppendTags(MemberItem info, bool my, Action<MemberTagListItem> callback, Action<MemberItem> moreCallback, int padding) {
            // Tags appear only under the default locale and only when the member has at least one
            // tag.
            if (!Translation.IsLocaleDefault || !info.Tags.Any()) {
                return;
            }
            Children.Add(new InfoPropertiesView(padding));
            var group = new InfoGroupView(
                Translation.T("Pomėgiai"),
                PropertyStorage.IsDarkModeEnabled ? "ico_vote_white.png" : "ico_vote.png",
                padding);
            // The group's title opens all of the member's tags.
            group.GestureRecognizers.Add(new TapGestureRecognizer { Command = SingleRunCommand.Create(() => moreCallback?.Invoke(info)) });
            Children.Add(group);

            // The tags view is wrapped in two stacks so that 10 units of top padding sit above it
            // inside the bar's content column.
            var stack = new StackLayout();
            stack.Children.Add(_Tags(info, my, callback));
            Children.Add(new InfoPropertiesView(new StackLayout {
                Padding = new Thickness(0, 10, 0, 0), Children = {
                    stack
                }
            }, padding));
        }

        static TagsView _Tags(MemberItem info, bool my, Action<MemberTagListItem> callback) {
            return new TagsView(info, my, callback);
        }

        /// <summary>
        /// Nothing is added when Gifts is null or empty. placeholder decides whether a spacer goes
        /// before the section.
        /// </summary>
        void _InfoPropertiesAppendGifts(MemberItem info, Action<MemberGiftsItem> itemCallback, Action callback, int padding, bool placeholder) {
            if (info.Gifts == null || !info.Gifts.Any()) {
                return;
            }

            if (placeholder) {
                Children.Add(new InfoPropertiesView(padding));
            }

            Children.Add(new InfoGroupView(
                Translation.T("Dovanos"),
                PropertyStorage.IsDarkModeEnabled ? "ico_gift_white.png" : "ico_gift.png",
                padding));
            Children.Add(new InfoPropertiesView(_Gifts(info, itemCallback, callback), padding));
        }

        static ScrollView _Gifts(MemberItem item, Action<MemberGiftsItem> itemCallback, Action callback) {
            // Each gift is shown at 100×100 inside a scrolling MemberGiftsView. itemCallback
            // handles a tapped gift, and callback is passed through as given.
            return new MemberGiftsView(item.Gifts, new Size(100, 100), itemCallback, callback);
        }

        /// <summary>
        /// Joins the lowercased relationship status and kids text with ", ". It returns null rather
        /// than an empty string when both are empty, so the caller can skip the row.
        /// </summary>
        static string _FormatRelationshipText(MemberItem info) {
            var texts = new List<string>();
            if (!string.IsNullOrEmpty(info.Relationship)) {
                texts.Add(info.Relationship.ToLower());
            }
            if (!string.IsNullOrEmpty(info.Kids)) {
                texts.Add(info.Kids.ToLower());
            }
            return texts.Any() ? string.Join(", ", texts) : null;
        }

        /// <summary>
        /// Each part is "&lt;translated label&gt; &lt;value&gt;", lowercased as a whole, label
        /// included; the parts are joined with ", ". For example, height "180" with eyes "Blue"
        /// gives the lowercase labels followed by "180" and "blue". The method returns null when no
        /// part is set.
        /// </summary>
        static string _FormatBodyText(MemberItem info) {
            var texts = new List<string>();
            if (!string.IsNullOrEmpty(info.Height)) {
                texts.Add($"{Translation.T("Ūgis")} {info.Height}".ToLower());
            }
            if (!string.IsNullOrEmpty(info.BodyType)) {
                texts.Add($"{Translation.T("Kūno sudėjimas")} {info.BodyType}".ToLower());
            }
            if (!string.IsNullOrEmpty(info.Eyes)) {
                texts.Add($"{Translation.T("Akys")} {info.Eyes}".ToLower());
            }
            if (!string.IsNullOrEmpty(info.Hair)) {
                texts.Add($"{Translation.T("Plaukai")} {info.Hair}".ToLower());
            }
            return texts.Any() ? string.Join(", ", texts) : null;
        }

        /// <summary>
        /// Built the same way as the appearance text, from education, occupation and income. It
        /// returns null when all three are empty.
        /// </summary>
        static string _FormatCareerText(MemberItem info) {
            var texts = new List<string>();
            if (!string.IsNullOrEmpty(info.Education)) {
                texts.Add($"{Translation.T("Išsilavinimas")} {info.Education}".ToLower());
            }
            if (!string.IsNullOrEmpty(info.Occupation)) {
                texts.Add($"{Translation.T("Užsiėmimas")} {info.Occupation}".ToLower());
            }
            if (!string.IsNullOrEmpty(info.Income)) {
                texts.Add($"{Translation.T("Pajamos")} {info.Income}".ToLower());
            }
            return texts.Any() ? string.Join(", ", texts) : null;
        }
    }
}
