/*
 * Shows the message thread with one member, whose id is fixed in _uid when the page is built, and
 * handles actions on it; the constructors build a route request for that member and the paginating
 * base page loads content into ContentCallback. ContentCallback keeps the container in _data,
 * refreshes the VIP banner and member lock views that PrependFormView creates, and hands the list
 * to _Content. _Content rebuilds the toolbar actions, remembers the thread id and the member in
 * _item, and fills the notice view; NoResult and FirstResult later use that _item. Send methods
 * post to _uid (or to a fixed id when _uid is an admin id), hide the banner and raise MessageSent.
 * Hide, remove and block actions share one static semaphore, drop caches and pop the page, while
 * comet notices pass through NotifyCallbackData, which skips a repeated Guid.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Models.Views.Popup;
using Common.Models.Views.Thread;
using Common.Pages.Account;
using Common.Pages.Members;
using Xamarin.Forms;
using MembersProfilePage = Common.Pages.Members.ProfilePage;
using NoticeView = Common.Models.Views.Thread.NoticeView;

namespace Common.Pages.Messages
{
    /// <summary>
    /// Chat screen for the conversation with one member, whose id is fixed at construction in _uid.
    /// Every send goes to that id, except that sends to ids in Settings.ValdetecMainAdminIds are
    /// redirected to member 4551753.
    /// </summary>
    public class ProfilePage : GenericBaseThreadPage<MessageListPaginator>
    {
        /// <summary>
        /// Route path for this page, used by every constructor except the one that takes an
        /// incoming RouterNavigation.
        /// </summary>
        public const string RouterRequestPath = "messages/profile";

        /// <summary>
        /// Used for two things: the width and height of the header avatar, and the 200-character
        /// message limit in FirstResultValid.
        /// </summary>
        private const int IconSize = 200;

        /// <summary>
        /// Format for the temporary-storage key of the unsent draft; with _uid 42 the key is
        /// "MessageProfile42", so each conversation keeps its own draft.
        /// </summary>
        private const string DefaultInputTextCacheKeyFormat = "MessageProfile{0}";

        /// <summary>
        /// Created lazily in PrependFormView; ContentCallback, the send methods and NoticeCallback
        /// read it without a null check, so they rely on PrependFormView having run first.
        /// </summary>
        private MessagesVipBannerView _vipBannerVip;
        /// <summary>
        /// Also created in PrependFormView; when ContentCallback finds it visible, it hides the VIP
        /// banner so the two are not shown together.
        /// </summary>
        private MemberLockViewModel _memberLockView;

        /// <summary>
        /// Action labels are translated once per page instance; the action sheet compares the
        /// chosen string against these same instances to pick the branch.
        /// </summary>
        private readonly string _actionSheetHide = Translation.T("Slėpti susirašinėjimą");
        private readonly string _actionSheetRemove = Translation.T("Trinti susirašinėjimą");
        private readonly string _actionSummary = Translation.T("Pokalbio santrauka");

        /// <summary>
        /// Id of the other member in the conversation; it is the target of every send, the draft
        /// key, the default cache id and the id used when marking the thread seen.
        /// </summary>
        private readonly long _uid;

        /// <summary>
        /// Static, so the hide, remove, block and summary handlers are serialized across all
        /// instances of this page, not just within one.
        /// </summary>
        protected static readonly SemaphoreSlim SemaphoreSlimLocker = new(1, 1);

        /// <summary>
        /// Last container passed to ContentCallback, kept so NoResult can read the server heading
        /// and the thread lock type.
        /// </summary>
        private GenericContainer<MessageListPaginator> _data;
        /// <summary>
        /// Member taken from the last loaded paginator in _Content; while it is null, NoResult and
        /// FirstResult fall back to a plain notice.
        /// </summary>
        private MemberListItem _item;

        /// <summary>
        /// Guid of the last comet message that was fetched, used to ignore an immediate repeat of
        /// the same notice.
        /// </summary>
        private string _notifyLastGuid;
        /// <summary>
        /// Thread id of the first loaded message, or 0 when the list is empty; OnDisappearing marks
        /// the conversation seen only when it is above 0.
        /// </summary>
        private long _threadId;

        /// <summary>
        /// Notice area created in Prepend and filled in NoticeCallback after each content load.
        /// </summary>
        private NoticeView _noticeView;

        #region Custom

        /// <summary>
        /// Exposes the id of the conversation partner to callers holding the page.
        /// </summary>
        public long UserId => _uid;

        /// <summary>
        /// Raised after a successful non-redirected send, once the send call has returned.
        /// </summary>
        public event MessageSentEventHandler MessageSent;

        public delegate void MessageSentEventHandler();

        /// <summary>
        /// Raised with the blocked member's id after a block popup completes, or by an outside
        /// caller through OnUserBlocked.
        /// </summary>
        public event UserBlockedEventHandler UserBlocked;

        public delegate void UserBlockedEventHandler(long userId);

        #endregion

        /// <summary>
        /// Opened from a route; the notify key is built from the route id even when that id is
        /// missing.
        /// </summary>
        public ProfilePage(RouterNavigation nav)
            : base(new RouteRequest(nav), Translation.T("Rašyti žinutę"), _NotifyKey(nav.Params.Id()))
        {
            // Read again here because a base constructor call cannot store it in _uid.
            var id = nav.Params.Id();
            // Without an id, _uid stays 0 and _Constructor is skipped, so no title or AutomationId
            // is set here.
            if (!id.HasValue) return;

            // Assigns _uid inline before passing it, so the field is set by the time _Constructor
            // runs.
            _Constructor(_uid = id.Value, Translation.T("Žinutės"));
        }

        /// <summary>
        /// Opened from a thread list row; the route carries the partner's id and a short-lived
        /// MessageProfile cache entry keyed by that id.
        /// </summary>
        public ProfilePage(ThreadListItem item)
            : base(new RouteRequest(
                    RouterRequestPath,
                    new RouteParams().Set("id", item.User.Id),
                    new RouteRequestCache(RouterRequestCacheKey.MessageProfile, RouteRequestCache.ShortCacheValidity, item.User.Id)
                ),
                Translation.T("Rašyti žinutę"), _NotifyKey(item.User.Id))
        {
            // Fills the header from the row's user data before the thread loads, so a title and
            // avatar appear at once.
            if (item.User != null)
            {
                // Deleted members get the inactive placeholder image instead of their profile
                // photo, sized IconSize by IconSize.
                Helpers.ContentPageHelper.UpdateNavigationPage(
                    this,
                    item.User.Title,
                    item.User.StatusText,
                    item.User.IsDeleted
                        ? Media.DefaultImgInactive(item.User.Sex, IconSize, IconSize)
                        : Media.Profile(item.User.Photo, item.User.Sex, IconSize, IconSize),
                    async () =>
                    {
                        // Checked again inside the tap handler because it runs later, when the
                        // header is tapped.
                        if (item.User == null) return;
                        await Navigation.PushAsync(new MembersProfilePage(item.User.Id));
                    }
                );
            }

            // The page title starts as the member's display title and is replaced once _Content
            // runs.
            _Constructor(_uid = item.User.Id, item.User.Title);
        }

        /// <summary>
        /// Opened from a member list; adsId goes into the route as "ads_id" alongside the member
        /// id.
        /// </summary>
        public ProfilePage(MemberListItem item, string adsId = null)
            : base(new RouteRequest(
                    RouterRequestPath,
                    new RouteParams().Set("id", item.Id).Set("ads_id", adsId),
                    new RouteRequestCache(RouterRequestCacheKey.MessageProfile, RouteRequestCache.ShortCacheValidity, item.Id)
                ),
                Translation.T("Rašyti žinutę"), _NotifyKey(item.Id))
        {
            // Header shows the member's status text and opens their member profile when tapped.
            ContentPageHelper.UpdateNavigationPage(
                this,
                item.Title,
                item.StatusText,
                item.IsDeleted
                    ? Media.DefaultImgInactive(item.Sex, IconSize, IconSize)
                    : Media.Profile(item.Photo, item.Sex, IconSize, IconSize),
                async () =>
                {
                    // Pushes the members-section profile page, aliased as MembersProfilePage to
                    // tell it apart from this class.
                    await Navigation.PushAsync(new MembersProfilePage(item.Id));
                }
            );

            _Constructor(_uid = item.Id, item.Title);
        }

        /// <summary>
        /// Opened from a member item; unlike the list-row constructor, the header subtitle is the
        /// item's Connection text.
        /// </summary>
        public ProfilePage(MemberItem item)
            : base(new RouteRequest(
                    RouterRequestPath,
                    new RouteParams().Set("id", item.Id),
                    new RouteRequestCache(RouterRequestCacheKey.MessageProfile, RouteRequestCache.ShortCacheValidity, item.Id)
                ),
                Translation.T("Rašyti žinutę"), _NotifyKey(item.Id))
        {
            // Same header setup as the other constructors, with the avatar chosen by IsDeleted.
            Helpers.ContentPageHelper.UpdateNavigationPage(
                this,
                item.Title,
                item.Connection,
                item.IsDeleted
                    ? Media.DefaultImgInactive(item.Sex, IconSize, IconSize)
                    : Media.Profile(item.Photo, item.Sex, IconSize, IconSize),
                async () =>
                {
                    await Navigation.PushAsync(new MembersProfilePage(item.Id));
                }
            );

            _Constructor(_uid = item.Id, item.Title);
        }

        /// <summary>
        /// Opened by id alone, so no header is set until content arrives and ContentCallback fills
        /// it.
        /// </summary>
        public ProfilePage(long id)
            : base(new RouteRequest(
                    RouterRequestPath,
                    new RouteParams().Set("id", id),
                    new RouteRequestCache(RouterRequestCacheKey.MessageProfile, RouteRequestCache.ShortCacheValidity, id)
                ),
                Translation.T("Rašyti žinutę"), _NotifyKey(id))
        {
            // Uses the generic messages title until _Content replaces it with the member's title.
            _Constructor(_uid = id, Translation.T("Žinutės"));
        }

        /// <summary>
        /// Forces a fresh first page: marks the chat list, requests list and this page type for
        /// reload, drops cached profile and message data, resets the page index to 0, then lets the
        /// base reload.
        /// </summary>
        public override async Task Update(bool force = false)
        {
            // These flags make other pages reload the next time they are shown, since a new
            // message changes their counts and ordering.
            PropertyStorage.SetShouldReloadPage(typeof(ChatsPage));
            PropertyStorage.SetShouldReloadPage(typeof(RequestsPage));
            PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));

            // Cache is dropped before the base update so the reload reads from the server, not
            // from the cached route response.
            await DropCache(_uid);

            // Page 0 is the first page; without this reset a forced update would continue from the
            // last loaded page.
            RequestParams.Set("page", 0);

            await base.Update(force);
        }

        /// <summary>
        /// Clears the cached member profile and message thread for one member, plus the shared
        /// all-messages list cache.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            // Does nothing when the database cache is off, since there is nothing to clear.
            if (!Settings.IsDbCacheEnabled) return;

            // A null id means this page's own member, so callers such as the VIP banner close
            // handler need not pass one.
            if (id == null) id = _uid;

            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, id);
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageProfile, id);
            // Dropped without an id because it is a single list shared by every conversation.
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageAll);
        }

        #region Paginator

        /// <summary>
        /// Prefix used with Router.Filter in _Actions to read the "archyvas" filter for messages.
        /// </summary>
        protected override string FilterPrefix()
        {
            return "Message";
        }

        /// <summary>
        /// Creates the notice view fresh on each call and keeps a reference so NoticeCallback can
        /// fill it after loading.
        /// </summary>
        protected override StackLayout Prepend()
        {
            _noticeView = new NoticeView();

            return _noticeView;
        }

        /// <summary>
        /// Builds the fixed area above the message form holding the VIP banner and the member lock
        /// view; both are created only once and reused across calls.
        /// </summary>
        protected override View PrependFormView()
        {
            // First callback opens the VIP purchase page after setting the ads id; second hides
            // the banner, reports the hide to the server and drops this member's cache so the
            // hidden state is reloaded.
            _vipBannerVip ??= new MessagesVipBannerView(async () =>
                {
                    // ads mumbo jumbo.
                    PropertyStorage.AdsId = "1978";

                    await Navigation.PushAsync(Payments.BasePage.CreateVipPage());
                },
                async (el) =>
                {
                    // Hidden locally first so the banner disappears at once, before the server
                    // call completes.
                    el.IsVisible = false;

                    await MessageModel.HideVipBanner();
                    await DropCache();
                }
            );

            // Tapping the lock view also leads to the VIP purchase page, with its own ads id.
            _memberLockView ??= new MemberLockViewModel(async () =>
                {
                    // ads mumbo jumbo.
                    PropertyStorage.AdsId = "2004";

                    await Navigation.PushAsync(Payments.BasePage.CreateVipPage());
                }
            );

            // Both views go in one stack so the lock view sits directly under the banner.
            var layout = new StackLayout();

            layout.Children.Add(_vipBannerVip);
            layout.Children.Add(_memberLockView);

            return layout;
        }

        /// <summary>
        /// Handles each loaded page: updates the header, reloads badges, shows the no-results view
        /// for missing data, refreshes banners on the first page, sets request flags, then renders
        /// through _Content.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<MessageListPaginator> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            // Stored before any checks so NoResult can read it even when this call ends early.
            _data = data;

            if (data?.Data?.Member != null)
            {
                // Member data from the server replaces the header set by the constructor with
                // current title, status and avatar.
                Helpers.ContentPageHelper.UpdateNavigationPage(
                    this,
                    data.Data.Member.Title,
                    data.Data.Member.StatusText,
                    data.Data.Member.IsDeleted
                        ? Media.DefaultImgInactive(data.Data.Member.Sex, IconSize, IconSize)
                        : Media.Profile(data.Data.Member.Photo, data.Data.Member.Sex, IconSize, IconSize),
                    async () =>
                    {
                        // The lambda captures the container, so it re-checks the member when
                        // tapped later.
                        if (data.Data?.Member == null) return;
                        await Navigation.PushAsync(new MembersProfilePage(data.Data.Member.Id));
                    }
                );
            }

            // Runs before the null check so badges refresh even when loading failed.
            ReloadNavigationBadges();

            if (data == null)
            {
                NoResultsPage();

                return;
            }

            // Stops when the base page rejects the response for this user.
            if (!await IsContentCallbackValid(data.User)) return;

            if (data.Data != null)
            {
                // A page with no previous page is the first one, the newest messages; only then
                // are the banner and lock view updated, so older pages do not reset them.
                if (!data.Data.HasPreviousPage)
                {
                    _vipBannerVip.Update(data.Data.VipBanner, data.Data.Member);
                    _memberLockView.Update(data.Data.Member, data.Data.MemberLockTimeLeft);

                    // Lock view and banner share the space above the form; when a lock is shown,
                    // the banner is hidden.
                    if (_memberLockView.IsVisible)
                    {
                        _vipBannerVip.IsVisible = false;
                    }
                }

                // If any loaded item has attachment type 26, the flag "gameButtonsAlreadyShown" is
                // sent with later requests.
                if (data.Data.List.Any(x => x.AttachmentType == 26))
                {
                    RequestParams.Add(new KeyValuePair<string, string>("gameButtonsAlreadyShown", true.ToString()));
                }

                // Same for attachment type 34 and the flag "rateConversationAlreadyShown".
                if (data.Data.List.Any(x => x.AttachmentType == 34))
                {
                    RequestParams.Add(new KeyValuePair<string, string>("rateConversationAlreadyShown", true.ToString()));
                }

                _Content(data, type);
            }
            else
            {
                NoResultsPage();
            }
        }

        /// <summary>
        /// Decides whether the thread should show the single first-message card: exactly one item,
        /// never answered, message of at most IconSize characters, no ad id above 0, and sent by
        /// someone other than the current user.
        /// </summary>
        protected override bool FirstResultValid(HiddenResultPlaceholderView layout, IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user)
        {
            Reports.Assert(paginator != null, typeof(ProfilePage), "FirstResultValid", "paginator == null");
            if (paginator == null) return false;

            // Any count other than one fails, including an empty list.
            if (1 != paginator.List.Count) return false;

            var item = paginator.List.FirstOrDefault();
            if (item == null) return false;

            // An answered message means the conversation is underway, so the plain thread view is
            // used.
            if (item.IsAnsweredAtLeastOnce) return false;

            // Example: a 150-character message passes this check, a 250-character one fails
            // because it is over 200; a null or empty message passes.
            if (!string.IsNullOrEmpty(item.Message) && item.Message.Length > IconSize) return false;

            // A null AdId fails the "is > 0" pattern, so messages without an ad continue.
            if (item.AdId is > 0) return false;

            // With a single item this is true only when that message came from the other member.
            return paginator.List.Any(x => x.User.Id != user.Id);
        }

        /// <summary>
        /// Wraps the first message card in a scroll view; with no member loaded yet it shows
        /// NoResult instead.
        /// </summary>
        protected override View FirstResult(ThreadListItem item, Action profileCallback, Action longPressedCallback = null, Action doubleClickCallback = null)
        {
            if (_item == null) return NoResult();

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new FirstResultMemberView(item, profileCallback, longPressedCallback, doubleClickCallback)
                }
            };

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = layout
            };

            return scrollView;
        }

        /// <summary>
        /// Builds the empty-thread view: it resets the toolbar for the member, then shows either
        /// the locked-member card or an invitation card whose heading and message depend on badges,
        /// the server heading and the thread lock type.
        /// </summary>
        protected override View NoResult()
        {
            // No member loaded yet, so only a generic "no messages" notice can be shown.
            if (_item == null) return new NoticeLayoutView(Translation.T("Nėra žinučių atitinkančių pasirinktus kriterijus."));

            // Toolbar actions are rebuilt from the member because _Actions for the paginator
            // returns early on an empty list.
            _Actions(_item);

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Locked members get a card with wording chosen by Sex; value 1 selects the feminine
            // form.
            if (_item.IsLocked)
            {
                layout.Children.Add(new NoResultMemberView(_item, string.Format(_item.Sex == 1 ? Translation.T("{0} įjungusi VIP nustatymą.") : Translation.T("{0} įjungęs VIP nustatymą."), _item.Name),
                    _item.Sex == 1 ? Translation.T("Ji nenori gauti žinučių nuo tavo amžiaus ar lyties klubo narių.") : Translation.T("Jis nenori gauti žinučių nuo tavo amžiaus ar lyties klubo narių."), async () =>
                    {
                        Reports.Click(GetType(), "Nario profilis");
                        await ProfilePhotoTapped(_item);
                    }));
            }
            else
            {
                // Default heading is the member's name in capitals followed by fixed text.
                var heading = _item.Name.ToUpper() + " norėtų pabendrauti.";
                if (_item.Badges.HasFlag(MemberBadge.LikelyToReply))
                {
                    // LikelyToReply replaces the default heading.
                    heading = string.Format(Translation.T("{0} dažniausiai atsako į žinutes!"), _item.Name);
                }

                var message = Translation.T("Siųsk žinutę ir pradėk pokalbį!");
                if (_item.Badges.HasFlag(MemberBadge.Friendly))
                {
                    // Friendly is checked after LikelyToReply, so a member with both badges gets
                    // the Friendly heading; the message line is unchanged.
                    heading = Translation.T("Kitų narių vertinimu draugiškas ir malonus!");
                }

                // A heading sent by the server becomes the message and the heading is cleared,
                // overriding both badge headings.
                if (_data?.Data?.Heading != null)
                {
                    message = _data.Data.Heading;
                    heading = string.Empty;
                }

                // Shared by both lock layouts below; after returning from the VIP page it drops
                // this member's cache and marks the page for reload so the lock is re-evaluated.
                var becomeVipButton = AppButton.Danger(Translation.T("Tapti VIP nariu"), async (s, a) =>
                {
                    await Navigation.PushAsync(Payments.BasePage.CreateVipPage());
                    await DropCache(_item.Id);
                    PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                });
                becomeVipButton.Margin = new Thickness(60, 0);

                StackLayout popupButtonLayout = null;
                // _data.Data is reached with ?. here. If _data exists but Data is null, no lock
                // type matches.
                if (_data?.Data?.ThreadLock?.Type == "upload_photo_or_buy_vip")
                {
                    // Under this lock the card shows only the capitalised name, with the
                    // explanation moved into the button layout.
                    heading = _item.Name.ToUpper();
                    message = "";

                    // Opens the photo upload flow; the callback warns when offline, then drops
                    // this member's cache and marks the page for reload.
                    var uploadProfilePictureButton = AppButton.Primary(Translation.T("Įkelti nuotrauką"), async (s, a) =>
                    {
                        await UploadProfilePicture(async () =>
                        {
                            if (!Connectivity.IsConnected) await DisplayNoInternetAlert();

                            await DropCache(_item.Id);
                            PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                        },
                        null, null, 1, true, true, CurrentMember != null && !CurrentMember.IsGalleryEmpty);
                    });
                    uploadProfilePictureButton.Margin = new Thickness(60, 0);

                    popupButtonLayout = new StackLayout
                    {
                        Children =
                        {
                            new StackLayout
                            {
                                HeightRequest = 20
                            },
                            new Label
                            {
                                Text = Translation.T("Jei nori parašyti šiai narei turi įkelti savo profilio nuotrauką."),
                                Style = StyleKit.ContentLabelStyleH3(),
                                Padding = new Thickness(30, 0),
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center
                            },
                            new Label
                            {
                                Text = Translation.T("Arba tapk VIP nariu ir galėsi parašyti iš karto!"),
                                Style = StyleKit.ContentLabelStyleH3(),
                                Padding = new Thickness(30, 0),
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center
                            },
                            new StackLayout
                            {
                                HeightRequest = 20
                            },
                            uploadProfilePictureButton,
                            becomeVipButton
                        }
                    };
                }

                // ThreadLock.Type holds one value, so at most one of these two layouts is built,
                // and popupButtonLayout stays null when neither matches.
                if (_data?.Data?.ThreadLock?.Type == "not_interested_buy_vip")
                {
                    heading = _item.Name.ToUpper();
                    message = "";

                    popupButtonLayout = new StackLayout
                    {
                        Children =
                        {
                            new StackLayout
                            {
                                HeightRequest = 20
                            },
                            new Label
                            {
                                Text = Translation.T("Neatitinki šios narės amžiaus kriterijų."),
                                Style = StyleKit.ContentLabelStyleH3(),
                                Padding = new Thickness(30, 0),
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center
                            },
                            new Label
                            {
                                Text = Translation.T("Jei vistiek nori parašyti, tapk VIP nariu!"),
                                Style = StyleKit.ContentLabelStyleH3(),
                                FontAttributes = FontAttributes.Bold,
                                Padding = new Thickness(30, 0),
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalTextAlignment = TextAlignment.Center
                            },
                            new StackLayout
                            {
                                HeightRequest = 20
                            },
                            becomeVipButton
                        }
                    };
                }

                // Card taps are reported before opening the member's profile photo.
                var scrollview = new StackLayout
                {
                    Children =
                    {
                        new NoResultMemberView(_item, heading, message,
                            async () =>
                            {
                                Reports.Click(GetType(), "Nario profilis");
                                await ProfilePhotoTapped(_item);
                            }, popupButtonLayout)
                    }
                };

                layout.Children.Add(scrollview);
            }

            // The whole layout scrolls so long cards and buttons fit on small screens.
            var noResultScrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = layout
            };

            return noResultScrollView;
        }

        #endregion

        #region Input

        /// <summary>
        /// Saves the draft under this conversation's key so reopening the page restores it.
        /// </summary>
        protected override void SetDefaultInputText(string input)
        {
            PropertyStorage.SetTmp(_DefaultInputTextCacheKey(), input);
        }

        /// <summary>
        /// Returns the saved draft for this member if one exists, otherwise the base page's default
        /// text.
        /// </summary>
        protected override string DefaultInputText()
        {
            var value = PropertyStorage.Tmp(_DefaultInputTextCacheKey());

            if (value != null) return value.ToString();

            return base.DefaultInputText();
        }

        /// <summary>
        /// Sends a text message: the draft is cleared first, admin ids are redirected, and other
        /// sends hide the VIP banner, post to _uid and raise MessageSent.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> Send(string message, long? quotedMessageId = null)
        {
            // Cleared before sending, so the draft is gone even when the send fails.
            PropertyStorage.SetTmp(_DefaultInputTextCacheKey(), null);

            // When the partner is in the admin id list, the user sees a notice and the message
            // goes to member 4551753 instead; the quote is dropped, the banner stays, and
            // MessageSent is not raised.
            if (Settings.ValdetecMainAdminIds.Contains(_uid))
            {
                await DisplayAlert(Translation.T("Dėmesio!"), Translation.T("Tavo žinutė buvo peradresuota pagalbos administratorei Ievai!"), Translation.T("Gerai"));

                return await MessageModel.Send(4551753, message);
            }

            // Banner is hidden as soon as the user sends anything.
            _vipBannerVip.Hide();
            
            var container = await MessageModel.Send(_uid, message, quotedMessageId);

            MessageSent?.Invoke();

            return container;
        }

        /// <summary>
        /// Loads the conversation summary for the given id, used by the summary toolbar action.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> ReadSummary(long id)
        {
            return await MessageModel.Summary(id);
        }

        /// <summary>
        /// Byte-array image send; same banner and event steps as text, but with no admin redirect.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> SendImage(byte[] data, long? quotedMessageId = null)
        {
            _vipBannerVip.Hide();
            
            var container = await MessageModel.SendImage(_uid, data, quotedMessageId);

            MessageSent?.Invoke();

            return container;
        }

        /// <summary>
        /// Stream overload of the image send with the same steps.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> SendImage(Stream data, long? quotedMessageId = null)
        {
            _vipBannerVip.Hide();
            
            var container = await MessageModel.SendImage(_uid, data, quotedMessageId);

            MessageSent?.Invoke();

            return container;
        }

        /// <summary>
        /// Audio is sent as a stream to _uid with an optional quoted message.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> SendAudio(Stream data, long? quotedMessageId = null)
        {
            _vipBannerVip.Hide();
            
            var container = await MessageModel.SendAudio(_uid, data, quotedMessageId);

            MessageSent?.Invoke();

            return container;
        }

        /// <summary>
        /// GIF send passes the GIF id and its width and height through unchanged.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> SendGiphy(string id, int width, int height, long? quotedMessageId = null)
        {
            _vipBannerVip.Hide();

            var container = await MessageModel.SendGiphy(_uid, id, width, height, quotedMessageId);

            MessageSent?.Invoke();

            return container;
        }

        /// <summary>
        /// Sticker send identifies the sticker by pack and name.
        /// </summary>
        protected override async Task<GenericContainer<ThreadListItem>> SendSticker(long pack, long name, long? quotedMessageId = null)
        {
            _vipBannerVip.Hide();

            var container = await MessageModel.SendSticker(_uid, pack, name, quotedMessageId);

            MessageSent?.Invoke();

            return container;
        }

        #endregion

        #region Notify

        /// <summary>
        /// Turns a comet notice into a message container: notices with no message or thread id, or
        /// the same Guid as the last one, are dropped; otherwise the message is fetched and the
        /// header refreshed from its other user.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
        protected override async Task<GenericContainer<ThreadListItem>> NotifyCallbackData(CometMessage data)
        {
            if (data == null) return null;

            var messageId = data.MessageId();
            var threadId = data.ThreadId();

            // Both ids are needed for the fetch; a missing one ends here with null.
            if (string.IsNullOrEmpty(messageId) || string.IsNullOrEmpty(threadId)) return null;

            // Only the last Guid is remembered, so a sequence A, B, A fetches A a second time.
            if (_notifyLastGuid == data.Guid) return null;

            // The thread id arrives as a string; long.Parse throws FormatException when it is not
            // a number.
            var genericContainer = await MessageModel.Message(messageId, long.Parse(threadId), false);
            var item = genericContainer;
            if (item?.Data == null) return null;

            // Set only after a successful fetch, so a notice whose fetch returned nothing is
            // fetched again if it repeats.
            _notifyLastGuid = data.Guid;

            // Header follows the other user from the fetched message, including the inactive image
            // for deleted members.
            Helpers.ContentPageHelper.UpdateNavigationPage(
                this,
                item.Data.OtherUser.Title,
                item.Data.OtherUser.StatusText,
                item.Data.OtherUser.IsDeleted
                    ? Media.DefaultImgInactive(item.Data.OtherUser.Sex, IconSize, IconSize)
                    : Media.Profile(item.Data.OtherUser.Photo, item.Data.OtherUser.Sex, IconSize, IconSize),
                async () =>
                {
                    if (item.Data?.OtherUser == null) return;
                    await Navigation.PushAsync(new MembersProfilePage(item.Data.OtherUser.Id));
                }
            );

            return item;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Builds the notify key passed to the base page; id 42 gives "message42", and a null id
        /// gives "message".
        /// </summary>
        private static string _NotifyKey(long? id)
        {
            return $"{"message"}{id}";
        }

        /// <summary>
        /// Renders a loaded page: builds toolbar actions from the list, remembers the thread id and
        /// member, sets the title, lets the base paginator render, then fills the notice view.
        /// </summary>
        private void _Content(GenericContainer<MessageListPaginator> data, ContentCallbackType type)
        {
            if (data == null) return;

            var paginator = data.Data;
            _Actions(paginator);

            // Every item in one conversation is assumed to share a thread id, so the first one is
            // taken; an empty list gives 0.
            _threadId = data.Data.List.Any() ? data.Data.List.First().ThreadId : 0;

            // _item is assigned here and read by NoResult and FirstResult; a null member title
            // falls back to the default title.
            Title = (_item = paginator.Member).Title ?? Settings.DefaultTitle;

            PaginatorCallback(paginator, data.User);

            // Passed on so the notice view knows whether any messages were loaded.
            var any = paginator.List != null && paginator.List.Any();
            NoticeCallback(_noticeView, paginator, data.User, any);
        }

        /// <summary>
        /// Fills the notice view with the list, member, thread lock and callbacks for photo upload,
        /// opening the info page, unblocking, the not-VIP popup and the lock's unlock action.
        /// </summary>
        protected void NoticeCallback(NoticeView layout, IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user, bool any)
        {
            Reports.Assert(paginator != null, typeof(ProfilePage), "NoticeCallback", "paginator == null");
            if (paginator == null) return;

            // Any other paginator type or a null lock yields an empty ThreadLock, so the notice
            // view always gets a lock object.
            var threadLock = (paginator as MessageListPaginator)?.ThreadLock ?? new ThreadLock();

            layout?.Callback(GetType(), paginator.List, paginator.Member, user, threadLock, async () =>
                {
                    // After a photo upload the page updates so a photo-based lock can clear.
                    await UploadProfilePicture(async () =>
                    {
                        await Update();
                    },
                    null, null, 1, true, true, CurrentMember != null && !CurrentMember.IsGalleryEmpty);
                },
                async () =>
                {
                    await App.Instance.DisplayMainPage(typeof(OtherInfoPage));
                },
                async (id) =>
                {
                    Reports.Click(GetType(), "Atblokuoti");

                    // Toggles the block on the given id; a null result stops here without touching
                    // caches.
                    var result = await AccountModel.ToggleBlock(id);
                    if (result == null) return;

                    // Both caches are dropped before Update so the reload shows the unblocked
                    // thread from the server.
                    await DropListCache();
                    await DropCache(id);
                    await Update();
                },
                () =>
                {
                    // Opens the not-VIP popup on the main thread; its button closes the popup
                    // before pushing the VIP page.
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Navigation.OpenPopup(new NotVipPopup(Navigation, () =>
                        {
                            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.ClosePopupAsync();
                                await Navigation.PushAsync(Payments.BasePage.CreateVipPage());
                            });
                        }, Translation.T("Tapk VIP ir sužinok ar tavo žinutę perskaitė! Taip pat galėsi koreguoti ar trinti jau išsiųstas žinutes!")));
                    });
                }, async (action) =>
                {
                    // The lock's UnlockAction is read as a route; when it maps to no page type,
                    // nothing happens.
                    var route = new RouterNavigation(threadLock.UnlockAction);
                    var nextPage = route.Type();
                    if (nextPage == null) return;

                    await Navigation.PushAsync(RouterNavigation.Page(nextPage));
                    // After the target page is pushed, this member's cache is dropped and the page
                    // marked for reload so the lock is re-checked on return.
                    await DropCache(paginator.Member?.Id);
                    PropertyStorage.SetShouldReloadPage(typeof(ProfilePage));
                }, any, paginator.HasPreviousPage, _vipBannerVip.IsVisible);
        }

        /// <summary>
        /// Shared constructor tail: reports the page view, sets the starting title and the
        /// AutomationId used by UI tests.
        /// </summary>
        private void _Constructor(long id, string title = null)
        {
            Reports.Page(GetType(), TitleReports = "Žinučių gija");
            Title = title ?? Settings.DefaultTitle;
            AutomationId = "MessagesProfilePage";
        }


        /// <summary>
        /// Builds the draft key from _uid with DefaultInputTextCacheKeyFormat.
        /// </summary>
        private string _DefaultInputTextCacheKey() => $"{string.Format(DefaultInputTextCacheKeyFormat, _uid)}";

        /// <summary>
        /// Builds the toolbar for an empty thread from the member alone; only blocking is offered,
        /// and not for deleted members or member 4551753.
        /// </summary>
        private void _Actions(MemberListItem item, string title = null)
        {
            if (item == null) return;

            if (string.IsNullOrEmpty(title)) title = Translation.T("Veiksmai");

            // Cleared first so rebuilding the toolbar never leaves duplicate items.
            ToolbarItems.Clear();

            // On iOS all actions sit behind one toolbar button that opens an action sheet;
            // elsewhere the block action is a secondary toolbar item.
            if (Device.RuntimePlatform == Device.iOS)
            {
                ToolbarItems.Add(new ToolbarItem(title, PropertyStorage.IsDarkModeEnabled ? "ico_settings_toolbar_white.png" : "ico_settings_toolbar.png", () =>
                {
                    Reports.Click(GetType(), "Veiksmai");

                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var optionList = new List<string>();
                        // For admins the option is the plain block; for others it is block and
                        // report.
                        if (!item.IsDeleted && item.Id != 4551753) optionList.Add(item.IsAdmin ? ActionSheetBlock : ActionSheetBlockAndReport);

                        var action = await DisplayActionSheet(title, ActionSheetClose, null, optionList.ToArray());

                        if (action == ActionSheetBlock || action == ActionSheetBlockAndReport)
                        {
                            // Held until the block flow is set up; the early return for a missing
                            // thread id still releases it through finally.
                            await SemaphoreSlimLocker.WaitAsync();

                            try
                            {
                                // Thread id is looked up from the server because an empty thread
                                // has no loaded items to read it from.
                                var threadId = await MessageModel.GetThreadId(item.Id);

                                // Admins are blocked directly with reason Other; callback data is
                                // deleted, caches dropped and the page closed, with no popup.
                                if (item.IsAdmin)
                                {
                                    _ = await AccountModel.ToggleBlock((int)item.Id, BLockReason.Other);

                                    await ThreadCallbackDataHelper.DeleteCallback(threadId, Navigation);
                                    await DropListCache();
                                    await DropCache(item.Id);
                                    await NavigationPopAsync();
                                }
                                else
                                {
                                    // Without a thread the popup cannot be shown, so nothing
                                    // happens.
                                    if (!threadId.HasValue) return;

                                    // NewBlockPopup is used when no items are loaded and the
                                    // member never answered; otherwise ChangeBlockReasonPopup.
                                    ShowBlockMemberPopup(
                                        (Items == null || !Items.Any()) && !item.IsAnsweredAtLeastOnce ? BlockMemberPopupType.NewBlockPopup : BlockMemberPopupType.ChangeBlockReasonPopup,
                                        (int)item.Id,
                                        threadId.Value, item.IsBlocked, item.IsAnsweredAtLeastOnce, async (_) =>
                                        {
                                            // Runs after the popup completes: callback data and
                                            // caches are cleared, UserBlocked is raised, then the
                                            // page closes.
                                            await ThreadCallbackDataHelper.DeleteCallback(threadId.Value, Navigation);

                                            await DropListCache();
                                            await DropCache(item.Id);

                                            UserBlocked?.Invoke(item.Id);
                                            await NavigationPopAsync();
                                        });
                                }
                            }
                            finally
                            {
                                SemaphoreSlimLocker.Release();
                            }
                        }
                    });
                }));

                return;
            }

            // Non-iOS path: the block item is added only for members that are not deleted and not
            // member 4551753.
            if (!item.IsDeleted && !item.IsDeleted && item.Id != 4551753)
            {
                ToolbarItems.Add(new ToolbarItem(item.IsAdmin ? ActionSheetBlock : ActionSheetBlockAndReport, null, () =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await SemaphoreSlimLocker.WaitAsync();

                        try
                        {
                            // Same admin and non-admin split as the iOS branch above.
                            var threadId = await MessageModel.GetThreadId(item.Id);

                            if (item.IsAdmin)
                            {
                                _ = await AccountModel.ToggleBlock((int)item.Id, BLockReason.Other);

                                await DropListCache();
                                await DropCache(item.Id);
                                await NavigationPopAsync();
                            }
                            else
                            {
                                if (!threadId.HasValue) return;

                                ShowBlockMemberPopup(
                                    (Items == null || !Items.Any()) && !item.IsAnsweredAtLeastOnce ? BlockMemberPopupType.NewBlockPopup : BlockMemberPopupType.ChangeBlockReasonPopup,
                                    (int)item.Id,
                                    threadId.Value, item.IsBlocked, item.IsAnsweredAtLeastOnce, async (_) =>
                                    {
                                        // After the popup completes, caches are dropped and
                                        // UserBlocked raised before the page is popped.
                                        await DropListCache();
                                        await DropCache(item.Id);

                                        UserBlocked?.Invoke(item.Id);
                                        await NavigationPopAsync();
                                    });
                            }
                        }
                        finally
                        {
                            SemaphoreSlimLocker.Release();
                        }
                    });
                }, ToolbarItemOrder.Secondary));
            }
        }

        /// <summary>
        /// Builds the toolbar for a loaded thread: summary, hide, remove and block, depending on
        /// the member's state, the archive filter and the summary setting.
        /// </summary>
        private void _Actions(IGenericPaginator<ThreadListItem> paginator, string title = null)
        {
            Reports.Assert(paginator != null, typeof(ProfilePage), "_Actions", "paginator == null");
            if (paginator == null) return;

            Reports.Assert(paginator.List != null, typeof(ProfilePage), "_Actions", "paginator.List == null");
            if (paginator.List == null) return;

            // With an empty list this returns before ToolbarItems.Clear, so the existing toolbar
            // stays as it is.
            if (!paginator.List.Any()) return;


            if (string.IsNullOrEmpty(title)) title = Translation.T("Veiksmai");

            // First item's thread id is used for hide and remove; its answered flag also picks the
            // block popup type.
            var item = paginator.List.FirstOrDefault();
            System.Action summaryEventCallback = null;

            // Summary is offered only when the setting is on, the member is not an admin and the
            // thread has at least 31 messages in total; 30 gives no summary, 31 gives one.
            if (PropertyStorage.IsMessageSummaryEnabled && !paginator.Member.IsAdmin && paginator.TotalCount >= 31)
            {
                summaryEventCallback = AgentEventCallback(paginator.Member.Id);
            }

            ToolbarItems.Clear();

            if (Device.RuntimePlatform == Device.iOS)
            {
                ToolbarItems.Add(new ToolbarItem(title, PropertyStorage.IsDarkModeEnabled ? "ico_settings_toolbar_white.png" : "ico_settings_toolbar.png", () =>
                {
                    Reports.Click(GetType(), "Veiksmai");
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var optionList = new List<string>();
                        if (summaryEventCallback != null) optionList.Add(_actionSummary);
                        // The "archyvas" message filter being set removes the hide option.
                        var filters = Router.Filter(FilterPrefix());
                        if (!paginator.Member.IsDeleted && !filters.Get<bool>("archyvas")) optionList.Add(_actionSheetHide);
                        optionList.Add(_actionSheetRemove);
                        // Deleted members and member 4551753 get no block option; remove is always
                        // offered.
                        if (!paginator.Member.IsDeleted && paginator.Member.Id != 4551753)
                        {
                            optionList.Add(paginator.Member.IsAdmin ? ActionSheetBlock : ActionSheetBlockAndReport);
                        }

                        var action = await DisplayActionSheet(title, ActionSheetClose, null, optionList.ToArray());

                        // Branches compare the chosen string against the label fields, so each
                        // label must stay distinct.
                        if (action == _actionSummary)
                        {
                            if (summaryEventCallback == null) return;

                            if (!Connectivity.IsConnected)
                            {
                                await DisplayNoInternetAlert();
                                return;
                            }

                            // The lock is released once the summary callback is queued to the main
                            // thread, so it does not cover the summary's own run.
                            await SemaphoreSlimLocker.WaitAsync();

                            try
                            {
                                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                                {
                                    summaryEventCallback();
                                });
                            }
                            finally
                            {
                                SemaphoreSlimLocker.Release();
                            }
                        }
                        else if (action == _actionSheetHide)
                        {
                            if (!Connectivity.IsConnected)
                            {
                                await DisplayNoInternetAlert();
                                return;
                            }

                            await SemaphoreSlimLocker.WaitAsync();

                            try
                            {
                                // The preloader is shown while the hide request, cleanup and
                                // navigation run.
                                PreloaderPage();
                                Reports.Click(GetType(), "Slėpti susirašinėjimą");
                                if (item != null)
                                {
                                    // Hides the thread on the server, deletes its callback data
                                    // and reloads the quickie page if it shows the same thread.
                                    _ = await MessageModel.Hide(item.ThreadId);
                                    await ThreadCallbackDataHelper.DeleteCallback(item.ThreadId, Navigation);
                                    await QuickiePage.ReloadIfCurrentThreadMatches(item.ThreadId);
                                }
                                // List cache is dropped before popping so the chat list reloads
                                // without this thread.
                                await DropListCache();
                                await NavigationPopAsync();
                            }
                            finally
                            {
                                SemaphoreSlimLocker.Release();
                            }
                        }
                        else if (action == _actionSheetRemove)
                        {
                            if (!Connectivity.IsConnected)
                            {
                                await DisplayNoInternetAlert();
                                return;
                            }

                            await SemaphoreSlimLocker.WaitAsync();

                            try
                            {
                                PreloaderPage();
                                Reports.Click(GetType(), "Trinti susirašinėjimą");
                                if (item != null)
                                {
                                    // Remove follows the same steps as hide but also drops this
                                    // member's cached data.
                                    _ = await MessageModel.Remove(item.ThreadId);
                                    await ThreadCallbackDataHelper.DeleteCallback(item.ThreadId, Navigation);
                                    await QuickiePage.ReloadIfCurrentThreadMatches(item.ThreadId);
                                }
                                await DropCache(paginator.Member?.Id);
                                await DropListCache();
                                await NavigationPopAsync();
                            }
                            finally
                            {
                                SemaphoreSlimLocker.Release();
                            }
                        }
                        else if (action == ActionSheetBlock || action == ActionSheetBlockAndReport)
                        {
                            await SemaphoreSlimLocker.WaitAsync();

                            try
                            {
                                // Thread id is fetched from the server rather than taken from the
                                // loaded item.
                                var threadId = await MessageModel.GetThreadId(paginator.Member.Id);

                                if (paginator.Member.IsAdmin)
                                {
                                    _ = await AccountModel.ToggleBlock((int)paginator.Member.Id, BLockReason.Other);

                                    await ThreadCallbackDataHelper.DeleteCallback(threadId, Navigation);
                                    await DropListCache();
                                    await DropCache(paginator.Member?.Id);
                                    await NavigationPopAsync();
                                }
                                else
                                {
                                    if (!threadId.HasValue) return;

                                    // The iOS path passes true for the answered flag, while the
                                    // popup type still uses the first item's
                                    // IsAnsweredAtLeastOnce.
                                    ShowBlockMemberPopup(
                                        (Items == null || !Items.Any()) && !item.IsAnsweredAtLeastOnce ? BlockMemberPopupType.NewBlockPopup : BlockMemberPopupType.ChangeBlockReasonPopup,
                                        (int)paginator.Member.Id,
                                        threadId.Value, paginator.Member.IsBlocked, true, async (_) =>
                                        {
                                            // Callback data for the thread is deleted before
                                            // caches are dropped and UserBlocked is raised.
                                            await ThreadCallbackDataHelper.DeleteCallback(threadId.Value, Navigation);

                                            await DropListCache();
                                            await DropCache(paginator.Member?.Id);

                                            UserBlocked?.Invoke(paginator.Member.Id);
                                            await NavigationPopAsync();
                                        });
                                }
                            }
                            finally
                            {
                                SemaphoreSlimLocker.Release();
                            }
                        }
                    });
                }));

                return;
            }

            // Non-iOS path: live members get separate secondary items; deleted members get only
            // the remove item.
            if (!paginator.Member.IsDeleted)
            {
                if (summaryEventCallback != null)
                {
                    // Summary item appears only when summaryEventCallback was set above.
                    ToolbarItems.Add(new ToolbarItem(_actionSummary, null, () =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            if (!Connectivity.IsConnected)
                            {
                                await DisplayNoInternetAlert();

                                return;
                            }

                            await SemaphoreSlimLocker.WaitAsync();

                            try
                            {
                                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                                {
                                    summaryEventCallback();
                                });
                            }
                            finally
                            {
                                SemaphoreSlimLocker.Release();
                            }
                        });
                    }, ToolbarItemOrder.Secondary));
                }

                // Hide is skipped when the "archyvas" filter is set, as in the iOS sheet.
                var filters = Router.Filter(FilterPrefix());
                if (!filters.Get<bool>("archyvas"))
                {
                    ToolbarItems.Add(new ToolbarItem(_actionSheetHide, null, () =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            if (!Connectivity.IsConnected)
                            {
                                await DisplayNoInternetAlert();
                                return;
                            }

                            await SemaphoreSlimLocker.WaitAsync();

                            try
                            {
                                PreloaderPage();
                                Reports.Click(GetType(), "Slėpti susirašinėjimą");
                                if (item != null)
                                {
                                    _ = await MessageModel.Hide(item.ThreadId);
                                    await ThreadCallbackDataHelper.DeleteCallback(item.ThreadId, Navigation);
                                    await QuickiePage.ReloadIfCurrentThreadMatches(item.ThreadId);
                                }
                                await DropListCache();
                                await NavigationPopAsync();
                            }
                            finally
                            {
                                SemaphoreSlimLocker.Release();
                            }
                        });
                    }, ToolbarItemOrder.Secondary));
                }

                // Remove item: offline shows an alert, otherwise the thread is removed and its
                // caches dropped before the page closes.
                ToolbarItems.Add(new ToolbarItem(_actionSheetRemove, null, () =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (!Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }

                        await SemaphoreSlimLocker.WaitAsync();

                        try
                        {
                            PreloaderPage();
                            Reports.Click(GetType(), "Trinti susirašinėjimą");
                            if (item != null)
                            {
                                _ = await MessageModel.Remove(item.ThreadId);
                                await ThreadCallbackDataHelper.DeleteCallback(item.ThreadId, Navigation);
                                await QuickiePage.ReloadIfCurrentThreadMatches(item.ThreadId);
                            }
                            await DropCache(paginator.Member?.Id);
                            await DropListCache();
                            await NavigationPopAsync();
                        }
                        finally
                        {
                            SemaphoreSlimLocker.Release();
                        }
                    });
                }, ToolbarItemOrder.Secondary));

                // The IsDeleted check is already true inside this branch; the id check keeps
                // member 4551753 from being blocked.
                if (!paginator.Member.IsDeleted && paginator.Member.Id != 4551753)
                {
                    ToolbarItems.Add(new ToolbarItem(paginator.Member.IsAdmin ? ActionSheetBlock : ActionSheetBlockAndReport, null, () =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await SemaphoreSlimLocker.WaitAsync();

                            try
                            {
                                var threadId = await MessageModel.GetThreadId(paginator.Member.Id);

                                if (paginator.Member.IsAdmin)
                                {
                                    _ = await AccountModel.ToggleBlock((int)paginator.Member.Id, BLockReason.Other);

                                    await DropListCache();
                                    await DropCache(paginator.Member?.Id);
                                    await NavigationPopAsync();
                                }
                                else
                                {
                                    if (!threadId.HasValue) return;

                                    // On this path the popup gets the first item's
                                    // IsAnsweredAtLeastOnce as the answered flag.
                                    ShowBlockMemberPopup(
                                        (Items == null || !Items.Any()) && !item.IsAnsweredAtLeastOnce ? BlockMemberPopupType.NewBlockPopup : BlockMemberPopupType.ChangeBlockReasonPopup,
                                        (int)paginator.Member.Id,
                                        threadId.Value, paginator.Member.IsBlocked, item.IsAnsweredAtLeastOnce, async (_) =>
                                        {
                                            // Unlike the iOS branch, no thread callback data is
                                            // deleted here before the caches are dropped.
                                            await DropListCache();
                                            await DropCache(paginator.Member?.Id);

                                            UserBlocked?.Invoke(paginator.Member.Id);
                                            await NavigationPopAsync();
                                        });
                                }
                            }
                            finally
                            {
                                SemaphoreSlimLocker.Release();
                            }
                        });
                    }, ToolbarItemOrder.Secondary));
                }
            }
            else
            {
                // Deleted members can only have the thread removed; this path does not reload the
                // quickie page.
                ToolbarItems.Add(new ToolbarItem(_actionSheetRemove, null, () =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (!Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }

                        await SemaphoreSlimLocker.WaitAsync();

                        try
                        {
                            PreloaderPage();
                            Reports.Click(GetType(), "Trinti susirašinėjimą");
                            if (item != null)
                            {
                                _ = await MessageModel.Remove(item.ThreadId);
                                await ThreadCallbackDataHelper.DeleteCallback(item.ThreadId, Navigation);
                            }
                            await DropCache(paginator.Member?.Id);
                            await DropListCache();
                            await NavigationPopAsync();
                        }
                        finally
                        {
                            SemaphoreSlimLocker.Release();
                        }
                    });
                }, ToolbarItemOrder.Secondary));
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Queues any open popup to close and returns the base result right away, without waiting
        /// for the popup to close.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.ClosePopupAsync();
            });

            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// On leaving, the thread is marked seen for _uid if a thread id was loaded, and the member
        /// lock view is disposed; both run later on the main thread.
        /// </summary>
        protected override void OnDisappearing()
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                if (_threadId > 0) await MessageModel.MarkConversationAsSeen(_uid, _threadId);

                _memberLockView?.Dispose();
            });

            base.OnDisappearing();
        }

        /// <summary>
        /// Lets outside code raise UserBlocked; the int id widens to the event's long parameter.
        /// </summary>
        public void OnUserBlocked(int userId)
        {
            UserBlocked?.Invoke(userId);
        }

        #endregion
    }
}
