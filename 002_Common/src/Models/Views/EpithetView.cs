/*
 * Shows a member either as a row of epithet icons to pick from or as the epithet already sent.
 * Each epithet is a numbered entry in one of two static tables, and which table applies depends on
 * the member's sex. The MemberItem constructor picks the mode from member.Epithet: 0 shows the
 * picker, and any other value shows the result. Tapping an icon writes the chosen number into the
 * member, swaps this view's Content for the result layout and then reports the number. The
 * MemberListItem constructor shows the same icons, but its taps do nothing. The shared title label
 * and the tables are built once, in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DataModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using static Common.Models.Locale.Translation;

namespace Common.Models.Views
{
    public class EpithetView : ContentView
    {
        public const int Hidden = -1;

        /// <summary>
        /// This label is shared by every instance and is never shown directly. Each view adds a
        /// copy from _TitleCopy, because one Xamarin view can only sit in one parent layout.
        /// </summary>
        private static readonly Label TitleLabel;
        /// <summary>
        /// Keys are the epithet numbers stored in MemberItem.Epithet. Each tuple holds the icon
        /// file, the translated title, and whether the epithet appears in the picker.
        /// </summary>
        private static readonly Dictionary<int, Tuple<string, string, bool>> Female;
        private static readonly Dictionary<int, Tuple<string, string, bool>> Male;
        
        /// <summary>
        /// All of these must hold: the member's sex differs from the user's, the member is not an
        /// admin, and the user is at least 18. The member's age must then fall in a window that
        /// depends on the user's sex. For Sex 2 it is strictly between Age-11 and Age+11, and for
        /// Sex 1 it is strictly between Age-11 and Age+21. For example, a user aged 30 with Sex 1
        /// accepts ages 20 to 50, and with Sex 2 accepts ages 20 to 40. Any other user sex value
        /// gives false.
        /// </summary>
        public static bool Enabled(MemberListItem item) => (item.Sex != PropertyStorage.Sex)
                                                           && (!item.IsAdmin) 
                                                           && (PropertyStorage.Age > 17)
                                                           && ((PropertyStorage.Sex == 2 
                                                                && (item.Age > PropertyStorage.Age - 11 && item.Age < PropertyStorage.Age + 11))
                                                               || (PropertyStorage.Sex == 1 
                                                                   && (item.Age > PropertyStorage.Age - 11 && item.Age < PropertyStorage.Age + 21)));

        /// <summary>
        /// Converts the item and applies the same rules as the MemberListItem overload.
        /// </summary>
        public static bool Enabled(MemberItem item) => Enabled(new MemberListItem(item));
        
        public EpithetView(MemberListItem member) => _Constructor(member);

        public EpithetView(MemberItem member, System.Action<int> epithetGivenCallback)
        {
            // An epithet of 0 means none has been sent yet. Any other value must be a key of the
            // matching table, or _ConstructResult throws an ArgumentException.
            if (member.Epithet == 0)
            {
                _Constructor(member, epithetGivenCallback);
            }
            else
            {
                _ConstructResult(member);
            }
        }

        /// <summary>
        /// In this picker variant the icons are built with a null member, so tapping them is
        /// ignored by the guard in _Icon.
        /// </summary>
        private void _Constructor(MemberListItem member)
        {
            BackgroundColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : ColorPalette.Grey200.Background;

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 0,
                Padding = 0,
                Margin = 0
            };
            
            grid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});

            // Only entries whose third value is true are offered. Both tables have five such
            // entries, so the grid always gets five columns.
            var epithets = _List(member.Sex).Where(x => x.Value.Item3);

            var pos = 0;
            foreach (var epithet in epithets)
            {
                // Each epithet adds its own equal star column and takes the next column index, so
                // the icons share the width evenly.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.Children.Add(_Icon(null, epithet.Value.Item1, epithet.Value.Item2, epithet.Key, null), pos++, 0);
            }
            
            var stackLayout = new StackLayout
            {
                Margin = 0,
                Padding = new Thickness(15),
                Children =
                {
                    _TitleCopy(),
                    grid
                }
            };

            Content = stackLayout;
        }
        
        /// <summary>
        /// This matches the picker above but passes the member and callback to each icon, so taps
        /// record a choice.
        /// </summary>
        private void _Constructor(MemberItem member, System.Action<int> callback)
        {
            BackgroundColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : ColorPalette.Grey200.Background;

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 0,
                Padding = 0,
                Margin = 0
            };
            
            grid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});

            var epithets = _List(member.Sex).Where(x => x.Value.Item3);

            var pos = 0;
            foreach (var epithet in epithets)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.Children.Add(_Icon(member, epithet.Value.Item1, epithet.Value.Item2, epithet.Key, callback), pos++, 0);
            }
            
            var stackLayout = new StackLayout
            {
                Margin = 0,
                Padding = new Thickness(15),
                Children =
                {
                    _TitleCopy(),
                    grid
                }
            };

            Content = stackLayout;
        }

        /// <summary>
        /// Replaces any earlier Content, which is how a tap in the picker switches this same view
        /// to the result. The transparent background overrides the grey that the picker set.
        /// </summary>
        private void _ConstructResult(MemberItem member)
        {
            BackgroundColor = Color.Transparent;
            
            // The tuple is deconstructed into its icon and title. The "offered" flag is ignored,
            // so epithets hidden from the picker can still be shown as results.
            var (epithetIcon, epithetTitle, _) = _Item(member);
            
            var label = new Label {Text = T("Tu nusiuntei emociją:"), Margin = new Thickness(0, 0, 10, 0), Style = StyleKit.ContentLabelStyleH4(), HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, IsVisible = true};
            
            var frame = new Frame
            {
                CornerRadius = 30,
                BackgroundColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Background : ColorPalette.Grey200.Background,
                HasShadow = false,
                Padding = new Thickness(20, 10),
                Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = {
                    
                    new AppImage
                    {
                        Source = epithetIcon,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 35,
                        WidthRequest = 35
                    },
                    new Label
                    {
                        Text = epithetTitle,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Style = StyleKit.ContentLabelStyleH4(),
                        VerticalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                        Margin = new Thickness(5, 0, 0, 0),
                        LineBreakMode = LineBreakMode.NoWrap,
                        TextColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Text : Color.Black
                    }
                }}
            };
            
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(15, 15, 15, 0),
                RowSpacing = 0,
                Margin = 0
            };
            
            grid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(1, GridUnitType.Auto)});
            
            // The caption column takes the remaining width as a star column, and the frame column
            // is sized to its content.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) } );
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto } );
            
            grid.Children.Add(label, 0, 0);
            grid.Children.Add(frame, 1, 0);
                        
            Content = grid;
        }

        /// <summary>
        /// Builds one picker cell: an 80-wide tappable image above a truncated title, inside a
        /// stack 100 high.
        /// </summary>
        private StackLayout _Icon(MemberItem member, string icon, string title, int value, System.Action<int> callback)
        {
            var stack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 100,
                Padding = 0,
                Margin = 0,
                Spacing = 0
            };
            
            var image = AppButton.Image(icon, (sender, args) =>
            {
                // A null member comes from the MemberListItem constructor and makes the icon
                // inert.
                if (member == null) return;
                        
                // The epithet is stored on the member before the result is built, because
                // _ConstructResult looks it up through _Item. The layout is swapped before the
                // callback runs.
                member.Epithet = value;
                _ConstructResult(member);
                            
                callback?.Invoke(value);
            });

            var textLabel = new Label
            {
                Text = title,
                Margin = 0,
                Padding = 0,
                Style = StyleKit.ContentLabelStyleH5(),
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Text : Color.Black
            };
                        
            image.WidthRequest = 80;
            image.Aspect = Aspect.AspectFit;
            image.IsOpaque = true;
                        
            stack.Children.Add(image);
            stack.Children.Add(textLabel);

            return stack;
        }

        /// <summary>
        /// Sex 1 selects the female table. Every other value, including 0, selects the male table.
        /// </summary>
        private static Dictionary<int, Tuple<string,string,bool>> _List(int sex) => sex == 1 ? Female : Male;

        /// <summary>
        /// Returns a new label that copies the shared template's properties. Because the template
        /// has IsVisible false, each copy starts hidden as well.
        /// </summary>
        private static Label _TitleCopy() => new Label
        {
            Text = TitleLabel.Text,
            Margin = TitleLabel.Margin,
            FontAttributes = TitleLabel.FontAttributes,
            Style = TitleLabel.Style,
            HorizontalTextAlignment = TitleLabel.HorizontalTextAlignment,
            TextColor = TitleLabel.TextColor,
            IsVisible = TitleLabel.IsVisible
        };

        private static Tuple<string,string,bool> _Item(MemberItem member)
        {
            var list = _List(member.Sex);
            
            // Throws for an epithet number that is not in the selected table, for example 0 or 11.
            if (!list.ContainsKey(member.Epithet))
            {
                throw new ArgumentException();
            }
            
            return list[member.Epithet];
        }

        /// <summary>
        /// Runs once per process. The dark-mode colour and the T() translations are therefore fixed
        /// at first use and are not re-evaluated for later instances.
        /// </summary>
        static EpithetView()
        {
            TitleLabel = new Label
            {
                Text = T("Nusiųsk savo emociją!"),
                Margin = 0,
                FontAttributes = FontAttributes.Bold,
                Style = StyleKit.ContentLabelStyleH3(),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey600.Text : Color.Black,
                IsVisible = false
            };
            
            // The female and male tables use the same keys 1 to 10, so an epithet number means a
            // different item depending on the member's sex.
            Female = new Dictionary<int, Tuple<string, string, bool>>
            {
                {1, new Tuple<string, string, bool>("epithet_strawberry.png", T("Braškė"), true)},
                {2, new Tuple<string, string, bool>("epithet_mask.png", T("Paslaptinga"), false)},
                {3, new Tuple<string, string, bool>("epithet_woman.png", T("Gražuolė"), true)},
                {4, new Tuple<string, string, bool>("epithet_high_heels.png", T("Elegantiška"), true)},
                {5, new Tuple<string, string, bool>("epithet_witch.png", T("Raganaitė"), false)},
                {6, new Tuple<string, string, bool>("epithet_fire.png", T("Karšta"), true)},
                {7, new Tuple<string, string, bool>("epithet_crown.png", T("Princesė"), false)},
                {8, new Tuple<string, string, bool>("epithet_diamond.png", T("Deimantas"), false)},
                {9, new Tuple<string, string, bool>("epithet_candy.png", T("Saldi"), false)},
                {10, new Tuple<string, string, bool>("epithet_teddy.png", T("Miela"), true)},
            };
            
            Male = new Dictionary<int, Tuple<string, string, bool>>
            {
                {1, new Tuple<string, string, bool>("epithet_uniform.png", T("Elegantiškas"), true)},
                {2, new Tuple<string, string, bool>("epithet_muscle.png", T("Stipruolis"), true)},
                {3, new Tuple<string, string, bool>("epithet_man.png", T("Gražuolis"), true)},
                {4, new Tuple<string, string, bool>("epithet_badge.png", T("Nugalėtojas"), false)},
                {5, new Tuple<string, string, bool>("epithet_magnet.png", T("Magnetas"), false)},
                {6, new Tuple<string, string, bool>("epithet_fire.png", T("Karštas"), true)},
                {7, new Tuple<string, string, bool>("epithet_crown.png", T("Princas"), false)},
                {8, new Tuple<string, string, bool>("epithet_diamond.png", T("Deimantas"), false)},
                {9, new Tuple<string, string, bool>("epithet_candy.png", T("Saldainis"), false)},
                {10, new Tuple<string, string, bool>("epithet_teddy.png", T("Mielas"), true)},
            };
        }
    }
}
