/*
 * A thread list cell on a red background that shows the photo, name and message of a custom
 * suggestion item. Tapping forwards the item's action string to the tap callback. The close button
 * hides the suggestion through `MessageModel` and then calls the close callback.
 */
using Common.DataModels;
using Common.Models.DataTemplates;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class CustomSuggestionCellView : ThreadListItemDataTemplateViewModel
    {
        private const int HoursSuspendedVip = 48;
        private const int HoursSuspended = 12;

        private readonly System.Action _closeCallback;

        private ThreadCustomSuggestionListItem _item;

        public CustomSuggestionCellView(System.Action<string> tapCallback, System.Action closeCallback) : base(ColorPalette.Red.Background)
        {
            _closeCallback = closeCallback;

            var tap = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    // A tap before an item is bound, or on an item with an empty action, is
                    // ignored.
                    if (_item == null || string.IsNullOrEmpty(_item.Action))
                    {
                        return;
                    }
                    
                    tapCallback?.Invoke(_item.Action);
                })
            };
            
            GestureRecognizers.Add(tap);
        }
        
        protected override View Append()
        {
            View button = AppButton.Image("ico_cancel_white", async (sender, args) =>
            {
                // With no close callback, tapping close does nothing, and the suggestion is not
                // hidden either.
                if (_closeCallback == null)
                {
                    return;
                }

                // Hiding is awaited before the close callback runs.
                await MessageModel.HideCustomSuggestion();
                
                _closeCallback.Invoke();
            }, 25, 25);

            button.Margin = new Thickness(0, 0, 15, 0);

            return button;
        }

        protected override void OnBindingContextChanged()
        {
            // A binding context of any other type is ignored, and the previously bound item is
            // kept.
            if (!(BindingContext is ThreadCustomSuggestionListItem model))
                return;

            _item = model;
            
            Update(model.Photo, model.Name, model.Message);
        }
    }
}
