/*
 * Loads a single game by id from the games/load URL page, unlocking orientation changes while it
 * is visible and locking them again when it disappears.
 */
using Common.Helpers;
using Xamarin.Forms;
using Locale = Common.Models.Locale;

namespace Common.Pages.Games
{
    internal class ItemPage : BaseUrlPage
    {
        #region Constructors

        public ItemPage(long id) : base("games/load", id, Locale.Translation.T("Žaidimai"), false)
        {
            Reports.Page(GetType(), TitleReports = "Žaidimas");
        }

        #endregion

        #region Overriden methods

        protected override void OnAppearing()
        {
            // Unlocking runs before the base handler, and OnDisappearing mirrors it, so leaving
            // the page restores the lock.
            App.Instance.UnlockOrientationChange();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            App.Instance.LockOrientationChange();

            base.OnDisappearing();
        }

        protected override bool IgnoreShouldReloadPage() => true;

        #endregion
    }
}
