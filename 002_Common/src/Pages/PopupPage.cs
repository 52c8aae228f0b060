/*
 * Presents a view as a modal overlay, centered on a dimmed full-screen layer; tapping that layer
 * closes the popup. The close callback runs from OnDisappearing, so it fires whenever the page
 * leaves the screen, not only after a tap.
 */
using System;
using Common.Extensions;
using Common.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace Common.Pages;

public class PopupPage : ContentPage
{
    private readonly Action _closeCallback;

    public PopupPage(View view, Action closeCallback)
    {
        _closeCallback = closeCallback;
        
        // OverFullScreen keeps the page underneath visible on iOS, which the translucent
        // background depends on.
        this.On<iOS>().SetModalPresentationStyle(UIModalPresentationStyle.OverFullScreen);
        Title = "Popup";
        // Black at 0.3 alpha dims the content behind rather than hiding it.
        BackgroundColor = Color.FromRgba(0, 0, 0, 0.3);
        
        var internalContainer = new StackLayout()
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Children =
            {
                view
            }
        };

        // Attached to the outer full-size container, so the whole dimmed area acts as the close
        // target.
        var tapper = new TapGestureRecognizer()
        {
            Command = Common.Models.SingleRunCommand.Create(async () =>
            {
                await Navigation.ClosePopupAsync();
            })
        };
        
        var container = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Children = { internalContainer },
            GestureRecognizers = 
            {
                tapper
            },
        };
        
        Content = container;
    }

    protected override void OnDisappearing()
    {
        // Null-conditional call lets callers pass null when nothing needs to happen on close.
        _closeCallback?.Invoke();

        base.OnDisappearing();
    }
}
