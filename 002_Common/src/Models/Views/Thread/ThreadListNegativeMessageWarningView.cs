/*
 * Hides a message body behind a warning until the user asks to see it. Initially the warning label
 * and a reveal button are visible, while the passed message view and a report button are hidden.
 * Revealing hides the label and the reveal button and shows the message and the report button.
 * Reporting sends the report for this thread and message, drops the cached profile entry for the
 * other user, and then hides the report button.
 */
using System;
using Common.DataModels;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Models.Views;
using Common.Models.Views.Thread;
using Xamarin.Forms;

namespace Common.Models.Views.Thread;

internal class ThreadListNegativeMessageWarningView : BaseThreadListView
{
    public ThreadListNegativeMessageWarningView(ThreadListItem item, ThreadListTextBoxView view) : base(false, false, false)
    {
        // The caller's view instance itself is hidden, since the same object is placed into this
        // layout below.
        view.IsVisible = false;

        Label warningLabel = new Label()
        {
            Text = Translation.T("Ši žinutė gali turėti neigiamo turinio."),
            FontAttributes = FontAttributes.Bold
        };
        Button reportWrongAssesmentButton = AppButton.Default(Translation.T("Pranešti apie klaidingą įvertinimą"), async (sender, args) =>
        {
            // The steps run in order and each awaits the previous one, so an exception here skips
            // the cache drop and the hiding.
            await MessageModel.ReportWrongProfanityAssesment(item.ThreadId, item.Id);
            // Nuresetinam cache
            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MessageProfile, item.OtherUser.Id);
            // paslepiam mygtuką
            var senderButton = sender as Button;
            // The button is hidden only when the sender casts to Button.
            if(senderButton != null ) senderButton.IsVisible = false;

            return;
        }, automationId: "ButtonDefault");
        // Kept hidden until the message has been revealed.
        reportWrongAssesmentButton.IsVisible = false;
        
        var button = AppButton.Default(Translation.T("Parodyti žinutę"), (sender, args) =>
        {
            var senderButton = sender as Button;
            if(senderButton != null ) senderButton.IsVisible = false;
            view.IsVisible = true;
            reportWrongAssesmentButton.IsVisible = true;
            warningLabel.IsVisible = false;
            return;
        }, automationId: "ButtonDefault");

        // Stack order: warning, reveal button, message, report button.
        var content = new StackLayout
        {
            Children = { warningLabel, button, view, reportWrongAssesmentButton}
        };

        Content = content;
    }
}
