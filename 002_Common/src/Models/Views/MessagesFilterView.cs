/*
 * Shows a strip, hidden by default, that summarises the message-list filter held in RouteParams,
 * with a tap on the strip forwarding to one callback and a cancel button forwarding to another.
 * Update must be called whenever the filter changes. It hides the strip when no message filter is
 * active, and otherwise clears the old chips and rebuilds them from _List. _List reads the raw
 * route keys and returns either one chip for the first exclusive flag set, or a gender/age chip
 * plus an optional location chip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Extensions;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Xamarin.Forms;

namespace Common.Models.Views
{
    public class MessagesFilterView : BaseFilterViewModel
    {
        /// <summary>
        /// The cancel button comes from the static _Button because it is passed to the base
        /// constructor, before the instance exists.
        /// </summary>
        public MessagesFilterView(Action callback, Action cancelCallback) : base(_Button(cancelCallback))
        {
            var recognizer = new TapGestureRecognizer { Command = SingleRunCommand.Create(() => callback?.Invoke()) };
            GestureRecognizers.Add(recognizer);
            IsVisible = false;
        }

        internal void Update(RouteParams filter)
        {
            if (!filter.IsMessageFilterActive()) {
                IsVisible = false;
                return;
            }

            // Clear runs before the list is built, so every rebuild discards the previous chips.
            Clear();
            var list = _List(filter);

            if (!list.Any()) return;

            foreach (var item in list) Add(Item(item.Item1, item.Item2));

            IsVisible = true;
        }

        private static View _Button(Action callback)
        {
            var view = new Frame {
                CornerRadius = 5,
                Padding = new Thickness(10, 2),
                Margin = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HasShadow = false,
                BackgroundColor = StyleKit.ButtonDefaultBackgroundColor,
                Content = new Label { Text = Translation.T("Išjungti"), TextColor = StyleKit.ButtonPrimaryTextColor, Style = StyleKit.ContentLabelStyleH5(), Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0, 0, 0, 1) : 0 }
            };
            // The cancel button has its own recognizer, separate from the one on the whole strip.
            var recognizer = new TapGestureRecognizer { Command = SingleRunCommand.Create(() => callback?.Invoke()) };
            view.GestureRecognizers.Add(recognizer);

            return view;
        }

        private static List<Tuple<string[], string>> _List(RouteParams filter)
        {
            // Each key is read with a fallback of 0, null or false, so a filter missing a key
            // behaves as if that filter were off.
            var relation = filter.Get<int>("lytis", 0);
            var ageFrom = filter.Get<int>("amzius", 0);
            var ageTo = filter.Get<int>("amzius2", 0);
            var location = filter.Get<string>("vietove", null);
            var locationPickle = filter.Get<string>("vietovep", null);
            var longRelations = filter.Get<bool>("rimti", false);
            var onlyOnline = filter.Get<bool>("prisijunge", false);
            var onlyUnanswered = filter.Get<bool>("neatsakytos", false);
            var onlyFavorites = filter.Get<bool>("draugai", false);
            var onlyArchived = filter.Get<bool>("archyvas", false);

            // 1. long relations
            if (longRelations)
                return new List<Tuple<string[], string>> { new Tuple<string[], string>(IconPerson, Translation.T("Ilgalaikiai santykiai")) };

            // 2. online
            if (onlyOnline)
                return new List<Tuple<string[], string>> { new Tuple<string[], string>(IconPerson, Translation.T("Prisijungę")) };

            // 3. unanswered
            if (onlyUnanswered)
                return new List<Tuple<string[], string>> { new Tuple<string[], string>(IconMessage, Translation.T("Neatsakytos")) };

            // 4. favorites
            if (onlyFavorites)
                return new List<Tuple<string[], string>> { new Tuple<string[], string>(IconPerson, Translation.T("Draugai ir pažymėti")) };

            // 5. archived
            if (onlyArchived)
                return new List<Tuple<string[], string>> { new Tuple<string[], string>(IconPerson, Translation.T("Archyvas")) };

            var results = new List<Tuple<string[], string>>();
            // The age text depends on which bounds are positive: 25 and 0 gives the "nuo {0} m."
            // form with 25, 0 and 40 gives the "iki" form with 40, and 25 and 40 gives "25-40 m.".
            // Both zero gives an empty string, so the gender label is used instead.
            var ageResult = ageFrom > 0 && ageTo == 0 ? string.Format(Translation.T("nuo {0} m."), ageFrom) : ageFrom == 0 && ageTo > 0 ? string.Format(Translation.T("iki {0} m."), ageTo) : ageFrom > 0 && ageTo > 0 ? $"{ageFrom}-{ageTo} {Translation.T("m.")}" : string.Empty;

            // One gender chip is added on every path that reaches here, and relation values other
            // than 1 and 2 use the default label.
            switch (relation) {
                case 1:
                    // female
                    results.Add(new Tuple<string[], string>(IconGender(relation), string.IsNullOrEmpty(ageResult) ? Translation.T("Moterys") : ageResult));
                    break;
                case 2:
                    // male
                    results.Add(new Tuple<string[], string>(IconGender(relation), string.IsNullOrEmpty(ageResult) ? Translation.T("Vyrai") : ageResult));
                    break;
                default:
                    // default (males or females)
                    results.Add(new Tuple<string[], string>(IconGender(relation), string.IsNullOrEmpty(ageResult) ? Translation.T("Visi") : ageResult));
                    break;
            }

            // A location chip needs both the display name and the encoded value, and its title is
            // built from the base64url-decoded locationPickle. Any exception while decoding or
            // building the title drops the chip without reporting it.
            if (!String.IsNullOrEmpty(location) && !String.IsNullOrEmpty(locationPickle)) {
                try {
                    if (relation == 0 && ageFrom == 0 && ageTo == 0) {
                        results.Add(new Tuple<string[], string>(IconLocation, Title(locationPickle.FromBase64UrlString()))); // search for different genders and ages
                    }
                    else {
                        results.Add(new Tuple<string[], string>(IconLocation, Title(locationPickle.FromBase64UrlString())));
                    }
                }
                catch {
                    // ignored
                }
            }

            return results;
        }
    }
}
