/*
 * Album privacy form: it loads the album's permission choices from the "gallery/changepermissions"
 * route and shows pickers for visibility, price in credits, and who can read and write comments.
 * The price picker's wrapper is shown only while the visibility choice is NeedToPayId. The wrapper
 * is updated from the stored choice at build time and again on every selection change. On save,
 * each picked display text is turned back into its key and sent to
 * GalleryModel.ChangeAlbumPermissions. The price goes along only when its wrapper is visible. The
 * page then marks MyPage for reload and pops.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models;
using Common.Models.Gallery;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.Gallery
{
    internal class ChangePermissionPage : GenericJsonContentPage<GenericContainer<AlbumPermissionItem>>
    {
        /// <summary>
        /// Visibility key that requires a credit price; only then is the price picker shown and
        /// sent.
        /// </summary>
        private const int NeedToPayId = 5;
        private readonly long _id;
        /// <summary>
        /// The album id is sent as the route's "id" parameter to load the form data and kept in _id
        /// for the save call.
        /// </summary>
        public ChangePermissionPage(long id) : base(new RouteRequest("gallery/changepermissions",
            new RouteParams().Set("id", id, true)))
        {
            Reports.Page(GetType(), TitleReports = "Galerija - albumo privatumo keitimas");
            _id = id;
            Title = Translation.T("Privatumas");
        }

        protected override async Task ContentCallback(GenericContainer<AlbumPermissionItem> data,
            ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

            // Stops when the validity check on the response's user fails, before anything is
            // built.
            if (!await IsContentCallbackValid(data.User))
            {
                return;
            }

            // A response without permission data shows the no results page instead of a form.
            if (data.Data != null)
            {
                _Content(data.Data, type);
            }
            else
            {
                NoResultsPage();
            }
        }

        private void _Content(AlbumPermissionItem data, ContentCallbackType type)
        {
            if (data == null)
            {
                return;
            }

            var layout = new StackLayout
            {
                Padding = new Thickness(20, 10),
                Spacing = 10
            };

            // Settings
            var visible = AppForm.Picker(layout, Translation.T("Albumas matomas"), data.VisiblePermission.ToList(),
                data.VisiblePermission.ListSelected() ?? data.VisiblePermission.Values.Select(x => x.Value).FirstOrDefault());
            
            // Red help text under the visibility picker, hidden until the chosen option has help
            // text.
            var visibleHelp = AppForm.Label(layout, text: null, thickness: null);
            visibleHelp.TextColor = StyleKit.DangerBackgroundColor;
            visibleHelp.IsVisible = false;
            
            // Built for every album, but its wrapper is hidden unless visibility is NeedToPayId.
            var visiblePriceCredits = AppForm.Picker(layout, Translation.T("Kaina kreditais"), data.VisiblePriceCredits.ToList(),
                data.VisiblePriceCredits.ListSelected() ?? data.VisiblePriceCredits.Values.Select(x => x.Value).FirstOrDefault());

            // The key of the stored visibility choice decides the starting state: with 5 the price
            // wrapper is shown.
            var visibleDataPicked = data.VisiblePermission.PickerSelected(visible);
            if (visiblePriceCredits.Parent is View parentAccessWrapper)
            {
                parentAccessWrapper.IsVisible = visibleDataPicked.Equals(NeedToPayId);
            }
            
            // A stored key above 2 locks the visibility picker. NeedToPayId (5) is above 2, so a
            // paid album cannot change its visibility here, and its help text, if any, is shown.
            if(visibleDataPicked > 2)
            {
                visible.IsEnabled = false;
                if (data.VisiblePermission.HelpAvailable(visibleDataPicked))
                {
                    visibleHelp.IsVisible = true;
                    
                    visibleHelp.Text = data.VisiblePermission.HelpValue(visibleDataPicked);
                }
            }
            // Runs on the main thread so the label and wrapper changes happen on the UI thread.
            visible.SelectedIndexChanged += (s, args) =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(() =>
                {
                    // Finds the key by comparing the picker's display text with each value; if two
                    // values share a text, the first key wins.
                    var selectedItemId = data.VisiblePermission.Values.ToList()
                        .FirstOrDefault(x => x.Value == visible.SelectedItem.ToString()).Key;
                    // Both the help label and the price wrapper are hidden first, then shown again
                    // only if the new key calls for them, so nothing from the last choice stays
                    // visible.
                    visibleHelp.IsVisible = false;
                    if (visiblePriceCredits.Parent is View parentAccessWrapper)
                    {
                        parentAccessWrapper.IsVisible = false;
                    }
                    if (selectedItemId.Equals(NeedToPayId) && visiblePriceCredits.Parent is View v)
                    {
                        v.IsVisible = true;
                    }

                    if (data.VisiblePermission.HelpAvailable(selectedItemId))
                    {
                        visibleHelp.IsVisible = true;
                        visibleHelp.Text = data.VisiblePermission.HelpValue(selectedItemId);
                    }
                });
            };
            var commentsRead = AppForm.Picker(layout, Translation.T("Komentarus gali skaityti"), data.CommentsReadPermission.ToList(),
                data.CommentsReadPermission.ListSelected() ?? data.CommentsReadPermission.Values.Select(x => x.Value).FirstOrDefault());
            var commentsWrite = AppForm.Picker(layout, Translation.T("Komentarus gali rašyti"), data.CommentsWritePermission.ToList(),
                data.CommentsWritePermission.ListSelected() ?? data.CommentsWritePermission.Values.Select(x => x.Value).FirstOrDefault());

            layout.Children.Add(new StackLayout
            {
                Children =
                {
                    AppButton.Primary(Translation.T("Išsaugoti"), async (sender, args) =>
                    {
                        // Each of the three permission pickers is validated in turn, and the first
                        // that fails shows a notice and stops the save; the price picker is not
                        // validated.
                        if (!AppForm.Validate(visible, () => Notify(Translation.T("Privatumas"), Title)))
                        {
                            return;
                        }
                        if (!AppForm.Validate(commentsRead, () => Notify(Translation.T("Privatumas"), Title)))
                        {
                            return;
                        }
                        if (!AppForm.Validate(commentsWrite, () => Notify(Translation.T("Privatumas"), Title)))
                        {
                            return;
                        }
                        
                        // Connectivity is checked after validation, so form errors are reported
                        // even while offline.
                        if (!Connectivity.IsConnected)
                        {
                            await DisplayNoInternetAlert();
                            return;
                        }

                        var visibleSelected = visible.Items[visible.SelectedIndex];
                        var visiblePriceCreditsSelected = visiblePriceCredits.Items[visiblePriceCredits.SelectedIndex];
                        var commentsReadSelected = commentsRead.Items[commentsRead.SelectedIndex];
                        var commentsWriteSelected = commentsWrite.Items[commentsWrite.SelectedIndex];

                        // Display texts are mapped back to keys the same way as in the selection
                        // handler; these keys are what the server receives.
                        var visiblePicked = data.VisiblePermission.Values.ToList().FirstOrDefault(x => x.Value == visibleSelected).Key;
                        var visiblePriceCreditsPicked = data.VisiblePriceCredits.Values.ToList().FirstOrDefault(x => x.Value == visiblePriceCreditsSelected).Key;
                        var commentsReadPicked = data.CommentsReadPermission.Values.ToList().FirstOrDefault(x => x.Value == commentsReadSelected).Key;
                        var commentsWritePicked = data.CommentsWritePermission.Values.ToList().FirstOrDefault(x => x.Value == commentsWriteSelected).Key;

                        ((Button) sender).IsEnabled = false;
                        // The save button is disabled just before the preloader appears and is not
                        // enabled again, since the page pops once the save is done.
                        PreloaderPage();
                        
                        // The price key is sent only when its wrapper is visible, so a price left
                        // picked under another visibility is not saved.
                        if (visiblePriceCredits.Parent is View parentAccessWrapper)
                        {
                            if (parentAccessWrapper.IsVisible)
                            {
                                await GalleryModel.ChangeAlbumPermissions(_id, commentsReadPicked, commentsWritePicked,
                                    visiblePicked, visiblePriceCreditsPicked);
                            }
                            else
                            {
                                await GalleryModel.ChangeAlbumPermissions(_id, commentsReadPicked, commentsWritePicked,
                                    visiblePicked);
                            }
                        }
                        // MyPage is marked for reload so it shows the new privacy settings when it
                        // appears again.
                        PropertyStorage.SetShouldReloadPage(typeof(MyPage));
                        await NavigationPopAsync();
                    }, reportsType: GetType(), reportsText: "Išsaugoti"),
                    AppButton.Default(Translation.T("Atšaukti"), async (sender, args) =>
                    {
                        // Cancel disables itself before popping so a second tap does not pop
                        // twice.
                        if (sender is Button btn)
                        {
                            btn.IsEnabled = false;
                        }

                        await NavigationPopAsync();
                    },reportsType: GetType(), reportsText: "Atšaukti")
                }
            });

            var scroll = new ScrollView {Content = layout};
            
            BackgroundColor = StyleKit.ContentBackgroundColor;
            // Wraps the scrolling form so notifications show at the bottom of the page.
            var notifiableLayout = new NotifyLayoutView(this, scroll, type: type,
                position: NotifyLayoutPosition.Bottom);
            
            // Add Log layout
            if (Settings.IsDebugLogEnabled)
            {
                // With the debug log enabled the form is wrapped once more in a log view, and the
                // plain layout is not used.
                Content = new DebugLogLayoutView(notifiableLayout, GetType());
                return;
            }

            Content = notifiableLayout;
        }
        
    }
}
