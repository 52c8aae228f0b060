/*
 * Builds the shared layout and purchase flow for the in-app billing pages. Subclasses receive a
 * map from product id to InAppBillProductItem and call the layout helpers, which turn chosen
 * product ids into tappable price cards. CreditsLayout, SilverLayout and GoldLayout pick ids from
 * the tester flag, stored user flags and the runtime platform, and skip any id the map lacks
 * without error. Each card is recorded in _elements, so a tap can reset every card, highlight the
 * chosen one and put a buy button for that product into the caller's buttons layout. The buy
 * button locks the page and runs Billing; the callbacks unlock it, refresh data and may replace
 * the page content with a success screen. Static factories at the end choose between the billing
 * pages and their alternative pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Payments;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Models.Views.Vip;
using Common.Pages.Games;
using Common.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Browser = Xamarin.Essentials.Browser;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;

namespace Common.Pages.Payments; 

/// <summary>
/// The generic argument matches the data parameter type of the layout methods below: a dictionary
/// from product id to the item holding per-store prices.
/// </summary>
public class BasePage : GenericJsonContentPage<Dictionary<string, InAppBillProductItem>> {

    /// <summary>
    /// Set once in the constructor and never changed. When true, the layout methods list every
    /// known product id instead of one chosen set, and each card also shows its raw product id.
    /// </summary>
    protected readonly bool IsExternalTester;

    /// <summary>
    /// Product ids the user already holds. _Price checks this list only while a subscription card
    /// is built, so ids added later do not change cards that already exist. It starts empty and is
    /// protected and reassignable.
    /// </summary>
    protected IList<string> OwnedProducts = new List<string>();

    /// <summary>
    /// Corner radius for the rounded panels built by BoxView.
    /// </summary>
    protected const double RadiusValue = 6;

    /// <summary>
    /// Used as StackLayout spacing, as the description font size in PrivilegesLayout and as the
    /// spacing argument in TextWithImage.
    /// </summary>
    protected const double SpacingValue = 15;

    /// <summary>
    /// Suffixes appended to base subscription ids for users who are not external testers. Which
    /// suffix is used depends on PropertyStorage.Pricing, the branch and the platform.
    /// </summary>
    private const string Version2 = ".v2";
    private const string Version3 = ".v3";
    private const string Version4 = ".v4";
    private const string Version2201 = ".2201";
    private const string Version2201A = ".2201a";
    private const string Version2301 = ".2301";
    private const string Version2406 = ".2406";

    /// <summary>
    /// Every card built by either _Price overload is kept here so _Selector can reset them all
    /// before highlighting one. Nothing in this class removes entries, so cards from an earlier
    /// layout call stay in the list next to newer ones.
    /// </summary>
    private readonly List<GroupedCardViewModel> _elements = new();

    private readonly Color _greyBackgroundColor = ColorPalette.Grey300.Background;
    private readonly Color _greyTextColor = ColorPalette.Grey300.Text;
    /// <summary>
    /// Background for BoxView panels and FeaturesViewModel: a grey in dark mode, otherwise the
    /// primary background lightened by 0.2 luminosity. Field initializers run once per instance, so
    /// a dark mode change after construction does not reach an existing page.
    /// </summary>
    private readonly Color _colorPrimaryLight = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey700.Background : StyleKit.PrimaryBackgroundColor.AddLuminosity(0.2);
    /// <summary>
    /// One buy button per page. ButtonLayout places it and _Selector switches it to the danger
    /// colors. If ButtonLayout put it into the same layout that is later passed as buttons, the
    /// first card tap clears it out of that layout.
    /// </summary>
    private readonly Button _button = AppButton.Button(Translation.T("Pirkti"), default, PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey700.Background : StyleKit.ButtonDefaultDarkerBackgroundColor, StyleKit.ButtonDefaultDarkerTextColor);

    /// <summary>
    /// long.Parse throws if Auth.Id is null or not a whole number, so a numeric account id is a
    /// precondition for building any of these pages.
    /// </summary>
    protected BasePage() : base(new RouteRequest("/", null, null, "//inappbill.example".FixSchema())) {
        IsExternalTester = Settings.ExternalTestersIds.Contains(long.Parse(Auth.Id));
    }

    #region Layout

    /// <summary>
    /// Replaces the entire page content. The given layout is put in a ScrollView and wrapped in
    /// NotifyLayoutView, and also in DebugLogLayoutView when debug logging is on. _LayoutSuccess
    /// relies on this to swap the price list for the success screen.
    /// </summary>
    protected void LayoutContent(StackLayout layout) {
        var scrollView = new ScrollView {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Content = layout
        };

        var notifyLayout = new NotifyLayoutView(this, scrollView);
        if (Settings.IsDebugLogEnabled) {
            Content = new DebugLogLayoutView(notifyLayout, GetType());
        }
        else {
            Content = notifyLayout;
        }

        // The page background follows the dark mode flag as it is at the time of each call.
        BackgroundColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey800.Background : ColorPalette.Blue.Background;
    }

    #endregion Layout

    #region Layout details

    /// <summary>
    /// Subscription terms panel for iOS. The five texts and the title go through Translation.T, and
    /// _Details adds the legal buttons and the panel frame.
    /// </summary>
    protected View AppleDetails() {
        return _Details(
            new[] {
                Translation.T("Patvirtinus mokėjimą, pinigai bus nuskaičiuoti iš tavo iTunes paskyroje nurodytos kortelės."),
                Translation.T("Prenumerata prasitęs automatiškai, nebent automatinį pratęsimą išjungsi ne vėliau kaip likus 24 val. iki kito pratęsimo."),
                Translation.T("Pinigai bus nuskaičiuoti iki 24 val. prieš pasibaigiant paslaugos galiojimui, o apie nuskaičiavimą bus pranešta atskirai."),
                Translation.T("Prenumeratą galima valdyti ir automatinį pratęsimą išjungti iTunes paskyros skiltyje \"Subscriptions\"."),
                Translation.T("Jei buvo siūlytas nemokamas paslaugos išbandymo laikotarpis, tai nusipirkus paslaugą likęs nemokamas laikotarpis bus anuliuotas.")
            },
            Translation.T("Informacija apie prenumeratą")
        );
    }

    /// <summary>
    /// The same panel for Android. The first and fourth lines use Huawei ID wording when
    /// Settings.IsHuaweiRuntimeSubPlatform is set and Google account wording otherwise; the other
    /// three lines match the Apple panel.
    /// </summary>
    protected View GoogleDetails() {
        return _Details(
            new[] {
                Translation.T(Settings.IsHuaweiRuntimeSubPlatform ? "Patvirtinus mokėjimą, pinigai bus nuskaičiuoti iš tavo Huawei ID paskyroje nurodytos kortelės." : "Patvirtinus mokėjimą, pinigai bus nuskaičiuoti iš tavo Google paskyroje nurodytos kortelės."),
                Translation.T("Prenumerata prasitęs automatiškai, nebent automatinį pratęsimą išjungsi ne vėliau kaip likus 24 val. iki kito pratęsimo."),
                Translation.T("Pinigai bus nuskaičiuoti iki 24 val. prieš pasibaigiant paslaugos galiojimui, o apie nuskaičiavimą bus pranešta atskirai."),
                Translation.T(Settings.IsHuaweiRuntimeSubPlatform ? "Prenumeratą galima valdyti ir automatinį pratęsimą išjungti Huawei ID paskyros skiltyje \"Prenumeratos\"." : "Prenumeratą galima valdyti ir automatinį pratęsimą išjungti Google paskyros skiltyje \"Prenumeratos\"."),
                Translation.T("Jei buvo siūlytas nemokamas paslaugos išbandymo laikotarpis, tai nusipirkus paslaugą likęs nemokamas laikotarpis bus anuliuotas.")
            },
            Translation.T("Informacija apie prenumeratą")
        );
    }

    #endregion Layout details

    #region Layout buttons

    /// <summary>
    /// Adds the shared _button to the given layout and returns that same layout, so the call can be
    /// nested where a StackLayout is expected.
    /// </summary>
    protected StackLayout ButtonLayout(StackLayout layout) {
        layout.Children.Add(_button);
        return layout;
    }

    /// <summary>
    /// Returns an empty StackLayout rather than null, so callers can add the result without
    /// checking. When all areas are restricted the link is hidden except on Huawei devices. A null
    /// manufacturer stays null after the null-conditional ToLower, compares unequal to huawei, and
    /// so counts as non-Huawei.
    /// </summary>
    protected StackLayout MoreLayout(Action callback) {
        var manufacturer = DeviceInfo.Manufacturer?.ToLower();

        if (PropertyStorage.Restrictions.IsRestricted(RestrictedArea.All) && manufacturer != "huawei") {
            return new StackLayout();
        }

        // The text button only forwards the tap to callback; with a null callback the tap does
        // nothing.
        var button = AppButton.Text(Translation.T("Kiti mokėjimo būdai"), (_, _) => callback?.Invoke(), ColorPalette.White.Background, TextDecorations.Underline, default, default, GetType(), "Kiti mokėjimo būdai");

        return new StackLayout {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Children = { button }
        };
    }

    /// <summary>
    /// Fetches credits and the share percentage from AccountModel and stores both. A null reply
    /// leaves the stored values as they were. CreditsLayout reads the stored share, so this call
    /// must complete before that layout is built if it is to see the new value.
    /// </summary>
    protected async Task UpdateCredits() {
        var share = await AccountModel.CreditsShare();
        if (share == null) {
            return;
        }

        PropertyStorage.Credits = share.Credits;
        PropertyStorage.CreditsShare = share.Share;
    }

    #endregion Layout buttons

    #region Layout creditsi

    /// <summary>
    /// Builds the credit package cards, largest first. A null data map gives an empty layout. Any
    /// individual id that is absent from the map is skipped by _AppendLayoutPrice, so the result
    /// can hold fewer than three cards.
    /// </summary>
    protected StackLayout CreditsLayout(StackLayout buttons, Dictionary<string, InAppBillProductItem> data) {
        if (data == null) {
            return new StackLayout();
        }

        var layout = new StackLayout() {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(0, 10, 0, 0),
            Spacing = SpacingValue
        };

        // Testers see all three package families, the two bonus families each introduced by a
        // title label.
        if (IsExternalTester) {
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit3750", Translation.T("3750 kreditų"), 20);
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit2100", Translation.T("2100 kreditų"), 10);
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit900", Translation.T("900 kreditų"));
            layout.Children.Add(TitleText(Translation.T("+25% papildomai!")));
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit3750plus25p", Translation.T("3750 + 938 kr."), 20);
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit2100plus25p", Translation.T("2100 + 525 kr."), 10);
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit900plus25p", Translation.T("900 + 225 kr."));
            layout.Children.Add(TitleText(Translation.T("+30% papildomai!")));
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit3750plus30p", Translation.T("3750 + 1125 kr."), 20);
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit2100plus30p", Translation.T("2100 + 630 kr."), 10);
            _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit900plus30p", Translation.T("900 + 270 kr."));
        } else {
            // Other users see at most one family, chosen by the stored share percentage. 25 and 30
            // pick the matching bonus packages, and any other value, 0 included, falls back to the
            // base packages. The last argument becomes the savings header: 20 and 10 show one, and
            // the smallest package passes none.
            if (PropertyStorage.CreditsShare == 25) {
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit3750plus25p", Translation.T("3750 + 938 kr."), 20);
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit2100plus25p", Translation.T("2100 + 525 kr."), 10);
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit900plus25p", Translation.T("900 + 225 kr."));
            } else if (PropertyStorage.CreditsShare == 30) {
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit3750plus30p", Translation.T("3750 + 1125 kr."), 20);
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit2100plus30p", Translation.T("2100 + 630 kr."), 10);
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit900plus30p", Translation.T("900 + 270 kr."));
            } else {
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit3750", Translation.T("3750 kreditų"), 20);
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit2100", Translation.T("2100 kreditų"), 10);
                _AppendLayoutPrice(layout, buttons, data, "com.draugas.dr.credit900", Translation.T("900 kreditų"));
            }
        }

        return layout;
    }

    #endregion Layout creditsi

    #region Layout prenumeratos

    /// <summary>
    /// Builds the silver subscription cards. The _AppendLayoutPrice arguments are display title,
    /// icon, group header, data, product id, duration in months, optional bonus fraction and the
    /// card colors, which here are always the grey pair.
    /// </summary>
    protected StackLayout SilverLayout(StackLayout buttons, Dictionary<string, InAppBillProductItem> data) {
        var title = Translation.T("Populiariausias");
        var layout = new StackLayout() {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = SpacingValue
        };

        // Testers get every known silver id, base and suffixed. The plus25p ids pass a 0.25 bonus,
        // so those cards carry a gift line.
        if (IsExternalTester) {
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1m.2406", 1, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1m", 1, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1m.v2", 1, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1m.v3", 1, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3m", 3, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3m.v2", 3, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3m.v3", 3, default, _greyBackgroundColor, _greyTextColor);
            layout.Children.Add(Text(Translation.T("+25% papildomai!")));
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mplus25p.2406", 1, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mplus25p", 1, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mplus25p.v2", 1, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mplus25p.v3", 1, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25p", 3, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25p.v2", 3, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25p.v3", 3, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25p.v4", 3, 0.25d, _greyBackgroundColor, _greyTextColor);
            layout.Children.Add(TitleText(Translation.T("Užsienis")));
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mabroad.2406", 1, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mabroad", 1, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mabroad", 3, default, _greyBackgroundColor, _greyTextColor);
            layout.Children.Add(Text(Translation.T("+25% papildomai!")));
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mplus25pabroad.2406", 1, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mplus25pabroad", 1, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25pabroad", 3, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3m.2406", 3, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mabroad.2406", 3, default, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25p.2406", 3, 0.25d, _greyBackgroundColor, _greyTextColor);
            _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25pabroad.2406", 3, 0.25d, _greyBackgroundColor, _greyTextColor);

            // The extra Android block is added for testers only when running on Android.
            if (Device.RuntimePlatform == "Android") {
                _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1m.2201", 1, default, _greyBackgroundColor, _greyTextColor);
                _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips1mplus25p.2201", 1, 0.25d, _greyBackgroundColor, _greyTextColor);
                _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3m.2201a", 3, default, _greyBackgroundColor, _greyTextColor);
                _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25p.2201", 3, 0.25d, _greyBackgroundColor, _greyTextColor);
                _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vipg6m.2201", 6, default, _greyBackgroundColor, _greyTextColor);
                _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vipg6mplus25p.2201", 6, 0.25d, _greyBackgroundColor, _greyTextColor);
                _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mabroad.2201", 3, default, _greyBackgroundColor, _greyTextColor);
                _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25pabroad.2201", 3, 0.25d, _greyBackgroundColor, _greyTextColor);
            }
        } else {
            // Non-testers get two cards: a three-month card that carries the group title and a
            // one-month card with no group header. Each id is a base name plus a suffix. Pricing 0
            // always selects Version2406; any other value picks a suffix by branch and platform.
            if (PropertyStorage.IsForeigner) {
                if (PropertyStorage.IsVipShare) {
                    if (Device.RuntimePlatform == "Android") {
                        // Example: an Android foreigner with the share flag and Pricing 1 gets the
                        // base id plus .2201. On any other platform with Pricing 1, the
                        // three-month id has no suffix at all.
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25pabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2201), 3, 0.25d, _greyBackgroundColor, _greyTextColor);
                    } else {
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25pabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : ""), 3, 0.25d, _greyBackgroundColor, _greyTextColor);
                    }
                    // The one-month foreign ids get no suffix whenever Pricing is not 0, whatever
                    // the platform.
                    _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", default, data, "com.draugas.dr.vips1mplus25pabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : ""), 1, 0.25d, _greyBackgroundColor, _greyTextColor);
                } else {
                    if (Device.RuntimePlatform == "Android") {
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2201), 3, default, _greyBackgroundColor, _greyTextColor);
                    } else {
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : ""), 3, default, _greyBackgroundColor, _greyTextColor);
                    }
                    _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", default, data, "com.draugas.dr.vips1mabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : ""), 1, default, _greyBackgroundColor, _greyTextColor);
                }
            } else {
                if (PropertyStorage.IsVipShare) {
                    if (Device.RuntimePlatform == "Android") {
                        // Local users with the share flag: Android uses Version2201 for both
                        // durations. Other platforms use Version4 for three months and Version3
                        // for one month.
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25p" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2201), 3, 0.25d, _greyBackgroundColor, _greyTextColor);
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", default, data, "com.draugas.dr.vips1mplus25p" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2201), 1, 0.25d, _greyBackgroundColor, _greyTextColor);
                    } else {
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3mplus25p" + (PropertyStorage.Pricing == 0 ? Version2406 : Version4), 3, 0.25d, _greyBackgroundColor, _greyTextColor);
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", default, data, "com.draugas.dr.vips1mplus25p" + (PropertyStorage.Pricing == 0 ? Version2406 : Version3), 1, 0.25d, _greyBackgroundColor, _greyTextColor);
                    }
                } else {
                    if (Device.RuntimePlatform == "Android") {
                        // Local users without the share flag: on Android the three-month id uses
                        // Version2201A and the one-month id Version2201; elsewhere both use
                        // Version3.
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3m" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2201A), 3, default, _greyBackgroundColor, _greyTextColor);
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", default, data, "com.draugas.dr.vips1m" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2201), 1, default, _greyBackgroundColor, _greyTextColor);
                    } else {
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", title, data, "com.draugas.dr.vips3m" + (PropertyStorage.Pricing == 0 ? Version2406 : Version3), 3, default, _greyBackgroundColor, _greyTextColor);
                        _AppendLayoutPrice(layout, buttons, "VIP SILVER", "ico_star_silver.png", default, data, "com.draugas.dr.vips1m" + (PropertyStorage.Pricing == 0 ? Version2406 : Version3), 1, default, _greyBackgroundColor, _greyTextColor);
                    }
                }
            }
        }

        return layout;
    }

    /// <summary>
    /// Gold cards follow the same shape as SilverLayout but use the gold icon and the StyleKit gold
    /// colors. For non-testers, a Pricing value other than 0 selects Version2301 on every platform.
    /// </summary>
    protected StackLayout GoldLayout(StackLayout buttons, Dictionary<string, InAppBillProductItem> data) {
        var title = Translation.T("Geriausias");
        var background = StyleKit.VipGoldBackgroundColor;
        var text = StyleKit.VipGoldTextColor;
        var layout = new StackLayout() {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Spacing = SpacingValue
        };

        // Testers get the full gold listing. A card only shows a gift line when its call passes
        // 0.25 as the bonus.
        if (IsExternalTester) {
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg1m.2406", 1, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg1mabroad.2406", 1, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg1mplus25p.2406", 1, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg1mplus25pabroad.2406", 1, 0.25d, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3m.2406", 3, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mabroad.2406", 3, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mplus25p.2406", 3, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mplus25pabroad.2406", 3, 0.25d, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg1m.2301", 1, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg1mabroad.2301", 1, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg1mplus25p.2301", 1, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg1mplus25pabroad.2301", 1, 0.25d, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3m.2301", 3, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mabroad.2301", 3, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mplus25p.2301", 3, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mplus25pabroad.2301", 3, 0.25d, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg6m", 6, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg6m.v2", 6, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg6m.v3", 6, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg6mplus25p", 6, 0.25d, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg6mplus25p.v2", 6, 0.25d, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg6mplus25p.v3", 6, 0.25d, background, text);
            layout.Children.Add(TitleText(Translation.T("Užsienis")));
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg6mabroad", 6, default, background, text);
            _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg6mplus25pabroad", 6, 0.25d, background, text);
        } else {
            // Non-testers get a three-month card with the title header and a one-month card
            // without. Example: a local user with the share flag and Pricing 0 gets the plus25p
            // base with .2406 for both durations, each with a 0.25 bonus.
            if (PropertyStorage.IsForeigner) {
                if (PropertyStorage.IsVipShare) {
                    _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mplus25pabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2301), 3, 0.25d, background, text);
                    _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", default, data, "com.draugas.dr.vipg1mplus25pabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2301), 1, 0.25d, background, text);
                } else {
                    _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2301), 3, default, background, text);
                    _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", default, data, "com.draugas.dr.vipg1mabroad" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2301), 1, default, background, text);
                }
            } else {
                if (PropertyStorage.IsVipShare) {
                    _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3mplus25p" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2301), 3, 0.25d, background, text);
                    _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", default, data, "com.draugas.dr.vipg1mplus25p" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2301), 1, 0.25d, background, text);
                } else {
                    _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", title, data, "com.draugas.dr.vipg3m" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2301), 3, default, background, text);
                    _AppendLayoutPrice(layout, buttons, "VIP GOLD", "ico_star_gold.png", default, data, "com.draugas.dr.vipg1m" + (PropertyStorage.Pricing == 0 ? Version2406 : Version2301), 1, default, background, text);
                }
            }
        }

        return layout;
    }

    /// <summary>
    /// Builds a grid of VIP privileges with an icon and text per row. Each table row holds the icon
    /// file name, a title key and a description key; CreateText translates the keys.
    /// </summary>
    protected StackLayout PrivilegesLayout() {
        // Icon names gain _white in dark mode. In light mode the arrow icon gets _blue and the
        // other icons get no suffix.
        string[][] silver = {
            new[] { "ico_arrow_up" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "_blue") + ".png", "Aukščiausios pozicijos sąrašuose", "Tavo anketa ir žinutės bus rodomos sąrašo viršuje, matomiausioje vietoje. Todėl visuomet būsi pastebėtas!" },
            new[] { "ico_view"+ (PropertyStorage.IsDarkModeEnabled ? "_white" : "")+ ".png", "Peržiūrų, balsavimų statistika", "Matyk, kas peržiūrėjo tavo anketą, balsavo už nuotraukas ar komentavo. Sužinok, kas domisi tavo profiliu!" },
            new[] { "ico_no_ads" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "") + ".png", "Naršymas be reklamos", "Ieškok antros pusės be jokių reklamų. Naudokis pažinčių klubu patogiau, greičiau ir nesiblaškydamas." },
            new[] { "ico_incognito" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "") + ".png", "Nematomas naršymas", "VIP Gold nariai gali naršyti nepastebėti ir nematomi, jie neįtraukiami į anketos peržiūrų statistiką." }
        };
        string[][] gold = {
            new[] { "ico_arrow_up" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "_blue") + ".png", "Aukščiausios pozicijos sąrašuose", "Tavo anketa ir žinutės bus rodomos sąrašo viršuje, matomiausioje vietoje. Todėl visuomet būsi pastebėtas!" },
            new[] { "ico_ghost"+ (PropertyStorage.IsDarkModeEnabled ? "_white" : "")+ ".png", "Prisijungimo būklės slėpimas", "Įjungus šį nustatymą, tavo anketoje kitiems nariams nebus rodoma, jog šiuo metu tu esi prisijungęs." },
            new[] { "ico_incognito"+ (PropertyStorage.IsDarkModeEnabled ? "_white" : "")+ ".png", "Nematomas naršymas", "VIP Gold nariai gali naršyti nepastebėti ir nematomi, jie neįtraukiami į anketos peržiūrų statistiką." },
            new[] { "ico_6x"+ (PropertyStorage.IsDarkModeEnabled ? "_white" : "")+ ".png", "6 kartus didesnis populiarumas", "Dėl VIP Gold privilegijų tavo anketa bus geriau matoma, o populiarumas gali būti net iki 6 kartų didesnis!" }
        };

        // GetType is compared for equality, so only an instance whose exact runtime type is
        // VipGoldPage gets the gold table. Every other page, including a type derived from
        // VipGoldPage, gets the silver table.
        var source = GetType() == typeof(VipGoldPage) ? gold : silver;

        var layout = new StackLayout();
        // The image is 15 smaller than the frame, and the corner radius is half the frame size.
        // With 50 this draws a 50 by 50 circle around a 35 by 35 icon.
        const int circleSize = 50;
        
        Frame CreateImageCircle(string imageSource) {
            var image = new Image() {
                Source = imageSource,
                WidthRequest = circleSize - 15,
                HeightRequest = circleSize - 15,
                Aspect = Aspect.Fill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            return new Frame() {
                WidthRequest = circleSize,
                HeightRequest = circleSize,
                CornerRadius = circleSize / 2f,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = PropertyStorage.IsDarkModeEnabled ? Color.DimGray : Color.White,
                Padding = 0,
                HasShadow = false,
                Content = image
            };
        }

        // Bold title at size 17 above a word-wrapped description at SpacingValue. Both are white
        // in either mode.
        StackLayout CreateText(string title, string description) {
            var titleLabel = new StackLayout {
                Padding = new Thickness(10, 0),
                VerticalOptions = LayoutOptions.Start,
                Children = {
                    new Label() {
                        Text = Translation.T(title),
                        FontAttributes = FontAttributes.Bold,
                        TextColor = ColorPalette.White.Background,
                        FontSize = 17
                    },
                    new Label() {
                        Text = Translation.T(description),
                        LineBreakMode = LineBreakMode.WordWrap,
                        TextColor = ColorPalette.White.Background,
                        FontSize = SpacingValue
                    }
                }
            };

            return titleLabel;
        }
        
        
        // A fixed first column as wide as the circle, with the text taking the remaining width.
        // The four star rows match the four entries in each table.
        var grid = new Grid {
            ColumnDefinitions = {
                new ColumnDefinition { Width = circleSize },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            },
            RowDefinitions = {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
            },
            VerticalOptions = LayoutOptions.Start,
            Padding = new Thickness{Left=10,Right=0,Bottom=20,Top=0},
            RowSpacing = 20
        };

        // ni is the row index: entry k goes to row k, with its icon in column 0 and its text in
        // column 1.
        int ni = 0;
        foreach (var item in source) {
            grid.Children.Add(CreateImageCircle(item[0]), 0, ni);
            grid.Children.Add(CreateText(item[1], item[2]), 1, ni);
            ni++;
        }

        layout.Children.Add(grid);

        return layout;
    }

    /// <summary>
    /// Stacks a centered white title, the privileges grid and a FeaturesViewModel tinted with
    /// _colorPrimaryLight.
    /// </summary>
    protected StackLayout FeaturesLayout() {
        var titleLabel = TitleText(Translation.T("VIP nario privilegijos"), StyleKit.ContentLabelStyleH3());
        titleLabel.TextColor = ColorPalette.White.Background;
        titleLabel.HorizontalTextAlignment = TextAlignment.Center;
        titleLabel.Margin = new Thickness(0, 20, 0, 10);

        var layout = new StackLayout {
            Spacing = 10,
            Children = {
                titleLabel,
                PrivilegesLayout(),
                new FeaturesViewModel(_colorPrimaryLight)
            }
        };

        return layout;
    }

    /// <summary>
    /// A centered white title above a MemberVipGridView, laid out with the same margins as
    /// FeaturesLayout.
    /// </summary>
    protected StackLayout MembersLayout() {
        var titleLabel = TitleText(Translation.T("VIP nariais ką tik tapo"), StyleKit.ContentLabelStyleH3());
        titleLabel.TextColor = ColorPalette.White.Background;
        titleLabel.HorizontalTextAlignment = TextAlignment.Center;
        titleLabel.Margin = new Thickness(0, 20, 0, 10);

        var layout = new StackLayout {
            Spacing = 10,
            Children = {
                titleLabel,
                new MemberVipGridView(30)
            }
        };

        return layout;
    }

    /// <summary>
    /// Share-offer banner built by PromoView with the white gift icon.
    /// </summary>
    protected View VipSharePromo() {
        return PromoView(Translation.T("TIK PERKANT ŠIANDIEN!"), Translation.T("Pirk VIP narystę ir gauk net 25% ilgesnį narystės laikotarpį!"), "ico_gift_white.png");
    }

    /// <summary>
    /// Icon and text banner on the danger background. The first column auto-sizes to the 40 by 40
    /// icon, which sits in the default cell, column 0 and row 0. The text stack is added with an
    /// explicit column 1, row 0 and takes the remaining width.
    /// </summary>
    protected static View PromoView(string title2, string text2, string icon) {
        var label1 = TitleText(title2, StyleKit.ContentLabelStyleH4());
        label1.TextColor = ColorPalette.White.Background;

        var label2 = Text(text2, StyleKit.ContentLabelStyleH5());
        label2.TextColor = ColorPalette.White.Background;

        var inner = new Grid {
            ColumnSpacing = 0,
            RowSpacing = 0,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            ColumnDefinitions = {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            },
            RowDefinitions = {
                new RowDefinition { Height = GridLength.Auto }
            },
            Children = {
                new AppImage {
                    Source = icon,
                    Margin = 5,
                    WidthRequest = 40,
                    HeightRequest = 40
                },
                {
                    new StackLayout {
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = 0,
                        Children ={
                            label1,
                            label2
                        }
                    },
                    1, 0
                }
            }
        };

        var layout = new StackLayout {
            Padding = 10,
            BackgroundColor = StyleKit.DangerBackgroundColor,
            Children = { inner }
        };

        return layout;
    }

    /// <summary>
    /// Appends a payment-store label, for iOS and Android only. On Android the Huawei sub-platform
    /// flag chooses between the AppGallery text and the Google Play text.
    /// </summary>
    protected void AppendLayoutStoreText(StackLayout layout) {
        var store = new StackLayout{Margin = new Thickness { Left = 0, Top = 10, Right = 0, Bottom = 0}};
        if (Device.RuntimePlatform == "iOS") {
            store.Children.Add(_Text(Translation.T("Apmokėjimas per \"App Store\"")));
        } else if (Device.RuntimePlatform == "Android") {
            if (Settings.IsHuaweiRuntimeSubPlatform) {
                store.Children.Add(_Text(Translation.T("Apmokėjimas per \"Huawei AppGallery\"")));    
            } else {
                store.Children.Add(_Text(Translation.T("Apmokėjimas per \"Google Play\"")));
            }
        }

        // On any other platform nothing was added, so the empty container is not appended and the
        // layout is left unchanged.
        if (!store.Children.Any()) {
            return;
        }
        
        layout.Children.Add(store);
    }
    
    /// <summary>
    /// White bold label in the H4 style unless another style is given.
    /// </summary>
    private static Label _Text(string text, Style style = null) {
        var title = TitleText(text, style ?? StyleKit.ContentLabelStyleH4());
        title.TextColor = ColorPalette.White.Background;

        return title;
    }

    /// <summary>
    /// Builds a details panel: a white title, one white line per text, then the terms-of-use and
    /// privacy buttons, all inside BoxView. Each button resolves its route with Router.Url and
    /// opens it in the system browser. Any exception while opening is caught and dropped, so the
    /// page stays as it was.
    /// </summary>
    private View _Details(string[] texts, string title) {
        var button = AppButton.Button(
            Translation.T("Naudojimosi taisyklės"),
            async (sender, e) => {
                var url = Router.Url(new RouteRequest("/texts/termsofuse"));
                try {
                    await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                } catch (Exception) {
                    // ignored
                }
            },
            StyleKit.ButtonDefaultDarkerBackgroundColor,
            StyleKit.ButtonDefaultDarkerTextColor,
            default,
            default,
            "Button",
            GetType(),
            "Naudojimosi taisyklės");

        var button1 = AppButton.Button(
            Translation.T("Privatumo politika"),
            async (sender, e) => {
                var url = Router.Url(new RouteRequest("/texts/privacy"));
                try {
                    await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                } catch (Exception) {
                    // ignored
                }
            },
            StyleKit.ButtonDefaultDarkerBackgroundColor,
            StyleKit.ButtonDefaultDarkerTextColor,
            default,
            default,
            "Button",
            GetType(),
            "Privatumo politika");

        var layout = new StackLayout {
            Spacing = SpacingValue
        };
        var label = TitleText(title, StyleKit.ContentLabelStyleH4());
        label.TextColor = ColorPalette.White.Background;
        layout.Children.Add(label);

        foreach (var text in texts) {
            var label1 = Text(text, StyleKit.ContentLabelStyleH5());
            label1.TextColor = ColorPalette.White.Background;
            layout.Children.Add(label1);
        }

        // Both legal buttons are built in every case but are added only when not on the Huawei
        // sub-platform.
        if (!Settings.IsHuaweiRuntimeSubPlatform) {
            layout.Children.Add(button);
            layout.Children.Add(button1);
        }

        return BoxView(layout);
    }

    #endregion Layout prenumeratos

    #region Layout element

    /// <summary>
    /// Entry point for subscription cards. An id absent from the map is skipped without error, so
    /// callers can list ids the map may not contain. With no bonus, promo stays null and the card
    /// has no gift line.
    /// </summary>
    private void _AppendLayoutPrice(StackLayout layout, StackLayout buttons, string title, string icon, string group, Dictionary<string, InAppBillProductItem> data, string productId, double duration, double? bonus, Color bgColor, Color textColor) {
        if (!data.ContainsKey(productId)) {
            return;
        }

        // The gift is in days, counting a month as 30: the ceiling of duration times 30 times
        // bonus. Example: 3 months at 0.25 gives 22.5, shown as 23; 1 month gives 7.5, shown as 8;
        // 6 months gives 45.
        var promo = bonus.HasValue ? string.Format(Translation.T("+{0} d. dovana"), Math.Ceiling(duration * 30d * bonus.Value / 1)) : null;
        layout.Children.Add(_Price(buttons, title, icon, group, promo, productId, data[productId], duration, bgColor, textColor));
    }

    /// <summary>
    /// Entry point for credit cards. It uses the same skip rule for absent ids, and passes the
    /// discount on to become the card header when it is above 0.
    /// </summary>
    private void _AppendLayoutPrice(StackLayout layout, StackLayout buttons, Dictionary<string, InAppBillProductItem> data, string productId, string title, int discount = 0) {
        if (!data.ContainsKey(productId)) {
            return;
        }

        layout.Children.Add(_Price(buttons, productId, data[productId], title, discount));
    }

    /// <summary>
    /// Builds one subscription card and wires its purchase. An owned product switches to the danger
    /// colors and returns before any tap handler is attached, so the card is shown but cannot start
    /// a purchase.
    /// </summary>
    private View _Price(StackLayout buttons, string title, string icon, string group, string promo, string productId, InAppBillProductItem item, double duration, Color bgColor, Color textColor) {
        if (OwnedProducts.Contains(productId)) {
            bgColor = StyleKit.DangerBackgroundColor;
            textColor = StyleKit.DangerTextColor;
        }

        // Price, PriceOld and PricePerMonth each read the running platform's fields from the item.
        var price = Price(item);
        var priceOld = PriceOld(item);
        var pricePerMonth = PricePerMonth(item);

        var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };

        // Star columns of 0.6 and 0.4 split the card width 60 to 40 between the title block and
        // the amount block.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });

        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        var fs = new FormattedString {
            Spans =
            {
                new Span {
                    // A duration equal to 1 uses the singular format; 3 or 6 use the plural. The
                    // value is a double and is formatted into the string as is.
                    Text = string.Format(duration.Equals(1) ? Translation.T("{0} mėnuo") : Translation.T("{0} mėnesiai"), duration),
                    ForegroundColor = ColorPalette.White.Text
                },
                new Span { Text = "  " },
                new Span {
                    Text = string.Format(Translation.Culture, "{0:C2}", price),
                    ForegroundColor = priceOld != default ? StyleKit.DangerBackgroundColor : ColorPalette.White.Text
                }
            }
        };

        // When an old price exists, the current price span above takes the danger color and the
        // old price follows, struck through in grey. With no old price, the current price is white
        // and nothing is appended.
        if (priceOld is not null) {
            fs.Spans.Add(new Span { Text = "  " });
            fs.Spans.Add(new Span {
                TextDecorations = TextDecorations.Strikethrough,
                Text = string.Format(Translation.Culture, "{0:C2}", priceOld),
                ForegroundColor = ColorPalette.Grey.Background
            });
        }

        // The price line uses the H6 style when an old price is present and H5 otherwise.
        var stackLayout = new StackLayout {
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Spacing = 2,
            Children = {
                TitleWithImage(title, icon, ColorPalette.White.Text),
                new Label { FormattedText = fs, Style = priceOld != default ? StyleKit.ContentLabelStyleH6() : StyleKit.ContentLabelStyleH5() }
            }
        };

        var amount = new StackLayout {
            Spacing = 3,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        
        // With all areas restricted, the per-month amount and the gift line are left out, so for
        // non-testers the amount column stays empty.
        if (!PropertyStorage.Restrictions.IsRestricted(RestrictedArea.All)) {
            amount.Children.Add(new Label {
                Text = string.Format(Translation.Culture, Translation.T("{0:C2}/mėn."), pricePerMonth),
                Style = StyleKit.ContentLabelStyleH3(),
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = ColorPalette.White.Text
            });

            // promo is null when no bonus was passed, so only bonus cards get the gift line, in
            // the danger color.
            if (!string.IsNullOrEmpty(promo)) {
                amount.Children.Add(new Label {
                    Text = promo,
                    Style = StyleKit.ContentLabelStyleH5(),
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = StyleKit.DangerBackgroundColor
                });
            }
        }

        // Testers also see the raw product id under the amount.
        if (IsExternalTester) {
            amount.Children.Add(new Label {
                Text = productId,
                Style = StyleKit.ContentLabelStyleH6(),
                TextColor = ColorPalette.Grey.Background
            });
        }

        grid.Children.Add(stackLayout, 0, 0);
        grid.Children.Add(amount, 1, 0);

        // The card is recorded before the owned check, so _Selector also resets owned cards when
        // another card is chosen.
        var layout = new GroupedCardViewModel(group, grid, bgColor, textColor);
        _elements.Add(layout);

        // Owned products return here, with no tap recognizer and no purchase callbacks.
        if (OwnedProducts.Contains(productId)) {
            return layout;
        }

        // Runs after a successful subscription purchase. Testers go straight to the success screen
        // without any account refresh.
        async void Success() {
            if (IsExternalTester) {
                _LayoutSuccess();
                return;
            }

            // The VIP flag is read again from the account rather than taken from the purchase
            // result. If the account does not report VIP yet, the page is only unlocked and
            // refreshed, and no success screen is shown.
            PropertyStorage.IsVip = await AccountModel.IsVip();
            if (PropertyStorage.IsVip) {
                SetIsLockedOnAppearing(false);

                if (Settings.IsDbCacheEnabled) {
                    // force update account data, but don't reload page
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                }

                // Restore default photo
                await AccountModel.SetDefaultPhoto();

                // Reload page on back to Navigation page
                Messaging.SetNavigationReload();

                // LayoutContent replaces the price list with the success screen.
                _LayoutSuccess();
            } else {
                SetIsLockedOnAppearing(false);
                await Update(true);
            }
        }

        // Failure callback: it always unlocks and refreshes. Only the AlreadyOwned status adds an
        // alert; any other status ends after the refresh with no message.
        async void FailureAlreadyOwned(Services.PurchaseStatus status) {
            SetIsLockedOnAppearing(false);
            await Update(true);
            if (status == Services.PurchaseStatus.AlreadyOwned) {
                await DisplayAlert(Translation.T("Mokėjimai"),
                    Translation.T("Ši narystė aktyvuosis pasibaigus dabartiniam narystės periodui."),
                    Translation.T("Uždaryti"));
            }
        }

        // A tap on the card goes through SingleRunCommand. On the main thread it then puts a new
        // buy button for this product into buttons and highlights this card.
        layout.GestureRecognizers.Add(new TapGestureRecognizer {
            Command = SingleRunCommand.Create(() => {
                ExtendedMainThread.BeginInvokeOnMainThread(() => {
                    // Clearing first leaves a single buy button. Each tap builds it again, so it
                    // always targets the most recently tapped product.
                    if (buttons.Children.Any()) {
                        buttons.Children.Clear();
                    }

                    buttons.Children.Add(AppButton.Danger(Translation.T("Pirkti"), async (_, _) => {
                        // The preloader is shown and the lock is set before billing is awaited.
                        // Every callback path clears the lock with SetIsLockedOnAppearing(false).
                        PreloaderPage();
                        SetIsLockedOnAppearing();
                        await PaySubscription(productId, Success, FailureAlreadyOwned);
                    }, automationId: "ButtonDanger"));

                    _Selector(layout);
                });
            }, 1000)
        });

        return layout;
    }

    /// <summary>
    /// Credit package card. It has a title and one price, with no owned state, per-month amount or
    /// gift line. Its colors are always the grey pair.
    /// </summary>
    private View _Price(StackLayout buttons, string productId, InAppBillProductItem item, string title, int discount) {
        var price = Price(item);

        // Layout
        var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };

        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.6, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });

        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

        var title2 = TitleText(title, StyleKit.ContentLabelStyleH3());
        title2.TextColor = ColorPalette.White.Text;

        var stackLayout = new StackLayout {
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Children = {
                title2
            }
        };

        var amount = new StackLayout {
            Spacing = 3,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Children = {
                new Label {
                    Text = string.Format(Translation.Culture, "{0:C2}", price),
                    Style = StyleKit.ContentLabelStyleH3(),
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = ColorPalette.White.Text
                }
            }
        };

        if (IsExternalTester) {
            amount.Children.Add(new Label {
                Text = productId,
                Style = StyleKit.ContentLabelStyleH6(),
                TextColor = ColorPalette.Grey.Background
            });
        }

        grid.Children.Add(stackLayout, 0, 0);
        grid.Children.Add(amount, 1, 0);

        // The header is the translated savings format only when discount is above 0. Example: 20
        // fills the format with 20, and 0 passes default so no header text is given.
        var layout = new GroupedCardViewModel(discount > 0 ? string.Format(Translation.T("Sutaupyk {0}%"), discount) : default, grid, _greyBackgroundColor, _greyTextColor);
        _elements.Add(layout);

        layout.GestureRecognizers.Add(new TapGestureRecognizer {
            Command = SingleRunCommand.Create(() => {
                ExtendedMainThread.BeginInvokeOnMainThread(() => {
                    if (buttons.Children.Any()) {
                        buttons.Children.Clear();
                    }

                    buttons.Children.Add(AppButton.Danger(Translation.T("Pirkti"), async (_, _) => {
                        PreloaderPage();
                        SetIsLockedOnAppearing();

                        // On success the credits are read again before Update runs. The listed
                        // game pages and WebPage are then flagged through SetShouldReloadPage.
                        await PayInAppPurchase(productId, async () => {
                            SetIsLockedOnAppearing(false);
                            await UpdateCredits();
                            await Update(true);

                            PropertyStorage.SetShouldReloadPage(typeof(WouldLikeGamePage));
                            PropertyStorage.SetShouldReloadPage(typeof(PerfectCoupleGamePage));
                            PropertyStorage.SetShouldReloadPage(typeof(QuestionGamePage));
                            PropertyStorage.SetShouldReloadPage(typeof(TaggingGamePage));
                            PropertyStorage.SetShouldReloadPage(typeof(WebPage));
                        }, async () => {
                            SetIsLockedOnAppearing(false);
                            await Update(true);
                        });
                    }, automationId: "ButtonDanger"));

                    _Selector(layout);
                });
            }, 1000)
        });

        return layout;
    }

    /// <summary>
    /// Resets every recorded card and then selects the tapped one, so at most one card is
    /// highlighted at a time. The shared _button is recolored to the danger colors and stays that
    /// way after the first selection.
    /// </summary>
    private void _Selector(GroupedCardViewModel layout) {
        foreach (var gcv in _elements) {
            gcv.Reset();
        }

        layout.Select();

        _button.TextColor = StyleKit.DangerTextColor;
        _button.BackgroundColor = StyleKit.DangerBackgroundColor;
    }

    #endregion Layout element

    #region Layout customs

    /// <summary>
    /// Success screen: a star image and two centered white labels. It is shown through
    /// LayoutContent, which replaces the current content and sets the background again.
    /// </summary>
    protected void _LayoutSuccess() {
        var layout = new StackLayout {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Padding = new Thickness(20, 10),
            Spacing = 10,
            Children = {
                new AppImage {
                    Source = "vipstar.png",
                    WidthRequest = 120,
                    Margin = new Thickness(0, 0, 0, 40)
                },
                new Label {
                    Text = Translation.T("Tu sėkmingai įsigijai VIP narystę!"),
                    TextColor = Color.White,
                    Style = StyleKit.ContentLabelStyleH2(),
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                },
                new Label {
                    Text = Translation.T("Sėkmingų pažinčių!"),
                    TextColor = Color.White,
                    Style = StyleKit.ContentLabelStyleH3(),
                    HorizontalTextAlignment = TextAlignment.Center
                }
            }
        };

        LayoutContent(layout);
    }
    #endregion Layout customs
    
    #region In App Purchase

    /// <summary>
    /// Thin wrappers over Billing. The product id and callbacks are passed on unchanged, and the
    /// returned task completes when the Billing call does.
    /// </summary>
    protected async Task PayInAppPurchase(string productId, Action successCallback, Action failedCallback) {
        await Billing.InAppPurchase(productId, successCallback, failedCallback);
    }

    /// <summary>
    /// The subscription failure callback receives the purchase status, which is how
    /// FailureAlreadyOwned tells an already owned product apart from other failures.
    /// </summary>
    protected async Task PaySubscription(string productId, Action successCallback, Action<Services.PurchaseStatus> failedCallback) {
        await Billing.Subscription(productId, successCallback, failedCallback);
    }

    #endregion In App Purchase

    #region Layout text

    /// <summary>
    /// Bold label in the H2 style unless another style is given.
    /// </summary>
    protected static Label TitleText(string text, Style style = default) {
        return new Label {
            Text = text,
            Style = style ?? StyleKit.ContentLabelStyleH2(),
            FontAttributes = FontAttributes.Bold
        };
    }

    /// <summary>
    /// Plain label in the default content style unless another style is given.
    /// </summary>
    protected static Label Text(string text, Style style = default) {
        return new Label { Text = text, Style = style ?? StyleKit.ContentLabelStyle() };
    }

    /// <summary>
    /// Renders the text, a colon and then the value in bold white. value must not be null, because
    /// ToString is called on it directly.
    /// </summary>
    protected static Label Text(string text, object value, Style style = default) {
        var fs = new FormattedString {
            Spans = {
                new Span { Text = text + ": " },
                new Span {
                    Text = value.ToString(),
                    ForegroundColor = ColorPalette.White.Background,
                    FontAttributes = FontAttributes.Bold
                }
            }
        };

        return new Label {
            FormattedText = fs,
            Style = style ?? StyleKit.ContentLabelStyle(),
            TextColor = ColorPalette.White.Background
        };
    }

    /// <summary>
    /// Bold H3 title in the given color, placed beside an image through MediaListItemView.
    /// </summary>
    protected static Grid TitleWithImage(string title, string image, Color color) {
        var title2 = TitleText(title, StyleKit.ContentLabelStyleH3());
        title2.TextColor = color;

        return new MediaListItemView(title2, image, 19);
    }

    /// <summary>
    /// Regular H4 text version of TitleWithImage; Features uses it with the check icon.
    /// </summary>
    protected static Grid TextWithImage(string title, string image, Color color) {
        var title2 = Text(title, StyleKit.ContentLabelStyleH4());
        title2.TextColor = color;

        return new MediaListItemView(title2, image, SpacingValue);
    }

    /// <summary>
    /// Picks the store price for the running platform: the Apple field on iOS, the Huawei or Google
    /// field on Android depending on the sub-platform, and -1 anywhere else.
    /// </summary>
    protected static double Price(InAppBillProductItem item) {
        if (Device.RuntimePlatform == "iOS") {
            return item.ApplePrice;
        }

        if (Device.RuntimePlatform == "Android") {
            return Settings.IsHuaweiRuntimeSubPlatform ? item.HuaweiPrice : item.GooglePrice;
        }

        return -1;
    }

    /// <summary>
    /// The same platform choice for the old price. Its return type is nullable, so a null from the
    /// item means there is no old price to show.
    /// </summary>
    protected static double? PriceOld(InAppBillProductItem item) {
        if (Device.RuntimePlatform == "iOS") {
            return item.AppleOldPrice;
        }

        if (Device.RuntimePlatform == "Android") {
            return Settings.IsHuaweiRuntimeSubPlatform ? item.HuaweiOldPrice : item.GoogleOldPrice;
        }

        return -1;
    }

    /// <summary>
    /// The same platform choice for the per-month figure shown on subscription cards, with -1 on
    /// other platforms.
    /// </summary>
    protected static double PricePerMonth(InAppBillProductItem item) {
        if (Device.RuntimePlatform == "iOS") {
            return item.ApplePricePerMonth;
        }

        if (Device.RuntimePlatform == "Android") {
            return Settings.IsHuaweiRuntimeSubPlatform ? item.HuaweiPricePerMonth : item.GooglePricePerMonth;
        }

        return -1;
    }

    /// <summary>
    /// A title label when one is given, then one check-marked white line per entry of list, all
    /// inside BoxView. list must not be null. An empty list gives just the title, or an empty panel
    /// when there is no title.
    /// </summary>
    protected View Features(string[] list, string title = null) {
        var layout = new StackLayout {
            Spacing = 5
        };

        if (!string.IsNullOrEmpty(title)) {
            var label1 = Text(title);
            label1.TextColor = ColorPalette.White.Background;
            layout.Children.Add(label1);
        }

        foreach (var s in list) {
            layout.Children.Add(TextWithImage(s, "ico_check_red.png", ColorPalette.White.Background));
        }

        return BoxView(layout);
    }

    /// <summary>
    /// Rounded PancakeView panel using RadiusValue and _colorPrimaryLight, with padding of 25 left
    /// and right and 10 top and bottom. The view passed in becomes its content.
    /// </summary>
    protected View BoxView(View view) {
        var stackLayout = new PancakeView {
            CornerRadius = new CornerRadius(RadiusValue),
            Padding = new Thickness(25, 10),
            BackgroundColor = _colorPrimaryLight,
            Content = view
        };

        return stackLayout;
    }

    /// <summary>
    /// True on every platform except the Huawei sub-platform. There the answer is
    /// IsEnvironmentReady from the IHuaweiInAppBilling implementation returned by
    /// DependencyService, which is read directly, so an implementation must be registered.
    /// </summary>
    protected static bool IsBillingEnvironmentReady {
        get {
            var returned = true;

            if (Settings.IsHuaweiRuntimeSubPlatform) {
                var huaweiInstance = DependencyService.Get<IHuaweiInAppBilling>();
                returned = huaweiInstance.IsEnvironmentReady;
            }

            return returned;
        }
    }

    /// <summary>
    /// Two spans, a bold emphasis and then the offer text, separated by one space. Both keys are
    /// translated and both use the H5 style in white.
    /// </summary>
    protected static View PromoText() {
        const string emphasisMessage = "Dėmesio!";
        const string actionMessage = "Tau galioja lojalaus kliento kainos. Šios akcijos laikas yra ribotas.";

        var fs = new FormattedString();
        fs.Spans.Add(new Span {
            Text = Translation.T(emphasisMessage),
            ForegroundColor = ColorPalette.White.Background,
            FontAttributes = FontAttributes.Bold,
            Style = StyleKit.ContentLabelStyleH5()
        });
        fs.Spans.Add(new Span { Text = " " });
        fs.Spans.Add(new Span {
            Text = Translation.T(actionMessage),
            ForegroundColor = ColorPalette.White.Background,
            Style = StyleKit.ContentLabelStyleH5()
        });

        return new Label { FormattedText = fs };
    }

    #endregion Layout text

    #region Layout tools

    /// <summary>
    /// By operator precedence the condition reads IsBillingEnvironmentReady &amp;&amp;
    /// (IsBillingEnabled | tester): the tester flag can override disabled billing but never an
    /// environment that is not ready. Example: ready, billing disabled and tester true gives
    /// CreditsPage; not ready with tester true gives CreditsOtherPage.
    /// </summary>
    public static ContentPage CreateCreditsPage(bool tester = false) {
        if (IsBillingEnvironmentReady && PropertyStorage.IsBillingEnabled | tester) {
            return new CreditsPage();
        }
        
        return new CreditsOtherPage(Translation.T("Pirkti kreditų"));
    }

    /// <summary>
    /// The same rule chooses between VipPage and VipOtherPage, and title is passed to whichever is
    /// built.
    /// </summary>
    public static ContentPage CreateVipPage(bool tester = false, string title = default) {
        if (IsBillingEnvironmentReady && PropertyStorage.IsBillingEnabled | tester) {
            return new VipPage(title);
        }
        
        return new VipOtherPage(title);
    }

    /// <summary>
    /// The same rule chooses between VipGoldPage and VipGoldOtherPage.
    /// </summary>
    public static ContentPage CreateVipGoldPage(bool tester = false, string title = default) {
        if (IsBillingEnvironmentReady && PropertyStorage.IsBillingEnabled | tester) {
            return new VipGoldPage(title);
        }
        
        return new VipGoldOtherPage(title);
    }

    #endregion Layout tools
}
