// Stand-in for the Xamarin.CommunityToolkit package: toasts and snackbars. They are the phone's to
// show, so each is handed to the host as a text line through Xamarin.Forms' MessagingCenter:
// MessagingCenter.Subscribe<VisualElement, string>(subscriber, ViewExtensions.ToastMessage, ...)
// and likewise ViewExtensions.SnackBarMessage.
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>
        /// MessagingCenter message (sender VisualElement, argument the message text) of a toast.
        /// </summary>
        public const string ToastMessage = "Xamarin.CommunityToolkit.Toast";

        /// <summary>
        /// MessagingCenter message (sender VisualElement, argument the message text) of a
        /// snackbar.
        /// </summary>
        public const string SnackBarMessage = "Xamarin.CommunityToolkit.SnackBar";

        public static Task DisplayToastAsync(this VisualElement element, ToastOptions options)
        {
            MessagingCenter.Send(element, ToastMessage, options?.MessageOptions?.Message);

            return Task.CompletedTask;
        }

        /// <summary>
        /// True when the user tapped one of the snackbar's actions; nobody taps here, so false.
        /// </summary>
        public static Task<bool> DisplaySnackBarAsync(this VisualElement element, SnackBarOptions options)
        {
            MessagingCenter.Send(element, SnackBarMessage, options?.MessageOptions?.Message);

            return Task.FromResult(false);
        }
    }
}
