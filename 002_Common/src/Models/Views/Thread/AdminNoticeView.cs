/*
 * Passes the base alert a text made of a translated prefix, chosen from the member's Sex value,
 * followed by the member's name.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
namespace Common.Models.Views.Thread
{
    public class AdminNoticeView : AlertView
    {
        public AdminNoticeView(MemberListItem data) : base(_Text(data))
        {
        }
        private static string _Text(MemberListItem item)
        {
            Reports.Assert(item != null, typeof(AdminNoticeView), nameof(AdminNoticeView), "item == null");
            // A null item yields null alert text here, whatever the assertion above does.
            if (item == null)
                return null;
            var prefix = "";
            if (item.Sex == 1)
                prefix = Translation.T("Bendraujate su administratore");
            if (item.Sex == 2)
                prefix = Translation.T("Bendraujate su administratoriumi");
            // Sex 1 and Sex 2 each pick one of the two prefixes. Any other value leaves the prefix
            // empty, so the text is a space followed by the name.
            return prefix + " " + item.Name;
        }
    }
}
