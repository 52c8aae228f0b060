/*
 * Builds a thread cell for an album request. The attachment JSON is parsed into a request object,
 * and its title becomes a tappable label that passes the album id to the open callback. An
 * optional message line follows. When the request has Type 1, is unanswered and was sent by
 * someone other than the signed-in user, a two-column grid of confirm and reject buttons is added,
 * and each button passes the same album id to its own callback. If the item, the attachment or the
 * parsed object is missing, Content is never set and the cell stays empty.
 */
using System;

using Newtonsoft.Json;
using Xamarin.Forms;

using Common.DataModels;
using Common.Models.Locale;
using Common.Helpers;

namespace Common.Models.Views.Thread
{
	internal class ThreadListAttachmentTypeAlbumRequestView: BaseThreadListView
	{
		public ThreadListAttachmentTypeAlbumRequestView(ThreadListItem item, bool isMe, bool quoted, Action<int> confirm, Action<int> cancel, Action<int> open) : base(isMe, quoted)
        {
            // The assert only reports a null item and lets execution go on, so the guard below is
            // what prevents a null dereference.
            Reports.Assert(item != null, typeof(ThreadListAttachmentTypeAlbumRequestView), nameof(ThreadListAttachmentTypeAlbumRequestView), "item == null");
            if (item == null) { return; }

            if (string.IsNullOrEmpty(item.Attachment)) { return; }

            // A null result, for example from the literal JSON null, skips the whole body below.
            // Malformed JSON throws from this call.
            ThreadAttachmentTypeAlbumRequest json = JsonConvert.DeserializeObject<ThreadAttachmentTypeAlbumRequest>(item.Attachment);

            Color cell_text_color = CellTextColor(isMe);

            FormattedString formatted_text = new FormattedString();
            formatted_text.Spans.Add(new Span { Text = Translation.T("Prašymas peržiūrėti albumą"), ForegroundColor = cell_text_color, });
            if (json != null)
            {
                // The title also goes through Translation.T, so a title that has a translation is
                // shown translated. It is quoted, bold and in the primary colour.
                formatted_text.Spans.Add(new Span { Text = " \"" + Translation.T(json.Title) + "\"", FontAttributes = FontAttributes.Bold, ForegroundColor = StyleKit.PrimaryBackgroundColor, });

                Label title_label = new Label { FormattedText = formatted_text, TextColor = cell_text_color, Style = StyleKit.ContentLabelStyle(), FontSize = 16, };
                // SingleRunCommand wraps the tap, and open receives json.AlbumId captured from the
                // parsed object.
                TapGestureRecognizer tap = new TapGestureRecognizer { Command = SingleRunCommand.Create(() =>
                {
                    open?.Invoke(json.AlbumId);
                }), };
                title_label.GestureRecognizers.Add(tap);

                StackLayout stack_layout = new StackLayout { Children = { title_label, }, };

                if (!string.IsNullOrEmpty(item.Message))
                {
                    stack_layout.Children.Add(TextLabel(Media.Message(item.Message), cell_text_color));
                }

                // Auth.Id is parsed with long.Parse on every build, so a null or non-numeric id
                // throws here. item.User must also be non-null at this point.
                if (json.Type.Equals(1) && json.Answered == false && item.User.Id != long.Parse(Auth.Id))
                {
                    Grid ask_grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, };
                    // Two equal star columns split the width evenly between the two buttons in a
                    // single auto-height row.
                    ask_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), });
                    ask_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star), });
                    ask_grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto), });

                    Button ok_button = AppButton.Primary(Translation.T("Patvirtinti"), (sender, args) =>
                    {
                        confirm?.Invoke(json.AlbumId);
                    }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Patvirtinti");

                    Button cancel_button = AppButton.Primary(Translation.T("Atmesti"), (sender, args) =>
                    {
                        cancel?.Invoke(json.AlbumId);
                    }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Atšaukti");

                    ask_grid.Children.Add(ok_button, 0, 0);
                    ask_grid.Children.Add(cancel_button, 1, 0);
                    stack_layout.Children.Add(ask_grid);
                }
            
                // Content is assigned only inside the json branch, so every earlier exit leaves
                // the view without content.
                Content = stack_layout;
            }
        }
	}
}
