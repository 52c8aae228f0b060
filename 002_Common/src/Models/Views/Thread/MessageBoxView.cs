/*
 * Builds one chat-thread message bubble as a Xamarin.Forms StackLayout. The constructor asks the
 * static Layout dispatcher for a Frame that matches the item's AttachmentType, then stacks that
 * frame with an optional like view. When the item quotes another message, Layout runs a second
 * time for the quoted item with the side flag flipped and the quoted flag set, and both frames are
 * handed to a ReplyThreadListView. Each static AttachmentType* factory wraps one view class, and
 * they are public so other code can build a bubble without a MessageBoxView. Update and
 * HideUpdatedStatus change a bubble after it has been built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views.Thread {
    public class MessageBoxView : StackLayout {
        /// <summary>
        /// Photo, gift, giphy and sticker views are passed this ratio when they are built inside a
        /// quote; unquoted they are passed 1.
        /// </summary>
        private const double QuotedRatio = 0.5;
        /// <summary>
        /// Short form for a bubble with no like view, no title, not deleted and with every action
        /// left null.
        /// </summary>
        public MessageBoxView(ThreadListItem item, bool isMe) : this(item, null, null, isMe, false, null, null, null, null, null,
            null, null, null, null, null, null, null, null, null, null) {
        }

        /// <summary>
        /// Every callback is forwarded to Layout unchanged, and the item's AttachmentType decides
        /// which of them take effect. When item is null, the assertion reports it and the view
        /// stays empty.
        /// </summary>
        public MessageBoxView(ThreadListItem item, LikeView likeView, string title, bool isMe, bool isDeleted,
            Action longPressedCallback, Action doubleClickCallback, Action<string> sendTextCallback, Action<string> rateSummaryCallback, Action confirmFriendshipRequestCallback,
            Action rejectFriendshipRequestCallback, Action cancelFriendshipRequestCallback, Action<int> confirmAlbumRequestCallback,
            Action<int> cancelAlbumRequestCallback, Action<int> openAlbumRequestCallback, Action questionGameMutualVoteCallback, Action beMineMutualVoteCallback,
            Action wouldLikeMutualVoteCallback, Action<int> paidAlbumCallback, Action<ConversationRating> rateCallback) {
            Helpers.Reports.Assert(item != null, typeof(MessageBoxView), nameof(MessageBoxView), "item == null");
            if (item == null) {
                return;
            }

            // Own messages align to the end of the row and other people's to the start, which
            // separates the two sides of the conversation.
            HorizontalOptions = isMe ? LayoutOptions.EndAndExpand : LayoutOptions.StartAndExpand;

            var frame = Layout(item, title, isMe, false, isDeleted, longPressedCallback, doubleClickCallback, sendTextCallback, rateSummaryCallback, confirmFriendshipRequestCallback,
                rejectFriendshipRequestCallback, cancelFriendshipRequestCallback, confirmAlbumRequestCallback, cancelAlbumRequestCallback,
                openAlbumRequestCallback, questionGameMutualVoteCallback, beMineMutualVoteCallback, wouldLikeMutualVoteCallback, paidAlbumCallback, rateCallback);
            // Layout returns null for reactions and audio conference events, and for
            // rate-conversation buttons on own messages. Such items keep only the alignment set
            // above and get no children.
            if (frame == null) {
                return;
            }

            if (likeView != null) {
                // The like view reuses the standard margin for this side but with a top 18 units
                // smaller, so it is pulled up toward the frame; for example, a base top of 6
                // becomes -12.
                var margin = BaseThreadListView.MarginValue(isMe);
                likeView.HorizontalOptions = LayoutOptions.EndAndExpand;
                likeView.Margin = new Thickness(margin.Left, margin.Top - 18, margin.Right, margin.Bottom);
            }

            var stack = new StackLayout();
            if (item.QuotedMessage != null) {
                // The quoted message is laid out with isMe inverted and quoted set, so TextBox
                // shortens its text. rateCallback is not passed here, so it stays at its default
                // null for the quote.
                var quotedFrame = Layout(item.QuotedMessage, title, !isMe, true, isDeleted, longPressedCallback, doubleClickCallback, sendTextCallback, rateSummaryCallback, confirmFriendshipRequestCallback,
                    rejectFriendshipRequestCallback, cancelFriendshipRequestCallback, confirmAlbumRequestCallback, cancelAlbumRequestCallback,
                    openAlbumRequestCallback, questionGameMutualVoteCallback, beMineMutualVoteCallback, wouldLikeMutualVoteCallback, paidAlbumCallback);
                // The frame and the like view are grouped into one stack, so the reply view
                // receives this pair and the quoted frame as two separate pieces.
                var inner = new StackLayout {
                    HorizontalOptions = LayoutOptions.Start,
                    Children = {
                        frame
                    }
                };
                if (likeView != null) {
                    inner.Children.Add(likeView);
                }

                stack.Children.Add(new ReplyThreadListView(inner, quotedFrame, !isMe));

                Children.Add(stack);
            } else {
                // Without a quote, the frame and the like view sit directly in one stack, with the
                // like view below the frame.
                stack.Children.Add(frame);

                if (likeView != null) {
                    stack.Children.Add(likeView);
                }

                Children.Add(stack);
            }

            if (item.AttachmentType == ThreadListItem.AttachmentTypeReactionOnMessage) {
                return;
            }

            // Margin, padding and spacing are cleared on the outer layout, so only the inner stack
            // decides where the bubble sits.
            Margin = 0;
            Padding = 0;
            Spacing = 0;
        }

        /// <summary>
        /// Chooses the view for an item by its AttachmentType. The album request, paid album,
        /// question game, be-mine and would-like cases always pass false for isMe, whatever the
        /// caller gives. The two photo types share one view, and the four friendship request types
        /// share another. An item whose type matches no case becomes an ad when AdId is above zero
        /// and a plain text box otherwise.
        /// </summary>
        public static Frame Layout(ThreadListItem item, string title, bool isMe, bool quoted, bool isDeleted, Action longPressedCallback = null, Action doubleClickCallback = null,
            Action<string> sendTextCallback = null, Action<string> rateSummaryCallback = null, Action confirmFriendshipRequestCallback = null, Action rejectFriendshipRequestCallback = null,
            Action cancelFriendshipRequestCallback = null, Action<int> confirmAlbumRequestCallback = null, Action<int> cancelAlbumRequestCallback = null,
            Action<int> openAlbumRequestCallback = null, Action questionGameMutualVoteCallback = null, Action beMineMutualVoteCallback = null,
            Action wouldLikeMutualVoteCallback = null, Action<int> paidAlbumCallback = null, Action<ConversationRating> rateCallback = null) {
            switch (item.AttachmentType) {
                case ThreadListItem.AttachmentTypeSummary:
                    return AttachmentTypeSummary(item, sendTextCallback, rateSummaryCallback);
                case ThreadListItem.AttachmentTypeLink:
                    return AttachmentTypeLink(item, isMe, quoted, longPressedCallback, doubleClickCallback);
                case ThreadListItem.AttachmentTypePhoto:
                case ThreadListItem.AttachmentTypeShowFullPhoto:
                    return AttachmentTypePhoto(item, isMe, quoted, isDeleted, longPressedCallback, doubleClickCallback);
                case ThreadListItem.AttachmentTypeUnsafePhoto:
                    return AttachmentTypeUnsafePhoto(item, title, isMe, quoted, isDeleted, longPressedCallback, doubleClickCallback);
                case ThreadListItem.AttachmentTypeKiss:
                    return AttachmentTypeKiss(item, isMe, quoted);
                case ThreadListItem.AttachmentTypeGift:
                    return AttachmentTypeGift(item, isMe, quoted, longPressedCallback, doubleClickCallback);
                case ThreadListItem.AttachmentTypeTest:
                    return AttachmentTypeTest(item, isMe, quoted);
                case ThreadListItem.AttachmentTypeSticker:
                    return AttachmentTypeSticker(item, isMe, quoted, longPressedCallback, doubleClickCallback);
                case ThreadListItem.AttachmentTypeGiphy:
                    return AttachmentTypeGiphy(item, isMe, quoted, longPressedCallback, doubleClickCallback);
                case ThreadListItem.AttachmentTypeAlbumRequest:
                    return AttachmentTypeAlbumRequest(item, false, quoted, confirmAlbumRequestCallback, cancelAlbumRequestCallback, openAlbumRequestCallback);
                case ThreadListItem.AttachmentTypePaidAlbum:
                    return AttachmentTypePaidAlbum(item, false, quoted, paidAlbumCallback);
                case ThreadListItem.AttachmentTypeQuestionGameMutualVote:
                    return AttachmentTypeQuestionGameMutualVote(false, quoted, questionGameMutualVoteCallback);
                case ThreadListItem.AttachmentTypeNameFriendshipRequest:
                case ThreadListItem.AttachmentTypePhotoFriendshipRequest:
                case ThreadListItem.AttachmentTypeStatusFriendshipRequest:
                case ThreadListItem.AttachmentTypeAgeFriendshipRequest:
                    return AttachmentTypeFriendshipRequest(item, isMe, quoted, confirmFriendshipRequestCallback, rejectFriendshipRequestCallback, cancelFriendshipRequestCallback);
                case ThreadListItem.AttachmentTypeGameButtons:
                    return AttachmentTypeGameButtons(item, isMe, quoted);
                case ThreadListItem.AttachmentTypeBeMineMutualVote:
                    return AttachmentTypeBeMineMutualVote(item, false, quoted, beMineMutualVoteCallback);
                case ThreadListItem.AttachmentTypeWouldLikeMutualVote:
                    return AttachmentTypeWouldLikeMutualVote(item, false, quoted, wouldLikeMutualVoteCallback);
                case ThreadListItem.AttachmentTypeAudio:
                    return AttachmentTypeAudio(item, isMe, quoted, longPressedCallback, doubleClickCallback);
                case ThreadListItem.AttachmentTypeRateConversationButtons:
                    // Rate buttons are built only for the other person's messages, and own
                    // messages get null here.
                    if (!isMe) {
                        return AttachmentTypeRateConversationButtons(item, rateCallback, quoted);
                    }

                    return null;
                case ThreadListItem.AttachmentTypeReactionOnMessage:
                    return null;
                case ThreadListItem.AttachmentTypeTranslate:
                    return AttachmentTypeTranslate(item, isMe, quoted, longPressedCallback, doubleClickCallback);
                case ThreadListItem.AttachmentTypeAudioConferenceEvent:
                    return null;
            }

            // A null AdId counts as 0, so both null and 0 fall through to TextBox.
            if ((item.AdId ?? 0) > 0) {
                return AttachmentTypeAd(item, isMe, longPressedCallback, doubleClickCallback);
            }

            return TextBox(item, isMe, quoted, longPressedCallback, doubleClickCallback);
        }

        /// <summary>
        /// Builds a text bubble from a bare string, for callers that have no ThreadListItem; yellow
        /// is passed through to the text box view.
        /// </summary>
        public static Frame TextBox(string text, bool isMe, bool quoted = false, Action longPressedCallback = null, Action doubleClickCallback = null, bool yellow = false) {
            return new ThreadListTextBoxView(text, isMe, quoted, longPressedCallback, doubleClickCallback, yellow);
        }

        /// <summary>
        /// Builds the text bubble for an item. While it runs, item.Message may be overwritten with
        /// shortened quoted text, so the shared item is changed during the call.
        /// </summary>
        public static Frame TextBox(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback, bool yellow = false) {
            var originalMessage = item.Message;
            // Quoted text longer than 100 characters is cut at a word boundary. Words are
            // collected until their lengths, not counting spaces, reach 100; they are then joined
            // with single spaces and "..." is added. For 30 four-letter words (149 characters)
            // this keeps 25 words, which is 124 characters plus the ellipsis. If the words never
            // reach 100, as with 51 single letters, all of them are kept and "..." is still
            // appended.
            if (quoted && !string.IsNullOrEmpty(item.Message) && item.Message.Length > 100) {
                var tmp = new List<string>();
                foreach (var word in item.Message.Split(' ')) {
                    tmp.Add(word);
                    if (tmp.Sum(x => x.Length) >= 100) {
                        break;
                    }
                }

                // The shortened text is set on item.Message only while the view is built, and
                // the original text is put back before returning, unless the text box replaced it
                // with the deleted notice.
                item.Message = string.Join(" ", tmp) + "...";
            }

            Frame frame;
            // A negative message from the other person is wrapped in a warning view that holds the
            // normal text box, and only this path passes the trailing 0. Own negative messages
            // show as plain text.
            if (item.IsNegative && !isMe) {
                frame = new ThreadListNegativeMessageWarningView(item,
                    new ThreadListTextBoxView(item, isMe, quoted, longPressedCallback, doubleClickCallback, yellow, 0));
            } else {
                frame = new ThreadListTextBoxView(item, isMe, quoted, longPressedCallback, doubleClickCallback, yellow);
            }

            if (item.Status != MessageStatus.Deleted)
                item.Message = originalMessage;
            return frame;
        }

        public static Frame AttachmentTypeLink(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback) {
            return new ThreadListAttachmentTypeLinkView(item, isMe, quoted, longPressedCallback, doubleClickCallback);
        }

        /// <summary>
        /// Builds a photo view from the side flag alone, with no item or callbacks.
        /// </summary>
        public static Frame AttachmentTypePhoto(bool isMe) {
            return new ThreadListAttachmentTypePhotoView(isMe);
        }

        public static Frame AttachmentTypePhoto(ThreadListItem item, bool isMe, bool quoted, bool isDeleted, Action longPressedCallback, Action doubleClickCallback) {
            // A deleted photo is replaced by a translated text notice that has no long-press or
            // double-click handlers.
            if (isDeleted) {
                return new ThreadListTextBoxView(Translation.T("Nuotrauka ištrinta"), isMe, quoted, null, null);
            }

            return new ThreadListAttachmentTypePhotoView(item, isMe, quoted, longPressedCallback, doubleClickCallback,
                quoted ? QuotedRatio : 1);
        }

        /// <summary>
        /// Rewrites the text of a bubble that has already been built. The BaseThreadListView
        /// returned by FindRecursive gets the new text and font attributes, and when delete is set
        /// it is also laid out again for the given side. If a reply view exists, delete first
        /// removes its child at index 0, and then the BaseThreadListView found among the remaining
        /// children is updated.
        /// </summary>
        internal void Update(string text, bool isMe, FontAttributes fontAttributes = FontAttributes.None, bool delete = false) {
            var threadListView = Children.FindRecursive<BaseThreadListView>();
            if (threadListView != null) {
                threadListView.Update(text, fontAttributes);
                if (delete) {
                    threadListView.UpdateLayout(isMe);
                }
            }

            var replyThreadListView = Children.FindRecursive<ReplyThreadListView>();
            if (replyThreadListView != null) {
                // Children?.Any() != true treats a null collection and an empty one alike, so
                // RemoveAt(0) below never runs on an empty list.
                if (replyThreadListView.Children?.Any() != true) {
                    return;
                }

                if (delete) {
                    replyThreadListView.Children.RemoveAt(0);
                }

                var threadListNestedView = replyThreadListView.Children.FindRecursive<BaseThreadListView>();
                if (threadListNestedView != null) {
                    threadListNestedView.Update(text, fontAttributes);
                }
            }
        }

        /// <summary>
        /// Removes the first direct child whose runtime type is exactly AppImage. Subclasses and
        /// images nested deeper are left alone, and nothing happens when no such child is found.
        /// </summary>
        internal void HideUpdatedStatus() {
            var image = Children.FirstOrDefault(x => x.GetType() == typeof(AppImage));
            if (image != null) {
                Children.Remove(image);
            }
        }

        /// <summary>
        /// A deleted photo becomes the text notice. Own photos, and other people's photos when
        /// PropertyStorage.Sex is 2, use the normal photo view, and every other case gets the
        /// unsafe photo view. None of these views receive QuotedRatio, unlike AttachmentTypePhoto.
        /// </summary>
        public static Frame AttachmentTypeUnsafePhoto(ThreadListItem item, string title, bool isMe, bool quoted, bool isDeleted, Action longPressedCallback, Action doubleClickCallback) {
            if (isDeleted) {
                return new ThreadListTextBoxView(Translation.T("Nuotrauka ištrinta"), isMe, quoted, null, null);
            }

            // yours
            if (isMe) {
                return new ThreadListAttachmentTypePhotoView(item, isMe, quoted, longPressedCallback, doubleClickCallback);
            }

            if (PropertyStorage.Sex == 2) {
                return new ThreadListAttachmentTypePhotoView(item, isMe, quoted, longPressedCallback, doubleClickCallback);
            }

            return new ThreadListAttachmentTypeUnsafePhotoView(item,
                isMe, quoted, longPressedCallback, doubleClickCallback);
        }

        public static Frame AttachmentTypeKiss(ThreadListItem item, bool isMe, bool quoted) {
            return new ThreadListAttachmentTypeKissView(item, isMe, quoted);
        }

        public static Frame AttachmentTypeGift(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback) {
            return new ThreadListAttachmentTypeGiftView(item, isMe, quoted, longPressedCallback, doubleClickCallback,
                quoted ? QuotedRatio : 1);
        }

        public static Frame AttachmentTypeTranslate(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback) {
            return new ThreadListAttachmentTypeTranslateView(item, isMe, quoted, longPressedCallback, doubleClickCallback);
        }

        /// <summary>
        /// Ads are always built unquoted, because quoted is fixed to false.
        /// </summary>
        public static Frame AttachmentTypeAd(ThreadListItem item, bool isMe, Action longPressedCallback, Action doubleClickCallback) {
            return new ThreadListAttachmentTypeAdView(item, isMe, false, longPressedCallback, doubleClickCallback);
        }

        /// <summary>
        /// Builds a sticker straight from a SmileEmotionItem's Pack and Name. It is always unquoted
        /// and is not passed a ratio.
        /// </summary>
        public static Frame AttachmentTypeSticker(SmileEmotionItem item, bool isMe, Action longPressedCallback = null,
            Action doubleClickCallback = null) {
            return new ThreadListAttachmentTypeStickerView(item.Pack, item.Name, isMe, false, longPressedCallback, doubleClickCallback);
        }

        /// <summary>
        /// URL-based overload for a GIF that has no ThreadListItem; quoted defaults to false, which
        /// gives ratio 1.
        /// </summary>
        public static Frame AttachmentTypeGiphy(string url, bool isMe, bool quoted = false, Action longPressCallback = null, Action doubleClickCallback = null) {
            return new ThreadListAttachmentTypeGiphyView(url, isMe, quoted, longPressCallback, doubleClickCallback,
                quoted ? QuotedRatio : 1);
        }

        public static Frame AttachmentTypeGiphy(ThreadListItem item, bool isMe, bool quoted, Action longPressCallback, Action doubleClickCallback) {
            return new ThreadListAttachmentTypeGiphyView(item, isMe, quoted, longPressCallback, doubleClickCallback,
                quoted ? QuotedRatio : 1);
        }

        public static Frame AttachmentTypeSticker(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback) {
            return new ThreadListAttachmentTypeStickerView(item, isMe, quoted, longPressedCallback, doubleClickCallback,
                quoted ? QuotedRatio : 1);
        }

        public static Frame AttachmentTypeSummary(ThreadListItem item, Action<string> callbackMessage, Action<string> callbackRate) {
            return new ThreadListAttachmentTypeSummaryView(item, callbackMessage, callbackRate);
        }

        public static Frame AttachmentTypeSummary() {
            return new ThreadListAttachmentTypeSummaryView();
        }

        public static Frame AttachmentTypeTest(ThreadListItem item, bool isMe, bool quoted) {
            return new ThreadListAttachmentTypeTestView(item, isMe, quoted);
        }

        /// <summary>
        /// quoted is accepted but not passed on; only item and isMe reach the view.
        /// </summary>
        public static Frame AttachmentTypeGameButtons(ThreadListItem item, bool isMe, bool quoted) {
            return new ThreadListAttachmentTypeGameButtonsView(item, isMe);
        }

        /// <summary>
        /// quoted is ignored here as well, and the view gets no side flag.
        /// </summary>
        public static Frame AttachmentTypeRateConversationButtons(ThreadListItem item, Action<ConversationRating> rateCallback, bool quoted) {
            return new ThreadListAttachmentTypeRateConversationButtonsView(item, rateCallback);
        }

        public static Frame AttachmentTypeFriendshipRequest(ThreadListItem item, bool isMe, bool quoted, Action confirmFriendshipRequestCallback,
            Action rejectFriendshipRequestCallback, Action cancelFriendshipRequestCallback) {
            // Each callback is wrapped in a lambda that uses ?.Invoke, so the view always receives
            // a non-null delegate, and a null handler simply does nothing when triggered.
            return new ThreadListAttachmentTypeFriendshipRequestView(item, isMe, quoted, () => { confirmFriendshipRequestCallback?.Invoke(); },
                                                                     () => { rejectFriendshipRequestCallback?.Invoke(); }, () => { cancelFriendshipRequestCallback?.Invoke(); });
        }

        public static Frame AttachmentTypeAlbumRequest(ThreadListItem item, bool isMe, bool quoted, Action<int> confirmAlbumRequestCallback, Action<int> cancelAlbumRequestCallback,
            Action<int> openAlbumRequestCallback) {
            // Same null-tolerant wrapping as for friendship requests, and each callback carries
            // the int that the view supplies.
            return new ThreadListAttachmentTypeAlbumRequestView(item, isMe, quoted, id => { confirmAlbumRequestCallback?.Invoke(id); }, id => { cancelAlbumRequestCallback?.Invoke(id); },
                                                                id => { openAlbumRequestCallback?.Invoke(id); });
        }

        /// <summary>
        /// margin is optional and passed through as given; Layout never supplies it, so from there
        /// it is null, and no item is needed.
        /// </summary>
        public static Frame AttachmentTypeQuestionGameMutualVote(bool isMe, bool quoted, Action callback, double? margin = null) {
            return new ThreadListAttachmentTypeQuestionGameMutualVote(isMe, quoted, () => { callback?.Invoke(); }, margin);
        }

        public static Frame AttachmentTypeBeMineMutualVote(ThreadListItem item, bool isMe, bool quoted, Action callback) {
            return new ThreadListAttachmentTypeBeMineMutualVote(item, isMe, quoted, () => { callback?.Invoke(); });
        }

        public static Frame AttachmentTypeWouldLikeMutualVote(ThreadListItem item, bool isMe, bool quoted, Action callback) {
            return new ThreadListAttachmentTypeWouldLikeMutualVote(item, isMe, quoted, () => { callback?.Invoke(); });
        }

        public static Frame AttachmentTypePaidAlbum(ThreadListItem item, bool isMe, bool quoted, Action<int> callback) {
            return new ThreadListAttachmentTypePaidAlbumView(item, isMe, quoted, id => { callback?.Invoke(id); });
        }

        public static Frame AttachmentTypeAudio(ThreadListItem item, bool isMe, bool quoted, Action longPressedCallback, Action doubleClickCallback) {
            return new ThreadListAttachmentTypeAudioView(item, isMe, quoted, longPressedCallback, doubleClickCallback);
        }
    }
}
