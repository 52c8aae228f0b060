using System;
using System.Collections.Generic;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Views;
using Common.Pages.Messages;
using Xamarin.Forms;

namespace Common.Models.DataTemplates
{
/// <summary>
/// Row view for message thread lists. It builds its controls once in the constructor, and then one
/// of the Update overloads fills them, depending on which kind of item or content the row shows.
/// </summary>
public class ThreadListItemDataTemplateViewModel : BaseDataTemplateViewModel
{
    /// <summary>
    /// Spacing and size constants. ProfileImageSourceSize (140) is twice ProfileImageSize (70), so
    /// the requested image has twice the pixels of the displayed circle.
    /// </summary>
    private const double PaddingValue = 5;
    private const double HeightValue = 80;
    private const int BlurMaxRadius = 10;
    private const int BlurMaxSigma = 10;
    private const double ProfileImageSize = 70;
    private const double ProfileImageSourceSize = 140;
    private readonly Label _date;
    private readonly AppImage _iconReply;
    private readonly Label _message;
    private readonly Label _name;
    private readonly Frame _status;
    private readonly Frame _answer;
    private readonly Label _statusLabel;
    private readonly CircleImage _photo;
    private readonly CircleImage _online;
    private readonly Action<ThreadListItem> _itemLongPressedCallback;
    private readonly Type _type;

    /// <summary>
    /// Last ThreadListItem received through the binding context. It is what the long-press callback
    /// passes on.
    /// </summary>
    private ThreadListItem? _item;
    private readonly RouteParams _filterParams;

    /// <summary>
    /// Row of a messages list page; the page type decides the reply hint and the date text, and
    /// the filter parameters tell whether the archive is shown.
    /// </summary>
    public ThreadListItemDataTemplateViewModel(Type type, Action<ThreadListItem> itemLongPressedCallback, RouteParams filterParams) : this(StyleKit.ContentBackgroundColor)
    {
        _type = type;
        _itemLongPressedCallback = itemLongPressedCallback;
        _filterParams = filterParams;
    }

    /// <summary>
    /// Builds every control and the grid layout, using the background colour that a derived row
    /// supplies. _Layout calls the virtual Append from here, so an override runs before the derived
    /// constructor's body and cannot rely on fields that constructor sets.
    /// </summary>
    protected ThreadListItemDataTemplateViewModel(Color bgColor) : base(bgColor)
    {
        _date = new ()
        {
            Style = StyleKit.ContentLabelStyleH5(),
            VerticalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.EndAndExpand,
            TextColor = ColorPalette.Grey.Background,
            LineBreakMode = LineBreakMode.TailTruncation
        };

        _iconReply = new AppImage
        {
            Aspect = Aspect.AspectFit,
            HeightRequest = 13,
            WidthRequest = 26,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Start,
            Source = "ico_mail_reply.png"
        };

        _message = new ()
        {
            Style = StyleKit.ContentLabelStyleH5(), FontSize = 14, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation
        };
        _name = new ()
        {
            Style = StyleKit.ContentLabelStyleH4(), FontSize = 17, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation
        };
        // Badge frame in the photo's top corner. _UpdateStatus and the ERO overload set its label
        // text and colours.
        _status = new Frame {HasShadow = false, CornerRadius = 5, Padding = new Thickness( 3, 2 ), Margin = new Thickness( 7.5, 2.5, 0, 0 ), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start};
        // Reply hint badge. It starts hidden, and Update(ThreadListItem) decides whether it shows.
        _answer = new Frame {HasShadow = false, IsVisible = false, CornerRadius = 5, Padding = new Thickness( 5, 2 ), Margin = new Thickness( 10, 0, 0, 0 ), BackgroundColor = StyleKit.SecondaryBackgroundColor, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Content = new Label {FontSize = 11, TextColor = StyleKit.SecondaryTextColor, LineBreakMode = LineBreakMode.NoWrap, Text = Translation.T("Atsakyk")}};
        _statusLabel = new Label {FontSize = 11, FontAttributes = FontAttributes.Bold};

        _photo = new CircleImage(0, ColorPalette.Grey300.Background)
        {
            IsOpaque = true,
            WidthRequest = ProfileImageSize,
            HeightRequest = ProfileImageSize,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(10, 0, 5, 0),
            LoadingPlaceholder = PropertyStorage.IsDarkModeEnabled
                ? "ico_bg_grey_darker.png"
                : "ico_bg_grey.png"
        };

        // Presence dot over the photo. Update(ThreadListItem) swaps its image by user status.
        _online = new CircleImage(20, Color.White)
        {
            Aspect = Aspect.AspectFit,
            IsOpaque = true,
            WidthRequest = 12,
            HeightRequest = 12,
            VerticalOptions = LayoutOptions.End,
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(0, 0, 6, 6),
            Source = "ico_bg_green.png"
        };

        Children.Add( _Layout() );
    }

    /// <summary>
    /// Rows are recycled by the list, so each new binding context refreshes all controls from the
    /// item.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
        // Any other context type returns before the base handler runs, and the row keeps its
        // previous contents.
        if (BindingContext is not ThreadListItem item)
        {
            return;
        }

        // The item is stored before Update so that a later long press reports the row's current
        // item.
        Update( _item = item );

        base.OnBindingContextChanged();
    }

    /// <summary>
    /// Hook for derived rows to fill the third, auto-width grid column. The default is an empty
    /// StackLayout.
    /// </summary>
    protected virtual View Append()
    {
        return new StackLayout();
    }

    /// <summary>
    /// Main path: fills photo, texts, presence dot, badges and colours from a thread item. A null
    /// item leaves the row unchanged.
    /// </summary>
    protected void Update(ThreadListItem? item)
    {
        if (item == null) return;

        // The old source is cleared first, so a reused row does not keep the previous item's photo
        // while the new URI is built.
        _photo.Source = default( ImageSource );

        // An absolute photo URL (after FixSchema) is used as is. Otherwise a deleted user gets the
        // inactive default image, and everyone else gets a profile image of 140 by 140 built from
        // the relative value and sex.
        string photo = Media.IsAbsolute( item.User.Photo.FixSchema() )
            ? item.User.Photo.FixSchema()!
            : item.User.IsDeleted
                ? Media.DefaultImgInactive( item.User.Sex, ProfileImageSourceSize, ProfileImageSourceSize )
                : Media.Profile( item.User.Photo, item.User.Sex, ProfileImageSourceSize, ProfileImageSourceSize );

        _name.Text    = item.Title;
        _date.Text    = item.Date.ToLower();

        // Attachment types 7 and 20 replace the text with a fixed translated sentence. Type 39
        // shows Message under the default locale and Attachment under any other. All other types
        // pass Message through Media.Message.
        switch (item.AttachmentType)
        {
            case 7 :  _message.Text = Translation.T("Siunčiu tau lipniuką!"); break;
            case 20 :  _message.Text = Translation.T("Siunčiu tau animaciją!"); break;
            case 39 :  _message.Text = Media.Message( Translation.IsLocaleDefault ? item.Message : item.Attachment ); break;
            default :  _message.Text = Media.Message( item.Message ); break;
        }

        // The formatted text is compared with the untranslated literal and swapped for its
        // translation, so only that exact text is localised.
        if (_message.Text == "Žinutė ištrinta") _message.Text = Translation.T( "Žinutė ištrinta" );

        // new Uri(string) throws UriFormatException when the chosen photo string is not an
        // absolute URI.
        _photo.Source = ImageSource.FromUri( new Uri( photo ) );

        // Status 1 shows the green dot and status 2 the dark grey dot. Any other value hides the
        // dot.
        switch (item.User.Status)
        {
            case 1 :  _online.IsVisible            = true; _online.Source = "ico_bg_green.png"; break;
            case 2 :  _online.IsVisible            = true; _online.Source = "ico_bg_grey_dark.png"; break;
            default : _online.IsVisible            = false; break;
        }

        // The archive flag comes from the page's filter parameters and defaults to false when
        // absent.
        bool archived = _filterParams.Get("archyvas", false);

        // The hint shows only on RequestsPage or ChatsPage rows for a thread that is not new, not
        // answered, not from an admin and not archived. For example, on ChatsPage with all four
        // false it is visible; if IsAnswered becomes true it hides, and the reply icon shows
        // instead.
        _answer.IsVisible = new List<Type>
                            {
                                typeof( RequestsPage ),
                                typeof( ChatsPage )
                            }.Contains( _type ) && !item.IsNew
                                                && !item.IsAnswered
                                                && !item.User.IsAdmin && !archived;

        _iconReply.IsVisible = item.IsAnswered;

        _UpdateStatus( item.User );

        // Colours are applied last so that selection and unread state override the text colours
        // set earlier.
        _UpdateColors(item.IsNew, item.IsSelected);
    }

    /// <summary>
    /// Variant that paints the row red with a blurred profile image built for sex value 2. It hides
    /// the presence dot, reply icon, status badge and date, but leaves the answer badge as it was.
    /// </summary>
    protected void Update(string? photo, string? title, string? text)
    {
        BackgroundColor  = ColorPalette.Red.Background;
        _photo.Source    = default;

        _date.TextColor = _message.TextColor = _name.TextColor = ColorPalette.Red.Text;

        _name.Text    = title;
        _message.Text = text;
        string profile = Media.IsAbsolute( photo.FixSchema() )
            ? photo.FixSchema()!
            : Media.Profile( photo, 2, StyleKit.ThreadProfileImageSourceSize, StyleKit.ThreadProfileImageSourceSize, "blur", true, BlurMaxRadius, BlurMaxSigma );

        // The transformation list is cleared before the circle is added, so repeated calls keep
        // exactly one CircleTransformation.
        _photo.Transformations.Clear();
        _photo.Transformations.Add( new FFImageLoading.Transformations.CircleTransformation() );
        _photo.Source = ImageSource.FromUri( new Uri( profile ) );
        _online.IsVisible = _iconReply.IsVisible = _status.IsVisible = _date.IsVisible = false;
        IsVisible = true;
    }

    /// <summary>
    /// Variant for a member row, again in red. It returns without changes when the item is null.
    /// </summary>
    protected void Update(MemberListItem? item, string? date, string? text)
    {
        if (item == null) return;
        BackgroundColor = ColorPalette.Red.Background;
        _date.TextColor = _message.TextColor = _name.TextColor = ColorPalette.Red.Text;
        var uri = Media.IsAbsolute( item.Photo?.FixSchema() )
            ? new Uri(item.Photo.FixSchema()!)
            : new Uri(item.IsDeleted
                ? Media.DefaultImgInactive(item.Sex, StyleKit.ThreadProfileImageSourceSize,
                    StyleKit.ThreadProfileImageSourceSize)
                : Media.Profile(item.Photo, item.Sex, StyleKit.ThreadProfileImageSourceSize,
                    StyleKit.ThreadProfileImageSourceSize));

        // The name shows as "Name, Age", for example a member aged 30 reads as the name followed
        // by ", 30".
        _name.Text    = $"{item.Name}, {item.Age}";
        // On RequestsPage the date slot shows the member's location; on other pages it shows the
        // lowercased date argument.
        _date.Text    = new List<Type> {typeof(RequestsPage)}.Contains( _type ) ? item.Location : date.ToLower();
        _message.Text = text;

        _photo.Source = new UriImageSource {  Uri = uri};
        _online.IsVisible = _iconReply.IsVisible = _status.IsVisible = false;
        IsVisible = true;
    }

    /// <summary>
    /// Variant for ERO club messages, using the same grey or secondary background as unread
    /// threads.
    /// </summary>
    protected void Update(ThreadEroClubMessageListItem? item)
    {
        if (item == null)
        {
            return;
        }

        BackgroundColor = PropertyStorage.IsDarkModeEnabled
            ? StyleKit.SecondaryBackgroundColor
            : ColorPalette.Grey300.Background;

        _photo.Source = default(ImageSource);

        _date.TextColor = _message.TextColor = _name.TextColor = StyleKit.SecondaryTextColor;

        // An empty or null photo falls back to the default image for PropertyStorage.OppositeSex.
        // A non-empty photo goes straight into a Uri without the absolute-URL check the other
        // overloads make.
        var profile  = !string.IsNullOrEmpty(item.Photo)
            ? item.Photo
            : Media.DefaultImg(PropertyStorage.OppositeSex, ProfileImageSourceSize, ProfileImageSourceSize);

        _name.Text    = item.Title;
        _date.Text = item.Date?.ToLowerInvariant();
        _message.Text = item.Message;

        _photo.Source = ImageSource.FromUri(new Uri(profile));
        _online.IsVisible = _iconReply.IsVisible = false;
        // The badge frame is reused with danger colours and the fixed "ERO" label in place of the
        // admin star.
        _status.IsVisible = true;
        _status.BackgroundColor = StyleKit.DangerBackgroundColor;
        _statusLabel.TextColor = StyleKit.DangerTextColor;
        _statusLabel.Text = "ERO";
    }

    /// <summary>
    /// Three-column row: a 90-unit photo cell, a star-width text column, and an auto-width column
    /// for Append.
    /// </summary>
    private Grid _Layout()
    {
        // The row height (80, scaled) is set here first, because the gesture grid below copies
        // HeightRequest when it is created.
        HeightRequest = HeightValue.Scaled();

        MR.Gestures.Grid layout = new ()
        {
            Padding = 0,
            HeightRequest = HeightRequest,
            BackgroundColor   = Color.Transparent,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions   = LayoutOptions.CenterAndExpand,
            ColumnDefinitions =
            {
                new ColumnDefinition {Width = 90},
                new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                new ColumnDefinition {Width = GridLength.Auto}
            },
            RowDefinitions =
            {
                new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
            }
        };

        // On iOS the message text is pushed down by 2 units.
        if (Device.RuntimePlatform == "iOS") _message.Margin = new Thickness(0, 2, 0, 0);
        // The label is placed in the badge frame once; later updates only change its text and
        // colours.
        _status.Content = _statusLabel;

        Grid nameDate = new Grid{ColumnSpacing = 10, RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition {Height = GridLength.Star}
            },
            ColumnDefinitions =
            {
                new(){Width = GridLength.Auto},
                new(){Width = GridLength.Auto}
            }
        };
        nameDate.Children.Add(_name, 0,0);
        nameDate.Children.Add(_date, 1,0);

        // Message line columns: reply icon, message text, answer badge. All three are auto width,
        // so hidden controls take no space.
        Grid message = new()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand, ColumnSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition {Height = GridLength.Star}
            },
            ColumnDefinitions =
            {
                new ColumnDefinition {Width = GridLength.Auto},
                new ColumnDefinition{Width = GridLength.Auto},
                new ColumnDefinition {Width = GridLength.Auto}
            }
        };
        message.Children.Add(_iconReply, 0,0);
        message.Children.Add(_message, 1, 0);
        message.Children.Add(_answer, 2,  0);

        var content = new StackLayout {Spacing = 5,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Children =
            {
                nameDate,
                message
            }};

        // A single-cell grid that stacks the photo, status badge and presence dot. They are added
        // in that order, so the badge and dot draw over the photo.
        Grid grid = new Grid{RowDefinitions =
            {
                new ()
                {
                    Height = GridLength.Star
                }
            },
            ColumnDefinitions =
            {
                new ColumnDefinition {Width = GridLength.Star}
            }
        };
        grid.Children.Add( _photo );

        Grid.SetRow(_status, 0);
        Grid.SetColumn(_status, 0);

        Grid.SetRow(_online, 0);
        Grid.SetColumn(_online, 0);

        grid.Children.Add( _status );
        grid.Children.Add( _online );

        layout.Children.Add(
            new StackLayout {Margin = new Thickness(0, 5), VerticalOptions = LayoutOptions.CenterAndExpand, Children = {grid}}, 0, 0);
        layout.Children.Add(new StackLayout {Margin = new Thickness(0, 5), Children = {content}}, 1, 0);
        layout.Children.Add(new StackLayout {Margin = new Thickness(5, 5), Children = {Append()}}, 2, 0);

        // A long press anywhere on the row grid is forwarded to the stored callback.
        layout.LongPressing += (sender, args) => _OnItemLongPressed();
        return layout;
    }

    /// <summary>
    /// Shows the badge only for admins, with admin colours and a star.
    /// </summary>
    private void _UpdateStatus(MemberListItem item)
    {
        _status.IsVisible         = item.IsAdmin;
        // The Android offset is reset on every call, so a recycled row never keeps it from an
        // earlier item.
        _statusLabel.Margin = 0;

        if (!item.IsAdmin)
        {
            return;
        }

        _status.BackgroundColor = StyleKit.AdminBackgroundColor;
        _statusLabel.TextColor  = StyleKit.AdminTextColor;
        _statusLabel.Text       = "★";

        // On Android the star is lifted by 2 units.
        if (Device.RuntimePlatform == "Android")
        {
            _statusLabel.Margin = new Thickness(0, -2, 0, 0);
        }
    }

    /// <summary>
    /// Selection takes priority over unread state. Read rows use content colours, and unread rows
    /// use the secondary or light grey palette depending on dark mode.
    /// </summary>
    private void _UpdateColors(bool isNew, bool isSelected)
    {
        bool isDarkMode = PropertyStorage.IsDarkModeEnabled;

        if (isSelected)
        {
            BackgroundColor = ColorPalette.Orange.Background;
            _date.TextColor = _message.TextColor = _name.TextColor = ColorPalette.Orange.Text;
        }
        else if (!isNew)
        {
            BackgroundColor = StyleKit.ContentBackgroundColor;

            _name.TextColor    = isDarkMode ? StyleKit.ContentTextColor : StyleKit.SecondaryTextColor;
            _date.TextColor    = ColorPalette.Grey.Background;
            _message.TextColor = StyleKit.ContentTextColor;
        }
        else
        {
            BackgroundColor = PropertyStorage.IsDarkModeEnabled
                ? StyleKit.SecondaryBackgroundColor
                : ColorPalette.Grey300.Background;

            _name.TextColor    = PropertyStorage.IsDarkModeEnabled ? StyleKit.SecondaryTextColor : ColorPalette.Grey300.Text;
            _date.TextColor    = PropertyStorage.IsDarkModeEnabled ? StyleKit.SecondaryTextColor : ColorPalette.Grey300.Text;
            _message.TextColor = StyleKit.SecondaryTextColor;
        }
    }

    /// <summary>
    /// Passes the item stored by OnBindingContextChanged; the Update overloads for raw text,
    /// members and club messages do not change it.
    /// </summary>
    private void _OnItemLongPressed()
    {
        _itemLongPressedCallback?.Invoke(_item!);
    }
}
}
