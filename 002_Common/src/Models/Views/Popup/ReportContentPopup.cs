/*
 * Builds a dialog for reporting another user, with a title, one toggle per reason and a send
 * button. Every toggle handler and the send handler share one list of selected reason texts. On
 * send, that list is joined with commas and passed with the user id to the account model's block
 * toggle. The caller's callback then runs, and the popup closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Models.Views.Popup
{
    public class ReportContentPopup : BasePopup
    {
        public ReportContentPopup(INavigation navigation, long userId, Action onReport) : base(navigation)
        {
            var title = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = StyleKit.ContentTextColor,
                Text = Locale.Translation.T("Netinkamas turinys"),
                FontSize = 23
            };
            
            var content = new StackLayout
            {
                BackgroundColor = StyleKit.ContentBackgroundColor,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            
            content.Children.Add(title);
            
            // Each entry is both the toggle label and the value stored in the list, so the
            // localized text itself is what gets sent.
            var reasons = new[]
            {
                Locale.Translation.T("Netikra anketa/spam"),
                Locale.Translation.T("Netinkama nuotrauka"),
                Locale.Translation.T("Netinkamas aprašymas"),
                Locale.Translation.T("Netinkamas bendravimas"),
                Locale.Translation.T("Netinkamas elgesys realybėje")
            };

            // Seeded with the first reason so that it matches the first toggle, which the loop
            // below creates already switched on.
            var selectedReasons = new List<string> { reasons[0] };
            var reasonLayout = new StackLayout
            {
                Margin = new Thickness(0, 10)
            };
            
            // A local helper, so each handler captures its own reason text. Switching a toggle on
            // appends that text, and switching it off removes it by value. The list therefore
            // keeps the order in which reasons were switched on.
            void Switcher(string name, bool isChecked)
            {
                reasonLayout.Switcher(name, isChecked, (s, e) =>
                {
                    if (e.Value)
                    {
                        selectedReasons.Add(name);
                    }
                    else
                    {
                        selectedReasons.Remove(name);
                    }
                });
            }

            for (var i = 0; i < reasons.Length; i++)
            {
                Switcher(reasons[i], i == 0);
            }
            
            content.Children.Add(reasonLayout);
            
            var sendBtn = AppButton.Default(Locale.Translation.T("Pranešti"), async (s, e) =>
            {
                // With every toggle off, the joined string is empty. With the first and third on,
                // it is those two texts separated by a single comma with no space. The callback
                // runs only after this call finishes, and closing comes last.
                await Service.AccountModel.ToggleBlock(userId, BLockReason.Other, string.Join(",", selectedReasons));
                onReport?.Invoke();
                await CloseAsync(navigation);
            }, cornerRadius: CommonSettings.MaxCornerRadius);
            sendBtn.HorizontalOptions = LayoutOptions.Center;
            
            content.Children.Add(sendBtn);

            AddContent(content);
        }
    }
}
