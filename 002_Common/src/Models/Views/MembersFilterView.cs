/*
 * Builds a tappable strip summarising the member-search filters parsed from a query string, with
 * chips for the age range with a gender icon, the short location and a detailed-search marker.
 * Nothing is added when the query is null, cannot be parsed or yields no chips. The chips and the
 * tap recognizer that forwards to the caller's callback are attached only when at least one chip
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Common.Extensions;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Pages.Members;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Common.Models.Views
{
    public class MembersFilterView : BaseFilterViewModel
    {
        public MembersFilterView(ContentPage parent, string searchParams, Action callback) : base(null)
        {
            if (searchParams == null)
                return;

            var views = new List<View>();
            var searchModel = SearchModel.FromQueryString(searchParams);

            if (searchModel == null)
                return;

            // continue building of filter (add everything that's there)
            if (searchModel.AgeFrom > 0 && searchModel.AgeTo > 0) {
                // Both bounds must be positive, so an open range such as 25 to 0 gives no age chip
                // here.
                views.Add(Item(IconGender(searchModel.Sex), $"{searchModel.AgeFrom} - {searchModel.AgeTo} m."));
            }

            // Location and detailed-search chips are left out when the parent is AroundPage or
            // BirthdayPage.
            if (!String.IsNullOrEmpty(searchModel.ShortLocationDisplay) && (!(parent is AroundPage) && !(parent is BirthdayPage))) {
                views.Add(Item(IconLocation, searchModel.ShortLocationDisplay));
            }

            if (searchModel.IsDetailedSearch && !(parent is AroundPage) && !(parent is BirthdayPage))
                views.Add(Item(new [] { PropertyStorage.IsDarkModeEnabled ? "menu_68_white.png" : "menu_68.png" }, Translation.T("Detali")));

            // if there are no active filters - do not bother
            if (!views.Any())
                return;

            // define click action
            foreach (var view in views) Add(view);
            var recognizer = new TapGestureRecognizer { Command = SingleRunCommand.Create(() => callback?.Invoke()) };
            GestureRecognizers.Add(recognizer);
        }
    }
}
