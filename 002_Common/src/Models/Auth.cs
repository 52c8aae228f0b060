using Common.DataModels;

namespace Common.Models
{
    /// <summary>
    /// The signed-in member, kept in PropertyStorage: Id and Ident are the identification cookies
    /// (CI and IDENT) the requests carry, and SetUser copies the member's state from each service
    /// response into the stored settings.
    /// </summary>
    public static class Auth
    {
        public static string Id => PropertyStorage.Id;

        public static string Ident => PropertyStorage.Ident;

        /// <summary>
        /// True when both the id and the ident are stored.
        /// </summary>
        public static bool IsAuthenticated => !string.IsNullOrEmpty(Id) && !string.IsNullOrEmpty(Ident);

        /// <summary>
        /// Stores the credentials; later requests identify the member with them.
        /// </summary>
        public static void Set(string id, string ident)
        {
            PropertyStorage.Id = id;
            PropertyStorage.Ident = ident;
        }

        /// <summary>
        /// Copies the member's state into PropertyStorage; the credentials stay as they are. A null
        /// user signs out (Reset).
        /// </summary>
        public static void SetUser(NavigationUserItem user)
        {
            if (user == null)
            {
                Reset();
                return;
            }

            PropertyStorage.Sex = user.Sex;
            PropertyStorage.Age = user.Age;
            PropertyStorage.CityId = user.CityId;
            PropertyStorage.HasPhotoWithFace = user.HasPhotoWithFace;
            PropertyStorage.IsEroClubMember = user.IsEroClubMember;
            PropertyStorage.IsVip = user.IsVip;
            PropertyStorage.IsVipDiamond = user.IsVipDiamond;
            PropertyStorage.IsVipGold = user.IsVipGold;
            PropertyStorage.IsVipSilver = user.IsVipSilver;
            PropertyStorage.IsVipShare = user.IsVipShare;
            PropertyStorage.IsBillingEnabled = user.IsBillingEnabled;
            PropertyStorage.IsProfileComplete = user.IsProfileComplete;
            PropertyStorage.IsForeigner = user.IsForeigner;
            PropertyStorage.IsMessageSummaryEnabled = user.IsMessageSummaryEnabled;
            PropertyStorage.Restrictions = user.Restrictions;
            PropertyStorage.Credits = user.Credits;
            PropertyStorage.CreditsShare = (int)user.CreditsShare;
            PropertyStorage.AdsVisibility = user.AdsVisibility;
            PropertyStorage.Pricing = (int)user.MembershipPricing;
        }

        /// <summary>
        /// Signs out locally: PropertyStorage.Truncate drops the id, ident, VIP flag, last thread,
        /// theme and temporary values.
        /// </summary>
        public static void Reset()
        {
            PropertyStorage.Truncate();
        }
    }
}
