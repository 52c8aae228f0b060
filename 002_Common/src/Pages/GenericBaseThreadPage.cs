/*
 * Renders a chat thread as pages of messages inside a scroll view turned 180 degrees, so children
 * at low indexes appear at the bottom of the screen, and lets the user send text, photos, audio,
 * stickers, GIFs and conversation summaries. Each loaded page reaches PaginatorCallback: a first
 * page rebuilds the form, the placeholders and the list through _AfterPaginatorCallback, while a
 * later page is appended by _AfterPaginatorAppendCallback once scrolling nears the end of the
 * content. Every send inserts a placeholder item just after the typing indicator and calls an
 * overridable Send method; a result replaces the placeholder with the server's item, and a null
 * result shows a retry button. Live events from NotifyLayoutView insert, like, delete or edit
 * messages in place and toggle the typing indicator. Subclasses supply the network calls and extra
 * views by overriding the virtual members, whose defaults return null, false or empty layouts.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Gallery;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Models.Views.Popup;
using Common.Models.Views.Thread;
using Common.Pages.Gallery;
using Common.Pages.Games;
using Common.Pages.Messages;
using Common.Pages.Payments;
using MediaManager;
using Xamarin.Essentials;
using Xamarin.Forms;
using Timer = Common.Helpers.Timer;
using Connectivity = Common.Helpers.Connectivity;
using ListView = Common.Models.Views.Thread.ListView;

namespace Common.Pages
{
    /// <summary>
    /// T only shapes the container type handled by the base page; the messages this class lists,
    /// inserts and edits are ThreadListItem values throughout.
    /// </summary>
    public class GenericBaseThreadPage<T> : GenericJsonContentPage<GenericContainer<T>> where T : class
    {
        /// <summary>
        /// The scroll view and each view placed in the list get this rotation, so text reads
        /// upright while the list grows from the bottom; a view added to _listView without it is
        /// drawn upside down.
        /// </summary>
        private const int RotationDegree = 180;

        /// <summary>
        /// Upper bound passed to the device picker when several photos are picked at once on iOS
        /// and Android.
        /// </summary>
        private const int PickPhotoLimit = 5;

        /// <summary>
        /// Zero-based count of qualifying messages that must pass before the ad banner goes in:
        /// with 1, the banner is added just ahead of the second qualifying message of a page.
        /// </summary>
        private const int AdsIteratorPosition = 1;

        /// <summary>
        /// One limit drives the editor's MaxTextLength, the truncation in the text-changed handler,
        /// the length alert and the check in _Send.
        /// </summary>
        private const int MessageMaxLength = 1500;

        /// <summary>
        /// Text queued in create mode by the callback that _Send hands to AppForm.Validate.
        /// </summary>
        private const string DefaultInputTextValue = "👍";

        /// <summary>
        /// A static field in a generic class, so each closed type T has one semaphore shared by all
        /// of its page instances; it lets only one title fade animation run at a time.
        /// </summary>
        private static readonly SemaphoreSlim SemaphoreSlimLocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Holds the sent and read notice views shown under own messages; entries are hidden when a
        /// new message is sent or arrives, and the list is emptied whenever the content is rebuilt.
        /// </summary>
        private readonly List<View> _noticeViews = new List<View>();

        private readonly bool _isAttachmentsEnabled;

        private readonly bool _isStickersEnabled;

        private readonly bool _isMicEnabled;

        /// <summary>
        /// When true, no typing notification is sent and the photo and spacing pass in
        /// _UpdatePhotosAndSpacing returns at once.
        /// </summary>
        private readonly bool _isMultipleSenderMode;

        /// <summary>
        /// Message being edited; the Edit action sets it, _Send reads it while the editor is in
        /// edit mode, and _Send or _Cancel clear it.
        /// </summary>
        private ThreadListItem _selectedItem;

        private readonly RouteRequest _req;

        private readonly string _placeholder;

        private readonly string _notifyKey;

        private readonly Type _type;

        private readonly Type _typeGalleryComments;

        private readonly Type _typeGalleryItem;

        private readonly Type _typeNewsfeedComments;

        private readonly Type _typeNewsfeedItem;


        /// <summary>
        /// Panel area of the form for the emoji, sticker and GIF pickers and the audio recorder;
        /// many actions clear its children to close whatever panel is open.
        /// </summary>
        private StackLayout _output;

        /// <summary>
        /// Child 0 is the typing indicator, sent and received messages are inserted at index 1 and
        /// later pages are added at the end, which the rotation draws at the top of the screen.
        /// </summary>
        private StackLayout _listView;

        private ScrollContentPlaceholderView _scrollContentView;

        private HiddenResultPlaceholderView _noResultView;

        private HiddenResultPlaceholderView _firstResultView;

        private CustomEditor _editor;

        private ButtonsView _buttons;

        private ReplyViewModel _reply;

        private ScrollView _scrollView;

        private PreloaderLayoutView _preloaderView;

        private FormView _formView;

        private Grid _typingIndicator;

        /// <summary>
        /// Replaced by the first page and extended by each later page; edit and delete write the
        /// new text back into the matching entries.
        /// </summary>
        private List<ThreadListItem> _items;

        /// <summary>
        /// Other member of the thread, taken from the first page; live events from any other sender
        /// are ignored.
        /// </summary>
        private MemberListItem _member;

        /// <summary>
        /// Message chosen for a reply; its id goes as quotedMessageId to every send until a send
        /// succeeds or the reply view is closed.
        /// </summary>
        private ThreadListItem _quotedMessage;

        /// <summary>
        /// Written into the request's page parameter just before the next page is loaded.
        /// </summary>
        private long _nextPage;

        /// <summary>
        /// When false the scroll handler stops before its end-of-content check, so no further page
        /// is requested.
        /// </summary>
        private bool _hasNextPage;

        /// <summary>
        /// Set when a banner is added and not cleared anywhere in this class, so pages loaded
        /// afterwards get no second banner.
        /// </summary>
        private bool _isAdBannerInitialized;

        /// <summary>
        /// Keeps repeated taps from opening the translate popup more than once at a time.
        /// </summary>
        private bool _isTranslateEventTriggered;

        /// <summary>
        /// Shared by the summary and first-message actions, so a running one also blocks the other.
        /// </summary>
        private bool _isAgentEventTriggered;

        /// <summary>
        /// Hides the typing indicator 6 seconds after the last incoming typing event; a new event
        /// replaces it.
        /// </summary>
        private Timer _typingIndicatorHideTimer;

        /// <summary>
        /// Non-null while a typing notification sent in the last 5 seconds is still in effect,
        /// which limits outgoing notifications to one per 5 seconds.
        /// </summary>
        private Timer _typingIndicatorUpdateTimer;

        /// <summary>
        /// Keeps the last unread divider built; the user's next successful send hides it.
        /// </summary>
        private StackLayout _unreadMessagesDivider;


        protected RouteParams RequestParams => _req.Params;


        protected List<ThreadListItem> Items => _items;


        /// <summary>
        /// LongPressedCallback recognizes the chosen option by comparing the returned string with
        /// these labels, so each label must translate to distinct text.
        /// </summary>
        protected readonly string ActionSheetClose = Translation.T("Uždaryti");

        protected readonly string ActionSheetBlock = Translation.T("Blokuoti");

        protected readonly string ActionSheetBlockAndReport = Translation.T("Blokuoti ir pranešti");

        protected readonly string ActionSheetReport = Translation.T("Pranešti");

        private readonly string ActionSheetShare = Translation.T("Dalintis");

        protected readonly string ActionSheetLike = Translation.T("Patinka");

        private readonly string ActionSheetReply = Translation.T("Atsakyti");

        private readonly string ActionSheetRemoveLike = Translation.T("Nepatinka");

        protected readonly string ActionSheetDelete = Translation.T("Trinti");

        private readonly string ActionSheetEdit = Translation.T("Koreguoti");

        private readonly string ActionSheetTranslate = Translation.T("Išversti");


        /// <summary>
        /// stickers, attachments and mic switch the matching form controls on; placeholder appears
        /// in the empty editor, and notifyKey goes to NotifyLayoutView for live events.
        /// </summary>
        protected GenericBaseThreadPage(RouteRequest req, string placeholder, string notifyKey = null, bool stickers = true, bool attachments = true, bool mic = true, bool isMultipleSenderMode = false)
            : base(req)
        {
            _req = req;
            _placeholder = placeholder;
            _notifyKey = notifyKey;
            _isStickersEnabled = stickers;
            _isAttachmentsEnabled = attachments;
            _isMicEnabled = mic;
            // The runtime type and four gallery and newsfeed page types are kept for _ListItem,
            // which compares them to decide whether title taps are handled.
            _type = GetType();
            _typeGalleryComments = typeof(CommentsPage);
            _typeGalleryItem = typeof(Pages.Gallery.ItemPage);
            _typeNewsfeedComments = typeof(Pages.Newsfeed.CommentsPage);
            _typeNewsfeedItem = typeof(Pages.Newsfeed.ItemPage);
            _isMultipleSenderMode = isMultipleSenderMode;
            // The view tree is built here, so the virtual Prepend and PrependFormView run before
            // any derived constructor body has run.
            _Constructor();
        }

        protected override void OnDisappearing()
        {
            // Playback and recording are stopped in work queued on the main thread and not
            // awaited, so base.OnDisappearing runs before they finish.
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                var mediaManager = CrossMediaManager.Current;
                if (mediaManager != null && mediaManager.IsPlaying())
                {
                    await mediaManager.Stop();
                }

                var audioRecorderManager = AudioRecorderManager.Current;
                if (audioRecorderManager != null && audioRecorderManager.IsRecording)
                {
                    await audioRecorderManager.StopRecording();
                }
            });

            base.OnDisappearing();
        }

        protected override void BeforeContent()
        {
        }

        protected override void BeforeShouldReload()
        {
            // Each reload starts from page 0 instead of the page last reached by scrolling.
            _req.Params.Set("page", 0);
        }

        /// <summary>
        /// Public way to reload the thread from page 0; it passes true to Update.
        /// </summary>
        public async Task ResetPageIndexAndUpdate()
        {
            _req.Params.Set("page", 0);
            await Update(true);
        }

        /// <summary>
        /// Nothing is dropped when the DB cache is off; with an id the member's profile and
        /// message-profile entries go as well, and the three message list keys are dropped in every
        /// enabled case.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled)
            {
                return;
            }

            if (id != null)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, id);
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageProfile, id);
            }

            await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
            {
                RouterRequestCacheKey.MessageAll,
                RouterRequestCacheKey.MessageUnread,
                RouterRequestCacheKey.MessageImportant
            });
        }

        /// <summary>
        /// Receives each loaded page: a page without a previous page replaces _items and rebuilds
        /// the whole view, while a later page is appended to the existing list view and its items
        /// added to _items.
        /// </summary>
        protected void PaginatorCallback(IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user)
        {
            if (paginator == null || user == null)
            {
                // A missing paginator or user is reported and the user is sent to the auth page
                // without any view change.
                Reports.Assert(false, GetType(), "DisplayAuthPage", $"PaginatorCallback (paginator is null: {paginator == null}; user is null: {user == null})");
                App.Instance.DisplayAuthPage();
                return;
            }

            // Stored before the branch so the scroll handler sees the new paging state for first
            // and later pages alike.
            _nextPage = paginator.NextPage;
            _hasNextPage = paginator.HasNextPage;

            if (paginator.HasPreviousPage)
            {
                _AfterPaginatorAppendCallback(_listView, paginator, user);
                _items.AddRange(paginator.List);
                return;
            }

            _items = paginator.List;
            _AfterPaginatorCallback(paginator, user);
        }

        /// <summary>
        /// The virtual hooks below default to empty layouts, no-ops, false or null results;
        /// subclasses override the ones their thread type needs.
        /// </summary>
        protected virtual StackLayout Prepend()
        {
            return new StackLayout();
        }

        protected virtual void SetDefaultInputText(string input)
        {
        }

        protected virtual string DefaultInputText()
        {
            return string.Empty;
        }

        protected virtual bool IsValid(string message)
        {
            return true;
        }

        /// <summary>
        /// A null result is how every send action detects failure, so the defaults here always lead
        /// to the retry notice.
        /// </summary>
        protected virtual Task<GenericContainer<ThreadListItem>> Send(string message, long? quotedMessageId = default)
        {
            return Task.FromResult<GenericContainer<ThreadListItem>>(null);
        }

        protected virtual Task<GenericContainer<ThreadListItem>> SendImage(Stream data, long? quotedMessageId = default)
        {
            return Task.FromResult<GenericContainer<ThreadListItem>>(null);
        }

        protected virtual Task<GenericContainer<ThreadListItem>> SendAudio(Stream data, long? quotedMessageId = default)
        {
            return Task.FromResult<GenericContainer<ThreadListItem>>(null);
        }

        protected virtual Task<GenericContainer<ThreadListItem>> SendImage(byte[] dat, long? quotedMessageId = default)
        {
            return Task.FromResult<GenericContainer<ThreadListItem>>(null);
        }

        protected virtual Task<GenericContainer<ThreadListItem>> SendSticker(long pack, long name, long? quotedMessageId = default)
        {
            return Task.FromResult<GenericContainer<ThreadListItem>>(null);
        }

        protected virtual Task<GenericContainer<ThreadListItem>> SendGiphy(string id, int width, int height, long? quotedMessageId = default)
        {
            return Task.FromResult<GenericContainer<ThreadListItem>>(null);
        }

        /// <summary>
        /// A null result makes the summary item show the retry notice.
        /// </summary>
        protected virtual Task<GenericContainer<ThreadListItem>> ReadSummary(long id)
        {
            return Task.FromResult<GenericContainer<ThreadListItem>>(null);
        }

        /// <summary>
        /// Used only through FirstResultCallback, which runs only when FirstResultValid is
        /// overridden to return true.
        /// </summary>
        protected virtual View FirstResult(ThreadListItem item, Action profileCallback, Action longPressedCallback = null, Action doubleClickCallback = null)
        {
            return new StackLayout();
        }

        protected virtual View NoResult()
        {
            return new NoticeLayoutView(Translation.T("Jokių rezultatų"));
        }

        /// <summary>
        /// A null member is reported and the tap does nothing.
        /// </summary>
        protected async Task ProfilePhotoTapped(MemberListItem item)
        {
            Reports.Assert(item != null, typeof(GenericBaseThreadPage<T>), nameof(ProfilePhotoTapped), "item == null");

            if (item == null)
            {
                return;
            }

            await Navigation.PushAsync(new Members.ProfilePage(item));
        }

        /// <summary>
        /// The result feeds the live message handler, which inserts nothing when it is null.
        /// </summary>
        protected virtual Task<GenericContainer<ThreadListItem>> NotifyCallbackData(CometMessage data)
        {
            return Task.FromResult<GenericContainer<ThreadListItem>>(null);
        }

        /// <summary>
        /// Only the messages profile page drops the message list caches; every other thread type
        /// returns at once.
        /// </summary>
        protected async Task DropListCache()
        {
            if (GetType() != typeof(Messages.ProfilePage))
            {
                return;
            }

            if (Settings.IsDbCacheEnabled)
            {
                await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
                {
                    RouterRequestCacheKey.MessageAll,
                    RouterRequestCacheKey.MessageUnread,
                    RouterRequestCacheKey.MessageImportant
                });
            }
        }

        /// <summary>
        /// any is true when the first page holds at least one message; the notice is shown only for
        /// an empty thread.
        /// </summary>
        protected void NoResultCallback(HiddenResultPlaceholderView layout, MemberListItem member, bool any)
        {
            if (layout == null)
            {
                return;
            }

            // An empty thread with a blocked member, or one whose DontWantToCommunicateId is above
            // 0, leaves the layout as it was and adds no notice.
            if (!any && member != null && (member.IsBlocked || (member.DontWantToCommunicateId ?? 0) > 0))
            {
                return;
            }

            // The empty thread's notice (with the toolbar NoResult builds from the member alone)
            // is not for a thread that has messages.
            layout.IsVisible = !any;
            if (any)
            {
                return;
            }

            // Old children are removed first so repeated reloads do not stack notices.
            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            layout.Children.Add(NoResult());
        }

        /// <summary>
        /// The default false means FirstResultCallback never runs unless a subclass overrides this.
        /// </summary>
        protected virtual bool FirstResultValid(HiddenResultPlaceholderView layout, IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user)
        {
            return false;
        }

        /// <summary>
        /// Hides the scroll view and shows one view built from the first message instead, sized to
        /// the scroll view's current height so the page keeps its layout.
        /// </summary>
        protected void FirstResultCallback(HiddenResultPlaceholderView layout, IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user)
        {
            if (layout == null)
            {
                return;
            }

            Reports.Assert(paginator != null, typeof(GenericBaseThreadPage<T>), nameof(FirstResultCallback), "paginator == null");
            if (paginator == null)
            {
                return;
            }

            Reports.Assert(paginator.List != null, typeof(GenericBaseThreadPage<T>), nameof(FirstResultCallback), "paginator.List == null");
            if (paginator.List == null)
            {
                return;
            }

            var item = paginator.List.FirstOrDefault();
            if (item == null)
            {
                return;
            }

            // Both ids null also counts as the current user's message.
            var isMe = item.User?.Id == user?.Id;

            _scrollView.IsVisible = false;

            layout.HeightRequest = _scrollView.Height;
            layout.IsVisible = true;


            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            layout.Children.Add(FirstResult(item, async () =>
            {
                Reports.Click(GetType(), "Nario profilis");
                await ProfilePhotoTapped(paginator.Member);
            }, () =>
            {
                // This path always passes true as the VIP-only edit flag.
                LongPressedCallback(item, isMe, true);
            }, () =>
            {
                _DoubleClickCallback(item, isMe);
            }));
        }

        /// <summary>
        /// Fills the editor with the subclass's default text after each first page.
        /// </summary>
        protected void FormEditorCallback(CustomEditor layout)
        {
            if (layout == null)
            {
                return;
            }

            layout.Text = DefaultInputText();
        }

        /// <summary>
        /// Wires the form after each first page: the first-answer buttons, form visibility, the
        /// optional summary or first-message action, and the editor and toolbar callbacks.
        /// </summary>
        protected virtual void FormCallback(FormView layout, ButtonsView buttons, IGenericPaginator<ThreadListItem> paginator)
        {
            Reports.Assert(paginator != null, typeof(GenericBaseThreadPage<T>), nameof(FormCallback), "paginator == null");
            if (paginator == null)
            {
                return;
            }

            Reports.Assert(paginator.List != null, typeof(GenericBaseThreadPage<T>), nameof(FormCallback), "paginator.List == null");
            if (paginator.List == null)
            {
                return;
            }

            // The first callback sends a greeting; the second marks the member as not wanted and
            // leaves the page.
            buttons?.FirstAnswerCallback(GetType(), paginator, async () =>
            {
                await SingleRunFunction.SingleRun(async () =>
                {
                    // Example: if the hello popup was last shown 100 days ago, AddDays(90) lies 10
                    // days in the past and the popup opens, and the greeting is then sent only
                    // from its callback.
                    var showHelloInfoPopup = PropertyStorage.HelloInfoPopupLastShownAt.AddDays(90) < DateTime.Now;

                    if (showHelloInfoPopup)
                    {
                        await Navigation.OpenPopup(new HelloInfoPopup(Navigation, () =>
                        {
                            PropertyStorage.HelloInfoPopupLastShownAt = DateTime.Now;
                            sayHi();
                        }));
                        return;
                    }

                    sayHi();
                });

                return;

                void sayHi()
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // The greeting depends only on whether the default locale is active.
                        await _Send(Translation.IsLocaleDefault ? "Labas!" : "Hi!");
                    });
                }
            }, () =>
            {
                var item = paginator.List.FirstOrDefault();
                if (item == null)
                {
                    return;
                }

                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Same pattern as the hello popup with a 30-day gap; only confirming in the
                    // popup records the time and runs the action.
                    var showDontWantToCommunicateInfoPopup = PropertyStorage.DontWantToCommunicateInfoPopupLastShownAt.AddDays(30) < DateTime.Now;

                    if (showDontWantToCommunicateInfoPopup)
                    {
                        await Navigation.OpenPopup(new DontWantToCommunicateInfoPopup(Navigation, paginator.Member.Sex, PropertyStorage.Sex, () =>
                        {
                            PropertyStorage.DontWantToCommunicateInfoPopupLastShownAt = DateTime.Now;
                            performDontWantToCommunicate();
                        }));
                        return;
                    }

                    performDontWantToCommunicate();
                });

                return;

                // Marks the member on the server, tells the profile page about the blocked user
                // id, drops the list caches and then pops the page, in that order.
                async void performDontWantToCommunicate()
                {
                    var profilePage = this as Messages.ProfilePage;

                    await MessageModel.DontWantToCommunicateProfile(paginator.Member.Id);

                    profilePage?.OnUserBlocked((int) item.User.Id);

                    await DropListCache();

                    await NavigationPopAsync();
                }
            });

            Reports.Assert(paginator.Member != null, typeof(GenericBaseThreadPage<T>), nameof(FormCallback), "paginator.Member == null");
            if (paginator.Member == null)
            {
                return;
            }

            var member = paginator.Member;

            if (layout == null)
            {
                return;
            }

            // For a paginator that is not a MessageListPaginator, a new ThreadLock is used and
            // MemberLockTimeLeft counts as null.
            var threadLockDto = (paginator as MessageListPaginator)?.ThreadLock ?? new ThreadLock();

            // The form shows only when all of these hold: no member lock time, a member that is
            // not deleted, blocked or locked, an inactive thread lock, and a
            // DontWantToCommunicateId of null or 0.
            var isFormVisible = (paginator as MessageListPaginator)?.MemberLockTimeLeft == null &&
                                member is {IsDeleted: false, IsBlocked: false, IsLocked: false} &&
                                !threadLockDto.IsActive && member.DontWantToCommunicateId is null or 0;

            layout.IsVisible = isFormVisible;

            Action agentEvent = null;
            Action firstMessageActionCallback = null;

            // The summary action and the first-message suggestion never apply together. The
            // summary needs the setting on, the default locale, a non-admin member and at least 31
            // messages; for example, TotalCount 30 falls through to the suggestion check.
            if (PropertyStorage.IsMessageSummaryEnabled && Translation.IsLocaleDefault && !member.IsAdmin && paginator.TotalCount >= 31)
            {
                agentEvent = AgentEventCallback(member.Id);
            }
            else if (paginator is MessageListPaginator { IsFirstMessageSuggestionActive: true })
            {
                firstMessageActionCallback = FirstMessageActionCallback(member.Id);
            }

            var isTranslateEnabled = (paginator as MessageListPaginator)?.IsTranslateEnabled ?? false;

            // Arguments follow FormView.Callback's order: send, cancel, text changed, a handler
            // that hides the buttons and closes any open panel, then the toolbar actions; null
            // actions are passed when neither the summary nor the suggestion applies.
            layout.Callback(isTranslateEnabled,
                async text => await SingleRunFunction.SingleRun(() => ExtendedMainThread.BeginInvokeOnMainThread(async () => await _Send(text))),
                _Cancel,
                alert => ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Text over 1500 characters is cut back to 1500, and the alert is visible once
                    // the length reaches 1500.
                    if (_editor?.Text?.Length > MessageMaxLength)
                    {
                        _editor.Text = _editor.Text.Substring(0, MessageMaxLength);
                    }

                    SetDefaultInputText(_editor?.Text);
                    alert.IsVisible = _editor?.Text?.Length >= MessageMaxLength;

                    // With non-empty text and no timer, one Typing call is sent and a 5-second
                    // timer blocks further calls; emptying the editor stops the timer so the next
                    // keystroke notifies again at once.
                    if (!_isMultipleSenderMode)
                    {
                        if (string.IsNullOrEmpty(_editor?.Text))
                        {
                            stopTypingIndicatorUpdateTimer();
                        }
                        else if (_typingIndicatorUpdateTimer == null)
                        {
                            _typingIndicatorUpdateTimer = new Timer(TimeSpan.FromSeconds(5), stopTypingIndicatorUpdateTimer);
                            _typingIndicatorUpdateTimer.Start();

                            await MessageModel.Typing(member.Id);
                        }
                    }
                }),
                () => ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    if (_buttons != null)
                    {
                        _buttons.IsVisible = false;
                    }

                    if (_output != null)
                    {
                        if (_output.Children.Any())
                        {
                            _output.Children.Clear();
                        }
                    }
                }),
                TakePhotoEventCallback(),
                PickPhotoEventCallback(),
                GiftEventCallback(member),
                TranslateEventCallback(member, isTranslateEnabled),
                agentEvent,
                MicEventCallback(_output),
                _EmotionsEventCallback(_output, EmotionsMenuType.Giphy),
                _EmotionsEventCallback(_output, EmotionsMenuType.Smiles),
                firstMessageActionCallback
            );

            // Sets the field to null even when the timer has already finished, which is what
            // allows the next text change to send a new Typing call.
            void stopTypingIndicatorUpdateTimer()
            {
                if (_typingIndicatorUpdateTimer != null && _typingIndicatorUpdateTimer.Running)
                {
                    _typingIndicatorUpdateTimer.Stop();
                }

                _typingIndicatorUpdateTimer = null;
            }
        }

        protected void ContentCallback(ScrollContentPlaceholderView layout, IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user)
        {
            if (layout == null)
            {
                return;
            }

            // Notice references belong to the list views being discarded, so they are dropped
            // before the new list is built.
            if (_noticeViews != null)
            {
                _noticeViews.Clear();
            }

            if (layout.Children.Any())
            {
                layout.Children.Clear();
            }

            layout.Children.Add(_List(paginator, user));
        }

        /// <summary>
        /// Loads 12 more items while list is showing from top to bottom
        /// </summary>
        private void ScrollCallback(List<ThreadListItem> list)
        {
            // After the first page, if the list view is shorter than the page and that page held
            // exactly 12 items, the next page is requested so the screen fills; a page of 11 items
            // requests nothing.
            if (list != null && _listView != null && _listView.Height < Content.Height)
            {
                if (list.Count.Equals(12))
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () => await _LoadNextPage());
                }
            }
        }

        /// <summary>
        /// Placed between the message scroll view and the form.
        /// </summary>
        protected virtual View PrependFormView()
        {
            return new StackLayout();
        }



        private void _Constructor()
        {
            // Child order sets the stacking from top to bottom; the factory calls also set
            // _noResultView, _firstResultView, _scrollView and _formView, which the callbacks rely
            // on later.
            var layout = new StackLayout
            {
                Padding = 0,
                Spacing = 0,
                BackgroundColor = StyleKit.ThreadBackgroundColor,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    Prepend(),
                    _NoResultView(),
                    _FirstResultView(),
                    _ScrollView(),
                    PrependFormView(),
                    _FormView()
                }
            };

            // Events are acted on only for the member whose thread is open; any that arrive before
            // the first page sets _member are dropped.
            var notifyLayout = new NotifyLayoutView(this, layout, _notifyKey, message =>
            {
                if (_member == null)
                {
                    return;
                }

                if (message.SenderId != _member.Id)
                {
                    return;
                }

                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    if (string.Equals(message.MessageType, "typing"))
                    {
                        if (_typingIndicator != null)
                        {
                            _typingIndicator.IsVisible = true;

                            if (_typingIndicatorHideTimer != null && _typingIndicatorHideTimer.Running)
                            {
                                _typingIndicatorHideTimer.Stop();
                            }

                            // Each typing event replaces the 6-second hide timer, so the indicator
                            // stays up while events keep arriving.
                            _typingIndicatorHideTimer = new Timer(TimeSpan.FromSeconds(6), () => { _typingIndicator.IsVisible = false; });
                            _typingIndicatorHideTimer.Start();
                        }
                    }
                    else if (string.Equals(message.MessageType, "message"))
                    {
                        // The new message goes in through a placeholder, which _InsertPlaceholder
                        // replaces with the fetched item.
                        var data = await NotifyCallbackData(message);
                        if (data == null)
                        {
                            return;
                        }

                        _Insert(l =>
                        {
                            if (l != null)
                            {
                                _InsertPlaceholder(data, l);
                            }

                            // Only the first ListItemView among the children, the newest item just
                            // above the typing indicator, keeps the double-tap-to-like hint.
                            var views = _listView.Children.Where(x => x.GetType() == typeof(ListItemView)).Cast<ListItemView>();

                            var enumerable = views.ToList();
                            if (enumerable.Count > 0)
                            {
                                enumerable.ForEach(x => x.IsDoubleTapToLikeVisible = false);
                                enumerable.First().IsDoubleTapToLikeVisible = true;
                            }

                            // An incoming message hides every sent or read notice.
                            if (_noticeViews != null)
                            {
                                foreach (var item in _noticeViews.ToList())
                                {
                                    if (item != null)
                                    {
                                        item.IsVisible = false;
                                    }
                                }
                            }
                        });
                    }
                    else if (string.Equals(message.MessageType, "message_reaction"))
                    {
                        // Reaction, removal and deletion events change an item view only if that
                        // message is currently in the list.
                        var itemView = _ListViewElement(long.Parse(message.MessageId()));
                        if (itemView != null)
                        {
                            itemView.Like();
                        }
                    }
                    else if (string.Equals(message.MessageType, "message_reaction_remove"))
                    {
                        var itemView = _ListViewElement(long.Parse(message.MessageId()));
                        if (itemView != null)
                        {
                            itemView.RemoveLike();
                        }
                    }
                    else if (string.Equals(message.MessageType, "message_deleted"))
                    {
                        var itemView = _ListViewElement(long.Parse(message.MessageId()));
                        if (itemView != null)
                        {
                            itemView.Delete();
                        }
                    }
                    else if (string.Equals(message.MessageType, "message_edited"))
                    {
                        // The edited text is fetched from the server by thread and message id
                        // before the view is updated.
                        var threadId = int.Parse(message.ThreadId());
                        var messageId = int.Parse(message.MessageId());

                        var text = await MessageModel.Text(threadId, messageId);

                        var itemView = _ListViewElement(long.Parse(message.MessageId()));
                        if (itemView != null)
                        {
                            itemView.Update(text);
                        }
                    }
                    else if (string.Equals(message.MessageType, "gift") || string.Equals(message.MessageType, "friendinvite"))
                    {
                        // Gift and friend-invite events reload the whole thread.
                        await Update(true);
                    }
                });
            });

            // Hidden until _LoadNextPage shows it; its visibility also acts as the guard against
            // overlapping page loads.
            _preloaderView = new PreloaderLayoutView {IsVisible = false};

            BackgroundColor = StyleKit.ThreadFormBackgroundColor;
            Content = new BackgroundPreloaderView(notifyLayout, _preloaderView);
        }

        private View _ScrollView()
        {
            // Builds the rotated scroll view and the handler that restores iOS offsets and loads
            // more pages near the end of the content.
            _scrollContentView = new ScrollContentPlaceholderView();

            if (Device.RuntimePlatform == Device.Android)
            {
                // Android 9 gets CustomScrollView; other Android versions, like iOS, get a plain
                // ScrollView, all with the same rotation and content.
                _scrollView = DependencyService.Get<Services.IDeviceInfo>().OsVersion.Major == 9 ? new CustomScrollView() : new ScrollView();
                _scrollView.Rotation = RotationDegree;
                _scrollView.HorizontalOptions = _scrollView.VerticalOptions = LayoutOptions.FillAndExpand;
                _scrollView.Content = _scrollContentView;
            }
            else
            {
                _scrollView = new ScrollView
                {
                    Rotation = RotationDegree,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Content = _scrollContentView
                };
            }

            // Last non-zero iOS scroll offset, kept for the restore below.
            double heightCallback = 0;
            _scrollView.Scrolled += async (sender, e) =>
            {
                if (!(sender is ScrollView scrollView))
                {
                    return;
                }

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS, an event at offset 0 after the view had passed 15 units is answered
                    // by scrolling back to the saved offset, and the event goes no further.
                    // Example: saved 240 and an event at 0 give ScrollToAsync(0, 240).
                    if (Math.Abs(e.ScrollY) < double.Epsilon && heightCallback > 15)
                    {
                        await scrollView.ScrollToAsync(0, heightCallback, false);
                        return;
                    }

                    if (Math.Abs(scrollView.ScrollY) > double.Epsilon)
                    {
                        heightCallback = scrollView.ScrollY;
                    }
                }

                if (!_hasNextPage)
                {
                    return;
                }

                // Loads when the offset is within 10 units of the end of the content, which the
                // rotation places at the top of the screen. Example: content 2000 and view 600
                // trigger from offset 1390.
                if (scrollView.ContentSize.Height - scrollView.Height - 10 <= e.ScrollY)
                {
                    await _LoadNextPage();
                }
            };

            return _scrollView;
        }

        private HiddenResultPlaceholderView _NoResultView()
        {
            return _noResultView = new HiddenResultPlaceholderView();
        }

        private HiddenResultPlaceholderView _FirstResultView()
        {
            return _firstResultView = new HiddenResultPlaceholderView();
        }

        /// <summary>
        /// Creates the editor, the output panel, the buttons and the reply view, and keeps each in
        /// a field that the send and panel callbacks use.
        /// </summary>
        private View _FormView()
        {
            _output = new StackLayout();

            _buttons = new ButtonsView();

            _reply = new ReplyViewModel();

            _editor = new CustomEditor
            {
                AutomationId = "ThreadPageMessageEntry",
                TextColor = StyleKit.ContentTextColor,
                BackgroundColor = StyleKit.ThreadFormBackgroundColor,
                MaxTextLength = MessageMaxLength,
                VerticalOptions = LayoutOptions.FillAndExpand,
                DefaultTextColor = ColorPalette.Grey.Background,
                DefaultText = _placeholder,
                PlaceholderColor = ColorPalette.Grey.Background,
                Placeholder = _placeholder
            };

            // Translation availability is read once, when the page is built.
            return _formView = new FormView(_editor, _output, _buttons, _reply, _isAttachmentsEnabled, _isStickersEnabled, _isMicEnabled, TranslateMessageHelper.IsAvailable());
        }

        /// <summary>
        /// Handles a first page: stores the member, then wires the form and editor, the empty
        /// notice, the list content and the fill check, in that order; ScrollCallback measures the
        /// _listView that ContentCallback has just created.
        /// </summary>
        private void _AfterPaginatorCallback(IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user)
        {
            Reports.Assert(paginator != null, typeof(GenericBaseThreadPage<T>), nameof(_AfterPaginatorCallback), "paginator == null");
            if (paginator == null)
            {
                return;
            }

            var hasContent = paginator.List != null && paginator.List.Any();

            _member = paginator.Member;

            FormCallback(_formView, _buttons, paginator);
            FormEditorCallback(_editor);
            NoResultCallback(_noResultView, _member, hasContent);
            ContentCallback(_scrollContentView, paginator, user);
            ScrollCallback(paginator.List);
            if (FirstResultValid(_firstResultView, paginator, user))
            {
                FirstResultCallback(_firstResultView, paginator, user);
            }
        }

        /// <summary>
        /// Returns at once while a load is shown as running; otherwise it shows a transparent
        /// preloader at the top, sets the page parameter to _nextPage and syncs the request, hiding
        /// the preloader afterwards.
        /// </summary>
        private async Task _LoadNextPage()
        {
            if (_preloaderView.IsVisible)
            {
                return;
            }

            _preloaderView.IsVisible = true;
            _preloaderView.BackgroundColor = Color.Transparent;
            _preloaderView.VerticalOptions = LayoutOptions.Start;

            _req.Params.Set("page", _nextPage);
            await Sync(_req, true, false);

            _preloaderView.IsVisible = false;
        }

        /// <summary>
        /// The placeholder holds a preloader and sits on the user's own side.
        /// </summary>
        private void _Insert(Action<ListItemView> callback)
        {
            var layout = new ListItemView(new PreloaderLayoutView(), true);
            _Insert(callback, layout);
        }

        /// <summary>
        /// With no list view nothing is inserted and the callback is not run; otherwise the typing
        /// indicator hides, the scroll view replaces any empty or first-result view, and the
        /// callback starts the actual send.
        /// </summary>
        private void _Insert(Action<ListItemView> callback, ListItemView layout)
        {
            if (_listView == null)
            {
                return;
            }

            if (_typingIndicator != null)
            {
                _typingIndicator.IsVisible = false;
            }

            _Insert(layout);

            _scrollView.IsVisible = true;
            _noResultView.IsVisible = false;
            _firstResultView.IsVisible = false;

            callback?.Invoke(layout);
        }

        private void _Insert(ListItemView layout)
        {
            // Index 1 keeps the typing indicator at index 0, the bottom of the screen; an empty
            // list takes the item at index 0.
            if (_listView.Children.Count > 0)
            {
                _listView.Children.Insert(1, layout);
            }
            else
            {
                _listView.Children.Insert(0, layout);
            }
        }

        /// <summary>
        /// The real item takes the placeholder's index, so its position holds; if the placeholder
        /// is no longer in the list, nothing changes.
        /// </summary>
        private void _Replace(ListItemView old, ListItemView layout)
        {
            if (!_listView.Children.Contains(old))
            {
                return;
            }

            var index = _listView.Children.IndexOf(old);
            if (index == -1)
            {
                return;
            }

            _listView.Children.RemoveAt(index);
            _listView.Children.Insert(index, layout);
        }

        /// <summary>
        /// Adds one page after the existing children with notices, an optional ad banner, an unread
        /// divider and a friendly-member hint, then recomputes photos and spacing; _List uses it
        /// for the first page and PaginatorCallback for later ones.
        /// </summary>
        private void _AfterPaginatorAppendCallback(StackLayout listView, IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user)
        {
            Reports.Assert(paginator != null, typeof(GenericBaseThreadPage<T>), nameof(_AfterPaginatorAppendCallback), "paginator == null");
            if (paginator == null)
            {
                return;
            }

            var i = 0;

            // readTime is the time of the first item flagged IsLastReceiverReadMessage; a newer
            // item from the other side sets the flag and suppresses the read notice. Example: read
            // at 10:00 and a reply from the member at 10:05 gives true.
            var isPreviousAndLastMessageRead = false;
            var readTime = paginator.List.Where(x => x.IsLastReceiverReadMessage).Select(x => x.DateTime).FirstOrDefault();
            if (readTime != default)
            {
                isPreviousAndLastMessageRead = paginator.List.Any(x => x.DateTime > readTime && x.User.Id != user.Id);
            }

            for (var j = 0; j < paginator.List.Count; j++)
            {
                var item = paginator.List[j];

                var isMe = item.User?.Id == user?.Id;
                var isSameUserAsNextMessage = true;
                var isSameUserAsPrevMessage = true;

                // Neighbours are compared in list order, and the first and last items count as
                // matching on their missing side; the j-1 result is passed as isNextFromSameUser
                // and the j+1 result as isPrevFromSameUser.
                if (j < paginator.List.Count - 1)
                {
                    isSameUserAsNextMessage = paginator.List[j].User.Id == paginator.List[j + 1].User.Id;
                }

                if (j > 0)
                {
                    isSameUserAsPrevMessage = paginator.List[j].User.Id == paginator.List[j - 1].User.Id;
                }

                View notice = null;

                // On a first page the first own item met gets a sent notice unless a VIP sees it
                // already read; a null is still stored when the notice is skipped, so the Any
                // check keeps any later own item from getting one.
                if (isMe && !_noticeViews.Any() && !paginator.HasPreviousPage)
                {
                    if (!(PropertyStorage.IsVip && item.IsLastReceiverReadMessage))
                    {
                        notice = new MessageSentNoticeView();
                    }

                    _noticeViews.Add(notice);
                }

                // A VIP sees a read notice on the own item marked last read, unless the other side
                // has written since.
                if (isMe && PropertyStorage.IsVip && item.IsLastReceiverReadMessage && !isPreviousAndLastMessageRead)
                {
                    notice = new MessageReadNoticeView();
                    _noticeViews.Add(notice);
                }

                // Either the All flag or the MessageList flag enables the banner check.
                if (PropertyStorage.AdsVisibility.HasFlag(AdsVisibility.All) || PropertyStorage.AdsVisibility.HasFlag(AdsVisibility.MessageList))
                {
                    var adsViewTypes = new List<Type>
                    {
                        typeof(Messages.ProfilePage)
                    };

                    // Only the messages profile page shows a banner, and items whose other user is
                    // an admin do not count toward its position.
                    if (adsViewTypes.Contains(GetType()) && !_isAdBannerInitialized && !item.OtherUser.IsAdmin)
                    {
                        // i starts at 0: the first qualifying item sees 0, the second sees 1, so
                        // the banner is added just before the second item's view.
                        if (i++ == AdsIteratorPosition)
                        {
                            listView.Children.Add(new AdBannerView(AdBannerSizeType.Size300X280, AdBannerSourceType.ThreadMessage) {Rotation = RotationDegree});
                            _isAdBannerInitialized = !_isAdBannerInitialized;
                        }
                    }
                }

                // The VIP-only edit flag is false for any paginator that is not a
                // MessageListPaginator.
                listView.Children.Add(_ListItem(
                    item,
                    notice,
                    isMe,
                    paginator.Member?.IsDeleted ?? false,
                    (paginator as MessageListPaginator)?.IsMessageEditingForVipMembersOnly ?? false,
                    index: j,
                    isNextFromSameUser: isSameUserAsPrevMessage,
                    isPrevFromSameUser: isSameUserAsNextMessage));

                // The divider follows the item marked IsLastSenderReadMessage in child order,
                // which the rotation draws above that item.
                if (item.IsLastSenderReadMessage)
                {
                    // Only the label is rotated here; the lines look the same either way up.
                    _unreadMessagesDivider = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                        {
                            new BoxView
                            {
                                BackgroundColor = StyleKit.ThreadLightTextOverBackgroundColor,
                                HeightRequest = 1,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.Center
                            },
                            new Label
                            {
                                Text = Translation.T("Neperskaitytos žinutės"),
                                Rotation = RotationDegree,
                                TextColor = StyleKit.ThreadLightTextOverBackgroundColor,
                                FontSize = 13
                            },
                            new BoxView
                            {
                                BackgroundColor = StyleKit.ThreadLightTextOverBackgroundColor,
                                HeightRequest = 1,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.Center
                            }
                        },
                        Padding = new Thickness(20, 16, 20, 8),
                        Margin = 0
                    };

                    listView.Children.Add(_unreadMessagesDivider);
                }
            }

            var hint = new StackLayout
            {
                Padding = new Thickness(10, 25, 10, 10),
                Children =
                {
                    new AppImage
                    {
                        WidthRequest = 50,
                        HeightRequest = 50,
                        Source = "ico_friendly_member.png",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        BackgroundColor = Color.Transparent
                    },
                    new Label
                    {
                        Style = StyleKit.ContentLabelStyleH3(),
                        TextColor = StyleKit.ThreadTextOverBackgroundColor,
                        FontAttributes = FontAttributes.Bold,
                        Text = Translation.T("Kitų narių vertinimu draugiškas ir malonus!"),
                        HorizontalTextAlignment = TextAlignment.Center
                    }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                Rotation = RotationDegree
            };

            // The hint appears only on page 0 for a page that is neither empty nor full, when the
            // member has the Friendly badge and none of the page's items came from the current
            // user, whose id is compared as a string. Example: PageSize 20 and 5 items from the
            // member alone add the hint.
            if (paginator.Member.Badges.HasFlag(MemberBadge.Friendly) && paginator.List.Count < paginator.PageSize && paginator.List.Count > 0 && paginator.CurrentPage == 0)
            {
                if (paginator.List.All(x => x.User.Id.ToString() != PropertyStorage.Id))
                {
                    listView.Children.Add(hint);
                }
            }

            _UpdatePhotosAndSpacing();
        }

        /// <summary>
        /// Replaces _listView, puts the typing indicator at index 0, wraps the list in the
        /// paginator-aware ListView and fills it with the first page.
        /// </summary>
        private StackLayout _List(IGenericPaginator<ThreadListItem> paginator, NavigationUserItem user)
        {
            Reports.Assert(paginator != null, typeof(GenericBaseThreadPage<T>), nameof(_List), "paginator == null");
            if (paginator == null)
            {
                return new StackLayout();
            }

            _listView = new StackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            _listView.Children.Add(_TypingListItem(paginator.Member));

            var layout = new ListView(_listView, paginator);

            _AfterPaginatorAppendCallback(_listView, paginator, user);

            return layout;
        }

        /// <summary>
        /// Prefill items show content before the server confirms it; notice is the StackLayout that
        /// later shows the sending, sent or retry text.
        /// </summary>
        private ListItemView _ListItemTextPrefill(bool isMe, string text, View notice = null)
        {
            var layout = MessageBoxView.TextBox(text, true);
            return _ListItemPrefill(layout, isMe, notice);
        }

        private ListItemView _ListItemPhotoPrefill(bool isMe, View notice = null)
        {
            var layout = MessageBoxView.AttachmentTypePhoto(true);
            return _ListItemPrefill(layout, isMe, notice);
        }

        private ListItemView _ListItemSmilePrefill(bool isMe, SmileEmotionItem item, View notice = null)
        {
            var layout = MessageBoxView.AttachmentTypeSticker(item, true);
            return _ListItemPrefill(layout, isMe, notice);
        }

        private ListItemView _ListItemGiphyPrefill(bool isMe, string url, View notice = null)
        {
            var layout = MessageBoxView.AttachmentTypeGiphy(url, true);
            return _ListItemPrefill(layout, isMe, notice);
        }

        private ListItemView _ListItemSummaryPrefill(View notice = null)
        {
            var layout = MessageBoxView.AttachmentTypeSummary();
            return _ListItemPrefill(layout, false, notice);
        }

        /// <summary>
        /// Gives prefill items the shared rotation and padding so they line up with the rest of the
        /// list.
        /// </summary>
        private static ListItemView _ListItemPrefill(View element, bool isMe, View notice = null)
        {
            return new ListItemView(element, isMe, notice)
            {
                Rotation = RotationDegree,
                Padding = new Thickness(8, 0, 8, 6)
            };
        }

        /// <summary>
        /// Keeps the indicator in _typingIndicator so live events and inserts can show or hide it.
        /// </summary>
        private Grid _TypingListItem(MemberListItem user)
        {
            var photo = _Photo(user, false);
            _typingIndicator = new TypingListItemView(user, photo)
            {
                Rotation = RotationDegree
            };

            return _typingIndicator;
        }

        /// <summary>
        /// Own messages cannot be liked; for others the like state is toggled from item.IsLiked.
        /// </summary>
        private void _DoubleClickCallback(ThreadListItem item, bool isMe)
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                if (isMe)
                {
                    return;
                }

                // Caches are dropped first, and the view changes before the server call and the
                // local flag are updated.
                await DropCache(item.OtherUser?.Id);
                await DropListCache();

                if (item.IsLiked)
                {
                    _ListViewElement(item.Id)?.RemoveLike();
                    await MessageModel.RemoveLike(item.ThreadId, item.Id);
                    item.IsLiked = false;
                }
                else
                {
                    _ListViewElement(item.Id)?.Like();
                    await MessageModel.Like(item.ThreadId, item.Id);
                    item.IsLiked = true;
                }
            });
        }

        /// <summary>
        /// Builds the message's action sheet from its type and ownership, then runs the block whose
        /// label matches the choice.
        /// </summary>
        protected virtual void LongPressedCallback(ThreadListItem item, bool isMe, bool isMessageEditForVipMembersOnly)
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                // Any open panel closes before the sheet appears.
                if (_output != null)
                {
                    if (_output.Children.Any())
                    {
                        _output.Children.Clear();
                    }
                }

                var actionSheet = new List<string>();

                // System messages cannot be shared.
                if (item.AttachmentType != (int) MessageAttachmentType.System)
                {
                    actionSheet.Add(ActionSheetShare);
                }

                if (!isMe)
                {
                    // Replying is offered only for others' messages on the messages profile page.
                    if (GetType() == typeof(Messages.ProfilePage))
                    {
                        actionSheet.Insert(0, ActionSheetReply);
                    }

                    // The like option goes at index 1, after the share or reply option, or first
                    // when the action list is still empty.
                    actionSheet.Insert(Math.Min(1, actionSheet.Count), item.IsLiked ? ActionSheetRemoveLike : ActionSheetLike);
                }

                // Own non-deleted text messages get Edit and Delete at the front, other own types
                // only Delete; for example an own text message gives [Edit, Delete, Share].
                // Translate is offered for every message outside that case when available.
                if (item.Status != MessageStatus.Deleted && isMe)
                {
                    if (item.AttachmentType == (int) MessageAttachmentType.Message)
                    {
                        actionSheet.Insert(0, ActionSheetEdit);
                        actionSheet.Insert(1, ActionSheetDelete);
                    }
                    else
                    {
                        actionSheet.Insert(0, ActionSheetDelete);
                    }
                }
                else if (TranslateMessageHelper.IsAvailable(item))
                {
                    actionSheet.Add(ActionSheetTranslate);
                }

                var title = Translation.T("Žinutės valdymas");
                // The choice is matched by string in the blocks below; Close or dismissal matches
                // none of them.
                var action = await DisplayActionSheet(title, ActionSheetClose, null, actionSheet.ToArray());

                //Reply
                if (action == ActionSheetReply)
                {
                    // The quote stays set until the reply view's close callback or a successful
                    // send clears it.
                    _quotedMessage = item;
                    _reply.Callback(item, layout =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(() =>
                        {
                            _quotedMessage = null;

                            if (layout != null)
                            {
                                if (layout.Children.Any())
                                {
                                    layout.Children.Clear();
                                }
                            }
                        });
                    });

                    if (_editor != null && !_editor.IsFocused)
                    {
                        try
                        {
                            _editor.Focus();
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }

                //Like
                if (action == ActionSheetLike)
                {
                    _ListViewElement(item.Id)?.Like();

                    await DropCache(item.OtherUser?.Id);
                    await DropListCache();
                    await MessageModel.Like(item.ThreadId, item.Id);
                }

                //Remove like
                if (action == ActionSheetRemoveLike)
                {
                    _ListViewElement(item.Id)?.RemoveLike();

                    await DropCache(item.OtherUser?.Id);
                    await DropListCache();
                    await MessageModel.RemoveLike(item.ThreadId, item.Id);
                }

                //Edit
                if (action == ActionSheetEdit)
                {
                    // When editing is VIP-only, a non-VIP user gets a popup leading to the VIP
                    // page; otherwise the message goes into the editor in edit mode, and _Send
                    // later treats the text as an edit of _selectedItem.
                    if (!PropertyStorage.IsVip && isMessageEditForVipMembersOnly)
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new MessageEditIsForVipMembersOnlyPopup(Navigation, () =>
                            {
                                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false));
                                });
                            }));
                        });
                    }
                    else
                    {
                        _selectedItem = item;

                        if (_editor != null)
                        {
                            BugFixHelper.BugFix41644(_editor);
                            _editor.EditorMode = EditorMode.Edit;
                            _editor.Text = Media.Message(item.Message);

                            if (!_editor.IsFocused)
                            {
                                try
                                {
                                    _editor.Focus();
                                }
                                catch
                                {
                                    // ignored
                                }
                            }
                        }
                    }
                }

                //Translate
                if (action == ActionSheetTranslate)
                {
                    // Translation is VIP-only: the item shows "..." while waiting and keeps it
                    // when the server returns no text.
                    if (PropertyStorage.IsVip)
                    {
                        var itemView = _ListViewElement(item.Id);
                        if (itemView == null)
                        {
                            return;
                        }

                        itemView.Update("...");

                        var result = await MessageModel.TranslateMessage(item.ThreadId, item.Id);
                        if (result != null && !string.IsNullOrEmpty(result.Data))
                        {
                            itemView.Update(result.Data);
                        }
                    }
                    else
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new TranslateMessagePopup(Navigation, false, null));
                        });
                    }
                }

                //Delete
                if (action == ActionSheetDelete)
                {
                    // Deletion is allowed for VIP users, when editing is not VIP-only, or for
                    // system messages; the view is marked deleted before the server call.
                    if (PropertyStorage.IsVip || !isMessageEditForVipMembersOnly || item.AttachmentType == (int) MessageAttachmentType.System)
                    {
                        var itemView = _ListViewElement(item.Id);
                        if (itemView == null)
                        {
                            return;
                        }

                        itemView.Delete();

                        // Without OtherUser no server call is made, while the view already shows
                        // the message as deleted.
                        if (item.OtherUser == null)
                        {
                            return;
                        }

                        await MessageModel.Delete(item.ThreadId, item.Id, item.OtherUser.Id);

                        if (_items == null || !_items.Any())
                        {
                            return;
                        }

                        // Local copies get the deleted label as their text, and the first item,
                        // given _member as its user, goes to ThreadCallbackDataHelper before the
                        // caches are dropped.
                        _items.ForEach(x =>
                        {
                            if (x.Id == item.Id)
                            {
                                x.Message = Translation.T("Žinutė ištrinta");
                            }
                        });

                        var firstItem = _items.First();
                        if (firstItem == null)
                        {
                            return;
                        }

                        firstItem.User = _member;

                        await ThreadCallbackDataHelper.Callback(firstItem, Navigation, true);
                        await DropCache(item.OtherUser.Id);
                        await DropListCache();
                    }
                    else
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new MessageEditIsForVipMembersOnlyPopup(Navigation, () =>
                            {
                                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false));
                                });
                            }));
                        });
                    }
                }

                //Share
                if (action == ActionSheetShare)
                {
                    var message = item.Message;

                    // Outside the default locale, video messages share the attachment instead of
                    // the message text.
                    if (item.AttachmentType == (int) MessageAttachmentType.Video)
                    {
                        message = Translation.IsLocaleDefault ? item.Message : item.Attachment;
                    }

                    if (!string.IsNullOrEmpty(message))
                    {
                        Reports.Click(GetType(), "Dalintis");

                        await Share.RequestAsync(new ShareTextRequest
                        {
                            Title = Translation.T("Dalinuosi žinute"),
                            Text = Media.Message(message),
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Base method for creating message items
        /// </summary>
        private ListItemView _ListItem(ThreadListItem item, View notice, bool isMe, bool isDeleted = false, bool isMessageEditForVipMembersOnly = false, double rotation = RotationDegree, int index = 0, bool isNextFromSameUser = false, bool isPrevFromSameUser = false)
        {
            // Builds a full message view and wires every action it can raise: title taps, long
            // press, double tap, text suggestions, summary rating, friendship and album requests,
            // games and conversation rating.
            Reports.Assert(item != null, typeof(GenericBaseThreadPage<T>), nameof(_ListItem), "item == null");

            if (item == null)
            {
                return new ListItemView(new StackLayout(), isMe);
            }

            // Items with AttachmentType -1 get no photo.
            var photo = item.AttachmentType != -1 ? _Photo(item.User, isMe) : null;

            // On gallery and newsfeed pages a title tap only closes the output panel.
            var isOtherTypeVisible = _type == _typeGalleryComments || _type == _typeGalleryItem || _type == _typeNewsfeedComments || _type == _typeNewsfeedItem;

            var layout = new ListItemView(item, photo, notice, Title, isMe, isDeleted, isOtherTypeVisible, title =>
                {
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        if (_output != null)
                        {
                            if (_output.Children.Any())
                            {
                                _output.Children.Clear();
                            }
                        }

                        if (isOtherTypeVisible)
                        {
                            return;
                        }

                        // The semaphore is released in finally, so a failed animation does not
                        // block later ones.
                        await SemaphoreSlimLocker.WaitAsync();

                        try
                        {
                            // A visible title fades out over one second and is then hidden; a
                            // hidden one is shown at opacity 0 and faded in over one second.
                            if (title.IsVisible)
                            {
                                await title.FadeTo(0, 1000);
                                title.IsVisible = false;
                                return;
                            }

                            await title.FadeTo(0, 0);
                            title.IsVisible = true;
                            await title.FadeTo(1, 1000);
                        }
                        finally
                        {
                            SemaphoreSlimLocker.Release();
                        }
                    });
                }, () =>
                {
                    LongPressedCallback(item, isMe, isMessageEditForVipMembersOnly);
                }, () =>
                {
                    _DoubleClickCallback(item, isMe);
                }, (sender, text) =>
                {
                    // Text handed over by the item is sent as an own message through a new
                    // placeholder, just like typed text.
                    var textNotice = new StackLayout();

                    _Insert(async l =>
                    {
                        if (l == null)
                        {
                            return;
                        }

                        await _SendTextAction(l, textNotice, text);
                    }, _ListItemTextPrefill(true, text, textNotice));
                },
                async text => { await MessageModel.RateSummary(item.User.Id, text); },
                async () =>
                {
                    // Accept, reject and cancel follow one pattern: they need a connection, call
                    // the account model, drop the friendship cache key when the DB cache is on,
                    // drop the member caches and reload with false.
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }

                    if (item.User == null)
                    {
                        return;
                    }

                    var result = await AccountModel.AcceptFriendshipRequest(item.User.Id);
                    if (result == null)
                    {
                        return;
                    }

                    if (Settings.IsDbCacheEnabled)
                    {
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipAccept, null);
                    }

                    await DropCache(item.OtherUser?.Id);
                    await Update(false);
                },
                async () =>
                {
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }

                    if (item.User == null)
                    {
                        return;
                    }

                    var result = await AccountModel.RejectFriendshipRequest(item.User.Id);
                    if (result == null)
                    {
                        return;
                    }

                    if (Settings.IsDbCacheEnabled)
                    {
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipReject, null);
                    }

                    await DropCache(item.OtherUser?.Id);
                    await DropListCache();
                    await Update(false);
                },
                async () =>
                {
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }

                    if (item.User == null)
                    {
                        return;
                    }

                    await AccountModel.CancelFriendshipRequest(item.OtherUser.Id);

                    if (Settings.IsDbCacheEnabled)
                    {
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipReject, null);
                    }

                    await DropCache(item.OtherUser?.Id);
                    await Update(false);
                },
                async id =>
                {
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }

                    if (item.User == null)
                    {
                        return;
                    }

                    // Album allow and deny stop when the server returns null; otherwise they drop
                    // the gallery request cache and reload.
                    var result = await GalleryModel.AllowAlbumView(id, item.User.Id, item.Id, item.ThreadId);

                    if (result == null)
                    {
                        return;
                    }

                    if (Settings.IsDbCacheEnabled)
                    {
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryRequest, null);
                    }

                    await DropCache(item.OtherUser?.Id);
                    await Update(false);
                },
                async id =>
                {
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();
                        return;
                    }

                    if (item.User == null)
                    {
                        return;
                    }

                    var result = await GalleryModel.DenyAlbumView(id, item.User.Id, item.Id, item.ThreadId);

                    if (result == null)
                    {
                        return;
                    }

                    if (Settings.IsDbCacheEnabled)
                    {
                        await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.GalleryRequest, null);
                    }

                    await DropCache(item.OtherUser?.Id);
                    await Update(false);
                },
                async id => { await Navigation.PushAsync(new AlbumPage(id)); },
                async () => { await Navigation.OpenPage(new QuestionGame.MainPage()); },
                async () => { await Navigation.PushAsync(new TaggingGamePage()); },
                async () => { await Navigation.PushAsync(new WouldLikeGamePage()); },
                async id => { await Navigation.PushAsync(new AlbumPage(id, isMe, isMe)); },
                async rate =>
                {
                    // The message profile cache is always dropped after rating, and a Bad rating
                    // then opens the block popup.
                    await MessageModel.RateConversation(item.User.Id, item.ThreadId, item.Id, rate);
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageProfile, item.User.Id);

                    if (rate == ConversationRating.Bad)
                    {
                        await Navigation.OpenPopup(new BlockMemberPopup(Navigation, BlockMemberPopupType.RateAndBlock, item.User.Id, 0));
                    }
                },
                index,
                isNextFromSameUser,
                isPrevFromSameUser)
            {
                Rotation = rotation,
            };

            return layout;
        }

        /// <summary>
        /// Returns the first ListItemView whose MessageId equals id, skipping other child types;
        /// null when the list is missing, empty or lacks that message.
        /// </summary>
        private ListItemView _ListViewElement(long id)
        {
            if (_listView == null)
            {
                return null;
            }

            if (!_listView.Children.Any())
            {
                return null;
            }

            return _listView.Children.FirstOrDefault(x => x is ListItemView itemView && itemView.MessageId == id) as ListItemView;
        }

        /// <summary>
        /// A tap on the photo opens the member's profile through ProfilePhotoTapped.
        /// </summary>
        private AppImage _Photo(MemberListItem user, bool isMe)
        {
            return new Models.Views.Thread.PhotoView(user, isMe, async () => { await ProfilePhotoTapped(user); });
        }

        /// <summary>
        /// Opens the gift page for the member; a null member is reported and ignored.
        /// </summary>
        protected virtual Action GiftEventCallback(MemberListItem member)
        {
            return async () =>
            {
                Reports.Assert(member != null, typeof(GenericBaseThreadPage<T>), nameof(GiftEventCallback), "member == null");

                if (member == null)
                {
                    return;
                }

                await Navigation.PushAsync(new Gift.MainPage(member.Id, Translation.T("Dovanoti dovaną")));
            };
        }

        /// <summary>
        /// The flag blocks repeated taps until the popup call on the main thread has returned;
        /// confirming in the popup toggles translation for the member, drops its caches and
        /// reloads.
        /// </summary>
        protected virtual Action TranslateEventCallback(MemberListItem member, bool enabled)
        {
            return async () =>
            {
                if (!_isTranslateEventTriggered)
                {
                    _isTranslateEventTriggered = true;

                    await SingleRunFunction.SingleRun(() =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new TranslateMessagePopup(Navigation, enabled, async () =>
                            {
                                await MessageModel.ToggleTranslateMessage(member.Id);
                                await DropCache(member.Id);
                                await Update(true);
                            }));

                            _isTranslateEventTriggered = false;
                        });
                    });
                }
            };
        }

        /// <summary>
        /// The popup's first callback copies non-empty chosen text into the editor; its second
        /// opens the VIP page.
        /// </summary>
        private Action FirstMessageActionCallback(long memberId)
        {
            return async () =>
            {
                if (!_isAgentEventTriggered)
                {
                    _isAgentEventTriggered = true;

                    await SingleRunFunction.SingleRun(() =>
                    {
                        ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.OpenPopup(new FirstMessagePopup(Navigation, memberId, text =>
                                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                                {
                                    if (string.IsNullOrEmpty(text))
                                    {
                                        return;
                                    }

                                    _editor.Text = text;
                                }), async () =>
                                {
                                    await Navigation.PushAsync(Payments.BasePage.CreateVipPage(false));
                                }));

                            _isAgentEventTriggered = false;
                        });
                    });
                }
            };
        }

        /// <summary>
        /// Shows a consent dialog when the stored date has passed; accepting moves that date three
        /// days ahead, so for example a tap on the next day goes straight to the summary.
        /// </summary>
        protected virtual Action AgentEventCallback(long memberId)
        {
            return async () =>
            {
                if (_isAgentEventTriggered)
                {
                    return;
                }

                // A run already flagged, or _items not yet loaded, ends the tap without action.
                if (_items == null)
                {
                    return;
                }

                _isAgentEventTriggered = true;

                if (_items.FirstOrDefault() == null)
                {
                    return;
                }

                await SingleRunFunction.SingleRun(async () =>
                {
                    if (PropertyStorage.MessageSummaryLastUpdatedAt < DateTime.Now)
                    {
                        var showInfoPopup = await Confirm(string.Join($"{Environment.NewLine}{Environment.NewLine}", new[]
                        {
                            Translation.T("Išbandyk pokalbio santrauką su dirbtinio intelekto pagalba!"),
                            Translation.T("Perskaitęs santrauką galėsi prisiminti, kokias temas jau aptarėte, taip kils idėjų tolimesniam pokalbiui!")
                        }), Translation.T("Pokalbio santrauka"), Translation.T("Sutinku"), Translation.T("Ne, vėliau"));
                        if (!showInfoPopup)
                        {
                            return;
                        }

                        PropertyStorage.MessageSummaryLastUpdatedAt = DateTime.Now.AddDays(3);
                    }

                    // The summary is requested through ReadSummary and inserted as an item from
                    // the other side, with no sending notice.
                    _Insert(async layout => { await _SendSummaryAction(layout, new StackLayout(), memberId); }, _ListItemSummaryPrefill());
                });
            };
        }

        /// <summary>
        /// Replaces the panel content with an audio recorder; recorder messages are shown as
        /// notifications under the page title.
        /// </summary>
        protected virtual Action MicEventCallback(StackLayout output)
        {
            return () =>
            {
                if (output == null)
                {
                    return;
                }

                if (output.Children.Any())
                {
                    output.Children.Clear();
                }

                output.Children.Add(new AudioRecorderView(stream =>
                {
                    var notice = new StackLayout();
                    // The recorded audio shows the photo placeholder until its upload finishes.
                    _Insert(async l => { await _SendAudioAction(l, notice, stream); }, _ListItemPhotoPrefill(true, notice));
                }, async message => { await Notify(message, Title); }));
            };
        }

        /// <summary>
        /// Sending photos to a member who has never answered is refused unless that member is an
        /// admin.
        /// </summary>
        protected virtual Action PickPhotoEventCallback()
        {
            string title = Translation.T("Pasirinkti nuotrauką");

            return async () =>
            {
                if (_member != null)
                {
                    if (!_member.IsAnsweredAtLeastOnce && !_member.IsAdmin)
                    {
                        await Navigation.OpenPopup(new AlertPopup(Navigation, Translation.T("Nuotrauką išsiųsti galėsi, kai narys tau atsakys.")));
                        return;
                    }
                }

                var isSupported = await DeviceMedia.IsPickPhotoSupported();
                if (!isSupported)
                {
                    await Notify(Translation.T("Veiksmas negalimas"), title);
                    return;
                }

                // iOS and Android pick up to PickPhotoLimit photos at once; other platforms pick
                // one stream and confirm it before sending.
                if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
                {
                    var multipleDat = await DevicePickPhotosAsync(PickPhotoLimit);
                    if (multipleDat == null || !multipleDat.Any())
                    {
                        return;
                    }

                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        var count = multipleDat.Count;
                        // A pick of more than one photo asks for confirmation with the count.
                        if (count > 1)
                        {
                            var confirmed = await Confirm(string.Format(Translation.T("Ar tikrai nori siųsti {0} nuotraukas?"), count));
                            if (!confirmed)
                            {
                                return;
                            }
                        }

                        foreach (var dat in multipleDat)
                        {
                            if (dat != null)
                            {
                                // IsLockedOnAppearing is set for each resize and cleared in
                                // finally, whether the resize succeeds or throws.
                                SetIsLockedOnAppearing(true);

                                try
                                {
                                    try
                                    {
                                        var resized = await ImageUtils.Resize(dat);
                                        if (resized != null)
                                        {
                                            var notice = new StackLayout();
                                            _Insert(async l => { await _SendPhotoAction(l, notice, resized); }, _ListItemPhotoPrefill(true, notice));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Reports.Exception(ex);
                                        await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), title);
                                    }

                                    // continue skips the failure notice below for every non-null
                                    // photo, since its catch has already notified on error; only
                                    // null entries reach that notice.
                                    continue;
                                }
                                finally
                                {
                                    SetIsLockedOnAppearing(false);
                                }
                            }

                            await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), title);
                        }
                    });
                }
                else
                {
                    try
                    {
                        var picked = await DevicePickPhotoStream();
                        if (picked == null)
                        {
                            return;
                        }

                        await DevicePickPhotoConfirm(picked, async () =>
                        {
                            var notice = new StackLayout();
                            var resized = await ImageUtils.Resize(picked);
                            if (resized != null)
                            {
                                _Insert(async l => { await _SendPhotoAction(l, notice, resized); }, _ListItemPhotoPrefill(true, notice));
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Reports.Exception(ex);
                        await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), title);
                    }
                }
            };
        }

        /// <summary>
        /// Same member gate as picking; the taken photo is resized and sent through a photo
        /// placeholder, and any error is reported and shown as a failure notice.
        /// </summary>
        protected virtual Action TakePhotoEventCallback()
        {
            string title = Translation.T("Nufotografuoti");

            return async () =>
            {
                if (_member != null)
                {
                    if (!_member.IsAnsweredAtLeastOnce && !_member.IsAdmin)
                    {
                        await Navigation.OpenPopup(new AlertPopup(Navigation, Translation.T("Nuotrauką išsiųsti galėsi, kai narys tau atsakys.")));
                        return;
                    }
                }

                try
                {
                    var picked = await DeviceTakePhotoStream();
                    if (picked == null)
                    {
                        return;
                    }

                    var notice = new StackLayout();
                    var resized = await ImageUtils.Resize(picked);
                    if (resized != null)
                    {
                        _Insert(async l => { await _SendPhotoAction(l, notice, resized); }, _ListItemPhotoPrefill(true, notice));
                    }
                }
                catch (Exception ex)
                {
                    Reports.Exception(ex);
                    await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), title);
                }
            };
        }

        /// <summary>
        /// Offset 0 is the bottom of the rotated view, where new items appear, so nothing scrolls
        /// when already there; otherwise it jumps to the given item without animation, and failures
        /// are ignored.
        /// </summary>
        private void _ScrollToBeginning(ListItemView layout)
        {
            ExtendedMainThread.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (_scrollView == null)
                    {
                        return;
                    }

                    if (Math.Abs(_scrollView.ScrollY) < double.Epsilon || _scrollView.ScrollY.Equals(0))
                    {
                        return;
                    }

                    await _scrollView.ScrollToAsync(layout, ScrollToPosition.Start, false);
                }
                catch
                {
                    // ignored
                }
            });
        }

        /// <summary>
        /// Leaves edit mode: forgets the selected message and empties the editor back into create
        /// mode.
        /// </summary>
        private void _Cancel()
        {
            _selectedItem = null;

            if (_editor == null)
            {
                return;
            }

            _editor.EditorMode = EditorMode.Create;
            _editor.Text = string.Empty;
        }

        /// <summary>
        /// Validates the text, then in create mode sends it as a new message; in edit mode it saves
        /// the edit of _selectedItem and updates the view and the local items.
        /// </summary>
        private async Task _Send(string text)
        {
            _editor?.Restore();

            var notice = new StackLayout();

            // Validate receives a callback that, in create mode, queues DefaultInputTextValue as a
            // message; a false result ends the send.
            if (!AppForm.Validate(text, () =>
            {
                if (_editor?.EditorMode == EditorMode.Create)
                {
                    _Insert(async layout =>
                    {
                        if (layout == null)
                        {
                            return;
                        }

                        await _SendTextAction(layout, notice, DefaultInputTextValue);
                    }, _ListItemTextPrefill(true, DefaultInputTextValue, notice));
                }
            }))
            {
                return;
            }

            // Text longer than MessageMaxLength shows the length notice and is not sent.
            if (!AppForm.ValidateMaxLength(text, MessageMaxLength, async () =>
            {
                await Notify(
                    string.Format(Translation.T("Tavo žinutė gali būti ne ilgesnė kaip {0} simbolių. Prašome parašyti trumpesnę žinutę ir bandyti iš naujo."), MessageMaxLength),
                    Translation.T("Pasiektas maksimalus žinutės ilgis"));
            }))
            {
                return;
            }

            // Subclasses can reject the text through IsValid after the shared checks.
            if (!IsValid(text))
            {
                return;
            }

            if (_editor?.EditorMode == EditorMode.Create)
            {
                if (_noticeViews != null)
                {
                    foreach (var item in _noticeViews.ToList())
                    {
                        // A notice is hidden whether it is stored as a StackLayout holding a
                        // MessageSentNoticeView or as the notice view itself.
                        if (item is StackLayout stackout && stackout.Children.Count > 0 && stackout.Children[0] is MessageSentNoticeView)
                        {
                            item.IsVisible = false;
                        }

                        if (item is MessageSentNoticeView)
                        {
                            item.IsVisible = false;
                        }
                    }
                }

                _Insert(async layout =>
                {
                    if (layout == null)
                    {
                        return;
                    }

                    await _SendTextAction(layout, notice, text);
                }, _ListItemTextPrefill(true, text, notice));
                return;
            }

            // In edit mode, a missing selected item or item view resets the editor and nothing is
            // sent.
            if (_selectedItem == null)
            {
                _editor?.Reset();
                return;
            }

            var selectedItemView = _ListViewElement(_selectedItem.Id);
            if (selectedItemView == null)
            {
                _editor?.Reset();
                return;
            }

            // The text returned by the server, not the typed text, goes into the items and the
            // view.
            var updatedText = await MessageModel.Edit(_selectedItem.ThreadId, _selectedItem.Id, text);

            if (_items == null || !_items.Any())
            {
                return;
            }

            _items.ForEach(x =>
            {
                if (x.Id == _selectedItem.Id)
                {
                    x.Message = updatedText;
                }
            });

            var firstItem = _items.First();
            if (firstItem == null)
            {
                return;
            }

            firstItem.User = _member;

            await ThreadCallbackDataHelper.Callback(firstItem, Navigation, true);

            // Stores the new text on _selectedItem and passes the same value to the view.
            selectedItemView.Update(_selectedItem.Message = updatedText);
            await DropCache(_selectedItem.OtherUser?.Id);
            await DropListCache();

            _selectedItem = null;

            if (_editor == null)
            {
                return;
            }

            _editor.EditorMode = EditorMode.Create;
            _editor.Text = string.Empty;
        }

        /// <summary>
        /// Clears the quote and the reply preview together, so the next send carries no quoted id.
        /// </summary>
        private void _QuotedMessageReset()
        {
            _quotedMessage = null;
            _reply?.Reset();
        }

        /// <summary>
        /// Each send action shows a sending notice, scrolls its item into view and sends with the
        /// current quote id, then either completes the item or offers a retry that reruns the same
        /// action on the same placeholder.
        /// </summary>
        private async Task _SendTextAction(ListItemView layout, StackLayout notice, string text)
        {
            _AppendMessageNotice(notice, Translation.T("Siunčiama..."));
            _ScrollToBeginning(layout);

            var result = await Send(text, _quotedMessage?.Id);
            if (result != null)
            {
                await _SentActionCallback(result, layout, notice);
                return;
            }

            _MessageRetryNotice(notice, async (sender, args) => { await _SendTextAction(layout, notice, text); });
        }

        private async Task _SendGiphyAction(ListItemView layout, StackLayout notice, string id, int width, int height)
        {
            _AppendMessageNotice(notice, Translation.T("Siunčiama..."));
            _ScrollToBeginning(layout);

            var result = await SendGiphy(id, width, height, _quotedMessage?.Id);
            if (result != null)
            {
                await _SentActionCallback(result, layout, notice);
                return;
            }

            _MessageRetryNotice(notice, async (sender, args) => { await _SendGiphyAction(layout, notice, id, width, height); });
        }

        /// <summary>
        /// Summaries get no sending notice and pass false, so _SentActionCallback shows no sent
        /// text for them.
        /// </summary>
        private async Task _SendSummaryAction(ListItemView layout, StackLayout notice, long id)
        {
            _ScrollToBeginning(layout);

            var result = await ReadSummary(id);
            if (result != null)
            {
                await _SentActionCallback(result, layout, notice, false);
                return;
            }

            _MessageRetryNotice(notice, async (sender, args) => { await _SendSummaryAction(layout, notice, id); });
        }

        private async Task _SendStickerAction(ListItemView layout, StackLayout notice, SmileEmotionItem item)
        {
            _AppendMessageNotice(notice, Translation.T("Siunčiama..."));
            _ScrollToBeginning(layout);

            var result = await SendSticker(item.Pack, item.Name, _quotedMessage?.Id);
            if (result != null)
            {
                await _SentActionCallback(result, layout, notice);
                return;
            }

            _MessageRetryNotice(notice, async (sender, args) => { await _SendStickerAction(layout, notice, item); });
        }

        /// <summary>
        /// A null image marks the item as sent without uploading.
        /// </summary>
        private async Task _SendPhotoAction(ListItemView layout, StackLayout notice, byte[] item)
        {
            if (item == null)
            {
                _AppendMessageNotice(notice, Translation.T("Nusiųsta"));
                return;
            }

            _AppendMessageNotice(notice, Translation.T("Siunčiama..."));
            _ScrollToBeginning(layout);

            // The form stays disabled during the upload and is enabled again after success or
            // failure.
            _formView.Disable();

            var result = await SendImage(item, _quotedMessage?.Id);
            if (result != null)
            {
                await _SentActionCallback(result, layout, notice);
            }
            else
            {
                _MessageRetryNotice(notice, async (sender, args) => { await _SendPhotoAction(layout, notice, item); });
            }

            _formView.Enable();
        }

        private async Task _SendAudioAction(ListItemView layout, StackLayout notice, Stream item)
        {
            if (item == null)
            {
                _AppendMessageNotice(notice, Translation.T("Nusiųsta"));
                return;
            }

            _AppendMessageNotice(notice, Translation.T("Siunčiama..."));
            _ScrollToBeginning(layout);

            _formView.Disable();

            var result = await SendAudio(item, _quotedMessage?.Id);
            if (result != null)
            {
                await _SentActionCallback(result, layout, notice);
            }
            else
            {
                _MessageRetryNotice(notice, async (sender, args) => { await _SendAudioAction(layout, notice, item); });
            }

            _formView.Enable();
        }

        /// <summary>
        /// Completes a successful send only when the result has data and both users; sent is false
        /// for summaries, which skips the thread callback and the sent text.
        /// </summary>
        private async Task _SentActionCallback(GenericContainer<ThreadListItem> data, ListItemView layout, StackLayout notice, bool sent = true)
        {
            Reports.Assert(data != null, typeof(GenericBaseThreadPage<T>), nameof(_SentActionCallback), "data == null");
            if (data == null)
            {
                return;
            }

            Reports.Assert(data.Data != null, typeof(GenericBaseThreadPage<T>), nameof(_SentActionCallback), "data.Data == null");
            if (data.Data == null)
            {
                return;
            }

            Reports.Assert(data.Data.User != null, typeof(GenericBaseThreadPage<T>), nameof(_SentActionCallback), "data.Data.User == null");
            if (data.Data.User == null)
            {
                return;
            }

            Reports.Assert(data.Data.OtherUser != null, typeof(GenericBaseThreadPage<T>), nameof(_SentActionCallback), "data.Data.OtherUser == null");
            if (data.Data.OtherUser == null)
            {
                return;
            }

            // Clears the quote, hides the unread divider and earlier sent notices, and records
            // this notice so later sends and arrivals can hide it.
            _QuotedMessageReset();

            if (_unreadMessagesDivider != null)
            {
                _unreadMessagesDivider.IsVisible = false;
            }

            if (_noticeViews != null)
            {
                foreach (var item in _noticeViews.ToList())
                {
                    if (item is StackLayout stackout && stackout.Children.Count > 0 && stackout.Children[0] is MessageSentNoticeView)
                    {
                        item.IsVisible = false;
                    }

                    if (item is MessageSentNoticeView)
                    {
                        item.IsVisible = false;
                    }
                }

                _noticeViews.Add(notice);
            }

            if (sent)
            {
                var currentViewTypes = new List<Type>
                {
                    typeof(Messages.ProfilePage)
                };

                if (currentViewTypes.Contains(GetType()))
                {
                    // On the messages profile page, a copy with User and OtherUser swapped goes to
                    // ThreadCallbackDataHelper.
                    var item = data.Data.Copy();
                    item.OtherUser = data.Data.User;
                    item.User = data.Data.OtherUser;

                    await ThreadCallbackDataHelper.Callback(item, Navigation, true);
                }

                _AppendMessageNotice(notice, Translation.T("Nusiųsta"));
            }

            if (_buttons != null)
            {
                _buttons.IsVisible = false;
            }

            if (layout == null)
            {
                return;
            }

            _InsertPlaceholder(data, layout, notice);

            if (data.Data?.OtherUser != null)
            {
                await DropCache(data.Data.OtherUser.Id);
            }
        }

        /// <summary>
        /// Replaces the notice content with a failure label and a retry button wired to the given
        /// handler.
        /// </summary>
        private void _MessageRetryNotice(StackLayout notice, EventHandler handler)
        {
            var button = AppButton.Text(Translation.T("Bandyk dar kartą"), handler, null, TextDecorations.None, null, null, GetType(), "Bandyk dar kartą", 1000);

            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Children =
                {
                    new Label {Text = Translation.T("Išsiųsti nepavyko."), Style = StyleKit.ContentLabelStyleH5(), TextColor = ColorPalette.Red.Background},
                    button
                }
            };

            if (notice != null)
            {
                if (notice.Children.Any())
                {
                    notice.Children.Clear();
                }

                notice.Children.Add(layout);
            }
        }

        /// <summary>
        /// Replaces any earlier notice text, so one notice shows sending, then sent, in the same
        /// place.
        /// </summary>
        private static void _AppendMessageNotice(StackLayout layout, string text)
        {
            if (layout != null)
            {
                if (layout.Children.Any())
                {
                    layout.Children.Clear();
                }

                layout.Children.Add(new MessageSentNoticeView(text));
            }
        }

        /// <summary>
        /// Shows a member photo only at the start of each run of items with photos and adds spacing
        /// next to photo items and around ad banners.
        /// </summary>
        private void _UpdatePhotosAndSpacing()
        {
            // A photo is the first child of a Grid, or the first child of a Grid that is itself
            // the first child of a StackLayout.
            View FindPhoto(View parent)
            {
                if (parent is Grid grid && grid.Children.Count > 0 && grid.Children[0] is CircleImage cimg)
                {
                    return cimg;
                }

                if (parent is StackLayout stack && stack.Children.Count > 0 && stack.Children[0] is Grid typingIndicatorGrid)
                {
                    if (typingIndicatorGrid.Children.Count > 0 && typingIndicatorGrid.Children[0] is CircleImage photo)
                    {
                        return photo;
                    }
                }

                return null;
            }

            if (_isMultipleSenderMode)
            {
                return;
            }

            for (var i = 0; i < _listView.Children.Count; i++)
            {
                var item = _listView.Children[i];

                var prev = i - 1 >= 0 ? _listView.Children[i - 1] : null;
                var next = i + 1 < _listView.Children.Count ? _listView.Children[i + 1] : null;

                var circleImage = FindPhoto(item);
                var prevCircleImage = prev != null ? FindPhoto(prev) : null;
                var nextCircleImage = prev != null ? FindPhoto(next) : null;

                // Each photo is hidden, then shown again when the previous child has none or the
                // item sits at index 0 or 1. Example: photos at indexes 3, 4 and 5 show only at
                // index 3.
                if (circleImage != null)
                {
                    circleImage.IsVisible = false;
                }

                if (circleImage != null)
                {
                    if (prevCircleImage == null || i == 0 || i == 1)
                    {
                        circleImage.IsVisible = true;
                    }
                }

                // Items without a photo get ThreadMessageSpacing on each side that borders a photo
                // item.
                if (circleImage == null)
                {
                    item.Margin = new Thickness(0, prevCircleImage != null ? StyleKit.ThreadMessageSpacing : 0, 0, nextCircleImage != null ? StyleKit.ThreadMessageSpacing : 0);
                }

                if (item is AdBannerView)
                {
                    item.Margin = new Thickness(0, StyleKit.ThreadMessageSpacing, 0, StyleKit.ThreadMessageSpacing);
                }
            }
        }

        /// <summary>
        /// Replaces a placeholder with the item built from the server's result, then recomputes
        /// photos and spacing.
        /// </summary>
        private void _InsertPlaceholder(GenericContainer<ThreadListItem> data, ListItemView layout, StackLayout notice = null)
        {
            if (data == null)
            {
                return;
            }

            Reports.Assert(data.User != null, typeof(GenericBaseThreadPage<T>), nameof(_InsertPlaceholder), "data.User == null");
            if (data.User == null)
            {
                return;
            }

            Reports.Assert(data.Data != null, typeof(GenericBaseThreadPage<T>), nameof(_InsertPlaceholder), "data.Data == null");
            if (data.Data == null)
            {
                return;
            }

            // The result's own user id decides whether the item is the current user's.
            var isMe = data.User.Id == data.Data.User.Id;

            if (layout != null)
            {
                // Replacement items always carry the VIP-only edit flag and count as matching both
                // neighbours.
                var placeholder = _ListItem(data.Data, notice, isMe, isMessageEditForVipMembersOnly: true, index: 0, isNextFromSameUser: true, isPrevFromSameUser: true);
                _Replace(layout, placeholder);
            }

            _UpdatePhotosAndSpacing();
        }

        private Grid _EmotionsTabsLayout(EmotionsMenuType type, Action<EmotionsMenuType> callback)
        {
            return new HorizontalTabView(new Dictionary<EmotionsMenuType, string>
            {
                {EmotionsMenuType.Smiles, Translation.T("Šypsenėlės")},
                {EmotionsMenuType.Stickers, Translation.T("Lipniukai")},
                {EmotionsMenuType.Giphy, "GIF"}
            }, callback, type);
        }

        /// <summary>
        /// Each call rebuilds the panel for one tab; id picks a sticker category.
        /// </summary>
        private Action _EmotionsEventCallback(StackLayout output, EmotionsMenuType type, long? id = default)
        {
            return async () =>
            {
                if (output == null)
                {
                    return;
                }

                // Smiles and stickers load through MessageModel.Smiles; the tabs show first with a
                // preloader, then are rebuilt with a callback that reopens this handler for the
                // chosen tab.
                if (type is EmotionsMenuType.Smiles or EmotionsMenuType.Stickers)
                {
                    if (output.Children.Any())
                    {
                        output.Children.Clear();
                    }

                    output.Children.Add(_EmotionsTabsLayout(type, null));
                    output.Children.Add(new EmotionsPreloaderView());

                    var result = await MessageModel.Smiles(id);
                    if (result == null)
                    {
                        if (output.Children.Any())
                        {
                            output.Children.Clear();
                        }

                        output.Children.Add(NoInternetLayout());
                        return;
                    }

                    // RenderTemplate function require cleaned output with only one time added child in view collection !!!
                    if (output.Children.Any())
                    {
                        output.Children.Clear();
                    }

                    output.Children.Add(_EmotionsTabsLayout(type, obj => { _EmotionsEventCallback(output, obj)?.Invoke(); }));

                    if (type == EmotionsMenuType.Smiles)
                    {
                        output.Children.Add(_EmotionsSmilesContainer(output, result.Data));
                    }
                    else if (type == EmotionsMenuType.Stickers)
                    {
                        // A category id shows that category's stickers; without one the list of
                        // categories is shown.
                        if (id != null)
                        {
                            output.Children.Add(_EmotionsStickersContainer(output, result.Data));
                        }
                        else
                        {
                            output.Children.Add(_EmotionsStickerCategoriesContainer(output, result.Data));
                        }
                    }
                }
                else if (type == EmotionsMenuType.Giphy)
                {
                    // The GIF tab shows the trending list from GiphyModel.
                    if (output.Children.Any())
                    {
                        output.Children.Clear();
                    }

                    output.Children.Add(_EmotionsTabsLayout(type, null));
                    output.Children.Add(new EmotionsPreloaderView());

                    var trending = await GiphyModel.Trending();

                    // RenderTemplate function require cleaned output with only one time added child in view collection !!!
                    if (output.Children.Any())
                    {
                        output.Children.Clear();
                    }

                    output.Children.Add(_EmotionsTabsLayout(type, obj => { _EmotionsEventCallback(output, obj)?.Invoke(); }));

                    // Unlike the smiles path, the tabs stay visible above the no-internet view.
                    if (trending == null)
                    {
                        output.Children.Add(NoInternetLayout());
                        return;
                    }

                    output.Children.Add(_EmotionsGiphyContainer(trending));
                }
            };
        }

        /// <summary>
        /// Picking a GIF sends it through a GIF placeholder carrying its id and size.
        /// </summary>
        private Grid _EmotionsGiphyContainer(List<GiphyItem> data)
        {
            return new EmotionsGiphyContainerView(data, async obj =>
            {
                var notice = new StackLayout();

                await SingleRunFunction.SingleRun(() =>
                {
                    _Insert(async l =>
                    {
                        await _SendGiphyAction(l, notice, obj.Id, obj.Width, obj.Height);

                        if (_editor == null)
                        {
                            return;
                        }

                        // After a GIF send, only Android gives the editor focus again.
                        if (Device.RuntimePlatform == Device.Android && _editor != null && !_editor.IsFocused)
                        {
                            try
                            {
                                _editor.Focus();
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }, _ListItemGiphyPrefill(true, obj.Url, notice));
                });
            });
        }

        private Grid _EmotionsStickerCategoriesContainer(StackLayout output, SmileItem data)
        {
            return new EmotionsStickerCategoriesContainerView(data, obj =>
            {
                // Category ids that do not parse as integers are ignored.
                if (int.TryParse(obj.Id, out var parsedInt))
                {
                    _EmotionsEventCallback(output, EmotionsMenuType.Stickers, parsedInt)?.Invoke();
                }
            });
        }

        /// <summary>
        /// A picked item is looked up by its name within the shown category.
        /// </summary>
        private Grid _EmotionsStickersContainer(StackLayout output, SmileItem data)
        {
            return new EmotionsStickersContainerView(data, obj =>
            {
                var name = long.Parse(obj.Id);
                var item = data.Emotions.SingleOrDefault(x => x.Name == name);
                if (item == null)
                {
                    return;
                }

                // Sticker categories send the item as a message; other categories add a
                // [pack-name] token to the editor, for example pack 4, name 17 gives " [4-17] ".
                if (data.Category.IsSticker)
                {
                    var notice = new StackLayout();

                    _Insert(async l =>
                    {
                        await _SendStickerAction(l, notice, item);

                        if (_editor != null && !_editor.IsFocused)
                        {
                            try
                            {
                                _editor.Focus();
                            }
                            catch
                            {
                                // ignore
                            }
                        }
                    }, _ListItemSmilePrefill(true, item, notice));
                }
                else
                {
                    if (_editor == null)
                    {
                        return;
                    }

                    _editor.Text = _editor?.Text + $" [{item.Pack}-{item.Name}] ";

                    if (_editor != null && !_editor.IsFocused)
                    {
                        try
                        {
                            _editor.Focus();
                        }
                        catch
                        {
                            // ignore
                        }
                    }
                }

                // Closes the panel after a pick.
                if (output != null)
                {
                    if (output.Children.Any())
                    {
                        output.Children.Clear();
                    }
                }
            });
        }

        /// <summary>
        /// Appends the smiley's unescaped text to the editor, refocuses it and closes the panel.
        /// </summary>
        private Grid _EmotionsSmilesContainer(StackLayout output, SmileItem data)
        {
            return new EmotionsSmilesContainerView(data, async item =>
            {
                if (_editor == null)
                {
                    return;
                }

                // NOTE: try not to add spaces to ease insertion and removal of the smiley
                _editor.Text = _editor?.Text + Regex.Unescape(item.Unicode);

                // A 300 ms wait runs before the editor is focused again.
                await ExtendedTask.Delay(300);

                if (_editor != null && !_editor.IsFocused)
                {
                    try
                    {
                        _editor.Focus();
                    }
                    catch
                    {
                        // ignore
                    }
                }

                if (output != null)
                {
                    if (output.Children.Any())
                    {
                        output.Children.Clear();
                    }
                }
            });
        }
    }
}
