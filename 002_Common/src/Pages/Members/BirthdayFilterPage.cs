/*
 * Birthday variant of the member filter page that renders empty layouts for the general form and
 * location sections. Closing it marks BirthdayPage for reload and drops the birthday list cache,
 * so the next visit fetches fresh data.
 */
using System.Collections.Generic;
using Common.DataModels;
using Common.Models;
using Common.Models.Db;
using Xamarin.Forms;

namespace Common.Pages.Members;

internal class BirthdayFilterPage : FilterPage
{
    protected override async System.Threading.Tasks.Task CloseCallback()
    {
        PropertyStorage.SetShouldReloadPage(typeof(BirthdayPage));

        await CacheDbModel.Instance.DropAsync(new List<RouterRequestCacheKey>
        {
            RouterRequestCacheKey.MemberBirthday
        });
    }

    /// <summary>
    /// An empty layout replaces the general filter form on this page.
    /// </summary>
    protected override StackLayout Form(ScrollView parent, MemberFilterItem data)
    {
        return new StackLayout();
    }

    protected override string FilterPrefix()
    {
        return "Member";
    }

    protected override StackLayout FormLocation(FilterItem data)
    {
        return new StackLayout();
    }
}
