// Stands in for the Android platform's dialogs: DisplayAlert, DisplayActionSheet and
// DisplayPromptAsync arrive through MessagingCenter (Page.AlertSignalName, ActionSheetSignalName,
// PromptSignalName) as on a phone, wait on screen, and are answered by the `answer` command.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host.Platform
{
    public sealed class Dialogs
    {
        private readonly List<object> _pending = new List<object>();

        public Dialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => _pending.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => _pending.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => _pending.Add(args));
        }

        public object Current => _pending.FirstOrDefault();

        /// <summary>
        /// The lines that show the dialog on top of the page.
        /// </summary>
        public IEnumerable<string> Lines()
        {
            switch (Current)
            {
                case AlertArguments alert:
                    yield return $"ALERT {Screen.Quote(alert.Title)}: {Screen.Quote(alert.Message)}";
                    yield return alert.Accept != null
                        ? $"  answer {Screen.Quote(alert.Accept)} | answer {Screen.Quote(alert.Cancel)}"
                        : $"  answer {Screen.Quote(alert.Cancel)}";
                    break;
                case ActionSheetArguments sheet:
                    yield return $"ACTION SHEET {Screen.Quote(sheet.Title)}";
                    foreach (var button in new[] { sheet.Destruction }.Concat(sheet.Buttons ?? new string[0]).Concat(new[] { sheet.Cancel }).Where(b => b != null))
                        yield return $"  answer {Screen.Quote(button)}";
                    break;
                case PromptArguments prompt:
                    yield return $"PROMPT {Screen.Quote(prompt.Title)}: {Screen.Quote(prompt.Message)} placeholder {Screen.Quote(prompt.Placeholder)}";
                    yield return $"  answer TEXT ({Screen.Quote(prompt.Accept)}) | answer ({Screen.Quote(prompt.Cancel)})";
                    break;
            }
        }

        /// <summary>
        /// Answers the dialog on top. An alert is accepted by its accept text (or "yes", "ok",
        /// "accept"); an action sheet takes a button's text (none: cancel); a prompt takes the text
        /// (none: cancel).
        /// </summary>
        public bool Answer(string text)
        {
            var current = Current;
            if (current == null)
                return false;
            _pending.RemoveAt(0);
            text = text?.Trim();
            switch (current)
            {
                case AlertArguments alert:
                    var accepted = alert.Accept != null && !string.IsNullOrEmpty(text) &&
                        (string.Equals(text, alert.Accept, StringComparison.OrdinalIgnoreCase) ||
                         new[] { "yes", "ok", "accept" }.Contains(text.ToLowerInvariant()));
                    alert.SetResult(accepted);
                    break;
                case ActionSheetArguments sheet:
                    var buttons = new[] { sheet.Destruction, sheet.Cancel }.Concat(sheet.Buttons ?? new string[0]).Where(b => b != null);
                    var chosen = string.IsNullOrEmpty(text) ? sheet.Cancel : buttons.FirstOrDefault(b => string.Equals(b, text, StringComparison.OrdinalIgnoreCase));
                    if (chosen == null && !string.IsNullOrEmpty(text))
                    {
                        _pending.Insert(0, sheet);
                        return false;
                    }
                    sheet.SetResult(chosen);
                    break;
                case PromptArguments prompt:
                    prompt.SetResult(string.IsNullOrEmpty(text) ? null : text);
                    break;
            }
            return true;
        }
    }
}
