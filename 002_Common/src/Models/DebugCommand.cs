/*
 * Shows a developer action sheet on a given page for inspecting or trimming that page's navigation
 * stack.
 */
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Models
{
    public class DebugCommand
    {
        public static readonly string DisplayCommand = "#";

        private const string ShowNavigationStackButton = "Show the navigation stack";
        private const string RemoveFirstPage = "Remove the first page";
        private const string RemoveCurrentPage = "Remove current page";

        /// <summary>
        /// The chosen button text is matched against the same constants used to build the sheet, so
        /// renaming a constant changes both. Choosing Close or dismissing the sheet matches no case
        /// and does nothing.
        /// </summary>
        public static async Task Show(Page page)
        {
            var actions = new[]
            {
                ShowNavigationStackButton,
                RemoveFirstPage,
                RemoveCurrentPage
            };

            var action = await page.DisplayActionSheet("Debug", "Close", null, actions);

            switch (action)
            {
                case ShowNavigationStackButton:
                    var pages = string.Join(", ", page.Navigation.NavigationStack.Select(x => x.GetType()));
                    await page.DisplayAlert("Debug", $"Size: {page.Navigation.NavigationStack.Count}\n{pages}", "Close");
                    break;
                case RemoveFirstPage:
                    // Removes the root page of the stack, then marks the current page as having a
                    // back button.
                    page.Navigation.RemovePage(page.Navigation.NavigationStack[0]);
                    NavigationPage.SetHasBackButton(page, true);
                    break;
                case RemoveCurrentPage:
                    await page.Navigation.PopAsync();
                    break;
            }
        }
    }
}
