/*
 * Builds a member profile screen and keeps it in step with the member data the page loads. The
 * constructors choose the request: a member's profile by id, with or without a list preview, or
 * the signed-in account. They then lay out a preview or preloader straight away. Loaded data
 * reaches ContentCallback and then _AfterContentCallback. That method drops stale, hidden or
 * deleted profiles. It sets the toolbar and floating message button for other members, then
 * rebuilds the photo view, info block and action buttons. Most actions call a model, then either
 * call DropCache and Update(false) or change the MemberItem in place and redraw the toolbar and
 * actions. When the page is opened from a list, a horizontal navigator can swap it to a
 * neighbouring member by running _Constructor again and then Sync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Pages.Members;
using Xamarin.Forms;
using Common.Models;
using Common.Helpers;
using Xamarin.CommunityToolkit.Extensions;
using Common.Models.Views;
using Common.Extensions;
using Common.Pages.Gallery;
using Common.Pages.Account;
using Common.Pages.MemberTests;
using Common.Pages.Messages;
using Common.Pages.QuestionGame;
using Common.Models.Db;
using Common.Models.Route;
using Common.Models.Service;
using System.Linq;
using Common.Models.Gallery;
using Common.Models.Locale;
using Common.Models.Toast;
using Common.Models.Views.Popup;
using Common.Models.Views.Profile;
using Common.Models.Views.Profile.Photo;
using Newtonsoft.Json;
using Common.DataModels;

namespace Common.Pages
{
    /// <summary>
    /// Implements ITabbedChildPage so that a tabbed parent can report appearance through
    /// OnTabbedChildAppearing. That route and the page's own OnAppearing both end in the same
    /// guarded _OnAppearing.
    /// </summary>
    class BaseProfileDetailsPage : GenericJsonContentPage<GenericContainer<MemberItem>>, ITabbedChildPage
    {
        /// <summary>
        /// Route for a member profile. It is used by both id-based constructors, by the navigator
        /// swap in _Navigation, and as the return URL built by the "more about me" button in
        /// _MyActions.
        /// </summary>
        public const string RoutePath = "members/profile";

        /// <summary>
        /// Side padding passed to both info views and to the own-profile menu, so their edges line
        /// up.
        /// </summary>
        private const int HorizontalPadding = 15;

        /// <summary>
        /// Action labels are translated once per page. _UpdateToolbar decides which action was
        /// picked by comparing the string returned from DisplayActionSheet with these same fields,
        /// so the labels must stay distinct from each other. If two matched, the first branch
        /// checked would always win.
        /// </summary>
        private readonly string _actionSheetClose = Translation.T("Uždaryti");
        private readonly string _actionSheetSendMessage = Translation.T("Rašyti žinutę");
        private readonly string _actionSheetFriend = Translation.T("Draugauti");
        private readonly string _actionSheetCancelFriendRequest = Translation.T("Atšaukti kvietimą");
        private readonly string _actionSheetUnFriend = Translation.T("Nutraukti draugystę");
        private readonly string _actionSheetFavorite = Translation.T("Pažymėti");
        private readonly string _actionSheetUnFavorite = Translation.T("Atžymėti");
        private readonly string _actionSheetBlock = Translation.T("Blokuoti ir pranešti");
        private readonly string _actionSheetUnblock = Translation.T("Atblokuoti");
        private readonly string _actionSheetReportContent = Translation.T("Pranešti");

        /// <summary>
        /// Neighbour navigator for the current member, rebuilt on every swap. The parameterless
        /// account constructor never sets it, so it stays null there. _Constructor reads it to
        /// decide the floating button offset, and the notice pages reuse it.
        /// </summary>
        private HorizontalScrollView _navigation;

        /// <summary>
        /// Scroll view created by the latest _Constructor call. _AppendInfo attaches its
        /// reveal-on-scroll handler here.
        /// </summary>
        private ScrollView _scrollView;
        /// <summary>
        /// Top area that holds the photo view. It is cleared and replaced with MyPhotosView on the
        /// user's own profile.
        /// </summary>
        private StackLayout _layout;
        /// <summary>
        /// Content area below the photos. It first holds the preview info and the preloader, and
        /// _AppendContent clears it and refills it once data arrives.
        /// </summary>
        private StackLayout _layoutContent;
        /// <summary>
        /// Container for the action buttons, created hidden by _AppendInfo and shown after the
        /// first scroll past 100. _UpdateActions refills it after friend or favourite changes, and
        /// does nothing while it is still null.
        /// </summary>
        private StackLayout _layoutActions;

        /// <summary>
        /// List request and paginator of the screen that opened this page. Both are handed to each
        /// new navigator so it can move to neighbouring members.
        /// </summary>
        private readonly RouteRequest _listRequest;
        /// <summary>
        /// Current page of list items. The navigator's callback replaces it, and a swap looks up
        /// the new id's preview item in it.
        /// </summary>
        private IGenericPaginator<MemberListItem> _list;
        /// <summary>
        /// Id of the member the navigator last switched to. It stays null for the first member, so
        /// the stale-response check in _AfterContentCallback only applies after a swap.
        /// </summary>
        private long? _id;

        /// <summary>
        /// Want-to-meet button from the most recent _Photos call. The vote handler and _Info both
        /// read and change its IsActive, IsEnabled and IsUserVotedForMe state.
        /// </summary>
        private WantToMeetButton _wantToMeetImageButton;
        /// <summary>
        /// Photo view for other members. _UpdatePhotosView creates it only when it is still null
        /// and reuses it after that.
        /// </summary>
        private PhotosView _photos;
        /// <summary>
        /// Floating message button laid over the scroll view. _AppendInfo enables it only after the
        /// user scrolls past 1.5 screen widths.
        /// </summary>
        private ProfileFloatingMessageButton _floating;
        /// <summary>
        /// Set on the first appearance so that base.OnAppearing runs at most once for each page
        /// instance.
        /// </summary>
        private bool _onAppearing;

        /// <summary>
        /// Entry from a member list. The request carries the member id and ads_id, and it is cached
        /// under MemberProfile for that id. A null item gives id 0 both in the request and for the
        /// navigator.
        /// </summary>
        protected BaseProfileDetailsPage(MemberListItem item, RouteRequest listRequest, IGenericPaginator<MemberListItem> list, string adsId) : base(
            new RouteRequest(RoutePath,
                new RouteParams().Set("id", item?.Id ?? 0L).Set("ads_id", adsId),
                new RouteRequestCache(RouterRequestCacheKey.MemberProfile, RouteRequestCache.CacheValidity, item?.Id ?? 0L)
            )
        )
        {
            // Kept so that every navigator built later for a swap gets the same list context.
            _listRequest = listRequest;
            _list = list;

            // Builds the layout from the list item so that the title, photos and basic info show
            // before the full profile loads.
            _Constructor(_navigation = _Navigation(item?.Id ?? 0L), item);
        }

        /// <summary>
        /// Entry by member id alone. With no preview item, _Constructor shows only the default
        /// navigation header and the preloader until data arrives.
        /// </summary>
        protected BaseProfileDetailsPage(long id) : base(
            new RouteRequest(RoutePath,
                new RouteParams().Set("id", id),
                new RouteRequestCache(RouterRequestCacheKey.MemberProfile, RouteRequestCache.CacheValidity, id)
            )
        )
        {
            // The navigator is still built, but with a null list request and paginator.
            _Constructor(_navigation = _Navigation(id));
        }

        /// <summary>
        /// Entry for the signed-in account's own page. No navigator is created, so _navigation
        /// stays null and the floating button gets no extra offset.
        /// </summary>
        protected BaseProfileDetailsPage() : base(
            new RouteRequest("account/index")
        )
        {
            // Null navigator and no item: the page starts with just the preloader.
            _Constructor(null);
        }

        /// <summary>
        /// Both appearance paths go through _OnAppearing, so the base appearance logic is not
        /// repeated when the page shows again after a pushed page is popped.
        /// </summary>
        protected override void OnAppearing()
        {
            _OnAppearing();
        }

        /// <summary>
        /// Called by a tabbed parent in place of OnAppearing, and guarded by the same flag.
        /// </summary>
        public void OnTabbedChildAppearing()
        {
            _OnAppearing();
        }

        /// <summary>
        /// Overridden with an empty body, so this page does no extra work at that step.
        /// </summary>
        protected override void BeforeContent()
        {
        }
        
        /// <summary>
        /// Removes cached responses so that later loads fetch fresh data. Without an id only the
        /// account profile entry is dropped. With an id, the followed, friend and online lists are
        /// dropped in full, together with this member's profile and message profile entries.
        /// Nothing is done when the database cache is turned off.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled)
            {
                return;
            }

            // The call with no id comes from the own-photo delete flow in _UpdatePhotosView.
            if (!id.HasValue)
            {
                await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
                return;
            }

            // Friendship lists are dropped whole, without an id, because a change to one member
            // can change membership of any of them.
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipFollowed);
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipFriend);
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.FriendshipOnline);
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, id);
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageProfile, id);
        }

        /// <summary>
        /// Entry point for loaded data; the type argument is not used. A null container shows the
        /// no-results page. A container that fails IsContentCallbackValid for its user stops here.
        /// Anything else is laid out into the current _layout and _layoutContent.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<MemberItem> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                NoResultsPage();
                return;
            }
            
            if (!await IsContentCallbackValid(data.User))
            {
                return;
            }

            await _AfterContentCallback(data, _layout, _layoutContent);
        }

         /// <summary>
         /// Guard that forwards only the first appearance to base.OnAppearing. Each later call
         /// returns at once, for example when the user comes back from a pushed page or reselects a
         /// tab.
         /// </summary>
         private void _OnAppearing()
         {
            if (_onAppearing)
            {
                return;
            }

            _onAppearing = true;
            
            base.OnAppearing();
         }


        /// <summary>
        /// Rebuilds the whole page Content from scratch. It runs from every constructor and again
        /// on each navigator swap, when it replaces _layout, _layoutContent, _scrollView and
        /// _floating. _photos is reassigned only when an item is given. The item, when present,
        /// fills the title, photos, header and preview info before the network data arrives.
        /// </summary>
        private void _Constructor(HorizontalScrollView navigation, MemberListItem item = null)
        {
            _layout = new StackLayout();
            _layoutContent = new StackLayout();

            // Icon shown when the page sits in a tab, chosen to match dark mode.
            BackgroundColor = StyleKit.ContentBackgroundColor;
            IconImageSource = PropertyStorage.IsDarkModeEnabled ? "ico_people_white.png" : "ico_people.png";

            if (item != null)
            {
                Title = item.Title;

                _layout.Children.Add(_photos = _Photos(item));
                
                // Header thumbnail is requested at 200 by 200 from the item's photo and sex.
                ContentPageHelper.UpdateNavigationPage(this, item.Title, item.StatusText, Media.Profile(item.Photo, item.Sex, 200, 200, "profile", false));

                // Preview info built from the list item. _AppendContent removes it together with
                // the preloader when it clears _layoutContent.
                _layoutContent.Children.Add(_Info(item, HorizontalPadding));
            }
            else
            {
                ContentPageHelper.UpdateNavigationPage(this);
            }

            // Preloader goes below any preview info and stays until _AppendContent clears this
            // layout.
            _layoutContent.Children.Add(new PreloaderLayoutView());

            // A bottom padding of 50 leaves empty space under the last row of content.
            var stackContent = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(top: 0, left: 0, right: 0, bottom: 50),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,

                Children =
                {
                    _layout,
                    _layoutContent,
                }
            };

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = stackContent
            };

            // Stored so that _AppendInfo can hook Scrolled on the scroll view that is currently
            // shown.
            _scrollView = scrollView;

            // Wraps the scroll view with the navigator when there is one, and in every case inside
            // NotifyLayoutView.
            var stackScrollView = _Content(scrollView, navigation);

           
            // Absolute layout lets the floating button sit on top of the scrolling content.
            var stack = new AbsoluteLayout();

            // The rectangle (1, 1, 1, 1) with AbsoluteLayoutFlags.All makes the scroll area fill
            // the whole page.
            AbsoluteLayout.SetLayoutBounds(stackScrollView, new Rectangle(
                x: 1,
                y: 1,
                width: 1,
                height: 1
            ));

            AbsoluteLayout.SetLayoutFlags(stackScrollView, AbsoluteLayoutFlags.All);
            
            // When the navigator has any children, the button is raised by 50. Its bottom margin
            // becomes 70 instead of 20, and its box height 120 instead of 70.
            var navigationButtonDistance = _navigation != null && _navigation.Children.Any() ? 50 : 0;
            
            // The button starts with no action. _AfterContentCallback gives it one only for other
            // members' profiles.
            _floating = new ProfileFloatingMessageButton
            {
                Margin = new Thickness(0, 0, 20, 20 + navigationButtonDistance)
            };
            
            // Position is proportional and size is absolute: X and Y of 1 pin the box to the
            // bottom-right corner, and width and height stay in units.
            AbsoluteLayout.SetLayoutBounds(_floating, new Rectangle
            {
                Width = 70,
                Height = 70 + navigationButtonDistance,
                X = 1,
                Y = 1
            });

            AbsoluteLayout.SetLayoutFlags(_floating, AbsoluteLayoutFlags.PositionProportional);

            stack.Children.Add(stackScrollView);
            // Added after the scroll view so that it draws above it.
            stack.Children.Add(_floating);

            // With debug logging on, the stack is wrapped in a log view instead of being set
            // directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(stack, GetType());
                return;
            }

            Content = stack;
        }

        /// <summary>
        /// Puts the scroll view under the navigator when one exists. Either way the result is
        /// wrapped in NotifyLayoutView bound to this page.
        /// </summary>
        private View _Content(ScrollView scroll, HorizontalScrollView navigation)
        {
            if (navigation != null)
            {
                var wrapper = new HorizontalScrollNavigationView(scroll, navigation);

                return new NotifyLayoutView(this, wrapper);
            }
            
            return new NotifyLayoutView(this, scroll);
        }

        /// <summary>
        /// Applies loaded data in a fixed order. It checks for missing data, updates the season
        /// flag, drops stale responses, handles deleted profiles, sets the title, sets up the
        /// toolbar and floating button for other members, and finally rebuilds the content. The
        /// season flag is written before the stale check, so even a dropped response updates it.
        /// </summary>
        private async Task _AfterContentCallback(GenericContainer<MemberItem> data, StackLayout layout, StackLayout layoutContent)
        {
            if (data == null)
            {
                return;
            }

            // Null Data with a non-null container means the profile cannot be viewed. A notice
            // page replaces the content but keeps the navigator.
            if (data.Data == null)
            {
                _NoticePage(Translation.T("Klubo nario anketos peržiūrėti negalima."), _navigation);
                return;
            }

            // Each profile tells whether the Christmas season (its tree cards) is on.
            PropertyStorage.IsChristmasSeasonOn = data.Data.IsChristmasTreeButtonVisible;

            // Example: the navigator has moved to id 42, so _id is 42, and a late response for id
            // 17 arrives. That response is ignored, so it cannot overwrite the page now showing
            // member 42.
            if (_id != null && data.Data.Id != _id)
            {
                return;
            }

            // A deleted profile gets a notice page in place of the content, still with the
            // navigator.
            if (data.Data.IsDeleted)
            {
                _NoticePage(Translation.T("Narys panaikino anketą."), _navigation);
                return;
            }

            Title = data.Data.Title;

            // The toolbar and the floating message button are set up only for other members'
            // profiles. On the user's own profile the floating button keeps no action.
            if (!_IsMy(data.User, data.Data))
            {
                _UpdateToolbar(data.Data);

                // Each successful load replaces the callback, so the message page always opens
                // with the latest member data.
                _floating.Callback(async () =>
                {
                    await Navigation.PushAsync(new Messages.ProfilePage(data.Data));
                });
            }
            
            await _AppendContent(data.Data, data.User, layout, layoutContent);
        }

        /// <summary>
        /// Checks whether the loaded profile belongs to the signed-in user by comparing the
        /// navigation user's id with the member's id. Either value being null is reported through
        /// an assert and gives false, so the page falls back to the other-member layout.
        /// </summary>
        private static bool _IsMy(NavigationUserItem me, MemberItem item)
        {
            Reports.Assert(me != null, typeof(BaseProfileDetailsPage), nameof(_IsMy), "me == null");

            if (me == null)
            {
                return false;
            }

            Reports.Assert(item != null, typeof(BaseProfileDetailsPage), nameof(_IsMy), "item == null");

            if (item == null)
            {
                return false;
            }

            return me.Id == item.Id;
        }

        /// <summary>
        /// Rebuilds everything below the header for a loaded profile. It waits 100 ms first, then
        /// updates the photos, clears the preview and preloader, adds the user's own gallery strip,
        /// the rating card and the info and actions.
        /// </summary>
        private async Task _AppendContent(MemberItem item, NavigationUserItem me, StackLayout layout, StackLayout layoutContent)
        {
            await ExtendedTask.Delay(100);

            _UpdatePhotosView(item, me, layout);
            
            if (layoutContent.Children.Any())
            {
                layoutContent.Children.Clear();
            }
            
            // _IsMe compares against the authenticated id rather than data.User. A horizontal
            // strip of 100 by 100 gallery cells appears only on the user's own profile.
            if (_IsMe(item.Id))
            {
                _AppendGalleryPhotos(item, GalleryPhotoListView.List(item, new Size(100, 100)), layoutContent, GalleryPhotoListType.Horizontal);
            }

            _AppendRateConversationButtons(item, me, layoutContent);
            _AppendInfo(item, me, layoutContent);
        }

        /// <summary>
        /// On the user's own profile the photo area is fully replaced by an editable MyPhotosView.
        /// For other members the same PhotosView is kept and only its photos and buttons are
        /// refreshed.
        /// </summary>
        private void _UpdatePhotosView(MemberItem item, NavigationUserItem me, StackLayout layout)
        {
            if (_IsMy(me, item))
            {
                // The view calls back with the tapped position and a finished action. Every branch
                // below calls finished before returning, whether the user uploads, cancels,
                // declines the delete prompt, has no connection or deletes a photo.
                var view = new MyPhotosView(item, me, async (position, finished) =>
                {
                    // With existing photos the upload flow also gets a delete handler. With no
                    // photos only the upload and cancel handlers are passed.
                    if (item.Photos.Any())
                    {
                        await UploadProfilePicture(async () =>
                        {
                            finished?.Invoke();
                            
                            // Update(false) reloads the profile, and the header is then refreshed
                            // from the reloaded Data().
                            await Update(false);
                            
                            ContentPageHelper.UpdateNavigationPage(this, Data());
                        },
                        () =>
                        {
                            finished?.Invoke();
                        },
                        async pos =>
                        {
                            // Declining the confirmation ends the flow without any server call.
                            if (!await DisplayAlert(Translation.T("Nuotrauka"), Translation.T("Ar tikrai norite ištrinti?"), Translation.T("Taip"), Translation.T("Ne")))
                            {
                                finished?.Invoke();

                                return;
                            }

                            if (!Connectivity.IsConnected)
                            {
                                await DisplayNoInternetAlert();

                                finished?.Invoke();

                                return;
                            }
                        
                            // The delete is sent for the tapped position.
                            await AccountModel.DeleteProfilePhoto(pos);

                            // Reset cache after photo delete
                            await DropCache();

                            // Deleting position 1 also calls SetDefaultPhoto and flags the
                            // navigation user for reload. Other positions skip both steps.
                            if (pos == 1)
                            {
                                await AccountModel.SetDefaultPhoto();
                            
                                // Reset navigation user values
                                Messaging.SetNavigationReload();
                            }

                            finished?.Invoke();
                            
                            await Update(false);
                            
                            ContentPageHelper.UpdateNavigationPage(this, Data());

                        }, position, galleryAction: !me.IsGalleryEmpty);
                    }
                    else
                    {
                        await UploadProfilePicture(async () =>
                        {
                            finished?.Invoke();
                            
                            await Update(false);
                            
                            ContentPageHelper.UpdateNavigationPage(this, Data());
                            
                        }, 
                        () =>
                        {
                            finished?.Invoke();
                        }, 
                        galleryAction: !me.IsGalleryEmpty, position: position);
                    }
                });

                // The top layout is emptied before the own-photo view is added, so repeated loads
                // never stack several photo views.
                if (layout.Children.Any())
                {
                    layout.Children.Clear();
                }

                layout.Children.Add(view);

                return;
            }
            
            // The PhotosView is created only when none exists yet. When it already exists, the
            // later calls refresh it in place.
            if (_photos == null)
            {
                layout.Children.Add(_photos = _Photos(item));
            }

            _photos?.AppendAsync(item.Photos, item);
            _photos?.UpdateButtons(item);
        }
        
        /// <summary>
        /// Adds a gallery list only when _GalleryPhotos returned a view and that view has at least
        /// one entry. This way an empty or failed list leaves no blank space.
        /// </summary>
        private void _AppendGalleryPhotos(MemberItem member, List<AlbumListItem> list, StackLayout layout, GalleryPhotoListType type)
        {
            var view = _GalleryPhotos(member, list, type);

            if (view != null && view.Any())
            {
                layout.Children.Add(view);
            }
        }
        
        /// <summary>
        /// Adds an anonymous conversation-rating card, but only when the member carries a visible
        /// RateConversationButton. The card holds two tappable columns, one for a good rating and
        /// one for a bad rating.
        /// </summary>
        private void _AppendRateConversationButtons(MemberItem item, NavigationUserItem me, StackLayout layout)
        {
            if (item.RateConversationButton == null || !item.RateConversationButton.IsVisible)
            {
                return;
            }

            // Thumb-up column; tapping it sends ConversationRating.Good.
            var layoutViewLeft = new StackLayout
            {
                Padding = 10,
                Margin = 0,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Children =
                {
                    new CircleImage
                    {
                        Source = "btn_thumb_up.png",
                        WidthRequest = 75,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        BackgroundColor = Color.Transparent,
                    },
                    new Label
                    {
                        Style = StyleKit.ContentLabelStyleH5(),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = Translation.T("Draugiškas")
                    }
                }
            };

            // Thumb-down column; tapping it sends ConversationRating.Bad.
            var layoutViewRight = new StackLayout
            {
                Padding = 10,
                Margin = 0,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,

                Children =
                {
                    new CircleImage
                    {
                        Source = "btn_thumb_down.png",
                        WidthRequest = 75,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        BackgroundColor = Color.Transparent
                    },
                    new Label
                    {
                        Style = StyleKit.ContentLabelStyleH5(),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = Translation.T("Nedraugiškas")
                    }
                }
            };

            // In the inner row the thumb-down column comes first and the thumb-up column second.
            var content = new StackLayout
            {
                Margin = 15,
                BackgroundColor = StyleKit.ThreadBackgroundColor,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                
                Children =
                {
                    new StackLayout
                    {
                        Padding = 10,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Vertical,
                        
                        Children =
                        {
                            new Label
                            {
                                Style = StyleKit.ContentLabelStyleH4(),
                                FontAttributes = FontAttributes.Bold,
                                Text = Translation.T("Anonimiškai įvertink bendravimą su šiuo nariu:"),
                                Margin = new Thickness(0, 0, 0, 10)
                            },
                            new StackLayout
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 15,

                                Children =
                                {
                                    layoutViewRight,
                                    layoutViewLeft
                                }
                            }
                        }
                    }
                }
            };

            // Each tap is wrapped by SingleRunCommand. After the rating is sent the card is
            // hidden, and Members.ProfilePage is flagged to reload so it no longer offers the
            // rating.
            layoutViewLeft.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(async () =>
                {
                    await MessageModel.RateConversation(item.Id, item.RateConversationButton.ThreadId, item.RateConversationButton.MessageId, ConversationRating.Good);
                    
                    content.IsVisible = false;
                    
                    PropertyStorage.SetShouldReloadPage(typeof(Members.ProfilePage));
                })
            });
            
            // A bad rating follows the same steps and then opens the block popup in RateAndBlock
            // mode for this member.
            layoutViewRight.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(async () =>
                {
                    await MessageModel.RateConversation(item.Id, item.RateConversationButton.ThreadId, item.RateConversationButton.MessageId, ConversationRating.Bad);
                    
                    content.IsVisible = false;
                    
                    PropertyStorage.SetShouldReloadPage(typeof(Members.ProfilePage));
                    
                    await Navigation.OpenPopup(new BlockMemberPopup(Navigation, BlockMemberPopupType.RateAndBlock, item.Id));
                })
            });
            
            layout.Children.Add(content);
        }
        
        /// <summary>
        /// Lays out the info block and actions, then reveals more as the user scrolls. Past 100 it
        /// refreshes the info, adding up to three random open gallery photos for other members, and
        /// shows the actions. Further down, for other members only, it adds the full gallery grid.
        /// Past 1.5 screen widths it enables the floating button.
        /// </summary>
        private void _AppendInfo(MemberItem item, NavigationUserItem me, StackLayout layout)
        {
            var my = _IsMy(me, item);

            var stackLayoutInfo = new StackLayout
            {
                Margin = 0,
                Spacing = 0,
                Padding = new Thickness(top: 0, left: 0, right: 0, bottom: 25),
            };

            // The info view is built before the own-profile menu so the Scrolled handler below can
            // update that same instance.
            var info = _Info(item, me, HorizontalPadding);

            // On the user's own profile the account menu goes above the info. Below the info sits
            // the logout block, while other members get their action buttons there.
            if (my)
            {
                stackLayoutInfo.Children.Add(_MyActions(item, me, HorizontalPadding));
            }
            
            stackLayoutInfo.Children.Add(info);
            stackLayoutInfo.Children.Add(_layoutActions = my ? _MyActions() : _Actions(item));
            // Hidden until the first scroll past 100, when the handler makes it visible.
            _layoutActions.IsVisible = false;
                
            // Captured flags make each reveal stage run once for this _AppendInfo call.
            var locked3Photos = false;
            var lockedGalleries = false;

            layout.Children.Add(stackLayoutInfo);

            if (_scrollView != null)
            {
                _scrollView.Scrolled += (sender, args) =>
                {
                    // Example: a screen width of 400 gives a threshold of 600, so the floating
                    // button is enabled only past a scroll of 600.
                    var floatingThreshold = App.ScreenSize.Width * 1.5;

                    _floating.Enabled(args.ScrollY > floatingThreshold);
                    
                    // Stage one runs at the first scroll position above 100.
                    if (!locked3Photos && args.ScrollY > 100)
                    {
                        locked3Photos = true;
    
                        if (my)
                        {
                            info.Update(item, my);
                        }
                        else
                        {
                            // A tablet gets square images one third of the screen width, a phone
                            // full width. For example, a 900-wide tablet gets 300 by 300 cells.
                            var imageSize = Device.Idiom == TargetIdiom.Tablet
                                ? App.ScreenSize.Width / 3
                                : App.ScreenSize.Width;
                            
                            // Albums the viewer cannot open yet are left out of the three-photo
                            // preview: those that need permission, have a request sent or denied,
                            // or must be paid for.
                            var ignored = new []
                            {
                                AlbumPermissionType.NeedPermission,
                                AlbumPermissionType.RequestSent,
                                AlbumPermissionType.RequestDenied,
                                AlbumPermissionType.NeedToPay
                            };
                            
                            // Ordering by a fresh Guid shuffles the list. Take(3) then keeps at
                            // most three entries, and fewer when fewer remain.
                            var list = GalleryPhotoListView.List(item, new Size(imageSize, imageSize))
                                .Where(x => !ignored.Contains(x.Type))
                                .OrderBy(x => Guid.NewGuid())
                                .Take(3)
                                .ToList();
                        
                            info.Update(item, my, _GalleryPhotos(item, list, GalleryPhotoListType.Vertical));
                        }

                        _layoutActions.IsVisible = true;
                    }

                    // Stage two applies only to other members and only after stage one. It starts
                    // past a scroll of 600 on tablets or 1200 on phones and adds a 100 by 100 grid
                    // of all gallery items, locked ones included.
                    if (!my && locked3Photos && !lockedGalleries)
                    {
                        if (args.ScrollY > (Device.Idiom == TargetIdiom.Tablet ? 600 : 1200))
                        {
                            lockedGalleries = true;
                            
                            info.Update2(item, _GalleryPhotos(item, GalleryPhotoListView.List(item, new Size(100, 100)), GalleryPhotoListType.Grid));
                        }
                    }
                };
            }
        }

        /// <summary>
        /// Button that fetches a Facebook token and then opens an authorized web page for the
        /// facebook/token route with that token as a parameter. The null second argument means
        /// nothing runs when no token is delivered.
        /// </summary>
        private View _FacebookUploadButton()
        {
            var title = string.Format(Translation.T("Įkelti nuotraukas iš {0}"), "Facebook");

            return AppButton.Facebook(title, new EventHandler(async (sender, args) =>
            {
                await FacebookTokenAsync(async token =>
                    {
                        await Navigation.PushAsync(new WebPage(Router.Authorized(Auth.Ident, Router.Url(
                            new RouteRequest(path: "facebook/token", param: new RouteParams().Set("token", token))
                        ), true), title: title, navbar: true));
                    },
                    null
                );
            }), null, null, GetType(), "Įkelti iš Facebook");
        }

        /// <summary>
        /// Replaces the page content with an icon and a message inside a scroll view. The navigator
        /// is kept under it so the user can still move to other members. It is used for profiles
        /// that cannot be viewed and for deleted ones.
        /// </summary>
        private void _NoticePage(string text, View navigation = null)
        {
            BackgroundColor = StyleKit.ContentBackgroundColor;

            var wrapper = new NoticeLayoutView(
                PropertyStorage.IsDarkModeEnabled ? ImageSource.FromFile("ico_unknown_large.png") : ImageSource.FromFile("ico_unknown_large_white.png"),
                text
            );

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = wrapper
            };

            var stackScrollView = new HorizontalScrollNavigationView(scrollView, navigation);

            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(stackScrollView, GetType());
                return;
            }

            Content = stackScrollView;
        }

        /// <summary>
        /// Preview info built from a list item while the full profile loads. A null item is
        /// reported through an assert and gives an empty layout.
        /// </summary>
        private StackLayout _Info(MemberListItem info, int horizontalPadding)
        {
            Reports.Assert(info != null, typeof(BaseProfileDetailsPage), nameof(_Info), "info == null");

            if (info == null)
            {
                return new StackLayout();
            }

            return new InfoView(info, horizontalPadding);
        }

        /// <summary>
        /// Full info view for a loaded member. It also copies the vote state into the want-to-meet
        /// button. The callbacks are passed by position: tag, tags list, city, region, country,
        /// linked profile, gifts and epithet.
        /// </summary>
        private InfoView _Info(MemberItem info, NavigationUserItem me, int horizontalPadding)
        {
            Reports.Assert(info != null, typeof(BaseProfileDetailsPage), nameof(_Info), "info == null");

            if (info == null)
            {
                return new InfoView();
            }

            // Keeps the button in step with the server: IsActive follows IsQuestionGameVoted and
            // IsUserVotedForMe follows IsQuestionGameVotedForMe.
            if (_wantToMeetImageButton != null)
            {
                _wantToMeetImageButton.IsActive = info.IsQuestionGameVoted;
                _wantToMeetImageButton.IsUserVotedForMe = info.IsQuestionGameVotedForMe;
            }
            
            return new InfoView(info, me,
                async sub =>
                {
                    // Tags without an id are not tappable.
                    if (!sub.TagId.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new TagPage(sub.TagId.Value, sub.Name));
                },
                async sub =>
                {
                    // Own tags open the editable tags page. Another member's tags open that
                    // member's tag page.
                    if (_IsMy(me, info))
                    {
                        await Navigation.PushAsync(new TagsPage(sub));
                    }
                    else
                    {
                        await Navigation.PushAsync(new ProfileTagPage(sub.Id));
                    }
                },
                async sub =>
                {
                    // The city, region and country handlers each need their own id. A missing id
                    // makes that tap do nothing, and the other two location fields are passed as
                    // null.
                    if (!sub.LocationCityId.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new LocationPage(sub.LocationCity, sub.LocationCityId.Value, null, null, sub.Sex));
                },
                async sub =>
                {
                    if (!sub.LocationRegionId.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new LocationPage(sub.LocationRegion, null, sub.LocationRegionId.Value, null, sub.Sex));
                },
                async sub =>
                {
                    if (!sub.LocationCountryId.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new LocationPage(sub.LocationCountry, null, null, sub.LocationCountryId.Value, sub.Sex));
                },
                async obj =>
                {
                    if (!obj.Id.HasValue)
                    {
                        return;
                    }

                    await Navigation.PushAsync(new Members.ProfilePage(obj.Id.Value));
                },
                async () =>
                {
                    // The page title depends on whether the member's id, as a string, equals
                    // PropertyStorage.Id, so the user's own gifts page is labelled differently.
                    await Navigation.PushAsync(new Gift.MainPage(info.Id,
                        info.Id.ToString() == PropertyStorage.Id ? Translation.T("Dovanos") : Translation.T("Dovanoti dovaną")));
                }, async type =>
                {
                    // After an epithet is given, the member's cache is dropped so the next load
                    // shows it.
                    await EpithetModel.Give(info.Id, type);

                    await DropCache(info.Id);
                }, 
                horizontalPadding
            );
        }

        /// <summary>
        /// Handles the friend button as three cases. If an invitation is pending and the two are
        /// not friends yet, it cancels the invitation. Otherwise it toggles through
        /// ToggleBeFriends: a friend becomes neither, and anyone else becomes invited. The
        /// MemberItem is changed in place and the toolbar and actions are redrawn without a reload.
        /// </summary>
        private async Task _FriendActionCallback(BaseProfileDetailsPage sender, MemberItem info)
        {
            Reports.Assert(info != null, typeof(BaseProfileDetailsPage), nameof(_FriendActionCallback), "info == null");

            if (info == null)
            {
                return;
            }

            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();

                return;
            }
            
            // These pages are flagged for reload before any server call, so they reload even if
            // the call below returns null.
            PropertyStorage.SetShouldReloadPage(typeof(Messages.ProfilePage));
            PropertyStorage.SetShouldReloadPage(typeof(Members.ProfilePage));
            PropertyStorage.SetShouldReloadPage(typeof(Friendship.FollowedPage));
            PropertyStorage.SetShouldReloadPage(typeof(Friendship.OnlinePage));
            PropertyStorage.SetShouldReloadPage(typeof(Friendship.FriendsPage));

            // Not friends yet but an invitation is pending: cancel the invitation
            if (!info.IsFriend && info.IsInvited)
            {
                await AccountModel.CancelFriendshipRequest(info.Id);

                await DropCache(info.Id);

                // Both flags are cleared locally, matching the cancelled invitation, so
                // _UpdateToolbar and _UpdateActions show the plain friend option again.
                info.IsFriend = false;
                info.IsInvited = false;

                _UpdateToolbar(info);
                _UpdateActions(info);

                try
                {
                    await sender.DisplayToastAsync(new TextToastOptions(Translation.T("Atšauktas kvietimas draugauti."), ToastDuration.Short));
                }
                catch
                {
                    // Sometimes open and quick close triggers this exception
                }

                return;
            }

            // A null result from the toggle means it did not go through. The method returns with
            // no cache or UI change.
            if (await AccountModel.ToggleBeFriends(info.Id) == null)
            {
                return;
            }

            await DropCache(info.Id);

            // An existing friendship ends with both flags false. Otherwise the member is now
            // invited but not yet a friend.
            if (info.IsFriend)
            {
                info.IsFriend = false;
                info.IsInvited = false;

                _UpdateToolbar(info);
                _UpdateActions(info);

                try
                {
                    await sender.DisplayToastAsync(new TextToastOptions(Translation.T("Atšauktas kvietimas draugauti."), ToastDuration.Short));
                }
                catch
                {
                    // Sometimes open and quick close triggers this exception
                }
            }
            else
            {
                info.IsFriend = false;
                info.IsInvited = true;

                _UpdateToolbar(info);
                _UpdateActions(info);

                try
                {
                    await sender.DisplayToastAsync(new TextToastOptions(Translation.T("Narys pakviestas draugauti."), ToastDuration.Short));
                }
                catch
                {
                    // Sometimes open and quick close triggers this exception
                }
            }
        }

        /// <summary>
        /// Toggles the block off for this member, then drops the cache and reloads the page with
        /// Update(false), because blocking changes many parts of the profile. A null toggle result
        /// or no connection leaves everything as it was.
        /// </summary>
        private async Task _UnblockActionCallback(MemberItem info)
        {
            Reports.Assert(info != null, typeof(BaseProfileDetailsPage), nameof(_UnblockActionCallback), "info == null");

            if (info == null)
            {
                return;
            }

            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();

                return;
            }

            if (await AccountModel.ToggleBlock(info.Id) == null)
            {
                return;
            }

            await DropCache(info.Id);
            await Update(false);
        }

        /// <summary>
        /// Blocks or reports a member. An admin profile is blocked directly with reason Other. For
        /// any other member a message thread id is required, and without one nothing happens. The
        /// popup then opens in Report mode if the two have talked before, or in Standard mode if
        /// not. The thread id is fetched before the admin check, so it is fetched in both cases.
        /// </summary>
        private async Task _BlockActionCallback(MemberItem info)
        {
            Reports.Assert(info != null, typeof(BaseProfileDetailsPage), nameof(_BlockActionCallback), "info == null");

            if (info == null)
            {
                return;
            }
            
            var threadId = await MessageModel.GetThreadId(info.Id);

            if (info.IsAdmin)
            {
                await AccountModel.ToggleBlock(info.Id, BLockReason.Other);

                await DropCache(info.Id);
                
                await Update(false);
            }
            else
            {
                if (threadId == null)
                {
                    return;
                }

                // The popup gets the current block state and history. Its callback drops the cache
                // and reloads once the popup's action completes.
                ShowBlockMemberPopup(info.HasCommunicatedBefore ? BlockMemberPopupType.Report : BlockMemberPopupType.Standard, 
                    info.Id, 
                    threadId.Value, 
                    info.IsBlocked,
                    info.HasCommunicatedBefore,
                    async nextThreadId =>
                    {
                        await DropCache(info.Id);
                        
                        await Update(false);
                        
                        // If the page underneath is a Messages.ProfilePage and the stack holds
                        // more than two pages, the whole stack is popped to root, so Back does not
                        // lead into that conversation.
                        if (Navigation.NavigationStack.Count > 2 && 
                            Navigation.NavigationStack[Navigation.NavigationStack.Count - 2] is Messages.ProfilePage)
                        {
                            await Navigation.PopToRootAsync();
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Toggles whether the member is followed. The flag is flipped in place before the server
        /// call, then the toolbar and actions are redrawn and a toast reports the new state.
        /// </summary>
        private async Task _FavoriteActionCallback(BaseProfileDetailsPage sender, MemberItem info)
        {
            Reports.Assert(info != null, typeof(BaseProfileDetailsPage), nameof(_FavoriteActionCallback), "info == null");

            if (info == null)
            {
                return;
            }

            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();

                return;
            }

            // The assignment inside the argument flips IsFollowed first. Example: with false, it
            // becomes true and true is passed on. The flip stays even when _ToggleFavorite returns
            // early.
            await _ToggleFavorite(info.Id, info.IsFollowed = !info.IsFollowed);

            _UpdateToolbar(info);
            _UpdateActions(info);
            
            try
            {
                await sender.DisplayToastAsync(new TextToastOptions(info.IsFollowed ? Translation.T("Narys įtrauktas į pažymėtų narių sąrašą.") : Translation.T("Narys ištrintas iš pažymėtų narių sąrašo."), ToastDuration.Short));
            }
            catch
            {
                // Sometimes open and quick close triggers this exception
            }
        }

        /// <summary>
        /// Replaces the action buttons with a fresh _Actions view for the changed member. It does
        /// nothing until _AppendInfo has created _layoutActions.
        /// </summary>
        private void _UpdateActions(MemberItem info)
        {
            if (_layoutActions == null)
            {
                return;
            }

            if (_layoutActions.Children.Any())
            {
                _layoutActions.Children.Clear();
            }
            
            _layoutActions.Children.Add(_Actions(info));
        }

        /// <summary>
        /// Bottom block on the user's own profile: a logout button and, on Android only, a
        /// notification sound switch.
        /// </summary>
        private StackLayout _MyActions()
        {
            var result = new StackLayout
            {
                Padding = new Thickness(15, 15, 15, 15)
            };

            // The ResetFilter calls clear the saved router filters before disconnecting, so a
            // later sign-in starts from defaults. Logout is refused when there is no connection.
            var logoutButton = AppButton.Default(Translation.T("Atsijungti"), new EventHandler(async (o, e) =>
            {
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    
                    return;
                }

                Router.ResetFilter("Default");
                Router.ResetFilter("Member");
                Router.ResetFilter("Message");
                Router.ResetFilter("Newsfeed");
                
                // The preloader is shown while App.Disconnect runs, and the auth page is shown
                // after it finishes.
                PreloaderPage();
                
                await App.Disconnect();
                
                App.Instance.DisplayAuthPage();
            }), reportsType: GetType(), reportsText: "Atsijungti", milliseconds: 1000);

            if (Device.RuntimePlatform == Device.Android)
            {
                // The switch is given result as its container and is not added here, so it sits
                // before the logout button that is appended later. The switch is on when sound is
                // not disabled.
                var notification = AppForm.Switcher(result, Translation.T("Pranešimų garsas"), !PropertyStorage.IsNotificationsSoundDisabled);

                notification.Toggled += (o, e) =>
                {
                    // The stored flag is the inverse of the switch, so turning the switch off
                    // disables the sound.
                    PropertyStorage.IsNotificationsSoundDisabled = !notification.IsToggled;
                };
            }

            logoutButton.Margin = new Thickness(0, 25, 0, 0);

            result.Children.Add(logoutButton);

            return result;
        }

        /// <summary>
        /// Action buttons for another member's profile. ActionButtonsView takes its callbacks by
        /// position: newsfeed, gallery, the Fortuna profile page, gift, friend, friends list,
        /// favourite, block, share and unblock. Gift and friend run the pre-write checkup first and
        /// stop when it returns null or writing is disabled. A Christmas card is put above the
        /// buttons while the season flag is on.
        /// </summary>
        private StackLayout _Actions(MemberItem info)
        {
            // Captured so the friend and favourite callbacks can show their toasts on this page.
            BaseProfileDetailsPage self = this;

            var layout = new ActionButtonsView(
                info,
                async () =>
                {
                    await Navigation.PushAsync(new Newsfeed.ProfileWebPage(info));
                },
                async () =>
                {
                    await Navigation.PushAsync(new Gallery.ProfilePage(info));
                },
                async () =>
                {
                    await Navigation.PushAsync(new Fortuna.ProfilePage(info));
                },
                async () =>
                {
                    // Sending a gift uses the same gate as writing a message: a null checkup
                    // result or disabled writing stops it.
                    var result = await MessageModel.PreWriteCheckup(info.Id);

                    if (result == null)
                    {
                        return;
                    }

                    if (await IsMessageWritingDisabled(new MemberListItem(info), result))
                    {
                        return;
                    }

                    await Navigation.PushAsync(new Gift.MainPage(info.Id,
                        info.Id.ToString() == PropertyStorage.Id ? Translation.T("Dovanos") : Translation.T("Dovanoti dovaną")));
                },
                async () =>
                {
                    var result = await MessageModel.PreWriteCheckup(info.Id);

                    if (result == null)
                    {
                        return;
                    }

                    if (await IsMessageWritingDisabled(new MemberListItem(info), result))
                    {
                        return;
                    }

                    await _FriendActionCallback(self, info);
                },
                async () =>
                {
                    await Navigation.PushAsync(new Members.ProfileFriendPage(info));
                },
                async () =>
                {
                    await _FavoriteActionCallback(self, info);
                },
                async () =>
                {
                    await _BlockActionCallback(info);
                },
                async () =>
                {
                    // Sharing needs a connection. The title falls back to Settings.DefaultTitle
                    // when the member has none, and the link is built from the member id.
                    if (!Connectivity.IsConnected)
                    {
                        await DisplayNoInternetAlert();

                        return;
                    }

                    await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest
                    {
                        Title = info.Title ?? Settings.DefaultTitle,
                        Uri = $"https://m.datingsite.example/nariai/narys/{info.Id}"
                    });
                },
                async () =>
                {
                    await _UnblockActionCallback(info);
                }
            );

            var result = new StackLayout();

            // The season flag comes from the last profile loaded in _AfterContentCallback.
            if (PropertyStorage.IsChristmasSeasonOn)
            {
                result.Children.Add(new ChristmasTreeCard(false, async () =>
                {
                    await Navigation.PushAsync(new Account.ChristmasPage(info.Id));
                }));
            }
            
            result.Children.Add(layout);
            
            // A top margin of 20 separates the actions from the info block above them.
            result.Margin = new Thickness(0, 20, 0, 0);
            
            return result;
        }

        /// <summary>
        /// Account menu shown above the info on the user's own profile. Each button pushes one of
        /// the account's pages. A red badge is added when the matching ProfileCompletionStatus flag
        /// marks that section as missing. A null member is reported through an assert and gives an
        /// empty layout.
        /// </summary>
        private StackLayout _MyActions(MemberItem info, NavigationUserItem me, int horizontalPadding)
        {
            Reports.Assert(info != null, typeof(BaseProfileDetailsPage), nameof(_MyActions), "info == null");

            if (info == null)
            {
                return new StackLayout();
            }

            var imageSize = new Size(20, 20);

            // Friend count text is capped. Example: 7 shows "7", while 12 shows "9+".
            string friends;
            if (info.TotalFriends < 10)
            {
                friends = info.TotalFriends.ToString();
            }
            else
            {
                friends = "9+";
            }

            var button1 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "menu_1_white.png" : "menu_1.png",Translation.T("Draugai") + " (" + friends + ")", 
                imageSize, 
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new Members.ProfileFriendPage(info));
                },
                null, null, 19, reportsType: GetType(), reportsText: "Draugai", milliseconds: 1000);

            var button2 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "menu_18_white.png" : "menu_18.png", Translation.T("Asmenybė pagal žvaigždes"),
                imageSize,
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new Fortuna.ProfilePage(info));
                },
                null, null, 19, reportsType: GetType(), reportsText: "Asmenybė pagal žvaigždes", milliseconds: 1000);
            
            var button3 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "ico_travel_white.png" : "ico_travel.png", Translation.T("Pomėgiai"),
                imageSize,
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new TagsPage(info));
                }, 
                info.ProfileCompletionStatus.HasFlag(ProfileCompletionStatus.TagsMissing) ? new NotificationItem
                {
                    NotificationType = NotificationType.Red,
                    Value = Translation.T("Užpildyk")
                } : null, null, 19, reportsType: GetType(), reportsText: "Pomėgiai", milliseconds: 1000);
            
            var button4 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "menu_74_white.png" : "menu_74.png", Translation.T("10 svarbių klausimų"), imageSize,
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new MemberTests.MainPage());
                }, 
                info.ProfileCompletionStatus.HasFlag(ProfileCompletionStatus.UserQuizMissing) ? new NotificationItem
                {
                    NotificationType = NotificationType.Red,
                    Value = Translation.T("Užpildyk")
                } : null, null, 19, reportsType: GetType(), reportsText: "Testai", milliseconds: 1000);
            
            var button5 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "ico_friend_white.png" : "ico_friend.png", Translation.T("Su kuo noriu susipažinti"), imageSize,
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new Account.AboutPage());
                }, 
                info.ProfileCompletionStatus.HasFlag(ProfileCompletionStatus.AboutMissing) ? new NotificationItem
                {
                    NotificationType = NotificationType.Red,
                    Value = Translation.T("Užpildyk")
                } : null, null, 19, reportsType: GetType(), reportsText: "Noriu susipažinti duomenys", milliseconds: 1000);
            
            var button6 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "ico_user_white.png" : "ico_user.png", Translation.T("Pagrindiniai duomenys"), imageSize,
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new Account.EditPage());
                }, null, null, 19, reportsType: GetType(), reportsText: "Pagrindiniai duomenys", milliseconds: 1000);
            
            var button7 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "ico_user_info_white.png" : "ico_user_info.png", Translation.T("Daugiau apie mane"), imageSize,
                async (sender, args) =>
                {
                    // Until the profile is complete, the details chooser opens with a return URL
                    // to the user's own profile route. After that the normal edit page opens.
                    if (!PropertyStorage.IsProfileComplete)
                    {
                        await Navigation.PushAsync(new ChooseDetailsPage(Router.Url(new RouteRequest(RoutePath, new RouteParams().Set("id", Auth.Id), null, null, true))));
                    }
                    else
                    {
                        await Navigation.PushAsync(new EditDetailsPage());
                    }
                }, info.ProfileCompletionStatus.HasFlag(ProfileCompletionStatus.DetailsMissing) ? new NotificationItem
                {
                    NotificationType = NotificationType.Red,
                    Value = Translation.T("Užpildyk")
                } : null, null, 19, reportsType: GetType(), reportsText: "Daugiau apie mane", milliseconds: 1000);
           
           var button8 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "menu_9_white.png" : "menu_9.png", Translation.T("Fotogalerija"), imageSize,
               async (sender, args) =>
               {
                   await Navigation.PushAsync(new Gallery.MyPage());
               }, 
               info.ProfileCompletionStatus.HasFlag(ProfileCompletionStatus.NonDefaultAlbumMissing) ? new NotificationItem
               {
                   NotificationType = NotificationType.Red,
                   Value = Translation.T("Užpildyk")
               } : null, null, 19, reportsType: GetType(), reportsText: "Fotogalerija", milliseconds: 1000);
           
           var button9 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "ico_user_more_white.png" : "ico_user_more.png", Translation.T("Papildoma informacija"), imageSize,
               async (sender, args) =>
               {
                   await Navigation.PushAsync(new OtherInfoPage());
               }, 
               info.ProfileCompletionStatus.HasFlag(ProfileCompletionStatus.OtherInfoMissing) ? new NotificationItem
               {
                   NotificationType = NotificationType.Red,
                   Value = Translation.T("Užpildyk")
               } : null, null, 19, reportsType: GetType(), reportsText: "Papildoma informacija", milliseconds: 1000);
           
           var button10 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "menu_57_white.png" : "menu_57.png", Translation.T("Nustatymai"), imageSize,
               async (sender, args) =>
               {
                   await Navigation.PushAsync(new UserSettings.MainPage());
               }, 
               null, null, 19, reportsType: GetType(), reportsText: "Nustatymai", milliseconds: 1000);
            var button11 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "menu_16_white.png" : "menu_16.png", Translation.T("Srautas"), imageSize,
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new Newsfeed.MainPage(typeof(Newsfeed.MyPage)));
                }, 
                
                null, null, 19, reportsType: GetType(), reportsText: "Srautas", milliseconds: 1000);

            var button12 = AppButton.ImageTextWithBadge(PropertyStorage.IsDarkModeEnabled ? "menu_59_white.png" : "menu_59.png", Translation.T("Dovanoti sau dovaną"), imageSize,
                async (sender, args) =>
                {
                    await Navigation.PushAsync(new Gift.MainPage(info.Id,
                        info.Id.ToString() == PropertyStorage.Id ? Translation.T("Dovanos") : Translation.T("Dovanoti dovaną")));
                }, 
                
                null, null, 19, reportsType: GetType(), reportsText: "Dovanoti sau dovaną", milliseconds: 1000);

            // First group holds buttons 5 to 9, then button 3 only in the default locale, then
            // button 4.
            var layoutRow = new StackLayout
            {
                Spacing = 20,
                Children =
                {
                    button5,
                    button6,
                    button7,
                    button8,
                    button9
                }
            };

            var layoutRow3 = new StackLayout
            {
                Spacing = 20
            };

            // The tags and star-sign buttons are added only when Translation.IsLocaleDefault is
            // true.
            if (Translation.IsLocaleDefault)
            {
                layoutRow.Children.Add(button3);
            }
           
            layoutRow.Children.Add(button4);

            // Second group holds settings and newsfeed, then star signs in the default locale,
            // then friends when TotalFriends is above 0, and gifts last.
            layoutRow3.Children.Add(button10);
            layoutRow3.Children.Add(button11);

            if (Translation.IsLocaleDefault)
            {
                layoutRow3.Children.Add(button2);
            }
            
            if (info.TotalFriends > 0)
            {
                layoutRow3.Children.Add(button1);
            }
            
            
            layoutRow3.Children.Add(button12);
            

            var layout = new StackLayout
            {
                Spacing = 10,
                Padding = new Thickness(horizontalPadding, 20, horizontalPadding, 0)
            };

            // The Facebook photo import button and its spacer are shown only when the navigation
            // user has import enabled.
            if (me.IsImportFacebookPhotosEnabled)
            {
                layout.Children.Add(_FacebookUploadButton());
                layout.Children.Add(new StackLayout
                {
                    Padding = 5
                });
            }
            
            // In season, the Christmas card on the own profile sits above the menu groups.
            if (PropertyStorage.IsChristmasSeasonOn)
            {
                layout.Children.Add(new ChristmasTreeCard(true, async () =>
                {
                    await Navigation.PushAsync(new Account.ChristmasPage());
                }));
            }
            
            layout.Children.Add(layoutRow);
            layout.Children.Add(new StackLayout
            {
                Padding = 5
            });
            
            layout.Children.Add(layoutRow3);
            layout.Children.Add(new StackLayout
            {
                Padding = 5
            });

            return layout;
        }

        /// <summary>
        /// Gallery list whose taps depend on the tapped item's album permission. On the user's own
        /// page every tap opens the own gallery. Otherwise, allowed photos open a carousel, and
        /// locked albums lead to payment, a permission request or a notice. When more than one
        /// album is locked in the same way, the tap opens the member's album list. After the flows
        /// that can change access, the cache is dropped and the page reloads.
        /// </summary>
        private GalleryPhotoListView _GalleryPhotos(MemberItem member, List<AlbumListItem> list, GalleryPhotoListType type)
        {
            Reports.Assert(member != null, typeof(BaseProfileDetailsPage), nameof(_GalleryPhotos), "member == null");

            if (member == null)
            {
                return null;
            }

            // Computed once when the view is built, so every tap uses the same own-page decision.
            var isMyPage = _IsMe(member.Id);

            return new GalleryPhotoListView(list, App.ScreenSize, this.ScreenCellSize(), type, async item =>
            {
                Reports.Assert(item != null, typeof(BaseProfileDetailsPage), nameof(_GalleryPhotos), "item == null");

                if (item == null)
                {
                    return;
                }
                
                if (isMyPage)
                {
                    await Navigation.PushAsync(new Gallery.MyPage());
                    
                    return;
                }

                // The tap handling is queued to run on the main thread.
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The carousel starts at the photo whose id matches the tapped item. A null
                    // photo list or no match does nothing.
                    if (item.Type == AlbumPermissionType.Allowed)
                    {
                        Reports.Assert(member.GalleryPhotos != null, typeof(BaseProfileDetailsPage), nameof(_GalleryPhotos), "member.GalleryPhotos == null");

                        if (member.GalleryPhotos == null)
                        {
                            return;
                        }

                        var photo = member.GalleryPhotos.FirstOrDefault(x => x.Id == item.Id);

                        if (photo == null)
                        {
                            return;
                        }

                        await Navigation.PushAsync(new PhotoCarouselPage(photo, member.GalleryPhotos,
                            Parent?.AsNavigationPage()?.LikesCache));

                        return;
                    }

                    // NeedToPay: with more than one unpaid album, the album list opens. Example:
                    // two unpaid albums means the list, one unpaid album means the pay flow for
                    // that album.
                    if (item.Type == AlbumPermissionType.NeedToPay)
                    {
                        Reports.Assert(member.GalleryAlbums != null, typeof(BaseProfileDetailsPage), nameof(_GalleryPhotos), "member.GalleryAlbums == null");

                        if (member.GalleryAlbums == null)
                        {
                            return;
                        }

                        if (member.GalleryAlbums.Count(x => x.Type == AlbumPermissionType.NeedToPay && !x.IsAllowed) > 1)
                        {
                            await Navigation.PushAsync(new ProfileAlbumsPage(member.Id));
                            
                            await DropCache(member.Id);
                            await Update(false);

                            return;
                        }

                        // After a successful payment the profile reloads before the album opens.
                        // If payment does not succeed, the profile still reloads.
                        if (await PaidAlbum.Pay(this, item))
                        {
                            await DropCache(member.Id);
                            await Update(false);

                            await Navigation.PushAsync(new AlbumPage(item.Id));

                            return;
                        }

                        await DropCache(member.Id);
                        await Update(false);
                        
                        return;
                    }

                    // NeedPermission: albums that need permission, have a request sent or were
                    // denied all count together. More than one opens the list. Otherwise
                    // Members.ProfilePage is flagged for reload and the request page opens.
                    if (item.Type == AlbumPermissionType.NeedPermission)
                    {
                        Reports.Assert(member.GalleryAlbums != null, typeof(BaseProfileDetailsPage), nameof(_GalleryPhotos), "member.GalleryAlbums == null");

                        if (member.GalleryAlbums == null)
                        {
                            return;
                        }

                        if (member.GalleryAlbums.Count(x => x.Type == AlbumPermissionType.NeedPermission || x.Type == AlbumPermissionType.RequestDenied || x.Type == AlbumPermissionType.RequestSent) > 1)
                        {
                            await Navigation.PushAsync(new ProfileAlbumsPage(member.Id));

                            await DropCache(member.Id);
                            await Update(false);
                            return;
                        }

                        PropertyStorage.SetShouldReloadPage(typeof(Members.ProfilePage));

                        await Navigation.PushAsync(new SendRequestPage(item));

                        await DropCache(member.Id);
                        
                        await Update(false);
                        
                        return;
                    }

                    // RequestSent: the same count decides. With one such album a notice says the
                    // request was already sent.
                    if (item.Type == AlbumPermissionType.RequestSent)
                    {
                        Reports.Assert(member.GalleryAlbums != null, typeof(BaseProfileDetailsPage), nameof(_GalleryPhotos), "member.GalleryAlbums == null");

                        if (member.GalleryAlbums == null)
                        {
                            return;
                        }

                        if (member.GalleryAlbums.Count(x => x.Type == AlbumPermissionType.NeedPermission || x.Type == AlbumPermissionType.RequestDenied || x.Type == AlbumPermissionType.RequestSent) > 1)
                        {
                            await Navigation.PushAsync(new ProfileAlbumsPage(member.Id));

                            await DropCache(member.Id);
                            await Update(false);
                            return;
                        }

                        await Notify(Translation.T("Prašymas peržiūrėti albumą jau išsiųstas"), Title);

                        return;
                    }

                    // RequestDenied: the same count decides. With one such album a notice says a
                    // new request can be sent after 24 hours.
                    if (item.Type == AlbumPermissionType.RequestDenied)
                    {
                        Reports.Assert(member.GalleryAlbums != null, typeof(BaseProfileDetailsPage), nameof(_GalleryPhotos), "member.GalleryAlbums == null");

                        if (member.GalleryAlbums == null)
                        {
                            return;
                        }

                        if (member.GalleryAlbums.Count(x => x.Type == AlbumPermissionType.NeedPermission || x.Type == AlbumPermissionType.RequestDenied || x.Type == AlbumPermissionType.RequestSent) > 1)
                        {
                            await Navigation.PushAsync(new ProfileAlbumsPage(member.Id));

                            await DropCache(member.Id);
                            await Update(false);

                            return;
                        }

                        await Notify(Translation.T("Tu jau prašei leidimo peržiūrėti šį albumą. Pakartotinį prašymą galėsi išsiųsti po 24 val."), Title);

                        return;
                    }

                    // Any other permission type opens the member's album list.
                    await Navigation.PushAsync(new ProfileAlbumsPage(member.Id));
                });
            }, Parent?.AsNavigationPage()?.LikesCache)
            {
                Margin = new Thickness(0, 5, 0, 0)
            };
        }
        
        /// <summary>
        /// Photo view built from a list item, used for the preview before the profile loads. Its
        /// message button runs the pre-write checkup before opening the conversation. Each call
        /// replaces _wantToMeetImageButton with a new button.
        /// </summary>
        private PhotosView _Photos(MemberListItem item)
        {
            _wantToMeetImageButton = _WantToMeetButton(item.Id, item.Sex, item.Photo);
            
            var profileQuizButton = AppButton.Image("ico_question_circle_white.png",
                new EventHandler(async (s, a) => { await Navigation.PushAsync(new SolveQuizPage(item.Id)); }), 70, 70, "ProfileQuizButton", GetType());

            return new PhotosView(
                item,
                _wantToMeetImageButton,
                profileQuizButton,
                async () =>
                {
                    var result = await MessageModel.PreWriteCheckup(item.Id);

                    if (result == null)
                    {
                        return;
                    }

                    if (await IsMessageWritingDisabled(item, result))
                    {
                        return;
                    }
                    
                    var page = new Messages.ProfilePage(item);

                    Reports.Click(GetType(), page.TitleReports);

                    await Navigation.PushAsync(page);
                },
                async albumItem =>
                {
                    await Navigation.PushAsync(new CommentsPage(albumItem.Id, Translation.T("Komentarai")));
                }
            );
        }

        /// <summary>
        /// Photo view built from a loaded member. Unlike the list-item version, its message button
        /// opens the conversation without the pre-write checkup.
        /// </summary>
        private PhotosView _Photos(MemberItem item)
        {
            _wantToMeetImageButton = _WantToMeetButton(item.Id, item.Sex, item.Photo);
            var profileQuizButton = AppButton.Image("ico_question_circle_white.png", new EventHandler(async (s, a) => { await Navigation.PushAsync(new SolveQuizPage(item.Id)); }), 70, 70, "ProfileQuizButton", GetType());

            return new PhotosView(
                item,
                _wantToMeetImageButton,
                profileQuizButton,
                async () =>
                {
                    var page = new Messages.ProfilePage(item);

                    Reports.Click(GetType(), page.TitleReports);

                    await Navigation.PushAsync(page);
                },
                async albumItem =>
                {
                    await Navigation.PushAsync(new CommentsPage(albumItem.Id, Translation.T("Komentarai")));
                }
            );
        }

        /// <summary>
        /// Want-to-meet button handler. It ignores taps while the button is missing or disabled. An
        /// already active button opens the game page. Otherwise it votes WantToMeet and, if this
        /// member already voted for the user, opens the matched page with the member's photo. It
        /// then drops the member's cache and shows a toast.
        /// </summary>
        private WantToMeetButton _WantToMeetButton(long id, int sex, string photo)
        {
            var self = this;
            
            return new WantToMeetButton(new EventHandler(async (s, a) => {
                if (_wantToMeetImageButton == null || !_wantToMeetImageButton.IsEnabled)
                {
                    return;
                }

                if (_wantToMeetImageButton.IsActive)
                {
                    await Navigation.OpenPage(new GamePage());
                    
                    return;
                }
                
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return;
                }

                // The button is marked active and disabled before the vote is awaited, so a second
                // tap during the await returns at the IsEnabled check.
                _wantToMeetImageButton.IsActive = true;
                _wantToMeetImageButton.IsEnabled = false;

                Reports.Click(GetType(), "Noriu susitikti");

                await QuestionGameModel.Vote(id, QuestionGameVoteType.WantToMeet);

                if (_wantToMeetImageButton.IsUserVotedForMe)
                {
                    // An absolute URL, after FixSchema, is used as is. Anything else is built into
                    // a profile image URL from the photo and sex.
                    photo = Media.IsAbsolute(StringHelpers.FixSchema(photo, "http"))
                        ? StringHelpers.FixSchema(photo, "http")
                        : Media.Profile(photo, sex, null, null, "profile", true);

                    await Navigation.PushAsync(new MatchedPage(id, photo, Translation.T("Grįžti į anketą")));
                }

                await DropCache(id);

                try
                {
                    await self.DisplayToastAsync(new TextToastOptions(Translation.T("Narys pakviestas žaidime \"Ar nori susitikti?\"."), ToastDuration.Short));
                }
                catch
                {
                    // Sometimes open and quick close triggers this exception
                }
            }));
        }

        /// <summary>
        /// Sends the follow toggle for the member. A null result stops here. On success
        /// FollowedPage is flagged for reload and the member's cache is dropped. Without a
        /// connection it shows the no-internet alert and returns.
        /// </summary>
        private async Task _ToggleFavorite(long id, bool active)
        {
            if (!Connectivity.IsConnected)
            {
                await DisplayNoInternetAlert();

                return;
            }

            if (await AccountModel.ToggleFollow(id) == null)
            {
                return;
            }

            PropertyStorage.SetShouldReloadPage(typeof(Friendship.FollowedPage));

            await DropCache(id);
        }

        /// <summary>
        /// Rebuilds the toolbar from the member's current flags. On iOS there is a single item that
        /// opens an action sheet. Elsewhere each action is its own secondary item. It runs after
        /// each load and after each friend or favourite change, and clears the old items first.
        /// </summary>
        private void _UpdateToolbar(MemberItem info)
        {
            var title = Translation.T("Veiksmai");
            var self = this;
            
            ToolbarItems.Clear();

            if (Device.RuntimePlatform == Device.iOS)
            {
                ToolbarItems.Add(
                    new ToolbarItem(
                        title,
                        PropertyStorage.IsDarkModeEnabled ? "ico_settings_toolbar_white.png" : "ico_settings_toolbar.png",
                        async () =>
                        {
                            Reports.Assert(info != null, typeof(BaseProfileDetailsPage), nameof(_UpdateToolbar), "info == null");

                            if (info == null)
                            {
                                return;
                            }

                            // Sheet order: send message, then friend, unfriend or cancel request
                            // when the member has answered and is not blocked, then favourite or
                            // unfavourite, then unblock and report for a blocked member or block
                            // otherwise.
                            var options = new List<string> {
                                _actionSheetSendMessage
                            };
                            
                            if (info.HasEverAnswered && !info.IsBlocked)
                            {
                                if (!info.IsInvited)
                                {
                                    options.Add(info.IsFriend ? _actionSheetUnFriend : _actionSheetFriend);
                                }
                                else
                                {
                                    options.Add(_actionSheetCancelFriendRequest);
                                }
                            }

                            options.Add(info.IsFollowed ? _actionSheetUnFavorite : _actionSheetFavorite);
                            
                            if (info.IsBlocked)
                            {
                                options.Add(_actionSheetUnblock);
                                
                                options.Add(_actionSheetReportContent);
                            }
                            else
                            {
                                options.Add(_actionSheetBlock);
                            }

                            // The returned label is matched against the fields below. Close or a
                            // dismissed sheet matches none of them, so nothing happens.
                            var action = await DisplayActionSheet(title, _actionSheetClose, null, options.ToArray());
                            
                            if (action == _actionSheetSendMessage)
                            {
                                var result = await MessageModel.PreWriteCheckup(info.Id);

                                if (result == null)
                                {
                                    return;
                                }

                                if (await IsMessageWritingDisabled(new MemberListItem(info), result))
                                {
                                    return;
                                }
                
                                await Navigation.PushAsync(new Messages.ProfilePage(info.Id));
                            }
                            else if (action == _actionSheetFriend || action == _actionSheetUnFriend || action == _actionSheetCancelFriendRequest)
                            {
                                // Only sending a new friend request goes through the pre-write
                                // checkup. Unfriending and cancelling an invitation go straight to
                                // _FriendActionCallback.
                                if (action == _actionSheetFriend)
                                {
                                    var result = await MessageModel.PreWriteCheckup(info.Id);

                                    if (result == null)
                                    {
                                        return;
                                    }

                                    if (await IsMessageWritingDisabled(new MemberListItem(info), result))
                                    {
                                        return;
                                    }
                                }
                                
                                await _FriendActionCallback(self, info);
                            }
                            else if (action == _actionSheetFavorite || action == _actionSheetUnFavorite)
                            {
                                await _FavoriteActionCallback(self, info);
                            }
                            else if (action == _actionSheetReportContent)
                            {
                                await _BlockActionCallback(info);
                            }
                            else if (action == _actionSheetUnblock)
                            {
                                await _UnblockActionCallback(info);
                            }
                            else if (action == _actionSheetBlock)
                            {
                                await _BlockActionCallback(info);
                            }
                        },
                        ToolbarItemOrder.Default,
                        priority: 0
                    )
                );

                return;
            }

            // Non-iOS menu: the send-message item is always first.
            ToolbarItems.Add(
                new ToolbarItem(
                    _actionSheetSendMessage,
                    null,
                    async () =>
                    {
                        var result = await MessageModel.PreWriteCheckup(info.Id);

                        if (result == null)
                        {
                            return;
                        }

                        if (await IsMessageWritingDisabled(new MemberListItem(info), result))
                        {
                            return;
                        }
                
                        await Navigation.PushAsync(new Messages.ProfilePage(info.Id));
                    },
                    ToolbarItemOrder.Secondary,
                    priority: 0
                )
            );
            
            // Friend items need HasEverAnswered. Friend or unfriend appears only when there is no
            // pending invitation and no block. A pending invitation shows the cancel item, which
            // is not tied to the block state here.
            if (info.HasEverAnswered)
            {
                if (!info.IsInvited && !info.IsBlocked)
                {
                    ToolbarItems.Add(
                        new ToolbarItem(
                            info.IsFriend ? _actionSheetUnFriend : _actionSheetFriend,
                            null,
                            async () =>
                            {
                                if (!info.IsFriend)
                                {
                                    var result = await MessageModel.PreWriteCheckup(info.Id);

                                    if (result == null)
                                    {
                                        return;
                                    }

                                    if (await IsMessageWritingDisabled(new MemberListItem(info), result))
                                    {
                                        return;
                                    }
                                }
                                
                                await _FriendActionCallback(self, info);
                            },
                            ToolbarItemOrder.Secondary,
                            priority: 0
                        )
                    );
                }
                else if (info.IsInvited)
                {
                    // Unfriend from invitation option
                    ToolbarItems.Add(
                        new ToolbarItem(
                            _actionSheetCancelFriendRequest,
                            null,
                            async () =>
                            {
                                await _FriendActionCallback(self, info);
                            },
                            ToolbarItemOrder.Secondary,
                            priority: 0
                        )
                    );   
                }
            }
            
            ToolbarItems.Add(
                new ToolbarItem(
                    info.IsFollowed ? _actionSheetUnFavorite : _actionSheetFavorite,
                    null,
                    async () =>
                    {
                        await _FavoriteActionCallback(self, info);
                    },
                    ToolbarItemOrder.Secondary,
                    priority: 0
                )
            );

            // A blocked member gets unblock and report items and returns before the block item is
            // added. Any other member gets only block.
            if (info.IsBlocked)
            {
                ToolbarItems.Add(
                    new ToolbarItem(
                        _actionSheetUnblock,
                        null,
                        async () =>
                        {
                            await _UnblockActionCallback(info);
                        },
                        ToolbarItemOrder.Secondary,
                        priority: 0
                    )
                );
                
                ToolbarItems.Add(
                    new ToolbarItem(
                        _actionSheetReportContent,
                        null,
                        async () =>
                        {
                            await _BlockActionCallback(info);
                        },
                        ToolbarItemOrder.Secondary,
                        priority: 0
                    )
                );

                return;
            }

            ToolbarItems.Add(
                new ToolbarItem(
                    _actionSheetBlock,
                    null,
                    async () =>
                    {
                        await _BlockActionCallback(info);
                    },
                    ToolbarItemOrder.Secondary,
                    priority: 0
                )
            );
        }

        /// <summary>
        /// Creates the neighbour navigator for the given id. The first callback stores each new
        /// list page the navigator loads. The second callback switches to the selected member. The
        /// third pops this page.
        /// </summary>
        private HorizontalScrollView _Navigation(long? id)
        {
            return new HorizontalScrollView(
                _listRequest,
                _list,
                callback =>
                {
                    _list = callback;
                },
                (sender, idx) =>
                {
                    // Disables the navigator that raised the selection. The swap builds a new
                    // navigator for the new id.
                    sender.IsEnabled = false;

                    // Fix: detail page call back disappearing animation
                    ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // A preview item is used when the new id is in the current list page.
                        // Otherwise the page is rebuilt with only the preloader.
                        var item = _list?.List?.FirstOrDefault(x => x.Id == idx);

                        if (item != null)
                        {
                            _Constructor(_navigation = _Navigation(idx), item);
                        }
                        else
                        {
                            _Constructor(_navigation = _Navigation(idx));
                        }

                        // _id is set inside the request, so _AfterContentCallback ignores any late
                        // response for the previous member. The cache key uses the new id.
                        await Sync(new RouteRequest(RoutePath, new RouteParams().Set("id", _id = idx),
                            new RouteRequestCache(RouterRequestCacheKey.MemberProfile, RouteRequestCache.CacheValidity, idx)));
                    });
                },
                async () =>
                {
                    await Navigation.PopAsync();
                }, id);
        }

        /// <summary>
        /// Compares an id with the authenticated user's id. Auth.Id is a string parsed as an int,
        /// so a null or non-numeric value gives false. Example: "42" and id 42 give true.
        /// </summary>
        private bool _IsMe(long id)
        {
            var me = Auth.Id;

            return int.TryParse(me, out var result) && id == result;
        }
    }
}
