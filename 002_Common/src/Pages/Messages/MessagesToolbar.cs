/*
 * Builds and maintains the filter menu and the selection-mode item for message-list pages. On iOS,
 * Create and Update replace every toolbar item with one search item that opens an action sheet. On
 * other platforms, Create adds the filter entries as secondary toolbar items, and Update only
 * swaps the location entry that Create placed, so Create must run first. Choosing a filter stores
 * a new RouteParams under the "Message" key through Router.SetFilter, calls the owner's callback
 * and refreshes the page. FilterStatus reads those same params back. The selection-mode item
 * exists only on the non-iOS path, and the Enable, Disable and Update methods below adjust it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Pages.Messages
{
    public class MessagesToolbar
    {
        /// <summary>
        /// Page types that get the plain delete label from Selector instead of the delete-and-hide
        /// label. The list is static, so every instance shares it, and it starts empty.
        /// </summary>
        public static readonly List<System.Type> PagesDeleteOnlyEnabled = new List<System.Type>();

        /// <summary>
        /// Page types for which Selector returns null, so no selection-mode entry appears. This
        /// list is checked first, so it wins when a type is in both lists.
        /// </summary>
        public static readonly List<System.Type> PagesDeleteHideDisabled = new List<System.Type>
            {typeof(RequestsPage)};

        /// <summary>
        /// Labels are resolved once, when the instance is built. The iOS action sheet matches the
        /// chosen string against these same fields, so each label must differ from the others for
        /// its branch to be reached.
        /// </summary>
        private readonly string _filterArchiveActionSheetItem = T("Archyvas");
        private readonly System.Action _filterChangedCallback;

        /// <summary>
        /// The label is chosen from Translation.IsLocaleDefault at construction time and does not
        /// change if the locale changes later.
        /// </summary>
        private readonly string _filterFriendsActionSheetItem = Translation.IsLocaleDefault
            ? T("Mano pažintys")
            : T("Mėgstamiausi");

        private readonly string _filterLocationActionSheetItem = T("Miestas, amžius");
        /// <summary>
        /// Not readonly: on iOS, _CreateActionSheetItems overwrites it with the user's country or
        /// city name, and the sheet shows that name as the entry.
        /// </summary>
        private string _filterMyLocationActionSheetItem = T("Mano vietovė");

        private readonly string _filterOnlineActionSheetItem = T("Prisijungę");
        private readonly string _filterSeriousRelantionshipActionSheetItem = T("Ilgalaikiai santykiai");

        private readonly string _filterUnansweredActionSheetItem = T("Neatsakytos");
        private readonly BaseContentPage _page;
        private readonly string _toolbarItemDeleteHideSelect = T("Trinti, slėpti");

        private readonly string
            _toolbarItemDeleteSelect = T("Trinti");

        /// <summary>
        /// Item references are kept so _UpdateToolbarItems can find and replace the location item.
        /// Only the non-iOS path assigns them, so on iOS they stay null.
        /// </summary>
        private ToolbarItem _filterArchiveToolbarItem;
        private ToolbarItem _filterFriendsToolbarItem;
        private ToolbarItem _filterLocationToolbarItem;

        private ToolbarItem _filterMyLocationToolbarItem;
        private ToolbarItem _filterOnlineToolbarItem;

        private ToolbarItem _filterSeriousRelantionshipToolbarItem;
        private ToolbarItem _filterUnansweredToolbarItem;
        /// <summary>
        /// Assigned only by the selection-mode overload of _CreateToolbarItems. While it is null,
        /// the enable, disable and update methods below do nothing.
        /// </summary>
        private ToolbarItem _switchSelectModeToolbarItem;

        /// <summary>
        /// Only stores its arguments; no item is built until Create. The callback may be null,
        /// because every call site invokes it with ?.
        /// </summary>
        public MessagesToolbar(BaseContentPage page, System.Action filterChangedCallback)
        {
            _page = page;
            _filterChangedCallback = filterChangedCallback;
        }

        /// <summary>Returns null if the page is in <see cref="PagesDeleteHideDisabled"/>,
        /// the delete text if it is in <see cref="PagesDeleteOnlyEnabled"/>, otherwise the delete and hide text.
        /// </summary>
        public string Selector
        {
            // Example: for a RequestsPage this returns null; for a type in neither list it returns
            // the delete-and-hide label.
            get
            {
                if (PagesDeleteHideDisabled.Contains(_page.GetType()))
                {
                    return null;
                }

                return !PagesDeleteOnlyEnabled.Contains(_page.GetType())
                    ? _toolbarItemDeleteHideSelect
                    : _toolbarItemDeleteSelect;
            }
        }

        /// <summary>
        /// Maps the stored "Message" params to one status by a fixed priority: the first true flag
        /// among rimti, prisijunge, neatsakytos and draugai wins, then any age or location value,
        /// then archyvas, otherwise Off. Example: draugai=true together with archyvas=true gives
        /// Friends. A filter set by the my-location item also sets vietove, so it reads back as
        /// AgeLocation.
        /// </summary>
        public MessageFilterStatus FilterStatus
        {
            get
            {
                var filterParams = Router.Filter("Message");
                int amzius, amzius2;
                // A default of 0 means unset; only positive values count in the check below.
                amzius = filterParams.Get("amzius", 0);
                amzius2 = filterParams.Get("amzius2", 0);
                string vietove;
                vietove = filterParams.Get("vietove", default(string));
                var rimti = filterParams.Get("rimti", false);
                var prisijunge = filterParams.Get("prisijunge", false);
                var neatsakytos = filterParams.Get("neatsakytos", false);
                var draugai = filterParams.Get("draugai", false);
                var archyvas = filterParams.Get("archyvas", false);

                if (rimti)
                {
                    return MessageFilterStatus.Online;
                }

                if (prisijunge)
                {
                    return MessageFilterStatus.Online;
                }

                if (neatsakytos)
                {
                    return MessageFilterStatus.Unanswered;
                }

                if (draugai)
                {
                    return MessageFilterStatus.Friends;
                }

                if (!string.IsNullOrEmpty(vietove) || amzius > 0 || amzius2 > 0)
                {
                    return MessageFilterStatus.AgeLocation;
                }

                if (archyvas)
                {
                    return MessageFilterStatus.Archive;
                }

                return MessageFilterStatus.Off;
            }
        }

        /// <summary>Sets the dynamic toolbar
        /// </summary>
        /// <param name="changeSelectionMode">Switches the selection mode; null for no selection mode item.</param>
        public void Create(System.Action changeSelectionMode = null)
        {
            // On iOS no user is known yet, so the action sheet leaves out the my-location entry
            // until Update supplies one.
            if ("iOS" == Device.RuntimePlatform)
            {
                _CreateActionSheetItems(null, changeSelectionMode);
                return;
            }

            // A non-null callback also adds the selection-mode item after the filters.
            if (changeSelectionMode != null)
            {
                _CreateToolbarItems(changeSelectionMode);
                return;
            }

            _CreateToolbarItems();
        }

        /// <summary>Update toolbar user info parameters.
        /// </summary>
        /// <param name="user">Actual user info</param>
        /// <param name="changeSelectionMode">Switches the selection mode; null for no selection mode item.</param>
        public void Update(NavigationUserItem user, System.Action changeSelectionMode = null)
        {
            // On iOS the whole action sheet is rebuilt with the user. Elsewhere only the existing
            // location item is replaced.
            if ("iOS" == Device.RuntimePlatform)
            {
                _CreateActionSheetItems(user, changeSelectionMode);
                return;
            }

            _UpdateToolbarItems(user);
        }

        /// <summary>
        /// Replaces the disabled placeholder location item with an enabled item titled with the
        /// user's city or country. It leaves the toolbar untouched when the user has no location,
        /// when Create has not run, or when the item is no longer on the page.
        /// </summary>
        private void _UpdateToolbarItems(NavigationUserItem user)
        {
            string filterV;
            string s;
            if (user.Location == null)
            {
                return;
            }

            // Foreigners filter by country as "3.<CountryId>", others by city as "1.<CityId>.50";
            // for example, CityId 12 gives "1.12.50".
            if (user.IsForeigner)
            {
                s = user.Location.Country;
                filterV = $"3.{user.Location.CountryId}";
            }
            else
            {
                s = user.Location.City;
                filterV = $"1.{user.Location.CityId}.50";
            }

            if (_filterMyLocationToolbarItem == null)
            {
                return;
            }

            // The index is saved before removal so the new item returns to the same slot and the
            // menu order stays fixed.
            int index;
            index = _page.ToolbarItems.IndexOf(_filterMyLocationToolbarItem);
            if (index == -1)
            {
                return;
            }

            _page.ToolbarItems.Remove(_filterMyLocationToolbarItem);

            // The lambda captures s and filterV. vietovep receives the URL-safe Base64 form of the
            // name, and it is skipped when the name is null.
            _filterMyLocationToolbarItem = _CreateToolbarItem(s,
                f =>
                {
                    f.Set("vietove", filterV);
                    if (s != null)
                    {
                        f.Set("vietovep", s.ToBase64UrlString());
                    }

                    return MessageFilterStatus.MyLocation;
                });

            _page.ToolbarItems.Insert(index, _filterMyLocationToolbarItem);
        }

        /// <summary>
        /// A fresh RouteParams is built each time, so the previous filter is dropped and only the
        /// keys the callback sets survive. The callback's return value is ignored. The filter is
        /// stored before the owner is notified and before the page refreshes. Only BasePage and
        /// QuickiePage get refreshed; a null callback does nothing at all.
        /// </summary>
        private async Task _UpdateFilter(System.Func<RouteParams, MessageFilterStatus> filterCallback)
        {
            if (filterCallback == null)
            {
                return;
            }

            var f = new RouteParams();
            filterCallback(f);
            Router.SetFilter("Message", f);
            _filterChangedCallback?.Invoke();
            if (_page is BasePage basePage)
            {
                await basePage.Update(true, true);
            }
            else if (_page is QuickiePage quickiePage)
            {
                await quickiePage.Update(true);
            }
        }

        /// <summary>
        /// Overload for items with a plain action: the location placeholder and the item that opens
        /// FilterPage.
        /// </summary>
        private ToolbarItem _CreateToolbarItem(string title, System.Action tappedCallback, bool isEnabled = true)
        {
            var toolbarItem =
                new ToolbarItem(title, null, tappedCallback)
                {
                    Order =
                        ToolbarItemOrder.Secondary
                }
                    ;
            toolbarItem.IsEnabled = isEnabled;
            return toolbarItem;
        }

        /// <summary>
        /// The tap handler only queues _UpdateFilter on the main thread and returns at once. It
        /// does not wait for the filter update or the refresh.
        /// </summary>
        private ToolbarItem _CreateToolbarItem(string title,
            System.Func<RouteParams, MessageFilterStatus> filterCallback, bool isEnabled = true)
        {
            var toolbarItem = new ToolbarItem(title, null,
                    () =>
                        ExtendedMainThread.BeginInvokeOnMainThread(async () => await _UpdateFilter(filterCallback)))
                {
                    Order = ToolbarItemOrder.Secondary
                }
                    ;
            toolbarItem.IsEnabled = isEnabled;
            return toolbarItem;
        }
        /// <summary>
        /// Creates every filter item, disables some by page type, then adds the enabled ones in a
        /// fixed order: serious relationship, online, unanswered, friends, my location, location,
        /// archive.
        /// </summary>
        private void _CreateToolbarItems()
        {
            _filterSeriousRelantionshipToolbarItem = _CreateToolbarItem(_filterSeriousRelantionshipActionSheetItem, f =>
                {
                    f.Set("rimti", "true");
                    return MessageFilterStatus.Online;
                });
            _filterOnlineToolbarItem = _CreateToolbarItem(_filterOnlineActionSheetItem, f =>
                {
                    f.Set("prisijunge", "true");
                    return MessageFilterStatus.Online;
                });
            _filterUnansweredToolbarItem = _CreateToolbarItem(_filterUnansweredActionSheetItem, f =>
                {
                    f.Set("neatsakytos", "true");
                    return MessageFilterStatus.Unanswered;
                });
            _filterFriendsToolbarItem = _CreateToolbarItem(_filterFriendsActionSheetItem, f =>
                {
                    f.Set("draugai", "true");
                    return MessageFilterStatus.Friends;
                });
            // A disabled placeholder with an empty action. It is added unconditionally below so
            // Update has a slot to replace once the user's location is known.
            _filterMyLocationToolbarItem = _CreateToolbarItem(_filterMyLocationActionSheetItem, () => { }, false);
            // Opens FilterPage and passes only the owner callback; the filter itself is not
            // touched here.
            _filterLocationToolbarItem = _CreateToolbarItem(_filterLocationActionSheetItem,
                async () => { await _page.Navigation.PushAsync(new FilterPage(() => _filterChangedCallback?.Invoke())); });
            _filterArchiveToolbarItem = _CreateToolbarItem(_filterArchiveActionSheetItem, f =>
                {
                    f.Set("archyvas", "true");
                    return MessageFilterStatus.Archive;
                });
            // Exact type comparison, so subclasses of these pages are not matched.
            var pageType = _page.GetType();
            if (pageType == typeof(QuickiePage))
            {
                _filterFriendsToolbarItem.IsEnabled = false;
                _filterArchiveToolbarItem.IsEnabled = false;
                _filterUnansweredToolbarItem.IsEnabled = false;
            }

            if (pageType == typeof(ChatsPage))
            {
                _filterSeriousRelantionshipToolbarItem.IsEnabled = false;
            }

            if (pageType == typeof(RequestsPage))
            {
                _filterArchiveToolbarItem.IsEnabled = false;
                _filterUnansweredToolbarItem.IsEnabled = false;
            }

            // The serious-relationship item is added only when PropertyStorage.Sex equals 1 and
            // the page is not a ChatsPage.
            if (PropertyStorage.Sex == 1)
            {
                if (_filterSeriousRelantionshipToolbarItem.IsEnabled)
                {
                    _page.ToolbarItems.Add(_filterSeriousRelantionshipToolbarItem);
                }
            }

            if (_filterOnlineToolbarItem.IsEnabled)
            {
                _page.ToolbarItems.Add(_filterOnlineToolbarItem);
            }

            if (_filterUnansweredToolbarItem.IsEnabled)
            {
                _page.ToolbarItems.Add(_filterUnansweredToolbarItem);
            }

            if (_filterFriendsToolbarItem.IsEnabled)
            {
                _page.ToolbarItems.Add(_filterFriendsToolbarItem);
            }

            _page.ToolbarItems.Add(_filterMyLocationToolbarItem);

            // Nothing above disables this item, so it is always added.
            if (_filterLocationToolbarItem.IsEnabled)
            {
                _page.ToolbarItems.Add(_filterLocationToolbarItem);
            }

            if (_filterArchiveToolbarItem.IsEnabled)
            {
                _page.ToolbarItems.Add(_filterArchiveToolbarItem);
            }
        }

        /// <summary>
        /// The selection item goes after the filter items and starts disabled until
        /// EnableSwitchSelectMode is called. When Selector is null or empty, the field is reset to
        /// null.
        /// </summary>
        private void _CreateToolbarItems(System.Action changeSelectionMode)
        {
            _CreateToolbarItems();
            var selector = Selector;
            if (!string.IsNullOrEmpty(selector))
            {
                _switchSelectModeToolbarItem = new ToolbarItem(selector, null, changeSelectionMode)
                {
                    IsEnabled = false,
                    Order = ToolbarItemOrder.Secondary
                };
                _page.ToolbarItems.Add(_switchSelectModeToolbarItem);
            }
            else
            {
                _switchSelectModeToolbarItem = null;
            }
        }

        /// <summary>
        /// Clears the toolbar and adds one search item, whose icon depends on dark mode. The sheet
        /// entries are rebuilt on every tap, so the page type and Selector are read at tap time,
        /// while user is captured when this method runs.
        /// </summary>
        private void _CreateActionSheetItems(NavigationUserItem user, System.Action changeSelectionMode = null)
        {
            if (_page?.ToolbarItems == null)
            {
                return;
            }

            var title = T("Žinučių filtras");
            if (user?.Location != null)
            {
                _filterMyLocationActionSheetItem = user.IsForeigner ? user.Location.Country : user.Location.City;
            }

            // Clearing removes items from earlier calls, so repeated Update calls leave only one
            // search item.
            if (_page.ToolbarItems.Any())
            {
                _page.ToolbarItems.Clear();
            }

            _page.ToolbarItems.Add(
                new ToolbarItem(title, PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png", () =>
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    var actionSheetItems = new List<string>();
                    var pageType = _page.GetType();
                    // Visibility follows the same page-type rules as the toolbar path: ChatsPage
                    // hides serious relationship, and QuickiePage and RequestsPage hide
                    // unanswered, friends and archive.
                    if (pageType != typeof(ChatsPage) && PropertyStorage.Sex == 1)
                    {
                        actionSheetItems.Add(_filterSeriousRelantionshipActionSheetItem);
                    }

                    actionSheetItems.Add(_filterOnlineActionSheetItem);
                    if (pageType != typeof(QuickiePage) && pageType != typeof(RequestsPage))
                    {
                        actionSheetItems.Add(_filterUnansweredActionSheetItem);
                    }

                    if (pageType != typeof(QuickiePage) && pageType != typeof(RequestsPage))
                    {
                        actionSheetItems.Add(_filterFriendsActionSheetItem);
                    }

                    // When Create passed a null user, the my-location entry is left out.
                    if (user?.Location != null)
                    {
                        actionSheetItems.Add(_filterMyLocationActionSheetItem);
                    }

                    actionSheetItems.Add(_filterLocationActionSheetItem);

                    if (pageType != typeof(QuickiePage) && pageType != typeof(RequestsPage))
                    {
                        actionSheetItems.Add(_filterArchiveActionSheetItem);
                    }

                    // The selection entry is offered only when a callback was given and Selector
                    // is not empty.
                    var selector = Selector;
                    if (changeSelectionMode != null && !string.IsNullOrEmpty(selector))
                    {
                        actionSheetItems.Add(selector);
                    }

                    if (!actionSheetItems.Any())
                    {
                        return;
                    }

                    // DisplayActionSheet returns the text of the pressed button. The close label
                    // matches no branch below, so dismissing the sheet does nothing.
                    var actionSheetPromptResult = await _page.DisplayActionSheet(title,
                        T("Uždaryti"), null,
                        actionSheetItems.ToArray());

                    // The first matching label wins, so branch order decides the outcome if the
                    // user's city name equals another label.
                    if (actionSheetPromptResult == _filterSeriousRelantionshipActionSheetItem)
                    {
                        await _UpdateFilter(f =>
                        {
                            f.Set("rimti", "true");
                            return MessageFilterStatus.Online;
                        });
                    }
                    else if (actionSheetPromptResult == _filterOnlineActionSheetItem)
                    {
                        await _UpdateFilter(f =>
                        {
                            f.Set("prisijunge", "true");
                            return MessageFilterStatus.Online;
                        });
                    }
                    else if (actionSheetPromptResult == _filterUnansweredActionSheetItem)
                    {
                        await _UpdateFilter(f =>
                        {
                            f.Set("neatsakytos", "true");
                            return MessageFilterStatus.Unanswered;
                        });
                    }
                    else if (actionSheetPromptResult == _filterFriendsActionSheetItem)
                    {
                        await _UpdateFilter(f =>
                        {
                            f.Set("draugai", "true");
                            return MessageFilterStatus.Friends;
                        });
                    }
                    else if (actionSheetPromptResult == _filterMyLocationActionSheetItem && user?.Location != null)
                    {
                        // Builds the same "3." or "1.<CityId>.50" value as _UpdateToolbarItems.
                        // vietovep comes from the field that this call set from the user's
                        // location.
                        await _UpdateFilter(f =>
                        {
                            string filterV;
                            if (user.IsForeigner)
                            {
                                filterV = $"3.{user.Location.CountryId}";
                            }
                            else
                            {
                                filterV = $"1.{user.Location.CityId}.50";
                            }

                            f.Set("vietove", filterV);
                            f.Set("vietovep", _filterMyLocationActionSheetItem.ToBase64UrlString());
                            return MessageFilterStatus.MyLocation;
                        });
                    }
                    else if (actionSheetPromptResult == _filterLocationActionSheetItem)
                    {
                        // Only navigates. The filter and the page are updated later, through the
                        // callback FilterPage receives.
                        await _page.Navigation.PushAsync(new FilterPage(() => _filterChangedCallback?.Invoke()));
                    }
                    else if (actionSheetPromptResult == _filterArchiveActionSheetItem)
                    {
                        await _UpdateFilter(f =>
                        {
                            f.Set("archyvas", "true");
                            return MessageFilterStatus.Archive;
                        });
                    }
                    else if (actionSheetPromptResult == selector)
                    {
                        if (!string.IsNullOrEmpty(selector))
                        {
                            changeSelectionMode?.Invoke();
                        }
                    }
                })));
        }

        /// <summary>
        /// Does nothing on iOS or when Selector was empty, because the item was never created.
        /// </summary>
        public void DisableSwitchSelectMode()
        {
            if (_switchSelectModeToolbarItem == null)
            {
                return;
            }

            _switchSelectModeToolbarItem.IsEnabled = false;
        }

        /// <summary>
        /// Does nothing when the item does not exist; the item is created disabled, so this call is
        /// what makes it usable.
        /// </summary>
        public void EnableSwitchSelectMode()
        {
            if (_switchSelectModeToolbarItem == null)
            {
                return;
            }

            _switchSelectModeToolbarItem.IsEnabled = true;
        }

        /// <summary>
        /// Changes the icon and text in place, keeping the item's position in the toolbar.
        /// </summary>
        public void UpdateSwitchSelectModeToolbarItem(ImageSource image, string text)
        {
            if (_switchSelectModeToolbarItem == null)
            {
                return;
            }

            _switchSelectModeToolbarItem.IconImageSource = image;
            _switchSelectModeToolbarItem.Text = text;
        }

        /// <summary>
        /// Applies the two-argument update, then moves the item between the primary and secondary
        /// areas through Order.
        /// </summary>
        public void UpdateSwitchSelectModeToolbarItem(ImageSource image, string text, ToolbarItemOrder order)
        {
            if (_switchSelectModeToolbarItem == null)
            {
                return;
            }

            UpdateSwitchSelectModeToolbarItem(image, text);
            _switchSelectModeToolbarItem.Order = order;
        }
    }
}
