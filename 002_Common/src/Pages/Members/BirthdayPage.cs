/*
 * Birthday member list, requested from "members/birthday" and cached under MemberBirthday with
 * short validity. The parameterless constructor turns on the filter header, while the one taking
 * route params passes them along and keeps the header off.
 */
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Members;

public class BirthdayPage : BasePage
{
    public const string RouterRequestPath = "members/birthday";

    public BirthdayPage() : base(new RouteRequest(
        RouterRequestPath,
        null,
        new RouteRequestCache(RouterRequestCacheKey.MemberBirthday, RouteRequestCache.ShortCacheValidity),
        null, false), true)
    {
        Title = Translation.T("Gimtadieniai");
    }

    public BirthdayPage(RouteParams param) : base(new RouteRequest(
        RouterRequestPath,
        param,
        new RouteRequestCache(RouterRequestCacheKey.MemberBirthday, RouteRequestCache.ShortCacheValidity),
        null, false))
    {
        Title = Translation.T("Gimtadieniai");
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // TitleReports is set again on each appearance, right before it is reported.
        Helpers.Reports.Page(GetType(), TitleReports = "Nariai - gimtadieniai");
    }
}
