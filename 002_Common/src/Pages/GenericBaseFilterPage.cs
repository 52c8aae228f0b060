/*
 * A generic filter form page built from a JSON-loaded GenericContainer<T>. When data arrives, it
 * checks the user, then either builds the form or shows the no-results page. The form seeds
 * FilterParams from the FilterItem that subclasses derive from the data, and then adds gender
 * switches, age pickers, a location autocomplete and an optional subclass section. Each control
 * writes its change into FilterParams at once. Search stores FilterParams through Router.SetFilter
 * under FilterPrefix() and then closes, so the filter only reaches the router on submit.
 */
using System;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages
{
    internal class GenericBaseFilterPage<T> : GenericJsonContentPage<GenericContainer<T>>, IGenericBaseFilterPage where T : class
    {
        /// <summary>
        /// Route parameter keys written into FilterParams; the age keys are protected so subclasses
        /// can read or set them too.
        /// </summary>
        private const string KeyParamSex = "lytis";
        protected const string KeyParamAgeFrom = "amzius";
        protected const string KeyParamAgeTo = "amzius2";
        private const string KeyParamLocation = "vietove";
        private const string KeyParamLocationP = "vietovep";
        
        /// <summary>
        /// The filter values gathered by this page, shared by every control handler and handed to
        /// Router.SetFilter on submit.
        /// </summary>
        protected readonly RouteParams FilterParams;

        protected GenericBaseFilterPage(RouteRequest req) : base(req)
        {
            Title = Translation.T("Filtras");
            FilterParams = new RouteParams();
        }
        
        /// <summary>
        /// Null data ends the callback silently. A failed IsContentCallbackValid check on data.User
        /// stops it before any UI is built. A container with null Data shows NoResultsPage instead
        /// of the form.
        /// </summary>
        protected override async System.Threading.Tasks.Task ContentCallback(GenericContainer<T> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }

            if (!await IsContentCallbackValid(data.User))
            {
                return;
            }

            if (data.Data != null)
            {
                _Content(data);
            }
            else
            {
                NoResultsPage();
            }
        }

        /// <summary>
        /// Wraps the form in a NotifyLayoutView, and in a DebugLogLayoutView as well when debug
        /// logging is enabled in Settings.
        /// </summary>
        private void _Content(GenericContainer<T> data)
        {
            Title = Translation.T("Filtras");
            BackgroundColor = StyleKit.ContentBackgroundColor;
            
            if (data == null)
            {
                return;
            }
            
            var notifyView = new NotifyLayoutView(this, _Form(data.Data, FilterItem(data.Data)));

            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyView, GetType());
            }
            else
            {
                Content = notifyView;
            }
        }
        
        /// <summary>
        /// CloseCallback runs before the page is popped, so a subclass can act while the page is
        /// still on the stack.
        /// </summary>
        protected async System.Threading.Tasks.Task Close()
        {
            await CloseCallback();
            await NavigationPopAsync();
        }

        protected virtual System.Threading.Tasks.Task CloseCallback()
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Copies the initial filter into FilterParams. If item, AgeFrom or AgeTo is null, it
        /// raises an assert report and returns before any parameter is written and before
        /// PrepareFilter runs.
        /// </summary>
        private void _PrepareFilter(T data, FilterItem item)
        {
            Common.Helpers.Reports.Assert(item != null, typeof(GenericBaseFilterPage<T>), nameof(_PrepareFilter), "item == null");
            if (item == null)
            {
                return;
            }
            
            Common.Helpers.Reports.Assert(item.AgeFrom != null, typeof(GenericBaseFilterPage<T>), nameof(_PrepareFilter), "item.AgeFrom == null");
            if (item.AgeFrom == null)
            {
                return;
            }
            
            Common.Helpers.Reports.Assert(item.AgeTo != null, typeof(GenericBaseFilterPage<T>), nameof(_PrepareFilter), "item.AgeTo == null");
            if (item.AgeTo == null)
            {
                return;
            }
            
            FilterParams.Set(KeyParamSex, item.Sex, true);
            // Only the first selected value of each age range is stored; FirstOrDefault gives the
            // default value when nothing is selected.
            FilterParams.Set(KeyParamAgeFrom, item.AgeFrom.Selected.FirstOrDefault(), true);
            FilterParams.Set(KeyParamAgeTo, item.AgeTo.Selected.FirstOrDefault(), true);
            
            // Location keys are written only when non-empty, so an empty locality leaves any value
            // already in FilterParams.
            if (!String.IsNullOrEmpty(item.Locality))
            {
                FilterParams.Set(KeyParamLocation, item.Locality, true);
            }
            
            if (!String.IsNullOrEmpty(item.LocalityP))
            {
                FilterParams.Set(KeyParamLocationP, item.LocalityP, true);
            }

            PrepareFilter(data);
        }
        
        protected virtual void PrepareFilter(T data)
        {
            
        }

        /// <summary>
        /// Seeding must come before the controls are built, because the controls only write on
        /// change; untouched controls keep the seeded values.
        /// </summary>
        private View _Form(T data, FilterItem item)
        {
            _PrepareFilter(data, item);
            
            var genderLayout = FormGender(item);
            var ageLayout = FormAge(item);
            var locationLayout = FormLocation(item);
            var submitButton = AppButton.Primary(Translation.T("Ieškoti"), async (sender, args) =>
            {
                // Without a connection the page alerts, then closes without storing the filter.
                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    await Close();
                    return;
                }

                // The flag is added only on a real submit, just before the parameters are handed
                // to the router.
                FilterParams.Set("fromfilter", "true", true);
                Router.SetFilter(FilterPrefix(), FilterParams);
                await Close();
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Ieškoti");
            
            var stackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = 30,
                Spacing = 20,
                Children =
                {
                    genderLayout,
                    ageLayout,
                    locationLayout
                }
            };

            var scrollView = new ScrollView
            {
                Content = stackLayout,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            
            // The subclass section goes inside the scroll view after the three standard sections;
            // it receives the scroll view as its parent.
            stackLayout.Children.Add(Form(scrollView, data));

            // The submit button sits below the scroll view, outside the scrolling content.
            return new StackLayout()
            {
                Children =
                {
                    scrollView,
                    new StackLayout()
                    {
                        Padding = 20,
                        Spacing = 5,
                        Children =
                        {
                            submitButton
                        }
                    }
                }
            };
        }

        protected virtual StackLayout Form(ScrollView parent, T data)
        {
            return new StackLayout();
        }

        protected virtual FilterItem FilterItem(T data)
        {
            return new FilterItem();
        }

        /// <summary>
        /// The switches start from data.Sex: 0 turns both on, 1 only Moterys, 2 only Vyrai, and any
        /// other value turns both off. Each toggle recomputes the value from both switches' current
        /// state.
        /// </summary>
        protected virtual StackLayout FormGender(FilterItem data)
        {
            if (data == null)
            {
                return new StackLayout();
            }
            
            var layout = new StackLayout();

            var female = AppForm.Switcher(layout,Translation.T("Moterys"), data.Sex == 1 || data.Sex == 0);
            var male = AppForm.Switcher(layout, Translation.T("Vyrai"), data.Sex == 2 || data.Sex == 0);

            female.Toggled += (sender, args) => {
                FilterParams.Set(KeyParamSex, GetSexFromToggles(male.IsToggled, female.IsToggled), true);
            };
            
            male.Toggled += (sender, args) => {
                FilterParams.Set(KeyParamSex, GetSexFromToggles(male.IsToggled, female.IsToggled), true);
            };

            return layout;
        }

        /// <summary>
        /// Maps the two switches to the sex parameter: female only gives 1, male only gives 2, and
        /// both on or both off give 0. For example, turning off Vyrai when both were on gives
        /// (false, true) and so 1.
        /// </summary>
        private static int GetSexFromToggles(bool isMaleToggled, bool isFemaleToggled)
        {
            if ((!isMaleToggled && isFemaleToggled))
            {
                return 1;
            }
            
            if (isMaleToggled && !isFemaleToggled)
            {
                return 2;
            }
            
            return 0;
        }

        /// <summary>
        /// Not virtual, unlike the other sections. A missing AgeFrom or AgeTo raises an assert
        /// report and yields an empty layout, so no age pickers appear.
        /// </summary>
        protected StackLayout FormAge(FilterItem data)
        {
            if (data == null)
            {
                return new StackLayout();    
            }

            if (data.AgeFrom == null)
            {
                Common.Helpers.Reports.Assert(false, typeof(GenericBaseFilterPage<T>), nameof(FormAge), "data.AgeFrom == null");
                return new StackLayout();    
            }
            
            if (data.AgeTo == null)
            {
                Common.Helpers.Reports.Assert(false, typeof(GenericBaseFilterPage<T>), nameof(FormAge), "data.AgeTo == null");
                return new StackLayout();
            }
            
            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
            };

            // Both pickers go side by side in one horizontal layout; options come from each
            // range's ToList and the start position from ListSelected.
            var ageFrom = AppForm.Picker(layout, Translation.T("Amžius nuo"), data.AgeFrom.ToList(), data.AgeFrom.ListSelected());
            var ageTo = AppForm.Picker(layout, Translation.T("Amžius iki"), data.AgeTo.ToList(), data.AgeTo.ListSelected());

            ageFrom.SelectedIndexChanged += (sender, e) =>
            {
                // A picker change stores the value PickerSelected maps from the picker, replacing
                // the value seeded in _PrepareFilter.
                FilterParams.Set(KeyParamAgeFrom, data.AgeFrom.PickerSelected(ageFrom), true);
            };
            
            ageTo.SelectedIndexChanged += (sender, e) =>
            {
                FilterParams.Set(KeyParamAgeTo, data.AgeTo.PickerSelected(ageTo), true);
            };

            return layout;
        }

        protected virtual StackLayout FormLocation(FilterItem data)
        {
            if (data == null)
            {
                return new StackLayout();
            }
            
            // Picking an autocomplete entry sets both location keys together, from the item's Id
            // and Display64.
            void OnSelected(LocationSearchItem changed)
            {
                FilterParams.Set(KeyParamLocation, changed.Id, true);
                FilterParams.Set(KeyParamLocationP, changed.Display64, true);
            }

            void OnTextChanged(string textChanged)
            {
                // Only clearing the text resets the location. Typing other text without picking an
                // entry leaves the earlier location values in place.
                if (String.IsNullOrEmpty(textChanged))
                {
                    FilterParams.Set(KeyParamLocation, String.Empty, true);
                    FilterParams.Set(KeyParamLocationP, String.Empty, true);
                }
            }

            var views = new LocationAutocompleteView();
            // The search view starts with data.LocationTitle as its text, and the view it returns
            // is the location section.
            return views.Search(data.LocationTitle, OnSelected, OnTextChanged);
        }
    }
}
