/*
 * A page that lists debug log entries, where tapping an entry copies its text to the clipboard,
 * plus buttons to clear the log and close the page. Entries are read once when the page is built.
 * Lines logged later do not appear until a new page is created.
 */
namespace Common.Pages
{
	using System.Linq;
	using Common.Models;
	using Common.Models.Views;
	using Xamarin.Essentials;
	using Xamarin.Forms;

	internal class DebugLogPage : ContentPage
	{
		public DebugLogPage()
		{
			this.Title = "Debug log";
			this._Content();
		}

		private void _Content()
		{
			StackLayout layout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 5,
			};

			var log = DebugLog.Instance.Read(false);
			// Reversed in place, so rows show in the opposite order to the one Read returns.
			log.Reverse();

			foreach (var s in log)
			{
				layout.Children.Add(new StackLayout
				{
					Padding = new Thickness(10, 5),
					BackgroundColor = StyleKit.SecondaryBackgroundColor,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Children =
					{
						new Label
						{
							Text = s,
						}
					},
					GestureRecognizers =
					{
						new TapGestureRecognizer
						{
							// A C# foreach captures a fresh s on each iteration, so each row
							// copies its own entry.
							Command = SingleRunCommand.Create(async () =>
							{
								await Clipboard.SetTextAsync(s);
							})
						}
					}
				});
			}

			Button clear = AppButton.Primary("Clear log", (sender, args) =>
			{
				// The stored log is cleared first and then the rows are removed. This happens on
				// the main thread because the layout's children change.
				ExtendedMainThread.BeginInvokeOnMainThread(() =>
				{
					DebugLog.Instance.Clear();

					if (layout.Children.Any())
					{
						layout.Children.Clear();
					}
				});
			}, 0);

			Button close = AppButton.Danger("Close", async (sender, args) =>
			{
				// Close only pops when a modal is on the stack. If this page was pushed
				// non-modally, the button does nothing.
				if (this.Navigation.ModalStack.Count > 0)
				{
					await this.Navigation.PopModalAsync();
				}
			}, 0);

			this.BackgroundColor = StyleKit.ContentBackgroundColor;
			this.Content = new StackLayout
			{
				Padding = 10,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new ScrollView
					{
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.FillAndExpand,
						Content = layout,
					},
					clear,
					close,
				},
			};
		}
	}
}
