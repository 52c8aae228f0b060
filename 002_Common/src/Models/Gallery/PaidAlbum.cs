/*
 * Runs the unlock flow for a paid album and returns true only when the payment call succeeds. If
 * the balance is below the price, the user is offered the credits page and false is returned.
 * Otherwise an action sheet offers paying the price, buying credits, or closing.
 */
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Pages;
using Common.Pages.Payments;

namespace Common.Models.Gallery
{
    public class PaidAlbum
    {
        public static async Task<bool> Pay(BaseContentPage page, AlbumListItem data)
        {
            if (data == null)
                return false;

            var actionSheetPay = Translation.T("Žiūrėti už {0} kreditų");
            var actionSheetBuyCredits = Translation.T("Pirkti kreditų");
            var actionSheetCancel = Translation.T("Uždaryti");

            // This compares the locally stored balance with the price; for example, 5 credits
            // against a price of 10 leads to the confirm dialog.
            if (PropertyStorage.Credits < data.Price)
            {
                if (await page.Confirm(
                    string.Format(Translation.T("Tavo sąskaitoje yra nepakankamai kreditų. Albumo atrakinimo kaina - {0} kreditų."), data.Price),
                    null,
                    Translation.T("Pirkti kreditų"),
                    Translation.T("Atšaukti")
                ))
                {
                    await page.Navigation.PushAsync(BasePage.CreateCreditsPage(false));
                }

                return false;
            }

            var options = string.Format(Translation.T("Peržiūrėti gali sumokėjęs {0} kreditų."), data.Price);
            var action = await page.DisplayActionSheet(options, actionSheetCancel, null, string.Format(actionSheetPay, data.Price), actionSheetBuyCredits);
            // The chosen button is matched by its text, so this must be formatted exactly as the
            // button title passed to the sheet.
            if (action == string.Format(actionSheetPay, data.Price))
            {
                var result = await GalleryModel.PayForAlbumPermission(data.Id);
                if (result)
                {
                    return true;
                }

                // A failed payment also opens the credits page and returns false.
                await page.Navigation.PushAsync(BasePage.CreateCreditsPage(false));
                return false;
            }

            if (action == actionSheetBuyCredits)
            {
                await page.Navigation.PushAsync(BasePage.CreateCreditsPage(false));
            }

            // Closing or dismissing the sheet returns false without navigation.
            return false;
        }
    }
}
