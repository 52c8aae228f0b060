/*
 * Builds a friendship request cell whose text and buttons depend on item.AttachmentType and on
 * whether the current user sent it. A bold fixed heading is followed by a status message chosen by
 * type. For 22 and 23, the sender sees a waiting text, and the receiver sees the request's own
 * message or a default question. Types 24 and 25 show fixed texts, with 25 choosing between two of
 * them by json.Accepted. Only type 22 adds buttons: a single cancel button for the sender, or
 * confirm and reject side by side for the receiver, each wired to its own parameterless callback.
 */
using System;

using Newtonsoft.Json;
using Xamarin.Forms;

using Common.DataModels;
using Common.Models.Locale;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
	internal class ThreadListAttachmentTypeFriendshipRequestView: BaseThreadListView
	{
		public ThreadListAttachmentTypeFriendshipRequestView(ThreadListItem item, bool isMe, bool quoted, Action confirm, Action reject, Action cancel) : base(isMe, quoted)
		{
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeFriendshipRequestView), nameof(ThreadListAttachmentTypeFriendshipRequestView), "item == null");
            if (item == null) { return; }
            
            if (string.IsNullOrEmpty(item.Attachment)) { return; }

            // json may be null here. Every later use checks it, so a null parse changes only the
            // message text and does not stop the cell from being built.
            ThreadAttachmentTypeFriendshipRequest json = JsonConvert.DeserializeObject<ThreadAttachmentTypeFriendshipRequest>(item.Attachment);


            Color cell_text_color = CellTextColor(isMe);


            // The message starts empty. Any other AttachmentType, or a receiver's 22 or 23 with a
            // null json, therefore shows a blank second label.
            string message = "";
            if (item.AttachmentType == 22 || item.AttachmentType == 23)
            {
                if (isMe)
                {
                    message = Translation.T("Laukiama atsakymo");
                }
                else if (json != null)
                {
                    // A null or empty json.Message falls back to the translated default question.
                    // Otherwise the sender's text is shown as is, without translation.
                    message = string.IsNullOrEmpty(json.Message) ? Translation.T("Ar norėtum tapti draugais?") : json.Message;
                }
            }
            if (item.AttachmentType == 24)
            {
                message = Translation.T("Kvietimas draugauti atšauktas!");
            }
            if (item.AttachmentType == 25)
            {
                // A null json counts as not accepted, so the second text is shown.
                message = json != null && json.Accepted ? Translation.T("Kvietimas draugauti priimtas!") : Translation.T("Kvietimas draugauti atmestas!");
            }

            StackLayout container_layout = new StackLayout
            {
                Children =
                {
                    new Label { Text = Translation.T("Kvietimas draugauti"), TextColor = cell_text_color, Style = StyleKit.ContentLabelStyle(), FontSize = 16, FontAttributes = FontAttributes.Bold, },
                    new Label { Text = message, TextColor = cell_text_color, Style = StyleKit.ContentLabelStyle(), FontSize = 16, }
                },
            };

            if (item.AttachmentType == 22 && isMe)
            {
                Button cancel_button = AppButton.Primary(Translation.T("Atšaukti"), (sender, args) =>
                {
                    cancel?.Invoke();
                }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Atšaukti");

                container_layout.Children.Add(cancel_button);
            }

            // The receiver's second button has the same label text as the sender's cancel button,
            // but it invokes reject, not cancel.
            if (item.AttachmentType == 22 && !isMe)
            {
                Grid ask_grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, };
                ask_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), });
                ask_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), });
                ask_grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto), });
                Button ok_button = AppButton.Primary(Translation.T("Patvirtinti"), (sender, args) =>
                {
                    confirm?.Invoke();
                }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Patvirtinti");

                Button cancel_button = AppButton.Primary(Translation.T("Atšaukti"), (sender, args) =>
                {
                    reject?.Invoke();
                }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Atšaukti");

                ask_grid.Children.Add(ok_button, 0, 0);
                ask_grid.Children.Add(cancel_button, 1, 0);
                container_layout.Children.Add(ask_grid);
            }
            
            Content = container_layout;
        }
	}
}
