/*
 * Shows a newsfeed entry as a web page: the constructor builds the "newsfeed/item" URL for the id,
 * wraps it with Router.Authorized using Auth.Ident, and hands it to WebPage. A null title falls
 * back to the translated "Srautas", and a given member replaces the toolbar with one profile
 * button that opens ProfilePage on the main thread.
 */
using System;
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.Newsfeed
{
	internal class ItemWebPage : WebPage
	{

        public ItemWebPage(long id, string title, MemberListItem item = null) : base(Router.Authorized(Auth.Ident, Router.Url(new RouteRequest("newsfeed/item", new RouteParams().Set("id", id)))))
		{
            Helpers.Reports.Page(GetType(), TitleReports = "Srautas - įrašas");

            Title = title ?? Translation.T("Srautas");

            if (item == null)
                return;

            ToolbarItems.Clear();
            ToolbarItems.Add(new ToolbarItem(Translation.T("Profilis"), PropertyStorage.IsDarkModeEnabled ? "ico_people_toolbar_white.png" : "ico_people_toolbar.png", () =>
            {
                Helpers.Reports.Click(GetType(), "Profilis");
                ExtendedMainThread.BeginInvokeOnMainThread(async () => await Navigation.PushAsync(new Members.ProfilePage(item)));
            }));
        }

	}

}
