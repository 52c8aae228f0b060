/*
 * Shows a thread-list cell with a close icon. Tapping the cell passes the bound item's Url to a
 * callback on the main thread, and tapping the icon runs a close callback.
 */
using System;
using Common.DataModels;
using Common.Models.DataTemplates;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class EroClubCellView : ThreadListItemDataTemplateViewModel
    {
        private const int DurationHours = 48;
        private readonly Action _closeCallback;
        
        private ThreadEroClubMessageListItem _item;
        
        public EroClubCellView(Action<string> tapCallback, Action closeCallback) : base(StyleKit.SecondaryBackgroundColor)
        {
            _closeCallback = closeCallback;
            
            var recognizer = new TapGestureRecognizer
            {
                Command = SingleRunCommand.Create(() =>
                {
                    // The URL is read when the tap runs, so the callback gets the most recently
                    // bound item's Url, or null if no item has been bound yet.
                    ExtendedMainThread.BeginInvokeOnMainThread(() =>
                    {
                        tapCallback?.Invoke(_item?.Url);
                    });
                })
            };

            GestureRecognizers.Add(recognizer);
        }

        protected override View Append()
        {
            // The cancel image is 25 by 25, with a 15 right margin. Its tap only calls the close
            // callback and does not touch _item.
            var image = AppButton.Image("ico_cancel_white", (sender, args) =>
            {
                _closeCallback?.Invoke();
            }, 25, 25);
            
            image.Margin = new Thickness(0, 0, 15, 0);
            
            return image;
        }

        protected override void OnBindingContextChanged()
        {
            // Any other binding context is ignored, so the previously bound item and its display
            // stay in place.
            if (!(BindingContext is ThreadEroClubMessageListItem item)) return;
            
            _item = item;
            
            Update(item);
        }
    }
}
