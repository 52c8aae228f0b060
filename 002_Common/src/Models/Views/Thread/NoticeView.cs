/*
 * Rebuilds a notice strip each time Callback runs, clearing the old notice and adding at most one
 * new notice. Notices appear only when the caller passes ProfilePage as the page type. The notice
 * is picked by a fixed priority order: admin, deleted member, blocked member, active thread lock,
 * do-not-communicate state, then a VIP prompt about whether the last message was read. Button taps
 * call the actions the caller passed in, so all side effects stay with the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Common.Models.Locale;
using Common.Pages;
using Common.Pages.Messages;
using Common.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Models.Views.Thread
{
    public class NoticeView : StackLayout
    {
        public void Callback(Type type, IEnumerable<ThreadListItem> list, MemberListItem member, NavigationUserItem user, ThreadLock threadLock, Action uploadProfilePictureCallback, Action accountOtherInfoCallback, Action<long> unblockCallback, Action paymentVipCallback, Action<string> unlockThreadCallback, bool any, bool hasPreviousPage, bool isVipBannerVisible)
        {
            // Clearing first makes each call replace the previous notice rather than stack a new
            // one under it.
            Spacing = 0;

            if (Children.Any())
            {
                Children.Clear();
            }

            // Any other page type leaves the strip empty, because the children were already
            // cleared above.
            if (type != typeof(ProfilePage))
            {
                return;
            }

            // This else-if chain is ordered by priority, so a member who is both admin and blocked
            // shows only the admin notice.
            if (member != null && member.IsAdmin)
            {
                Children.Add(new AdminNoticeView(member));
            }
            else if (member != null && member.IsDeleted)
            {
                Children.Add(new AlertView(Translation.T("Narys panaikino anketą."), null, null, ColorPalette.Grey500.Background, ColorPalette.Grey500.Text, padding: new Thickness(0)));
            }
            /// Member is in blocked list
            else if (member != null && !member.IsDeleted && member.IsBlocked)
            {
                // The unblock button passes member.Id to the caller's unblockCallback.
                Children.Add(new AlertView(Translation.T("Narys įtrauktas į blokuojamų asmenų sąrašą."),
                    Translation.T("Atblokuoti"), (sender, args) => unblockCallback?.Invoke(member.Id), padding: new Thickness(0)));
            }
            else if (threadLock != null && threadLock.IsActive && threadLock.Type != "upload_photo_or_buy_vip" && threadLock.Type != "not_interested_buy_vip")
            {
                // Lock types "upload_photo_or_buy_vip" and "not_interested_buy_vip" are excluded
                // by the condition and fall through to the later branches. The button hands
                // threadLock.UnlockAction to unlockThreadCallback.
                Children.Add(new AlertView(threadLock.Reason, threadLock.UnlockText, (sender, args) => unlockThreadCallback?.Invoke(threadLock.UnlockAction), padding: new Thickness(0)));
            }
            else if (member != null && !member.IsDeleted && !member.IsBlocked && member.DontWantToCommunicateId > 0)
            {
                // The two callbacks go to the child view unchanged, and that view decides when to
                // call them.
                var view = new DontWantToCommunicateView(member, uploadProfilePictureCallback, accountOtherInfoCallback);
                Children.Add(view);
            }
            /// Notice about not seen message (message is read or not)
            else if (user.IsVip == false && any && (hasPreviousPage == false) && (isVipBannerVisible == false))
            {
                // Only the first list item is checked, and the prompt appears only if the current
                // user sent it.
                var item = list.FirstOrDefault();
                if (item != null && item.User.Id.Equals(user.Id))
                {
                    // The message must be at least ten minutes old on the local clock. For
                    // example, a message sent at 12:00 shows no prompt at 12:09 and shows it from
                    // 12:10.
                    if (item.DateTime.AddMinutes(10) <= DateTime.Now)
                    {
                        Children.Add(new AlertView(
                            Translation.T("Nori sužinoti ar tavo žinutę jau perskaitė?"),
                            Translation.T("Sužinoti"),
                            (sender, e) =>
                            {
                                paymentVipCallback?.Invoke();
                            },
                            Color.Transparent,
                            StyleKit.ContentTextColor,
                            StyleKit.DangerBackgroundColor,
                            StyleKit.DangerTextColor,
                            new Thickness(0), true
                        ));
                    }
                }
            }
        }
    }
}
