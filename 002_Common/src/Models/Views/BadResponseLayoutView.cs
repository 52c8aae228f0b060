/*
 * Shows the shared error notice with two buttons. Retry only invokes the retry callback. The
 * report button builds a plain-text diagnostic and passes it to the second callback. The
 * diagnostic covers the exception, login state, connectivity, app settings, stored location,
 * device details and advertising id.
 */
using System;  
using System.Text;
using Common.Helpers;
using Common.Models.Locale;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class BadResponseLayoutView : NoticeLayoutView
    {
        public BadResponseLayoutView(Action retryCallback, Action<string> callback, Exception exception, string url) : base(Translation.T("Atsiprašome, įvyko klaida arba vyksta sistemos atnaujinimo darbai. Pabandykite dar kartą už poros minučių. Duomenys nepasiekiami."))
        {
            Children.Add(AppButton.Primary(Translation.T("Bandyk dar kartą"), (sender, e) =>
            {
                retryCallback?.Invoke();
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Bandyk dar kartą"));
            
            Children.Add(AppButton.Primary(Translation.T("Pranešti apie klaidą"), (sender, e) =>
            {
                // Without an exception, the report button does nothing and the callback is not
                // invoked.
                if (exception == null)
                {
                    return;
                }

                var text = new StringBuilder();

                text.AppendLine($"{exception.GetType().FullName}: {exception.Message}");
                text.AppendLine();
                text.AppendLine($"Trace: {exception.StackTrace}");
                text.AppendLine();
                text.AppendLine();
                // String interpolation writes a null inner exception as empty text.
                text.AppendLine($"Inner exception: {exception.InnerException}");
                text.AppendLine();
                text.AppendLine();
                // These values are read when the button is tapped, not when the view is built.
                text.AppendLine($"Id: {Auth.Id}");
                text.AppendLine($"Ident: {Auth.Ident}");
                text.AppendLine($"Type: {GetType()}");
                text.AppendLine($"URL: {url}");
                text.AppendLine($"Authenticated: {(Auth.IsAuthenticated ? "Y" : "N")}");
                text.AppendLine($"Internet: {(Connectivity.IsConnected ? "Y" : "N")}");
                text.AppendLine();
                text.AppendLine($"OS: {Settings.Os}");
                text.AppendLine($"Version: {Settings.AppVersion}");
                text.AppendLine("Name: draugas");
                text.AppendLine();

                // Latitude, longitude, device and ad id lines are added only when their values are
                // non-empty, so the report can be shorter.
                if (!string.IsNullOrEmpty(PropertyStorage.GeolocationLat))
                {
                    text.AppendLine($"Latitude: {PropertyStorage.GeolocationLat}");
                }

                if (!string.IsNullOrEmpty(PropertyStorage.GeolocationLng))
                {
                    text.AppendLine($"Longitude: {PropertyStorage.GeolocationLng}");
                }

                var device = DeviceInfo.Details();

                if (!string.IsNullOrEmpty(device))
                {
                    text.AppendLine($"Device: {device}");
                }

                if (!string.IsNullOrEmpty(PropertyStorage.AdsId))
                {
                    text.AppendLine($"Ads Id: {PropertyStorage.AdsId}");
                }

                callback?.Invoke(text.ToString());
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Pranešti apie klaidą"));
        }
    }    
}
