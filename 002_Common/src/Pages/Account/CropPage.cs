/*
 * Uploads a photo's encoded bytes, asks the server for crop suggestions, and then lets the user
 * pick a suggested crop or crop the image by hand. The constructor builds a scroll view around a
 * stack layout and queues _AppendUploadContent on the main thread. That method shows a loading
 * block, uploads, and hands over to _AppendCropSuggestions, which shows a second loading block,
 * fetches suggestions and branches to suggestion pictures, manual cropping or guidance text. Later
 * stages replace the page Content outright. One static animation view is moved between whichever
 * layout is shown, and the three callbacks report a cropped JPEG, a picked suggestion key or a
 * cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Models.Views;
using Common.Models.Views.Crop;
using Common.Models.Views.Crop.Enums;
using Lottie.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Common.Pages.Account
{
    /// <summary>
    /// Page offering to crop photo
    /// </summary>
    public class CropPage : BaseContentPage
    {
        /// <summary>
        /// Original encoded image. It is uploaded as is and decoded again in _CropContent for
        /// manual cropping.
        /// </summary>
        private readonly byte[] _bytes;
        /// <summary>
        /// Target pixel size of the cropped JPEG. Its width-to-height ratio also constrains the
        /// cropper frame.
        /// </summary>
        private readonly Size _size;
        /// <summary>
        /// Passed unchanged to AccountModel.UploadProfile.
        /// </summary>
        private readonly int _position;
        private readonly bool _saveToUserGallery;
        /// <summary>
        /// Receives the JPEG bytes of a manual crop, resized to _size.
        /// </summary>
        private readonly Action<byte[]> _callback;
        /// <summary>
        /// Receives the dictionary key of the suggestion the user tapped.
        /// </summary>
        private readonly Action<string> _pickedCallback;
        /// <summary>
        /// Invoked by both the back button and the delete button on the crop screen; null is
        /// tolerated there.
        /// </summary>
        private readonly Action _cancelCallback;
        /// <summary>
        /// One AnimationView is shared by every CropPage and by both _Media and _Layout. Each use
        /// takes this same instance out of its previous parent before adding it to a new one.
        /// </summary>
        private static readonly AnimationView Animation;
        /// <summary>
        /// Used as the stack padding, as the height of a spacer, and in the suggestion photo height
        /// formula in _Photos.
        /// </summary>
        private const double LayoutPadding = 20;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bytes">Bytes to upload and crop</param>
        /// <param name="size">Size to crop</param>
        /// <param name="position">Photo gallery position</param>
        /// <param name="saveToUserGallery">Save to user photo gallery</param>
        /// <param name="callback">Callback when done (weather the user cropped image himself)</param>
        /// <param name="pickedCallback">Callback when photo picked</param>
        /// <param name="cancelCallback">Callback when user canceled crop process</param>
        public CropPage(byte[] bytes, Size size, int position, bool saveToUserGallery, Action<byte[]> callback,
            Action<string> pickedCallback, Action cancelCallback)
        {
            _bytes = bytes;
            _size = size;
            _position = position;
            _saveToUserGallery = saveToUserGallery;
            _callback = callback;
            _pickedCallback = pickedCallback;
            _cancelCallback = cancelCallback;

            // The upload and suggestion stages write into this stack. Clearing it between stages
            // leaves the surrounding scroll view in place.
            var layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = LayoutPadding
            };

            // Only the upload and suggestion stages live inside this scroll view. Manual cropping
            // and the post-tap loading view replace Content entirely.
            Content = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = layout
            };

            // Start the process
            ExtendedMainThread.BeginInvokeOnMainThread(async () => { await _AppendUploadContent(layout); });
        }

        /// <summary>
        /// Appending the main content to the layout after uploading photo
        /// </summary>
        /// <param name="layout">Layout</param>
        private async Task _AppendUploadContent(StackLayout layout)
        {
            // The layout is empty when this first stage runs. The check keeps the method harmless
            // if it is called again.
            if (layout.Children.Any()) layout.Children.Clear();
            // _Media moves the shared animation into this block, so the spinner shows while the
            // upload is awaited.
            layout.Children.Add(_Media(Translation.T("Nuotrauka įkeliama"),
                Translation.T("Luktelk kelias akimirkas, kol įkelsime tavo nuotrauką.")));

            // Upload
            using var ms = new MemoryStream(_bytes);
            // The suggestion request only starts after this upload completes, because the two
            // awaits run in sequence.
            await AccountModel.UploadProfile(ms, _position, _saveToUserGallery);

            // Append suggestions
            await _AppendCropSuggestions(layout);
        }

        /// <summary>
        /// Appending the suggestions/crop content to the layout after uploading photo
        /// </summary>
        /// <param name="layout">Layout</param>
        private async Task _AppendCropSuggestions(StackLayout layout)
        {
            // Clear content
            if (layout.Children.Any()) layout.Children.Clear();
            // A fresh _Media block takes the animation out of the block that the previous Clear
            // removed, because a view can only have one parent.
            layout.Children.Add(_Media(Translation.T("Nuotrauka apdorojama"),
                Translation.T("Luktelk kelias akimirkas, kol pasiūlysime profilio nuotraukos variantus.")));

            // Get suggestions 
            var list = await AccountModel.CropPhotoSuggestions();

            // Clear content
            if (layout.Children.Any()) layout.Children.Clear();
            // A null response, null Data and an empty Data list all fall through to the guidance
            // branch below.
            if (list?.Data != null && list.Data.Any())
            {
                // If more than 1 suggestion set, let the user crop manually
                if (list.Data.Count > 1)
                {
                    // Crop content
                    _CropContent();
                    // Returning here skips the back button at the end. _CropContent has already
                    // replaced the whole page Content, so the stack is no longer shown.
                    return;
                }
                else
                {
                    // Reached with exactly one entry in Data. Each entry is a dictionary of key to
                    // base64 image and becomes one two-column grid of photos.
                    layout.Children.Add(_Text(Translation.T("Pasirink vieną iš variantų") + ":", true, 19));
                    // A fixed-height empty stack used as a vertical spacer, as are the ones below.
                    layout.Children.Add(new StackLayout {HeightRequest = 5});
                    foreach (var sub in list.Data) layout.Children.Add(_Photos(sub));

                    layout.Children.Add(new StackLayout {HeightRequest = 10});
                    // Lets the user skip the offered pictures and open the manual cropper with the
                    // original bytes.
                    layout.Children.Add(AppButton.Primary(Translation.T("Noriu iškirpti pats"),
                        (sender, args) => { _CropContent(); }));
                }
            }
            else
            {
                // Suggest to use another photo
                layout.Children.Add(_TitleText(Translation.T("Įkelk nuotrauką su veidu"), true));
                // Spacer between the heading and the checklist items below.
                layout.Children.Add(new StackLayout {HeightRequest = 10});
                layout.Children.Add(
                    _TextWithCheck(Translation.T("Nuotraukoje turėtų aiškiai matytis tavo veidas."), 15));
                layout.Children.Add(
                    _TextWithCheck(Translation.T("Nenaudok nuotraukų, kuriose yra daugiau asmenų."), 15));
                // Each guidance line is a check icon plus text at font size 15, built by
                // _TextWithCheck.
                layout.Children.Add(_TextWithCheck(Translation.T("Rinkis geros kokybės nuotraukas."), 15));
                layout.Children.Add(
                    _TextWithCheck(Translation.T("Nuotraukas, kuriose nesimato tavęs, gali kelti į fotogaleriją."),
                        15));
                // Spacer before the back button, reusing the page padding as its height.
                layout.Children.Add(new StackLayout {HeightRequest = LayoutPadding});
                // Runs after the guidance is on screen, so the user sees the advice while the
                // server-side photo is being discarded.
                await AccountModel.DiscardUncroppedPhoto();
            }

            // Default button to return
            layout.Children.Add(AppButton.Default(Translation.T("Atgal"), (sender, args) => { _cancelCallback?.Invoke(); }));
        }

        /// <summary>
        /// Append content to crop
        /// </summary>
        private void _CropContent()
        {
            // The ratio for our photo to match given size
            var ratio = (float)(_size.Width / _size.Height);

            // Create a cropper
            var size = new Size(500, 750);
            // The cropper works on the original _bytes, not on any server result. It gets a
            // 500x750 view size and ratio = width/height of _size; for example, a 400x600 target
            // gives a ratio of about 0.667.
            var cropper = new PhotoCropperCanvasView(SKBitmap.FromImage(SKImage.FromEncodedData(_bytes)), size, ratio);

            // Save button
            var saveButton = AppButton.Danger(Translation.T("Kirpti"), (sender, ex) =>
            {
                // Write content
                var canvas = new SKCanvasView();
                // One flag per press of the save button, captured by the paint handler, so each
                // press delivers at most once.
                var delivered = false;
                canvas.PaintSurface += (o, args) =>
                {
                    // Casting to int truncates fractional sizes. The resize runs on every paint,
                    // including after delivery, so the on-screen preview keeps redrawing.
                    var resize = cropper.CroppedBitmap.Resize(new SKSizeI((int) _size.Width, (int) _size.Height),
                        SKFilterQuality.Medium);
                    var info = args.Info;
                    var surface = args.Surface;
                    var canvasSub = surface.Canvas;

                    canvasSub.Clear();
                    // Uniform stretch keeps the aspect ratio and centers the image inside the
                    // canvas area.
                    canvasSub.DrawBitmap(resize, info.Rect, BitmapStretchType.Uniform, BitmapAlignmentType.Center,
                        BitmapAlignmentType.Center);

                    // JPEG at quality 100. This handler runs every time the canvas paints, but
                    // _callback gets the encoded bytes only on the first paint.
                    if (delivered) return;
                    delivered = true;
                    // The bytes passed on are the resized bitmap encoded at full JPEG quality, not
                    // the pixels drawn on the canvas.
                    var data = resize.Encode(SKEncodedImageFormat.Jpeg, 100);

                    // Return the byte to callback
                    _callback.Invoke(data.ToArray());
                };

                // Loading layout
                Content = _Layout(canvas);
            });

            // Three equal columns: delete in column 0, rotate in column 1 when allowed, save in
            // column 2. Without rotate, column 1 stays empty, so save keeps its right-hand place.
            var mainGrid = new Grid
            {
                Margin = 10,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = GridLength.Auto},
                }
            };

            // Delete does the same as the back button: it only invokes _cancelCallback.
            mainGrid.Children.Add(AppButton.Default(Translation.T("Trinti"), (sender, args) => { _cancelCallback?.Invoke(); }), 0,
                0);

            // With the 500x750 size, the four checks together require both bitmap sides to be at
            // least 750, so the image fits either orientation. For example, 1000x800 shows the
            // rotate button and 1000x700 does not. Rotation swaps the sides, so this still holds
            // after any number of turns.
            if (cropper.Bitmap.Height >= size.Height && cropper.Bitmap.Width >= size.Width &&
                cropper.Bitmap.Height >= size.Width && cropper.Bitmap.Width >= size.Height)
                mainGrid.Children.Add(AppButton.Primary(Translation.T("Pasukti"), (sender, ex) =>
                {
                    // The new bitmap swaps the dimensions: width becomes the old height and height
                    // becomes the old width.
                    var bitmap = new SKBitmap(cropper.Bitmap.Height, cropper.Bitmap.Width);
                    using (var canvas = new SKCanvas(bitmap))
                    {
                        canvas.Clear();
                        // Translating by the old height and then rotating 90 degrees maps each
                        // point (x, y) to (H - y, x). The old top-left lands at the new top-right,
                        // which makes a clockwise quarter turn inside the new bounds.
                        canvas.Translate(cropper.Bitmap.Height, 0);
                        canvas.RotateDegrees(90);
                        canvas.DrawBitmap(cropper.Bitmap, new SKPoint());
                    }

                    // The cropper is pointed at the rotated bitmap and repainted with it. Each
                    // press rotates the current bitmap a further quarter turn.
                    cropper.Bitmap = bitmap;
                    cropper.InvalidateSurface(bitmap);
                }), 1, 0);

            mainGrid.Children.Add(saveButton, 2, 0);

            // Row 0 takes the remaining height and row 1 sizes to the button grid.
            var mainGrid2 = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = new GridLength(.8, GridUnitType.Star)},
                    new RowDefinition {Height = new GridLength(0.2, GridUnitType.Auto)},
                }
            };

            var cropContainer = _Container(cropper);
            mainGrid2.Children.Add(cropContainer, 0, 0);
            mainGrid2.Children.Add(mainGrid, 0, 1);
            // Spanning both rows lets the cropper fill the whole page. The button grid, added
            // after it, sits over the cropper's bottom edge.
            Grid.SetRowSpan(cropContainer, 2);

            // Render the UI content
            Content = mainGrid2;
        }

        /// <summary>
        /// Container for the landscape
        /// </summary>
        /// <param name="view">Photo cropper view</param>
        /// <returns></returns>
        private static Grid _Container(PhotoCropperCanvasView view)
        {
            // A single star cell, so the cropper view stretches to whatever area the parent gives
            // it.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
                }
            };
            
            // Cell (0, 0) is the only cell in this grid.
            grid.Children.Add(view, 0, 0);
            return grid;
        }

        /// <summary>
        /// Layout to render content
        /// </summary>
        /// <param name="view">View</param>
        /// <returns>Layout</returns>
        private static AbsoluteLayout _Layout(View view)
        {
            // Dimming the content lets the animation on top of it read as a busy indicator.
            view.Opacity = .3;

            // animation
            AbsoluteLayout.SetLayoutBounds(Animation, new Rectangle(1, 1, 1, 1));
            // With all flags proportional, the bounds of 1,1,1,1 make the view take the full width
            // and height of the absolute layout. The content view below gets the same bounds, so
            // both fill it and overlap.
            AbsoluteLayout.SetLayoutFlags(Animation, AbsoluteLayoutFlags.All);

            // Canvas
            AbsoluteLayout.SetLayoutBounds(view, new Rectangle(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.All);

            // Absolute
            (Animation.Parent as Layout<View>)?.Children.Remove(Animation);
            // The animation is added after the view, so it draws on top of the dimmed content. It
            // was detached from any earlier parent just before this.
            var absolute = new AbsoluteLayout
            {
                BackgroundColor = PropertyStorage.IsDarkModeEnabled ? Color.Black : Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {view, Animation}
            };

            return absolute;
        }

        /// <summary>
        /// Show photos to the user
        /// </summary>
        /// <param name="list">Photo lists</param>
        /// <returns>Layout</returns>
        private Grid _Photos(Dictionary<string, string> list)
        {
            // Two equal columns with 10 spacing. Photos fill them left to right, then top to
            // bottom.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                RowDefinitions = new RowDefinitionCollection() {new RowDefinition() {Height = GridLength.Auto}},
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)},
                },
                ColumnSpacing = 10,
                RowSpacing = 10
            };

            var row = 0;
            // Entries with empty values are skipped and row counts only the photos actually added,
            // so the grid has no gaps.
            foreach (var sub in list.Where(sub => !string.IsNullOrEmpty(sub.Value)))
            {
                // Height keeps a 500:750 aspect for each of two columns. For a screen width of
                // 360: (360 - 40 - 10) / 2 = 155, and 155 * 750 / 500 = 232.5. The base64 value is
                // decoded each time the stream factory is called.
                var photo = new AppImage()
                {
                    HeightRequest = (App.ScreenSize.Width - LayoutPadding * 2 - 10) / 2 * 750 / 500, // 750 is picture height, and 500 is picture width
                    Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(sub.Value)))
                };

                var command = new TapGestureRecognizer()
                {
                    Command = SingleRunCommand.Create(() =>
                    {
                        // The key goes out first. The tapped photo is then shown full width and
                        // dimmed under the animation, replacing the whole page Content.
                        _pickedCallback.Invoke(sub.Key);
                        photo.HorizontalOptions = LayoutOptions.FillAndExpand;
                        photo.VerticalOptions = LayoutOptions.CenterAndExpand;
                        Content = _Layout(photo);
                    })
                };

                photo.GestureRecognizers.Add(command);
                // The counter gives the column as row % 2 and the grid row as row / 2, so 0 →
                // (0,0), 1 → (1,0) and 2 → (0,1).
                grid.Children.Add(photo, row % 2, row / 2);
                ++row;
            }

            return grid;
        }

        /// <summary>
        /// Media block to show advising
        /// </summary>
        /// <param name="title">Title</param>
        /// <param name="text">Text</param>
        /// <returns>Layout</returns>
        private static StackLayout _Media(string title, string text)
        {
            // Builds the loading block: animation on top, bold title, then the regular explanation
            // text.
            var layout = new StackLayout();

            (Animation.Parent as Layout<View>)?.Children.Remove(Animation);
            // The animation was just detached above. Without that, adding a view that still has a
            // parent would fail or leave it attached in two places.
            layout.Children.Add(Animation);
            layout.Children.Add(_TitleText(title));
            layout.Children.Add(_Text(text));

            return layout;
        }

        /// <summary>
        /// Create title text
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="center">Center text</param>
        /// <returns>Label</returns>
        private static Label _TitleText(string text, bool center = true)
        {
            // Bold, H3 style label that fills the width. The center flag only affects text
            // alignment.
            return new Label()
            {
                Text = text,
                HorizontalTextAlignment = center ? TextAlignment.Center : TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                Style = StyleKit.ContentLabelStyleH3()
            };
        }

        /// <summary>
        /// Create regular text
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="center">Center text</param>
        /// <param name="fontSize">Font Size</param>
        /// <returns>Label</returns>
        private static Label _Text(string text, bool center = true, double fontSize = 15)
        {
            // Regular content label. An explicit fontSize is set alongside the style, and the size
            // defaults to 15.
            return new Label()
            {
                Text = text,
                FontSize = fontSize,
                HorizontalTextAlignment = center ? TextAlignment.Center : TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = StyleKit.ContentLabelStyle()
            };
        }

        /// <summary>
        /// Create regular text with check mark
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="fontSize">FontSize</param>
        /// <returns>Grid</returns>
        private static Grid _TextWithCheck(string text, double fontSize = 15)
        {
            // An auto-width column for the icon and a star column for the text, so long lines wrap
            // next to the check mark.
            var grid = new Grid()
            {
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() {Width = GridLength.Auto},
                    new ColumnDefinition() {Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition() {Height = GridLength.Auto}
                }
            };

            // The icon variant is chosen once from the dark-mode setting at creation time; it is
            // not updated afterwards.
            grid.Children.Add(new AppImage()
            {
                Source = PropertyStorage.IsDarkModeEnabled ? "ico_check_white.png" : "ico_check.png",
                WidthRequest = 15,
                HeightRequest = 15
            }, 0, 0);
            // The text label in the second column takes the given font size with the H5 content
            // style.
            grid.Children.Add(
                new Label()
                {
                    Text = text,
                    FontSize = fontSize,
                    Style = StyleKit.ContentLabelStyleH5()
                }, 1, 0);

            return grid;
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static CropPage()
        {
            // create the animation
            Animation = new AnimationView
            {
                WidthRequest = 250,
                HeightRequest = 250,
                RepeatCount = -1,
                AutoPlay = true,
                Animation = "lottie_photo_animation.json",
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
        }
    }
}
