/*
 * Adds, at most once, a row of two outline buttons offering a first reply to a member on the
 * profile page.
 */
using Common.DataModels;
using Common.Models.Locale;
using System;
using System.Linq;
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class ButtonsView : StackLayout
    {
        /// <summary>
        /// Every guard must pass before the row is added. The caller type must be ProfilePage. The
        /// member must not be admin, deleted, blocked or locked, and must never have been answered.
        /// The thread must fit on one page, with no previous or next page, and its list must not be
        /// empty. data and data.Member must be non-null. If children already exist the method also
        /// returns, so repeated calls add the row only once.
        /// </summary>
        public void FirstAnswerCallback(Type type, IGenericPaginator<ThreadListItem> data, Action hiCallback, Action ignoreCallback)
        {
            if (Children.Any())
                return;
            if (type != typeof(Pages.Messages.ProfilePage))
                return;
            if (data.Member.IsAdmin)
                return;
            if (data.Member.IsDeleted)
                return;
            if (data.Member.IsBlocked)
                return;
            if (data.Member.IsLocked)
                return;
            if (data.Member.IsAnsweredAtLeastOnce)
                return;
            if (data.HasPreviousPage)
                return;
            if (data.HasNextPage)
                return;
            if (!data.List.Any())
                return;
            var line = new Grid
            {
                Margin = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Two equal star columns split the row in half.
            line.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            line.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            line.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The left button, with a grey outline, runs ignoreCallback. The right button, with
            // the default color, runs hiCallback.
            var okButton = AppButton.SimpleOutline(Translation.T("Nesudomino"), (sender, e) => { ignoreCallback?.Invoke(); }, ColorPalette.Grey600.Background);
            var cancelButton = AppButton.SimpleOutline(Translation.T("Labas!"), (sender, e) => { hiCallback?.Invoke(); }, null);
            line.Children.Add(okButton, 0, 0);
            line.Children.Add(cancelButton, 1, 0);
            Children.Add(line);
        }
    }
}
