/*
 * Shows a translated explanation chosen by the member's DontWantToCommunicateId. Inside a popup it
 * is shown as a plain label, elsewhere as an AlertView.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using System;
using Xamarin.Forms;
namespace Common.Models.Views.Thread
{
    public class DontWantToCommunicateView : StackLayout
    {
        public DontWantToCommunicateView(MemberListItem item, Action uploadProfilePictureCallback, Action accountOtherInfoCallback, bool insidePopup = false)
        {
            Reports.Assert(item != null, typeof(DontWantToCommunicateView), nameof(DontWantToCommunicateView), "item == null");
            // A null item leaves the stack empty.
            if (item == null)
                return;
            string textValue = null;
            string buttonText = null;
            EventHandler callback = null;
            // Ids 1, 3 and 4 each pick their own text. Id 2, any other id and a null id leave
            // textValue null, and a view is still added below with that null text.
            if (item.DontWantToCommunicateId != null)
                switch (item.DontWantToCommunicateId)
                {
                    case 1:
                        textValue = Translation.T("Deja, šio nario nesudomino tavo žinutė. Dažnai nariai tikisi iš karto matyti su kuo susirašinėja, tad prieš rašant kitiems nariams siūlome įsikelti nuotrauką, kurioje matosi tavo veidas.");
                        break;
                    case 2:
                        break;
                    case 3:
                        textValue = Translation.T("Deja, šio nario nesudomino tavo žinutė. Galbūt šio nario nedomina tavo lyties ar amžiaus nariai. Dažniausiai nariai tikisi sulaukti žinučių iš panašaus amžiaus priešingos lyties narių.");
                        break;
                    case 4:
                        textValue = Translation.T("Deja, šio nario nesudomino tavo žinutė.");
                        break;
                }
            // With both a button text and a callback, the non-popup path builds an AlertView with
            // a button wired to the callback. Otherwise the alert carries text only.
            if (!string.IsNullOrEmpty(buttonText) && callback != null)
            {
                // Inside a popup both branches add the same label, with a bottom margin of 10.
                if (insidePopup)
                    Children.Add(new Label { Text = textValue, TextColor = StyleKit.ContentTextColor, Style = StyleKit.ContentLabelStyleH3(), Margin = new Thickness(0, 0, 0, 10) });
                else
                    Children.Add(new AlertView(textValue, buttonText, callback));
            }
            else
            {
                if (insidePopup)
                    Children.Add(new Label { Text = textValue, TextColor = StyleKit.ContentTextColor, Style = StyleKit.ContentLabelStyleH3(), Margin = new Thickness(0, 0, 0, 10) });
                else
                    Children.Add(new AlertView(textValue));
            }
        }
    }
}
