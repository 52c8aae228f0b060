/*
 * Newest-members list that only changes the filter prefix to Subscription.
 */
using Common.Models.Locale;
using Common.Models.Route;

namespace Common.Pages.Members {
  internal class NewestSubscriptionPage : NewestPage {
    protected override string FilterPrefix() => "Subscription";
  }
}
