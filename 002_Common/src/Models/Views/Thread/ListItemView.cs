/*
 * Builds one row of a chat thread as a grid: column 0 holds the profile photo (zero wide for the
 * user's own messages), column 1 is star width for the content, and an optional 20-unit column 2
 * holds a delete button. The main constructor stacks a date title, a quote marker, the message box
 * and, for received messages, a double-tap hint footer. It then picks bottom padding from whether
 * neighbouring messages share the sender. Like, RemoveLike, Delete and Update later change those
 * built views in place through the fields the main constructor fills.
 */
using System;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Common.Models.Views.Thread
{
    public class ListItemView : Grid
    {
        /// <summary>
        /// Inset applied to both left and right of every row built by the main constructor.
        /// </summary>
        public const int HorizontalPadding = 8;
        /// <summary>
        /// Bottom gap used between rows whose message box has content, unless the wider end-of-run
        /// gap applies.
        /// </summary>
        private const int ItemSpacing = 6;

        private readonly MessageBoxView _messageBoxView;
        private readonly View _quotedView;
        private readonly LikeView _likeView;
        private readonly ThreadListItem _item;
        private readonly View _footer;
        private readonly bool _isMe;

        /// <summary>
        /// Copied from item.Id in the main constructor; the lighter constructor leaves it at zero.
        /// </summary>
        public long MessageId { get; set; }

        /// <summary>
        /// Hosts an arbitrary message view, with the notice stacked below it when given. Keeping
        /// the same two-column layout means the content lines up with full rows.
        /// </summary>
        public ListItemView(View msg, bool isMe, View? notice = null)
        {
            _isMe = isMe;
            StackLayout content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "ThreadListItemTextContent",
                Children = {msg}
            };
            if (notice != null)
            {
                content.Children.Add(notice);
            }

            RowSpacing = 0;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            if (isMe)
            {
                ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(0)});
            }
            else
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(StyleKit.ThreadProfileImageSize) });
            }
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
            Children.Add(content, 1, 0);
        }

        /// <summary>
        /// Builds a complete row for item and returns early with no children when item is null. The
        /// sendTextCallback wrapper passes this row along with the text so the caller knows which
        /// row sent it.
        /// </summary>
        public ListItemView(ThreadListItem item, AppImage photo, View notice,
            string pageTitle, bool isMe, bool isDeleted, bool isOtherTypeVisible,
            Action<View> tappedCallback, Action longPressedCallback,
            Action doubleClickCallback, Action<ListItemView, string> sendTextCallback,
            Action<string> rateSummaryCallback,
            Action confirmFriendshipRequestCallback, Action rejectFriendshipRequestCallback,
            Action cancelFriendshipRequestCallback, Action<int> confirmAlbumRequestCallback,
            Action<int> cancelAlbumRequestCallback, Action<int> openAlbumRequestCallback,
            Action questionGameMutualVoteCallback, Action beMineMutualVoteCallback,
            Action wouldLikeMutualVoteCallback, Action<int> paidAlbumCallback,
            Action<ConversationRating> rateCallback,
            int index, bool isNextFromSameUser, bool isPrevFromSameUser)
        {
            if (item == null) return;
            _item = item;
            _isMe = isMe;
            MessageId = item.Id;
            // Kept in a field so Like and RemoveLike can toggle it; it is handed to the message
            // box rather than added to this grid directly.
            _likeView = new LikeView(item, 22, item.IsLiked, "ico_heart_bg.png");
            _messageBoxView = new MessageBoxView(item, _likeView, pageTitle, isMe, isDeleted, longPressedCallback,
                doubleClickCallback, text => { sendTextCallback(this, text); }, rateSummaryCallback,
                confirmFriendshipRequestCallback, rejectFriendshipRequestCallback, cancelFriendshipRequestCallback,
                confirmAlbumRequestCallback, cancelAlbumRequestCallback, openAlbumRequestCallback,
                questionGameMutualVoteCallback, beMineMutualVoteCallback, wouldLikeMutualVoteCallback,
                paidAlbumCallback, rateCallback);

            
            var title = _Title(item, isMe, isOtherTypeVisible);
            title.Margin = new Thickness(0,10, 0,0);
            // The date title shows only on the last message of a day or when other-type items are
            // visible; in the latter case _Title also prefixes the sender name for received
            // messages.
            title.IsVisible = item.IsLastMessageOfTheDay || isOtherTypeVisible;
            _footer = _Footer(item, isMe);
            
            // Tapping anywhere on the row passes the title view to tappedCallback, run through
            // SingleRunCommand with the configured waiting time.
            var recognizer = new TapGestureRecognizer 
            {
                Command = SingleRunCommand.Create(() =>
                {
                    tappedCallback?.Invoke(title);
                }, LocaleSettings.Parameters.WaitingTimeSingleRunCommand)
            };
            GestureRecognizers.Add(recognizer);
            // _Quoted always returns a view, hidden when nothing is quoted, so the child order
            // title, quote, message box stays fixed and Delete can hide it without checks.
            _quotedView = _Quoted(item, isMe);
            StackLayout content = new StackLayout
            {
                AutomationId = "ThreadListItemTextContent",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Children = {title}, Margin = 0, Padding = 0,
            };
            content.Children.Add(_quotedView);
            content.Children.Add(_messageBoxView);
            if (!isMe)
            {
                content.Children.Add(_footer);
            }
            // The notice is left out whenever other-type items are visible.
            if (notice != null && !isOtherTypeVisible)
            {
                content.Children.Add(notice);
            }

            RowSpacing = 0;
            Padding = new Thickness(HorizontalPadding, 0);

            // The condition below holds exactly when the next item is not from the same user, so
            // the last message of a run gets the wider gap. Example: previous from the same sender
            // and next not gives bottom 16; previous not and next from the same sender gives
            // bottom 6. An empty message box keeps bottom padding 0.
            if (_messageBoxView.Children.Count > 0)
            {
                Padding = new Thickness(HorizontalPadding, 0, HorizontalPadding, ItemSpacing);
                if ((!isPrevFromSameUser && !isNextFromSameUser)
                    || (isPrevFromSameUser && !isNextFromSameUser))
                {
                    Padding = new Thickness(Padding.Left, 0, Padding.Right, 16);
                }
            }

            HorizontalOptions = LayoutOptions.FillAndExpand;
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            if (isMe)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Children.Add(content, 1, 0);
                // Delete button goes in an extra 20-wide column 2, only when the item supplies an
                // OnDelete action.
                if (item.OnDelete != null)
                {
                    ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                    Children.Add(
                        AppButton.Image("ico_cancel.png", item.OnDelete, 20, 20, "ImageButton",
                            milliseconds: LocaleSettings.Parameters
                                .WaitingTimeSingleRunCommand), 2, 0);
                }
            }
            else
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = StyleKit.ThreadProfileImageSize });
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The photo appears only on the first message or when other-type items are
                // visible, so it is not repeated on every message of a run.
                if (photo != null && (isOtherTypeVisible || item.IsFirstMessage))
                {
                    Children.Add(photo, 0, 0);
                }
                Children.Add(content, 1, 0);

                if (item.OnDelete != null)
                {
                    ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
                    Children.Add(
                        AppButton.Image("ico_cancel.png", item.OnDelete, 20, 20, "ImageButton",
                            milliseconds: LocaleSettings.Parameters
                                .WaitingTimeSingleRunCommand), 2, 0);
                }
            }
        }

        /// <summary>
        /// Returns true only for the five attachment types listed; any other value, including zero,
        /// gives false. item must not be null.
        /// </summary>
        public static bool System(ThreadListItem item)
        {
            switch (item.AttachmentType)
            {
                case 6:
                    return true;
                case 11:
                    return true;
                case 27:
                    return true;
                case 34:
                    return true;
                case 35:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the like view, hides the hint footer and sets IsLiked, so a row rebuilt from the
        /// same item starts with its footer hidden.
        /// </summary>
        public void Like()
        {
            _likeView.IsVisible = true;
            if (_footer != null)
            {
                _footer.IsVisible = false;
            }
            if (_item != null)
            {
                _item.IsLiked = true;
            }
        }

        /// <summary>
        /// Clears the like but does not show the footer again; callers can restore the hint through
        /// IsDoubleTapToLikeVisible.
        /// </summary>
        public void RemoveLike()
        {
            _likeView.IsVisible = false;
            if (_item != null)
            {
                _item.IsLiked = false;
            }
        }

        /// <summary>
        /// Replaces the text with a translated notice in italics, passing true where Update passes
        /// false, then hides the updated status and any quote marker.
        /// </summary>
        public void Delete()
        {
            _messageBoxView.Update(Translation.T("Žinutė ištrinta"), _isMe, FontAttributes.Italic, true);
            _messageBoxView.HideUpdatedStatus();
            if (_quotedView != null)
            {
                _quotedView.IsVisible = false;
            }
        }

        /// <summary>
        /// Sets the new text in normal style.
        /// </summary>
        public void Update(string text)
        {
            _messageBoxView.Update(text, _isMe, FontAttributes.None, false);
        }

        /// <summary>
        /// When a message is quoted, builds an icon in column 0 and a label in column 1, both auto
        /// width, aligned to the sender's side; the label text depends on whether the user replied
        /// or was replied to.
        /// </summary>
        private View _Quoted(ThreadListItem item, bool isMe)
        {
            if (item.QuotedMessage != null)
            {
                Grid grid = new Grid
                {
                    HorizontalOptions = isMe ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand, ColumnSpacing = 0
                };
                grid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Auto)
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Auto)
                });

                grid.Children.Add(new AppImage { Source = "ico_mail_reply.png", HeightRequest = 10 }, 0, 0);
                grid.Children.Add(new Label
                {
                    Style = StyleKit.ContentLabelStyleH6(),
                    TextColor = StyleKit.ThreadLightTextOverBackgroundColor,
                    Text = (isMe) ? Translation.T("Tu atsakei") : Translation.T("Tau atsakė")
                }, 1, 0);
                return grid;
            }

            return new StackLayout
                { IsVisible = false };
        }

        /// <summary>
        /// Reads false and ignores writes when there is no footer. On own rows the footer is never
        /// added to the layout, so toggling it has no visible effect there.
        /// </summary>
        public bool IsDoubleTapToLikeVisible {
            get
            {
                if (_footer == null) return false;
                else return _footer.IsVisible;
            }
            set
            {
                if (_footer == null) return;
                _footer.IsVisible = value;
            }
        }

        /// <summary>
        /// For received messages, a horizontal hint label plus small heart, shown only on the last
        /// received message that is neither a system message nor liked. For own messages an empty
        /// layout, so _footer is never null after the main constructor.
        /// </summary>
        private View _Footer(ThreadListItem item, bool isMe)
        {
            if (isMe == false)
            {
                return new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Start, Orientation = StackOrientation.Horizontal, Padding = 0,
                    Margin = 0, Spacing = 0,
                        Children =
                    {
                            _TitleLabel(Translation.T("Spustelk dukart"),
                                isMe),
                        new LikeView(item, 10, true, "ico_heart.png")
                        {
                            Margin = new Thickness(6,0,0,0)
                        }
                    },
                    IsVisible = item.IsLastReceiverMessage && !item.IsSystemMessage && !item.IsLiked
                };
            }

            else
            {
                return new StackLayout
                {
                    Margin = 0, Padding = 0, Spacing = 0
                };
            }
        }

        /// <summary>
        /// With other-type items visible the title is a formatted string of bold sender name, a
        /// comma and the date, with the sender part only for received messages; otherwise it is
        /// just the date.
        /// </summary>
        private View _Title(ThreadListItem item, bool isMe, bool isOtherTypeVisible)
        {
            if (isOtherTypeVisible)
            {
                var formatted = new FormattedString();
                if (!isMe)
                {
                    // item.User must be non-null on this path.
                    formatted.Spans.Add(new Span {Text = item.User.Name, FontAttributes = FontAttributes.Bold, FontSize = 13});
                    formatted.Spans.Add(new Span {Text = ", ", FontSize = 13});
                }

                formatted.Spans.Add(new Span {Text = item.Date});
                // New items wrap the label in a horizontal StackLayout aligned to the sender's
                // side; other items return the label itself.
                if (item.IsNew || item.IsNewReceiver)
                {
                    var layout = new StackLayout
                    {
                        HorizontalOptions = isMe ? LayoutOptions.End : LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            _TitleLabel(formatted, isMe)
                        }
                    };
                    return layout;
                }
                else
                {
                    return _TitleLabel(formatted, isMe);
                }
            }
            else
            {
                if (item.IsNew || item.IsNewReceiver)
                {
                    var layout = new StackLayout
                    {
                        HorizontalOptions = isMe ? LayoutOptions.End : LayoutOptions.Start,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            _TitleLabel(item.Date, isMe)
                        }
                    };
                    return layout;
                }
                else
                {
                    return _TitleLabel(item.Date, isMe);
                }
            }
        }

        /// <summary>
        /// Both overloads share style, colour and alignment: end for own messages, start for
        /// others.
        /// </summary>
        private static Label _TitleLabel(FormattedString formatted, bool isMe) => new Label
        {
            FormattedText = formatted,
            HorizontalOptions = isMe ? LayoutOptions.End : LayoutOptions.Start,
            Style = StyleKit.ContentLabelStyleH6(),
            TextColor = StyleKit.ThreadLightTextOverBackgroundColor
        };
        
        private static Label _TitleLabel(string text, bool isMe) => new Label
        {
            Text = text,
            HorizontalOptions = isMe ? LayoutOptions.End : LayoutOptions.Start,
            Style = StyleKit.ContentLabelStyleH6(),
            TextColor = StyleKit.ThreadLightTextOverBackgroundColor
        };
    }
}
