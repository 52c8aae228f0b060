/*
 * Wraps a page's content in an absolute layout with a floating banner strip, the flash, on top,
 * and turns comet messages arriving through the page's WebsyncHandler into banners the user can
 * tap. Each JSON message is parsed, handed to the optional action and to CometCallbackDataHelper.
 * Unless it is hidden or matches the page's key, it is then drawn as a grid with photo, title,
 * text and a close button. A banner scales and fades in, stays seven seconds, then closes, and a
 * static semaphore shared by every instance serializes the open animations. Tapping a banner opens
 * a page chosen by the message type.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.DataModels;
using Common.Extensions;
using Common.Helpers;
using Common.Models.Locale;
using Common.Pages;
using Common.Pages.Friendship;
using Common.Pages.Members;
using Common.Pages.Messages;
using Common.Pages.Stats;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Common.Models.Views
{
	public class NotifyLayoutView : AbsoluteLayout
	{
		public const string TypeMessageReaction = "message_reaction";
		public const string TypeMessageReactionRemove = "message_reaction_remove";
		public const string TypeMessage = "message";
		public const string TypeMessageDeleted = "message_deleted";
		public const string TypeMessageEdited = "message_edited";
		public const string TypeMessageTyping = "typing";
		public const string TypeLike = "like";
		public const string TypeWatch = "watch";
		public const string TypeDontWantToCommunicate = "dontwanttocommunicate";
		public const string TypeVote = "vote";
		public const string TypeFriendInvite = "friendinvite";
		public const string TypeComment = "comment";
		public const string TypePerfectCoupleGame = "perfectcouplegame";
		public const string TypeWouldLikeGame = "wouldlikegame";
		public const string TypeTaggingGame = "tagginggame";
		public const string TypeQuestionGame = "questiongame";
		public const string TypeMessageBlock = "messageblock";
		public const string TypeReload = "reload";
		public const string TypeGift = "gift";
		
		/// <summary>
		/// The flash strip is built before the handler is set, so the handler always has a strip to
		/// fill. The handler is assigned rather than added, so it replaces any WebsyncHandler the
		/// page already had.
		/// </summary>
		public NotifyLayoutView(BaseContentPage page, View content, string key = null, Action<CometMessage> action = null, ContentCallbackType type = ContentCallbackType.Default, NotifyLayoutPosition position = NotifyLayoutPosition.Bottom)
		{
			var flash = _Flash(content, position);

			ExtendedMainThread.BeginInvokeOnMainThread(async () =>
			{
				// For Loading pages a red refresh alert appears after one second; for other types
				// nothing shows until a message arrives.
				if (type == ContentCallbackType.Loading)
				{
					await _FlashPreloadOpen(flash);
				}
			});
			
			page.WebsyncHandler = async (sender, args) =>
			{
				// While offline, messages are dropped before the action callback runs.
				if (Connectivity.IsConnected == false)
				{
					return;
				}
				
				// On a messages page in selection mode, messages are ignored before the action
				// runs, so neither the callback nor a banner happens.
				if (page is Pages.Messages.BasePage basePage && basePage.IsSelectionModeTurnedOn)
				{
					return;
				}
				
				try
				{
					var item = JsonConvert.DeserializeObject<CometMessage>(args);

					// The action sees every parsed message, including ones hidden by Visible ==
					// false or suppressed by the key check below.
					action?.Invoke(item);
					if (item != null && item.Visible == false)
					{
						return;
					}
					
					// This callback, and the badge reload three seconds later, run for every
					// visible message, even when the key check below keeps the banner hidden.
					ExtendedMainThread.BeginInvokeOnMainThread(async () =>
					{
						await CometCallbackDataHelper.Callback(item, Navigation, key);
						await ExtendedTask.Delay(3000);
						Messaging.SetNavigationBadgeReload();
					});

					// The key can match the bare type or the type plus sender: key "message" hides
					// every message banner on this page, while key "message42" hides only those
					// from sender 42.
					var keyIndex = KeyIndex(item);
					
					if (item != null && string.IsNullOrEmpty(key) == false)
					if (item.MessageType.Equals(key) || keyIndex.Equals(key))
					{
						return;
					}

					if (item != null)
					{
						// If Properties is null, every field stays null, so the grid gets no photo
						// and no labels.
						var comet = new CometMessageText(item.Properties);

						var grid = new Grid
						{
							Padding = 10,
							BackgroundColor = StyleKit.NotificationBackgroundColor,
							RowDefinitions =
							{
								new RowDefinition {Height = GridLength.Star}
							},
							ColumnDefinitions =
							{
								new ColumnDefinition{Width = GridLength.Auto},
								new ColumnDefinition{Width = GridLength.Star},
								new ColumnDefinition{Width = GridLength.Auto}
							}
						};
						
						// Without a photo URL the Auto column stays empty and takes no width.
						if (!string.IsNullOrEmpty(comet.Photo))
							grid.Children.Add(new CircleImage(20, ColorPalette.White.Background)
							{
								Aspect = Aspect.AspectFill,
								IsOpaque = true,
								WidthRequest = 40,
								HeightRequest = 40,
								VerticalOptions = LayoutOptions.Start,
								HorizontalOptions = LayoutOptions.Start,
								Source = new UriImageSource()
								{
									Uri = new Uri(comet.Photo.FixSchema())
								}
							}, 0, 0);

						var info = new StackLayout{Spacing = 0};
						
						if (!string.IsNullOrEmpty(comet.Title))
						{
							info.Children.Add(new Label
							{
								Text = comet.Title,
								TextColor = StyleKit.NotificationTextColor,
								Style = StyleKit.ContentLabelStyle(),
								FontAttributes = FontAttributes.Bold
							});
						}
						
						if (!string.IsNullOrEmpty(comet.Text))
						{
							info.Children.Add(new Label
							{
								Text = comet.Text.T(),
								TextColor = StyleKit.NotificationTextColor,
								Style = StyleKit.ContentLabelStyle(),
							});
						}
						
						grid.Children.Add(info, 1, 0);

						// The close button only hides this banner early; the seven-second timer
						// below still runs and closes the flash again.
						grid.Children.Add(AppButton.Image("ico_cancel_black.png", async (o, eventArgs) =>
						{
							await _FlashClose(flash);
						}, 20, 20, "ImageButton"), 2, 0);
						
						// A tap anywhere on the grid maps the message type to a destination; types
						// not listed here, such as deletions, reactions, typing and reload, open
						// nothing.
						var recognizer = new TapGestureRecognizer
						{
							Command = SingleRunCommand.Create(async () =>
							{
								PropertyStorage.AdsId = "1537";

								Page pageToOpen = null;
								
								Type typeToOpen = null;

								// Watch and like both open the stats main page; vote opens the
								// members ProfilePage and message or gift opens the messages
								// ProfilePage, both for SenderId.
								if (item.MessageType == TypeWatch)
								{
									pageToOpen = new Pages.Stats.MainPage();
								}
								else if (item.MessageType == TypeVote)
								{
									pageToOpen = new Pages.Members.ProfilePage((long) item.SenderId);
								}
								else if (item.MessageType == TypeLike)
								{
									pageToOpen = new Pages.Stats.MainPage();
								}
								else if (item.MessageType == TypeMessage || item.MessageType == TypeGift)
								{
									pageToOpen = new Pages.Messages.ProfilePage((long)item.SenderId);
								}
								else if (item.MessageType == TypeComment)
								{
									pageToOpen = new CommentsPage();
								}
								else if (item.MessageType == TypeFriendInvite)
								{
									pageToOpen = new InvitesPage();
								}
								else if (item.MessageType == TypePerfectCoupleGame)
								{
									pageToOpen = new Pages.Games.PerfectCoupleGamePage();
								}
								else if (item.MessageType == TypeTaggingGame)
								{
									pageToOpen = new Pages.Games.TaggingGamePage();
								}
								else if (item.MessageType == TypeWouldLikeGame)
								{
									pageToOpen = new Pages.Games.WouldLikeGamePage();
								}
								else if (item.MessageType == TypeQuestionGame)
								{
									// FirstOrDefault returns a default pair when a key is missing,
									// so its Value may be null.
									var photo = item.Properties.FirstOrDefault(x => x.Key == "Photo");
									var title = item.Properties.FirstOrDefault(x => x.Key == "Title");

									// A photo URL containing "closed", or a title containing the
									// fixed phrase, selects CoveredListPage; every other question
									// game message selects BothWantsPage.
									if (photo.Value?.ToString()?.Contains("closed") == true || title.Value?.ToString()?.Contains("Sužinok ka") == true)
									{
										typeToOpen = typeof(Pages.QuestionGame.CoveredListPage);
									}
									else
									{
										typeToOpen = typeof(Pages.QuestionGame.BothWantsPage);
									}
								}

								// A target given as a type opens only inside a Pages.MainPage
								// already on the navigation stack, and only if that page reports
								// it hosts the type; otherwise the tap does nothing.
								if (typeToOpen != null)
								{
									if (Navigation.NavigationStack
											.FirstOrDefault(x => x.GetType() == typeof(Pages.MainPage)) is Pages.MainPage mainPage
									    && mainPage.HasPage(typeToOpen))
									{
										await mainPage.OpenPage(typeToOpen);
									}
								}
								else if (pageToOpen != null)
								{
									await Navigation.OpenMainPage(pageToOpen);
								}
							})
						};
						
						grid.GestureRecognizers.Add(recognizer);
						
						// Only one banner is shown at a time: a newer message replaces the grid of
						// an older one still on screen.
						if (flash.Children.Any())
						{
							flash.Children.Clear();
						}
						
						flash.Children.Add(grid);
					}

					// Each message keeps the banner open for seven seconds, then it scales and
					// fades out and its children are cleared.
					await _FlashOpen(flash);
					await ExtendedTask.Delay(7000);
					await _FlashClose(flash);
				}
				catch (Exception exception)
				{
					// Failures in parsing, building or animating are reported here instead of
					// propagating to the page.
					Reports.Exception(exception);
				}
			};
		}

		/// <summary>
		/// Joins type and sender id with no separator; for example type "vote" and SenderId 7 give
		/// "vote7", which is compared with the page key.
		/// </summary>
		public static string KeyIndex(CometMessage item)
		{
			return string.Format("{0}{1}", item.MessageType, item.SenderId);
		}
		
		/// <summary>
		/// Waits one second, replaces anything already in the strip with the refresh alert, then
		/// plays the normal open animation.
		/// </summary>
		private static async Task _FlashPreloadOpen(StackLayout layout)
		{
			await ExtendedTask.Delay(1000);
			
			if (layout.Children.Any())
			{
				layout.Children.Clear();
			}
				
			layout.Children.Add(_PreloadLayout(layout));
				
			await _FlashOpen(layout);
		}

		/// <summary>
		/// Static, so one lock covers every NotifyLayoutView: open animations from all pages and
		/// messages play one after another, while closing takes no lock.
		/// </summary>
		private static readonly SemaphoreSlim SemaphoreSlimLocker = new SemaphoreSlim(1, 1);
		
		private static async Task _FlashOpen(StackLayout layout)
		{
			// The banner is hidden before waiting on the lock, so one queued behind another stays
			// invisible until its turn.
			layout.Scale = 0;
			layout.Opacity = 0;

			await SemaphoreSlimLocker.WaitAsync();

            try
            {
	            await layout.ScaleTo(1, 100);
	            await layout.FadeTo(1, 100);
			}
            finally
            {
            	SemaphoreSlimLocker.Release();
            }
		}
		
		/// <summary>
		/// Scales down, then fades, then removes the children, so the next open starts from an
		/// empty strip.
		/// </summary>
		private static async Task _FlashClose(StackLayout layout)
		{
			await layout.ScaleTo(0, 250);
			await layout.FadeTo(0, 250);
			
			if (layout.Children.Any())
			{
				layout.Children.Clear();
			}
		}

		/// <summary>
		/// Places the page content full-size at the back and adds the strip after it so it is drawn
		/// on top. Any position other than Center or Bottom leaves y at 0.01, near the top.
		/// </summary>
		private StackLayout _Flash(View content, NotifyLayoutPosition position)
		{
			var y = 0.01d;

			if (position == NotifyLayoutPosition.Center)
			{
				y = 0.5d;
			}
			else if (position == NotifyLayoutPosition.Bottom)
			{
				y = 0.99d;
			}
			
			SetLayoutFlags(content, AbsoluteLayoutFlags.All);
			SetLayoutBounds(content, new Rectangle(0, 0, 1, 1));

			Children.Add(content);
			
			var flash = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = 0, 
				Spacing = 0
			};
			
			flash.BugFix40527();
			
			SetLayoutFlags(flash, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);
			// A proportional x of 0.5 centers the strip, it takes 95% of the width and its height
			// follows its content; y 0.99 puts its bottom edge near the layout's bottom.
			SetLayoutBounds(flash, new Rectangle(.5d, y, .95d, AutoSize));
			
			Children.Add(flash);

			return flash;
		}

		private static StackLayout _PreloadLayout(StackLayout flash)
		{
			return _AlertLayout(flash, "Atnaujinama...".T(), ColorPalette.Red.Background, Color.White);
		}

		/// <summary>
		/// Text on the left with an X button pushed to the right; the button has no handler of its
		/// own, and a tap anywhere on the alert closes the whole flash.
		/// </summary>
		private static StackLayout _AlertLayout(StackLayout flash, string text, Color bgColor, Color textColor)
		{
			var layout = new StackLayout()
			{
				Padding = new Thickness(20, 10),
				Orientation = StackOrientation.Horizontal,
				BackgroundColor = bgColor,
				Children =
				{
					new Label()
					{
						Style = StyleKit.ContentLabelStyle(),
						HorizontalTextAlignment = TextAlignment.Center,
						TextColor = textColor,
						Text = text
					},
					new StackLayout
					{
						HorizontalOptions = LayoutOptions.EndAndExpand,
						Children =
						{
							AppButton.Text("X".T(), null, Color.White)
						}
					}
				}
			};

			var recognizer = new TapGestureRecognizer
			{
				Command = SingleRunCommand.Create(() =>
				{
					ExtendedMainThread.BeginInvokeOnMainThread(async () => await _FlashClose(flash));
				})
			};
			
			layout.GestureRecognizers.Add(recognizer);

			return layout;
		}

		private class CometMessageText
		{
			private const string KeyTitle = "Title";
			private const string KeyTitleUrl = "TitleUrl";
			private const string KeyText = "Text";
			private const string KeyPhoto = "Photo";
			private const string KeyReason = "ReasonId";
			
			public CometMessageText(System.Collections.Generic.Dictionary<string, object> data)
			{
				if (data == null)
				{
					return;
				}

				// A ReasonId entry wins over every other key: the title becomes fixed localized
				// text and TitleUrl and Photo stay null. Text is set only if the reason parses as
				// an int; "3" selects the third description, while "x" leaves Text null.
				if (data.TryGetValue(KeyReason, out object reason))
				{
					Title = "Narys nenori bendrauti".T();

					if (int.TryParse(reason?.ToString(), out int reasonId))
					{
						Text = GetReasonDescription(reasonId);
					}
				}
				else
				{
					Title = data.TryGetValue(KeyTitle, out object title) 
						? title.ToString() 
						: null;

					TitleUrl = data.TryGetValue(KeyTitleUrl, out object titleUrl) 
						? titleUrl.ToString() 
						: null;

					Text = data.TryGetValue(KeyText, out object text) 
						? text.ToString() 
						: null;

					Photo = data.TryGetValue(KeyPhoto, out object photo) 
						? photo.ToString() 
						: null;
				}
			}

			public string Title { get; }
			
			public string TitleUrl { get; }
			
			public string Text { get; }
			
			public string Photo { get; }

			/// <summary>
			/// Reasons 1 to 5 have localized descriptions; any other number gives an empty string,
			/// which the banner skips like missing text.
			/// </summary>
			private static string GetReasonDescription(int reasonId)
			{
				switch (reasonId)
				{
					case 1: return "Narys bendrauja tik su tais, kurie turi profilio nuotrauką. Įkelk savo nuotrauką, kurioje aiškiai matomas veidas ir bandyk dar kartą po kelių dienų!".T();
					case 2: return "Narys norėtų daugiau žinoti apie tave. Užpildyk aprašymo skiltį ir bandyk dar kartą rytoj!".T();
					case 3: return "Neatitinki dominančio amžiaus ir lyties kriterijų. Bandyk rašyti kitam nariui!".T();
					case 4: return "Jūsų pomėgiai nesutampa. Bandyk rašyti kitam nariui!".T();
					case 5: return "Narys nenori bendrauti su užsienio žvaigždėmis. Nesislėpk už įžymaus žmogaus nuotraukos - įsikelk savo!".T();
					default: return string.Empty;
				}
			}
		}
	}
}
