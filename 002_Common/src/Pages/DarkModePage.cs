/*
 * A settings page that lets the user pick a light or dark appearance. The constructor reports the
 * page view, sets the title and wraps the static layout in a notification view, with a debug log
 * wrapper when debug logging is on. The layout has two columns, each with a label, a preview image
 * and a button. Pressing a button stores the chosen mode through DarkModeModel and shows the main
 * page again starting from MenuPage.
 */
namespace Common.Pages
{
	using System;
	using Common.Helpers;
	using Common.Models;
	using Common.Models.Locale;
	using Common.Models.Service;
	using Common.Models.Views;
	using Xamarin.Forms;

	internal class DarkModePage : BaseContentPage
	{
		public DarkModePage()
		{
			// TitleReports is assigned inline, so the same string is both stored on the page and
			// sent to Reports.Page.
			Reports.Page(this.GetType(), this.TitleReports = "Nustatymai - įjungti tamsų režimą");
			this.Title = Translation.T("Pakeisti režimą");

			NotifyLayoutView notify = new NotifyLayoutView(this, _Layout(), null, null, ContentCallbackType.Default, NotifyLayoutPosition.Bottom);
			this.Content = Settings.IsDebugLogEnabled
				? (View)new DebugLogLayoutView(notify, this.GetType())
				: notify;
		}

		private static ScrollView _Layout()
		{
			Grid grid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				RowDefinitions =
				{
					new RowDefinition
					{
						Height = GridLength.Auto,
					},
				},
				ColumnDefinitions =
				{
					new ColumnDefinition
					{
						// Two equal star widths split the grid in half: light goes in column 0 and
						// dark in column 1.
						Width = new GridLength(0.5, GridUnitType.Star),
					},
					new ColumnDefinition
					{
						Width = new GridLength(0.5, GridUnitType.Star),
					},
				},
			};

			// Button labels and colors follow the mode stored when the layout is built. The active
			// mode's button uses its label with secondary colors, and the other button uses
			// primary colors.
			StackLayout light = new StackLayout
			{
				Spacing = 10,
				Children =
				{
					new Label
					{
						Text = Translation.T("Šviesus režimas"),
						Style = StyleKit.ContentLabelStyle(),
					},
					new AppImage
					{
						Aspect = Aspect.AspectFit,
						Source = "bg_1.png",
					},
					AppButton.Button(Translation.T(PropertyStorage.IsDarkModeEnabled ? "Įjungti" : "Įjungta"), async (sender, args) =>
					{
						DarkModeModel.Set(false);
						// After saving, the app shows its main page from MenuPage, leaving this
						// settings page.
						await App.Instance.DisplayMainPage(typeof(MenuPage));
					}, PropertyStorage.IsDarkModeEnabled ? StyleKit.PrimaryBackgroundColor : StyleKit.SecondaryBackgroundColor, PropertyStorage.IsDarkModeEnabled ? StyleKit.PrimaryTextColor : StyleKit.SecondaryTextColor),
				},
			};

			StackLayout dark = new StackLayout
			{
				Spacing = 10,
				Children =
				{
					new Label
					{
						Text = Translation.T("Tamsus režimas"),
						Style = StyleKit.ContentLabelStyle(),
					},
					new AppImage {
						Aspect = Aspect.AspectFit,
						Source = "bg_5.png",
					},
					AppButton.Button(Translation.T(PropertyStorage.IsDarkModeEnabled ? "Įjungta" : "Įjungti"), async (sender, args) =>
					{
						DarkModeModel.Set(true);
						await App.Instance.DisplayMainPage(typeof(MenuPage));
					}, !PropertyStorage.IsDarkModeEnabled ? StyleKit.PrimaryBackgroundColor : StyleKit.SecondaryBackgroundColor, !PropertyStorage.IsDarkModeEnabled ? StyleKit.PrimaryTextColor : StyleKit.SecondaryTextColor),
				},
			};

			grid.Children.Add(light, 0, 0);
			grid.Children.Add(dark, 1, 0);

			return new ScrollView
			{
				Content = new StackLayout
				{
					Margin = 20,
					Spacing = 10,
					Children =
					{
						new Label
						{
							Text = Translation.T("Pasirink šviesų arba tamsų programėlės režimą, jis pasikeis paspaudus mygtuką \"Įjungti\"."),
							Style = StyleKit.ContentLabelStyle(),
						},
						grid,
					},
				},
			};
		}

		/// <summary>
		/// The route path under which this page is requested.
		/// </summary>
		public const string RouterRequestPath = "darkmode";
	}
}
