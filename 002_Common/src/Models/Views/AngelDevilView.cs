/*
 * Renders a three-column voting strip with an angel button on the left, a centred label in the
 * middle and a devil button on the right, from a member's vote counts. The constructor copies the
 * member's fields into an AngelDevilItem and hands it to _Content, which builds the widgets.
 * _Content is also called again after a vote, with the server's reply. The two value helpers turn
 * the raw counts into percentages. _Button builds each tappable column and routes taps back to the
 * vote handlers.
 */
using System;
using System.Linq;
using Common.DataModels;
using Common.Helpers;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Models.Views
{
	internal class AngelDevilView : Grid
	{
		/// <summary>
		/// Evaluated once, when the type is first used, so a later dark-mode change does not affect
		/// views created afterwards.
		/// </summary>
		private static readonly ColorPaletteColor Palette = PropertyStorage.IsDarkModeEnabled ? ColorPalette.Grey500 : ColorPalette.Grey200;

		public AngelDevilView(MemberItem item, bool my)
		{
			Reports.Assert(item != null, typeof(AngelDevilView), nameof(AngelDevilView), "item == null");

			if (item == null)
				return;

			VerticalOptions = LayoutOptions.StartAndExpand;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(1, GridUnitType.Star)
			});
			Padding = 3;
			Margin = 0;
			HorizontalOptions = LayoutOptions.FillAndExpand;
			BackgroundColor = Palette.Background;

			// Copying into a fresh AngelDevilItem gives _Content the same input type that the vote
			// endpoints return, so one method can render both the first state and the post-vote
			// state.
			_Content(new AngelDevilItem
			{
				Id = item.Id,
				Angel = item.Angel,
				Devil = item.Devil,
				AngelVoted = item.AngelVoted,
				DevilVoted = item.DevilVoted,
				HideVotes = item.HideVotes,
				EnabledVotes = item.EnabledVotes
			}, my);
		}

		private void _Content(AngelDevilItem item, bool my = false)
		{
			Reports.Assert(item != null, typeof(AngelDevilView), nameof(_Content), "item == null");

			if (item == null)
				return;

			double angelValue = _VoteAngelValue(item);
			double devilValue = _VoteDevilValue(item);
			string votes = item.HideVotes ? Translation.T("Balsavimai slepiami") : string.Format("{0}: {1}", Translation.T("Balsavo"), item.Devil + item.Angel);
			// When voting is open, both icons are active; when closed, only the side the user
			// voted for keeps its active icon.
			string iconAngel = item.EnabledVotes ? "angel_devil_plus.png" :
				(item.AngelVoted ? "angel_devil_plus.png" : "angel_devil_plus_disabled.png");
			string iconDevil = item.EnabledVotes ? "angel_devil_minus.png" :
				(item.DevilVoted ? "angel_devil_minus.png" : "angel_devil_minus_disabled.png");
			// Percentages are shown once voting is closed and not hidden, or always on the user's
			// own profile.
			bool results = (!item.EnabledVotes && !item.HideVotes) || my;

			StackLayout angelButton = _Button(Translation.T("Angeliukas"), iconAngel, angelValue, results, (sender, args) =>
			{
				// Votes on the user's own item, or while voting is closed, are ignored.
				if (!item.EnabledVotes || my)
					return;

				if (!Connectivity.IsConnected)
					return;

				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					// The sender is the tapped column (see _Button), so its contents are swapped
					// for a preloader while the request runs.
					if (sender is StackLayout layout)
					{
						// clear view
						if (layout.Children.Any())
							layout.Children.Clear();
						// re-add
						layout.Children.Add(new PreloaderLayoutView());
					}

					GenericContainer<AngelDevilItem> data = await MemberModel.VoteAngel(item.Id);

					if (data == null)
						return;

					Reports.Click(GetType(), "Angeliukas");

					// Dropping the cached member profile makes the next profile load fetch the
					// changed vote counts.
					if (Settings.IsDbCacheEnabled)
						await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, item.Id);

					// Rebuilds the whole grid from the reply; `my` is not passed here, so it takes
					// its default of false.
					_Content(data.Data);
				});
			});

			StackLayout devilButton = _Button(Translation.T("Velniukas"), iconDevil, devilValue, results, (sender, args) =>
			{
				if (!item.EnabledVotes || my)
					return;

				if (!Connectivity.IsConnected)
					return;

				ExtendedMainThread.BeginInvokeOnMainThread(async () =>
				{
					if (sender is StackLayout layout)
					{
						// clear view
						if (layout.Children.Any())
							layout.Children.Clear();
						// re-add
						layout.Children.Add(new PreloaderLayoutView());
					}

					GenericContainer<AngelDevilItem> data = await MemberModel.VoteDevil(item.Id);

					if (data == null)
						return;

					Reports.Click(GetType(), "Velniukas");

					if (Settings.IsDbCacheEnabled)
						await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.MemberProfile, item.Id);

					_Content(data.Data);
				});
			});

			var label = new StackLayout();
			label.VerticalOptions = LayoutOptions.CenterAndExpand;
			label.Children.Add(new Label
			{
				Style = StyleKit.ContentLabelStyleH2(),
				TextColor = ColorPalette.Red.Background,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = Translation.T("AR")
			});
			label.Children.Add(new Label
			{
				Style = StyleKit.ContentLabelStyleH6(),
				TextColor = Palette.Text,
				HorizontalTextAlignment = TextAlignment.Center,
				Text = votes
			});

			// Clearing first lets a re-render replace the old buttons instead of stacking new ones
			// on top.
			if (Children.Any())
				Children.Clear();

			Children.Add(angelButton, 0, 0);
			Children.Add(label, 1, 0);
			Children.Add(devilButton, 2, 0);
		}

		private static double _VoteAngelValue(AngelDevilItem item)
		{
			Reports.Assert(item != null, typeof(AngelDevilView), nameof(_VoteAngelValue), "item == null");

			if (item == null)
				return 0;

			// The minority side is rounded and the majority side is 100 minus it, so the two
			// values always add up to 100. Example: Angel 1, Devil 2 gives angel round(33.3) = 33
			// and devil 100 - 33 = 67.
			if (item.Angel < item.Devil)
				return Math.Round(item.Angel / (double)(item.Angel + item.Devil) * 100);

			if (item.Angel > item.Devil)
				return 100 - Math.Round(item.Devil / (double)(item.Angel + item.Devil) * 100);

			// Equal counts, including zero votes on both sides, give 50 without dividing, which
			// avoids division by zero.
			return 50;
		}

		private static double _VoteDevilValue(AngelDevilItem item)
		{
			Reports.Assert(item != null, typeof(AngelDevilView), nameof(_VoteDevilValue), "item == null");

			if (item == null)
				return 0;

			// Mirror of _VoteAngelValue, with the roles swapped so the two results stay
			// complementary.
			if (item.Angel < item.Devil)
				return 100 - Math.Round(item.Angel / (double)(item.Angel + item.Devil) * 100);

			if (item.Angel > item.Devil)
				return Math.Round(item.Devil / (double)(item.Angel + item.Devil) * 100);

			return 50;
		}

		private static StackLayout _Button(string title, string icon, double total, bool results = false, EventHandler handler = null)
		{
			var layout = new StackLayout
			{
				Padding = 5,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					new AppImage
					{
						WidthRequest = 40, HeightRequest = 40, Aspect = Aspect.AspectFit, Source = icon, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center, BackgroundColor = Color.Transparent
					},
					new Label
					{
						Style = StyleKit.ContentLabelStyleH5(),
						LineBreakMode = LineBreakMode.NoWrap,
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						FontAttributes = FontAttributes.Bold,
						HorizontalTextAlignment = TextAlignment.Center,
						TextColor = Palette.Text,
						Text = title
					},
				}
			};

			// The percentage label is added only when results are visible, so hidden results leave
			// just the icon and title.
			if (results)
			{
				layout.Children.Add(new Label
				{
					Style = StyleKit.ContentLabelStyleH2(),
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					HorizontalTextAlignment = TextAlignment.Center,
					Text = string.Format("{0} %", total)
				});
			}

			var gesture = new TapGestureRecognizer
			{
				Command = SingleRunCommand.Create(() =>
				{
					ExtendedMainThread.BeginInvokeOnMainThread(() => { handler?.Invoke(layout, EventArgs.Empty); });
				}, 1000)
			};
			#pragma warning disable XAOB0003 // Gesture added through code-behind
			layout.GestureRecognizers.Add(gesture);

			return layout;
		}
	}
}
