/*
 * Shows the user's saved subscriptions and a form for adding one. ContentCallback checks the
 * response, then builds a scroll view with the subscription cards above the form. Each card can
 * delete its subscription or open a members page, after turning its stored search query into a
 * router filter. The form gathers gender switches, an age range and a city into route parameters
 * for SubscriptionModel.Save. After a delete or a save, the page calls Update(true).
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.Subscriptions
{
    internal class MainPage : GenericJsonContentPage<GenericContainer<SubscriptionItem>>
    {
        #region Constants

        public const string RouterRequestPath = "subscriptions/index";

        /// <summary>
        /// Keys for the route parameters that the form's subscribe handler builds.
        /// </summary>
        private const string KeyParamPhoto = "Photo";

        private const string KeyParamMale = "Male";

        private const string KeyParamFemale = "Female";

        private const string KeyParamAgeFrom = "AgeFrom";

        private const string KeyParamAgeTo = "AgeTo";

        private const string KeyParamCityId = "CityId";

        /// <summary>
        /// Marker key forced to "true" in a subscription's search query before that query is stored
        /// as a router filter.
        /// </summary>
        private const string KeyParamFromFilter = "fromFilter";

        #endregion Constants

        #region Constructor

        public MainPage(RouterNavigation nav = null) : base(new RouteRequest(nav))
        {
            _Constructor();
        }

        /// <summary>
        /// A call with no arguments binds here rather than to the optional-argument constructor, so
        /// the request uses RouterRequestPath.
        /// </summary>
        public MainPage() : base(new RouteRequest(RouterRequestPath))
        {
            _Constructor();
        }

        #endregion Constructor

        #region Content

        /// <summary>
        /// Returns silently on a null response or when IsContentCallbackValid rejects data.User. A
        /// valid response with no Data shows NoResultsPage instead, and type is passed through to
        /// the layout view.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<SubscriptionItem> data, ContentCallbackType type = ContentCallbackType.Default)
        {
            if (data == null)
            {
                return;
            }
            else if (await IsContentCallbackValid(data.User) == false)
            {
                return;
            }

            if (data.Data != null)
            {
                _Content(data.Data, type);
            }
            else
            {
                NoResultsPage();
            }
        }

        private void _Constructor()
        {
            Reports.Page(GetType(), TitleReports = "Anketų prenumerata");

            Title = Translation.T("Anketų prenumerata");
        }

        /// <summary>
        /// Replaces the page Content on every call, so the list and form are rebuilt from whatever
        /// data arrives.
        /// </summary>
        private void _Content(SubscriptionItem data, ContentCallbackType type)
        {
            if (data == null)
            {
                return;
            }

            // The cards come first and the form follows, in one scrolling stack.
            ScrollView scrollView = new ScrollView
                        {
                            Content = new StackLayout
                            {
                                Spacing = 5,
                                Children =
                                {
                                    _List(data.List),
                                    _Form(data.Form)
                                }
                            }
                        };

            BackgroundColor = StyleKit.ContentBackgroundColor;

            NotifyLayoutView notifyLayoutView = new NotifyLayoutView(this, scrollView, null, null, type);

            // With debug logging on, the notify layout is wrapped in a DebugLogLayoutView instead
            // of being set directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(notifyLayoutView, GetType());
            }
            else
            {
                Content = notifyLayoutView;
            }
        }

        /// <summary>
        /// Returns an empty layout for a null list, only the explanatory label for an empty list,
        /// or the label followed by one card per subscription.
        /// </summary>
        private StackLayout _List(List<SubscriptionListItem> list)
        {
            // The assert only reports a null list; the code then still returns an empty layout, so
            // the form below is still built.
            Reports.Assert(list != null, typeof(MainPage), nameof(_List), "list == null");

            if (list == null)
            {
                return new StackLayout();
            }

            Label label = new Label
                          {
                              Style = StyleKit.ContentLabelStyle(),
                              Margin = new Thickness(0, 0, 0, 20),
                              Text = Translation.T("Apie naujausias anketas gausi el. laišką ir infopranešimą svetainėje. Pasirink kokie kriterijai tave domina, gali sudaryti daugiau nei vieną prenumeratą!")
                          };

            // With no subscriptions, only the label is shown, without the 5-unit spacing used
            // between cards.
            if (list.Any() == false)
            {
                return new StackLayout
                       {
                           HorizontalOptions = LayoutOptions.FillAndExpand,
                           Padding = 20,
                           Children =
                           {
                               label
                           }
                       };
            }

            StackLayout layout = new StackLayout
                                 {
                                     HorizontalOptions = LayoutOptions.FillAndExpand,
                                     Padding = 20,
                                     Spacing = 5,
                                     Children =
                                     {
                                         label
                                     }
                                 };

            // Each foreach iteration gets its own sub variable, so every button's lambda acts on
            // the subscription it was built for, not on the last one.
            foreach (SubscriptionListItem sub in list)
            {
                // The remove button's image is menu_73.png, or menu_73_white.png in dark mode,
                // drawn on the content background colour.
                View removeButton = AppButton.ImageWithBackgroundView("menu_73" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "") + ".png", StyleKit.ContentBackgroundColor, async (sender, e) =>
                {
                    // When offline, a tap shows an alert and stops before the preloader or any
                    // request.
                    if (Connectivity.IsConnected == false)
                    {
                        await DisplayNoInternetAlert();

                        return;
                    }

                    // The preloader is shown first, then the delete request is awaited before
                    // Update(true) runs.
                    PreloaderPage();

                    await SubscriptionModel.Delete(sub.Id);

                    await Update(true);
                });

                // The label is the translated format with sub.UserCount in {0}; a count of 12 puts
                // 12 there.
                View membersButton = AppButton.ImageText(null, string.Format(Translation.T("Nariai ({0})"), sub.UserCount), new Size(20, 20), async (sender, e) =>
                {
                    if (Connectivity.IsConnected == false)
                    {
                        await DisplayNoInternetAlert();

                        return;
                    }

                    // The search query is parsed into parameters, so it can be edited before it is
                    // stored as a filter.
                    RouteParams routeParams = new RouteParams(sub.SearchQuery);
                    // The marker key is removed in its given casing and in lower case, so that
                    // after Set only one fromFilter entry with "true" remains.
                    routeParams.Remove(KeyParamFromFilter);
                    routeParams.Remove(KeyParamFromFilter.ToLower());
                    routeParams.Set(KeyParamFromFilter, "true", true);
                    // The filter is stored under the name "Subscription" before
                    // NewestSubscriptionPage is created and pushed.
                    Router.SetFilter("Subscription", routeParams);

                    await Navigation.PushAsync(new Members.NewestSubscriptionPage());
                }, PropertyStorage.IsDarkModeEnabled ? StyleKit.DangerBackgroundColor : StyleKit.ButtonPrimaryBackgroundColor, PropertyStorage.IsDarkModeEnabled ? StyleKit.DangerTextColor : StyleKit.ButtonPrimaryTextColor, null);

                // Each card holds the age and city row, a 1-unit divider in the content background
                // colour, and the remove and members buttons aligned to the end.
                Frame subscriptionFrame = new Frame
                                          {
                                              HasShadow = false,
                                              IsClippedToBounds = true,
                                              CornerRadius = 10,
                                              Padding = new Thickness(10, 15),
                                              HorizontalOptions = LayoutOptions.FillAndExpand,
                                              BackgroundColor = StyleKit.SecondaryBackgroundColor,
                                              Content = new StackLayout
                                                        {
                                                            Spacing = 10,
                                                            Children =
                                                            {
                                                                _Element(sub),
                                                                new StackLayout
                                                                {
                                                                    HeightRequest = 1,
                                                                    BackgroundColor = StyleKit.ContentBackgroundColor
                                                                },
                                                                new StackLayout
                                                                {
                                                                    Orientation = StackOrientation.Horizontal,
                                                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                                                    Children =
                                                                    {
                                                                        removeButton,
                                                                        membersButton
                                                                    }
                                                                }
                                                            }
                                                        }
                                          };

                layout.Children.Add(subscriptionFrame);
            }

            return layout;
        }

        /// <summary>
        /// Places the age and city entries side by side in two equal star-width columns of one row.
        /// </summary>
        private static Grid _Element(SubscriptionListItem item)
        {
            Grid grid = new Grid
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            ColumnDefinitions =
                            {
                                new ColumnDefinition
                                {
                                    Width = new GridLength(1, GridUnitType.Star)
                                },
                                new ColumnDefinition
                                {
                                    Width = new GridLength(1, GridUnitType.Star)
                                }
                            },
                            RowDefinitions =
                            {
                                new RowDefinition
                                {
                                    Height = new GridLength(1, GridUnitType.Star)
                                }
                            }
                        };

            // GenderValue 1 picks menu_67, 2 picks menu_66, and any other value menu_15; in dark
            // mode "_white" is added, giving e.g. menu_67_white.png.
            grid.Children.Add(_Icon(item.Age,
                                   item.GenderValue == 1
                                       ? "menu_67" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "") + ".png"
                                       : item.GenderValue == 2
                                           ? "menu_66" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "") + ".png"
                                           : "menu_15" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "") + ".png"),
                      0,
                      0);

            grid.Children.Add(_Icon(item.City, "menu_29" + (PropertyStorage.IsDarkModeEnabled ? "_white" : "") + ".png"), 1, 0);

            return grid;
        }

        /// <summary>
        /// The image sits in an auto-width column sized by its 25x25 request, scaled by
        /// ScaleHelper. The bold label takes the rest of the width, vertically centred.
        /// </summary>
        private static Grid _Icon(string title, string file)
        {
            Size size = new Size(25, 25);

            Grid grid = new Grid
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            ColumnDefinitions =
                            {
                                new ColumnDefinition
                                {
                                    Width = GridLength.Auto
                                },
                                new ColumnDefinition
                                {
                                    Width = new GridLength(1, GridUnitType.Star)
                                }
                            },
                            RowDefinitions =
                            {
                                new RowDefinition
                                {
                                    Height = new GridLength(1, GridUnitType.Star)
                                }
                            }
                        };

            grid.Children.Add(new AppImage
                              {
                                  WidthRequest = ScaleHelper.Scaled(size.Width),
                                  HeightRequest = ScaleHelper.Scaled(size.Height),
                                  Source = file,
                                  HorizontalOptions = LayoutOptions.CenterAndExpand,
                                  VerticalOptions = LayoutOptions.CenterAndExpand,
                                  BackgroundColor = Color.Transparent
                              },
                              0,
                              0);

            grid.Children.Add(new Label
                              {
                                  VerticalTextAlignment = TextAlignment.Center,
                                  FontAttributes = FontAttributes.Bold,
                                  Style = StyleKit.ContentLabelStyle(),
                                  Text = title
                              },
                              1,
                              0);

            return grid;
        }

        /// <summary>
        /// Rejects only a range whose ends are both set and whose upper end is below the lower. For
        /// example, 30 to 25 gives false, while 25 to 25 or a missing end gives true.
        /// </summary>
        private static bool _IsAgeCorrect(int? ageFrom, int? ageTo)
        {
            if (ageFrom != null && ageTo != null && ageTo < ageFrom)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the gender switches, the three pickers and the subscribe button; the pickers'
        /// options and initial selections come from data.
        /// </summary>
        private StackLayout _Form(SubscriptionFormItem data)
        {
            StackLayout layout = new StackLayout
                                 {
                                     Padding = new Thickness(20, 0),
                                     HorizontalOptions = LayoutOptions.FillAndExpand
                                 };

            AppForm.Label(layout, Translation.T("Lytis"), null, true);
            // The female switch starts on when PropertyStorage.Sex is 2 and the male switch when
            // it is 1; any other value leaves both off.
            Switch female = AppForm.Switcher(layout, Translation.T("Moterys"), PropertyStorage.Sex == 2);
            Switch male = AppForm.Switcher(layout, Translation.T("Vyrai"), PropertyStorage.Sex == 1);

            Picker ageFrom = AppForm.Picker(layout, Translation.T("Amžius nuo"), data.AgeFrom.ToList(), data.AgeFrom.ListSelected());
            Picker ageTo = AppForm.Picker(layout, Translation.T("Amžius iki"), data.AgeTo.ToList(), data.AgeTo.ListSelected());
            Picker city = AppForm.Picker(layout, Translation.T("Miestas"), data.Cities.ToList(), data.Cities.ListSelected());

            // Both SelectedIndexChanged handlers share these locals, which hold each picker's
            // latest value so either handler can compare it with the other end of the range.
            int? ageFromVal = null;
            int? ageToVal = null;

            ageFrom.SelectedIndexChanged += (sender, e) =>
            {
                // The read and the check are queued on the main thread, so they run after the
                // event handler has returned.
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    ageFromVal = data.AgeFrom.PickerSelected(ageFrom);

                    // Setting SelectedIndex to -1 raises SelectedIndexChanged again, and the != -1
                    // test stops that pass from checking or notifying. With ageTo at 25, picking
                    // 30 in ageFrom clears ageFrom and shows the notice once.
                    if (ageFrom.SelectedIndex != -1 && _IsAgeCorrect(ageFromVal, ageToVal) == false)
                    {
                        ageFrom.SelectedIndex = -1;

                        await Notify(Translation.T("Neteisingai pasirinkote amžiaus rėžius"), Title);
                    }
                });
            };
            ageTo.SelectedIndexChanged += (sender, e) =>
            {
                ExtendedMainThread.BeginInvokeOnMainThread(async () =>
                {
                    ageToVal = data.AgeTo.PickerSelected(ageTo);

                    // Same rule for the upper bound: clearing ageTo re-raises the event, and the
                    // -1 test skips that second pass.
                    if (ageTo.SelectedIndex != -1 && _IsAgeCorrect(ageFromVal, ageToVal) == false)
                    {
                        ageTo.SelectedIndex = -1;

                        await Notify(Translation.T("Neteisingai pasirinkote amžiaus rėžius"), Title);
                    }
                });
            };

            Button button = AppButton.Primary(Translation.T("Prenumeruoti"), async (sender, args) =>
            {
                // When offline, the handler alerts and returns before the preloader is shown.
                if (Connectivity.IsConnected == false)
                {
                    await DisplayNoInternetAlert();

                    return;
                }

                PreloaderPage();

                // Only chosen criteria are sent; a switch adds its key only when toggled.
                RouteParams routeParams = new RouteParams();

                if (female.IsToggled)
                {
                    routeParams.Set(KeyParamFemale, true, true);
                }

                if (male.IsToggled)
                {
                    routeParams.Set(KeyParamMale, true, true);
                }

                // Values are read again from the pickers at submit time, not from the cached
                // locals used for the range check; values of zero or below leave their key out.
                int ageFromValue = data.AgeFrom.PickerSelected(ageFrom);
                if (ageFromValue > 0)
                {
                    routeParams.Set(KeyParamAgeFrom, ageFromValue, true);
                }

                int ageToValue = data.AgeTo.PickerSelected(ageTo);
                if (ageToValue > 0)
                {
                    routeParams.Set(KeyParamAgeTo, ageToValue, true);
                }

                int cityValue = data.Cities.PickerSelected(city);
                if (cityValue > 0)
                {
                    routeParams.Set(KeyParamCityId, cityValue, true);
                }

                // The save request finishes before Update(true) starts.
                await SubscriptionModel.Save(routeParams);

                await Update(true);
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Prenumeruoti");

            // The button gets its own wrapper with a 10-unit vertical margin, setting it apart
            // from the last picker.
            layout.Children.Add(new StackLayout
                                {
                                    Margin = new Thickness(0, 10),
                                    Children =
                                    {
                                        button
                                    }
                                });

            return layout;
        }
    }

    #endregion Content
}
