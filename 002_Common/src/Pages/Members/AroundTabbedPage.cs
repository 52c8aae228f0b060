/*
 * Puts two member pages in one tab container, the game page first and the member list second, with
 * Android swipe paging turned off. The single toolbar filter button checks which tab is current
 * when tapped and opens the filter page that matches it. ReloadGamePage swaps in a fresh game page
 * at the first position and then selects a tab by type, while ShowMembersTab jumps straight to the
 * member list.
 */
using System.Linq;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Common.Pages.Members;

public class AroundTabbedPage : BaseTopTabbedPage
{
    public AroundTabbedPage(Models.Route.RouterNavigation nav = null)
    {
        _Constructor();
    }

    public AroundTabbedPage()
    {
        _Constructor();
    }

    /// <summary>
    /// Both constructors share this setup. The toolbar is cleared first so that the filter button
    /// is its only item.
    /// </summary>
    private void _Constructor()
    {
        Helpers.Reports.Page(GetType(), TitleReports = "Aplink mane");
        AutomationId = "AroundTabbedPage";
        Title = Translation.T("Aplink mane");
        ToolbarItems.Clear();

        ToolbarItems.Add(new ToolbarItem(Translation.T("Filtras"),
            PropertyStorage.IsDarkModeEnabled ? "ico_search_toolbar_white.png" : "ico_search_toolbar.png",
            () =>
            {
                Helpers.Reports.Click(GetType(), "Filtras");

                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The type is checked when the button is tapped. If the current tab is neither
                    // page, nothing is pushed.
                    if (CurrentPage.GetType() == typeof(AroundPage))
                    {
                        await Navigation.PushAsync(new AroundFilterPage(this));
                    }

                    if (CurrentPage.GetType() == typeof(AroundGamePage))
                    {
                        await Navigation.PushAsync(new AroundFilterGamePage(this));
                    }
                });
            }));

        // The order matters, because ReloadGamePage assumes the game page sits at index 0.
        Children.Add(new AroundGamePage());
        Children.Add(new AroundPage());

        On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
    }

    public void ShowMembersTab()
    {
        var firstOrDefault = Children.FirstOrDefault(x => x.GetType() == typeof(AroundPage));
        if (firstOrDefault == null) return;

        CurrentPage = firstOrDefault;
    }

    /// <summary>
    /// For example, passing typeof(AroundPage) rebuilds the game tab and then selects the member
    /// list tab. A type matching no child leaves the selection to the container.
    /// </summary>
    public void ReloadGamePage(System.Type type)
    {
        var elementAtOrDefault = Children.ElementAtOrDefault(0);
        if (elementAtOrDefault == null) return;

        Children.RemoveAt(0);
        Children.Insert(0, new AroundGamePage());

        foreach (var element in Children)
        {
            if (element.GetType() != type) continue;

            CurrentPage = element;
            return;
        }
    }
}
