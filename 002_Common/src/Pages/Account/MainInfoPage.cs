/*
 * Shows and saves the member's main profile form. The base page loads the account/maininfo route,
 * and ContentCallback checks the reply before _Content builds the form. _Content adds text
 * entries, pickers for the listed profile values, a location autocomplete and a block of interest
 * switches. The switches are built by _Interested, which keeps the chosen keys in _selected; the
 * save handler later reads that field together with the pickers. A successful save drops the
 * cached profile and navigation entries and flags MainPage and the navigation for reload.
 */
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.Account
{
    internal class MainInfoPage : GenericJsonContentPage<GenericContainer<MemberMainInfoItem>>
    {
        /// <summary>
        /// These two interest keys are exclusive: turning either on clears every other choice, and
        /// turning on any other key removes both of them (see _Interested).
        /// </summary>
        private const int KeyInterestedAny = 18;
        private const int KeyInterestedNone = 19;

        /// <summary>
        /// Keys of the chosen interests, shared by the switch handlers from _Interested and the
        /// save handler, which sends the list as it is. _Content refills it from the server's
        /// selection through _Interested before the save button exists.
        /// </summary>
        private List<int>? _selected;
        
        public MainInfoPage()
            : base(new RouteRequest("account/maininfo"))
        {
            Reports.Page(GetType(),
                TitleReports = "Pagrindinių profilio duomenų redagavimas");
            
            Title = Translation.T("Pagrindiniai duomenys");
        }

        /// <summary>
        /// Drops only the cached account profile entry, and only when the database cache is on; the
        /// id argument is not read.
        /// </summary>
        protected override async Task DropCache(long? id = null)
        {
            if (!Settings.IsDbCacheEnabled)
            {
                return;
            }

            await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
        }
        
        /// <summary>
        /// Stops without changing the page on a null container or when IsContentCallbackValid
        /// rejects its user; a container without data shows the no-results page instead of the
        /// form.
        /// </summary>
        protected override async Task ContentCallback(GenericContainer<MemberMainInfoItem>? data,
            ContentCallbackType type = ContentCallbackType.Default)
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
                _Content(data.Data, type);
            }
            else
            {
                NoResultsPage();
            }
        }

        private void _Content(MemberMainInfoItem? data, ContentCallbackType type)
        {
            if (data == null)
            {
                return;
            }

            // Every control below is appended to this one vertical layout as it is created, so the
            // order of these calls is the order on screen.
            var layout = new StackLayout
            {
                Padding = new Thickness(20, 10),
                Spacing = 20,
            };

            AppEntry
                name = AppForm.Entry(layout, Translation.T("Vardas"), data.Name),
                nickname = AppForm.Entry(layout, Translation.T("Pseudonimas"), data.NickName);

            // The picked Show option later decides whether the name or the nickname is required on
            // save.
            var show = AppForm.Picker(layout, Translation.T("Sąrašuose rodyti"), data.Show.ToList(),
                data.Show.ListSelected());
            
            
                layout.Children.Add(new StackLayout {
                    Children = {
                        AppForm.SubTitleLabel(Translation.T("Domina")),
                        new Label {
                            Text = Translation.T("Pažymėk ne daugiau nei 3 reikšmes."),
                            Style = StyleKit.ContentLabelStyle(),
                        },
                    }
                });

            // Because _Interested resets _selected from data.InterestedIn, a rebuilt form starts
            // again from the server's choices, not from unsaved toggles.
            layout.Children.Add(_Interested(new StackLayout(), data.InterestedIn));

            var birthday = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            Picker
                year = AppForm.Picker(birthday, Translation.T("Gimimo metai"), data.Year.ToList(),
                    data.Year.ListSelected()),
                month = AppForm.Picker(birthday, Translation.T("Mėnesis"), data.Month.ToList(),
                    data.Month.ListSelected()),
                day = AppForm.Picker(birthday, Translation.T("Diena"), data.Day.ToList(),
                    data.Day.ListSelected());

            // When age changing is off the three birthday pickers are only disabled; the save
            // still sends whatever they show.
            year.IsEnabled = data.IsAgeChangingEnabled;
            month.IsEnabled = data.IsAgeChangingEnabled;
            day.IsEnabled = data.IsAgeChangingEnabled;

            layout.Children.Add(birthday);

             // The tapped suggestion is written straight into data, so the save sends the last
             // tapped place's id and city, or the loaded ones if none was tapped.
             AppForm.LocationChooseAutocomplete(layout, Translation.T("Vietovė"), data.Location,
                 tapped =>
                 {
                     data.LocationId = tapped.Id;
                     data.Location = tapped.City;
    
                     return;
                 },
                 textChanged =>
                 {
                     if (string.IsNullOrEmpty(textChanged))
                     {
                         return;
                     }
                 });

            Picker
                relationship = AppForm.Picker(layout, Translation.T("Šeimyninė padėtis"),
                    data.Relationship.ToList(),
                    data.Relationship.ListSelected()),
                kids = AppForm.Picker(layout, Translation.T("Vaikai"), data.Kids.ToList(), data.Kids.ListSelected()),
                height = AppForm.Picker(layout, Translation.T("Ūgis"), data.Height.ToList(), data.Height.ListSelected()),
                bodyType = AppForm.Picker(layout, Translation.T("Kūno sudėjimas"), data.BodyType.ToList(),
                    data.BodyType.ListSelected()),
                eyes = AppForm.Picker(layout, Translation.T("Akys"), data.Eyes.ToList(), data.Eyes.ListSelected()),
                hair = AppForm.Picker(layout, Translation.T("Plaukai"), data.Hair.ToList(), data.Hair.ListSelected()),
                education = AppForm.Picker(layout, Translation.T("Išsilavinimas"), data.Education.ToList(),
                    data.Education.ListSelected()),
                occupation = AppForm.Picker(layout, Translation.T("Užsiėmimas"), data.Occupation.ToList(),
                    data.Occupation.ListSelected()),
                income = AppForm.Picker(layout, Translation.T("Pajamos"), data.Income.ToList(),
                    data.Income.ListSelected()),
                smoking = AppForm.Picker(layout, Translation.T("Rūkymas"), data.Smoking.ToList(),
                    data.Smoking.ListSelected()),
                drinking = AppForm.Picker(layout, Translation.T("Alkoholis"), data.Drinking.ToList(),
                    data.Drinking.ListSelected());

            var save = Translation.T("Išsaugoti");

            // Checks run in order, and each failure shows a message and stops: some Show option
            // must be picked, option 1 needs a non-empty name and option 2 a nickname. For
            // example, with option 2 picked and the nickname empty, the third check stops before
            // any network call.
            layout.Children.Add(AppButton.Primary(save, async (sender, args) =>
            {
                if (!AppForm.Validate(show, () =>
                    {
                        _ = Notify(Translation.T("Klaida! Pasrinkite sąraše rodyti vardą ar pseudonimą"), Title);
                    }))
                {
                    return;
                }

                if (data.Show.PickerSelected(show) == 1 && !AppForm.Validate(name.Text, () =>
                    {
                        _ = Notify(Translation.T("Klaida! Nurodykite vardą"), Title);
                    }))
                {
                    return;
                }

                if (data.Show.PickerSelected(show) == 2 && !AppForm.Validate(nickname.Text, () =>
                    {
                        _ = Notify(Translation.T("Klaida! Nurodykite pseudonimą"), Title);
                    }))
                {
                    return;
                }

                if (!Connectivity.IsConnected)
                {
                    await DisplayNoInternetAlert();
                    return;
                }

                // A blank or whitespace-only name or nickname is sent as an empty string; the
                // other values are the picked option of each list, plus _selected and the location
                // held in data.
                var result = await AccountModel.UpdateMainInfo(
                    string.IsNullOrWhiteSpace(name.Text) ? string.Empty : name.Text,
                    string.IsNullOrWhiteSpace(nickname.Text) ? string.Empty : nickname.Text,
                    data.Show.PickerSelected(show),
                    data.Year.PickerSelected(year),
                    data.Month.PickerSelected(month),
                    data.Day.PickerSelected(day),
                    _selected,
                    data.Location,
                    data.LocationId,
                    data.Relationship.PickerSelected(relationship),
                    data.Kids.PickerSelected(kids),
                    data.Height.PickerSelected(height),
                    data.BodyType.PickerSelected(bodyType),
                    data.Eyes.PickerSelected(eyes),
                    data.Hair.PickerSelected(hair),
                    data.Education.PickerSelected(education),
                    data.Occupation.PickerSelected(occupation),
                    data.Income.PickerSelected(income),
                    data.Smoking.PickerSelected(smoking),
                    data.Drinking.PickerSelected(drinking)
                );

                // A null result ends the save with no message and no cache dropped.
                if (result == null)
                {
                    return;
                }

                // On success the cached navigation and profile entries are dropped and MainPage is
                // flagged for reload, so the changed details appear there; the server's result
                // text is shown last.
                if (Settings.IsDbCacheEnabled)
                {
                    await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
                }

                await DropCache();
                PropertyStorage.SetShouldReloadPage(typeof(MainPage));
                Messaging.SetNavigationReload();
                await Notify(result, Title);
            }, null, FontAttributes.None, "ButtonPrimary", GetType(), "Išsaugoti", 1000));

            BackgroundColor = StyleKit.ContentBackgroundColor;

            var view = new NotifyLayoutView(this, new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = layout,
            }, key: null, action: null, type, NotifyLayoutPosition.Bottom);

            // With debug logging on, the same view is wrapped in a log view instead of being set
            // directly.
            if (Settings.IsDebugLogEnabled)
            {
                Content = new DebugLogLayoutView(view, GetType());
                return;
            }

            Content = view;
        }

        /// <summary>
        /// Adds one switch per interest to layout and keeps _selected and every switch in step.
        /// After each toggle the handler first edits _selected and then sets each switch to match
        /// it, which also turns back off a switch the rules refused.
        /// </summary>
        private StackLayout _Interested(StackLayout layout, ListPropertyItem list)
        {
            _selected = list.ListKeySelected();

            var elements = new Dictionary<int, Switch>();

            // elements is filled as the switches are created; a handler reads it only when a
            // switch is toggled, by which time every switch is in it.
            foreach (var values in list.Values.ToList())
            {
                var element = AppForm.Switcher(layout, values.Value, _selected.Contains(values.Key),
                (sender, args) => 
                {
                    switch (args.Value)
                    {
                        case true:
                        {
                            // With [3, 7] chosen, turning on key 18 clears the list and then adds
                            // 18, giving [18]; turning on 5 after that removes 18 and gives [5].
                            if (values.Key.Equals(KeyInterestedAny) || values.Key.Equals(KeyInterestedNone))
                            {
                                _selected.Clear();
                            }
                            else if (_selected.Contains(KeyInterestedAny) || _selected.Contains(KeyInterestedNone))
                            {
                                if (_selected.Contains(KeyInterestedAny))
                                {
                                    _selected.Remove(KeyInterestedAny);
                                }

                                if (_selected.Contains(KeyInterestedNone))
                                {
                                    _selected.Remove(KeyInterestedNone);
                                }
                            }

                            // At most three keys are kept. With [3, 7, 9] chosen, turning on 11
                            // only shows the notice, and the loop below turns switch 11 back off
                            // because 11 is not in the list.
                            if (_selected.Count >= 3)
                            {
                                _ = Notify(Translation.T("Pažymėk ne daugiau nei 3 reikšmes."), Translation.T("Domina"));
                            }
                            else if (!_selected.Contains(values.Key))
                            {
                                _selected.Add(values.Key);
                            }

                            break;
                        }
                        default:
                            // Turning a switch off removes its key; a key already absent, as when
                            // the loop below turns off a refused switch, leaves the list
                            // unchanged.
                            if (_selected.Contains(values.Key))
                            {
                                _selected.Remove(values.Key);
                            }

                            break;
                    }

                    foreach (var item in elements)
                    {
                        var toggled = _selected.Contains(item.Key);

                        // Only switches whose state differs from _selected are set, so matching
                        // switches are left alone.
                        if (item.Value.IsToggled != toggled)
                        {
                            item.Value.IsToggled = toggled;
                        }
                    }

                });

                elements.Add(values.Key, element);
            }

            return layout;
        }
    }
}
