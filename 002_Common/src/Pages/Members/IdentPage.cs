/*
 * Builds the members page whose route comes from a router navigation object, logging a page report
 * and setting a translated title when created.
 */
using Common.Models.Locale;
using Common.Models.Route;
using Common.Helpers;
using Xamarin.Forms.Xaml;
using Common.Models.Route;
using Common.Helpers;

namespace Common.Pages.Members {
  internal class IdentPage : BasePage {
    public const string RouterRequestPath = "members/ident";
    public IdentPage(RouterNavigation nav) : base(new RouteRequest(nav)) {
      Reports.Page(GetType(), TitleReports = "Nariai iš prenumeratos");
      Title = Translation.T("Naujausi");
    }
  }
}
