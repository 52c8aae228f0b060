/*
 * A text entry that shows tag suggestions below it in a wrapping flex area. Each text change
 * cancels the pending timer and starts a new 1-second delay. When that delay completes, work on
 * the main thread reports the text, shows a preloader, awaits MemberModel.Tags and replaces the
 * preloader with tag buttons. Tapping a button clears the suggestions, writes the tag name into
 * the entry and reports the tag. Focus ignores any exception thrown by the entry.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Service;
using Xamarin.Forms;

namespace Common.Models.Views;

internal class TagsAutocompleteView : StackLayout
{
	private const int LayoutPadding = 4;

	private readonly EntryView _entry;

	private CancellationTokenSource _throttleCts = new CancellationTokenSource();

	public TagsAutocompleteView(string value, Action<MemberTagItem> tappedAction = null, Action<string> textChangedAction = null, string placeholder = null, Color? textColor = null, Color? backgroundColor = null)
	{
		FlexLayout content = new FlexLayout
		{
			Direction = FlexDirection.Row,
			Wrap = FlexWrap.Wrap,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.FillAndExpand,
			Padding = (Thickness)4.0
		};
		_entry = new EntryView(value, placeholder ?? Translation.T("Pomėgiai"), delegate(Entry entry)
		{
			// The new token source is swapped in before the old one is cancelled, so only the
			// delay from the latest keystroke survives; three letters typed within a second give
			// one lookup.
			Interlocked.Exchange(ref _throttleCts, new CancellationTokenSource()).Cancel();
			// With OnlyOnRanToCompletion, a cancelled delay skips the continuation entirely.
			Task.Delay(TimeSpan.FromMilliseconds(1000.0), _throttleCts.Token).ContinueWith(delegate
			{
				ExtendedMainThread.BeginInvokeOnMainThread(async delegate
				{
					content.IsVisible = true;
					// Reads the text when the delay fires, not when the keystroke happened.
					string value2 = entry.Text;
					textChangedAction?.Invoke(value2);
					if (content.Children.Any())
					{
						content.Children.Clear();
					}
					if (!string.IsNullOrEmpty(value2))
					{
						content.Children.Add(new PreloaderLayoutView(null, null, Color.Transparent));
						System.Collections.Generic.List<MemberTagItem> source = await MemberModel.Tags(value2);
						// Clears the children again, which removes the preloader before the
						// results are added.
						if (content.Children.Any())
						{
							content.Children.Clear();
						}
						if (source != null && source.Any())
						{
							foreach (MemberTagItem item in source)
							{
								// Each loop pass takes its own copy, so that every button's
								// handler captures its own tag.
								MemberTagItem sub1 = item;
								// The third argument tells whether the tag name exactly equals the
								// typed text.
								View child = AppButton.Tag(sub1.Name, sub1.CategorySlug, sub1.Name == value2, delegate
								{
									ExtendedMainThread.BeginInvokeOnMainThread(delegate
									{
										if (content.Children.Any())
										{
											content.Children.Clear();
										}
										entry.Text = sub1.Name;
										tappedAction?.Invoke(sub1);
									});
								});
								content.Children.Add(child);
							}
						}
					}
				});
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
		}, textColor, backgroundColor);
		base.Children.Add(_entry);
		base.Children.Add(content);
		base.Spacing = 0.0;
		base.HorizontalOptions = LayoutOptions.FillAndExpand;
	}

	public void Focus()
	{
		try
		{
			_entry.Focus();
		}
		catch
		{
		}
	}
}
