/*
 * Shows a welcome screen after registration with the back button hidden, inviting the member to
 * upload a profile photo. Both the upload button and the underlined "not now" text button lead to
 * the messages MainPage; the upload path navigates only once the upload reports success. The
 * navigation after upload is posted through ExtendedMainThread so the page change runs on the main
 * thread.
 */
using System;
using Common.Extensions;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Views;
using Xamarin.Forms;

namespace Common.Pages.Account
{
	public class AddPhotoPage : BaseContentPage
	{
		public AddPhotoPage()
		{
			Content = new Label
			{
				Text = "Hello"
			};

			Title = Translation.T("Sveikiname užsiregistravus");
			NavigationPage.SetHasBackButton(this, false);

			var layout = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Padding = new Thickness(30, 0),
			};

			layout.Children.Add(new AppImage
			{
				Source = ImageSource.FromFile("add_photo.png")
			});

			layout.Children.Add(new Label
			{
				Text = Translation.T("Įkelk nuotrauką ir sulauk daugiau dėmesio iš karto!"),
				HorizontalTextAlignment = TextAlignment.Center,
				Style = StyleKit.ContentLabelStyleH1(),
				Margin = new Thickness(0, 50, 0, 50),
			});

			layout.Children.Add(AppButton.Button(Translation.T("Įkelti nuotrauką"), new EventHandler(async (sender, args) =>
			{
				await UploadProfilePicture(uploaded: () =>
				{
					// Navigation is posted to the main thread from inside the uploaded callback,
					// so it happens only after the upload finishes.
					ExtendedMainThread.BeginInvokeOnMainThread(new Action(async () =>
					{
						await Navigation.OpenPage(typeof(Common.Pages.Messages.MainPage));
					}));
				});
			}), ColorPalette.Red.Background, ColorPalette.Red.Text, 19, FontAttributes.None));

			layout.Children.Add(new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness(0, 20, 0, 0),

				Children =
				{
					AppButton.Text(title: Translation.T("Ne dabar"), handler: new EventHandler(async (sender, args) =>
					{
						// Skipping opens the same messages page without uploading anything.
						await Navigation.OpenPage(typeof(Common.Pages.Messages.MainPage));
					}), color: ColorPalette.Grey.Background, decoration: TextDecorations.Underline, fontSize: 19),
				},
			});

			Content = layout;
		}
	}
}
