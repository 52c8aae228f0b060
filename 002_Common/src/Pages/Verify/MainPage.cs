/*
 * Runs a photo verification flow. The page loads a pose number from the "verify/photo" route and
 * shows the sample pose image with instructions. The user then takes a photo, compares it side by
 * side with the sample, and submits it. Each screen replaces the children of the one root
 * StackLayout built in ContentCallback, and that layout is passed through _AppendPhotoContent and
 * the re-entrant _Action callbacks. The result of VerifyModel.ConfirmAsync selects a success or
 * failure screen. When the page disappears, cached profile and navigation data are dropped and
 * dependent pages are flagged to reload.
 */
using Common.Helpers;
using Common.Models;
using Common.Models.Db;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Common.Models.Views;
using Common.Models.Views.Crop;
using FFImageLoading;
using Lottie.Forms;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Pages.Verify
{
	public class MainPage : GenericJsonContentPage<DataModels.GenericContainer<int>>
	{
		/// <summary>
		/// Only the ratio of these is used, so each pose image keeps its height proportional to its
		/// width in _Image. For example, a width of 400 gives a height of 400 * 683 / 512 ≈ 533.6.
		/// </summary>
		const double ImageWidth = 512;
		const double ImageHeight = 683;


		/// <summary>
		/// A single static instance is shared by every use of _Media. RepeatCount -1 makes it loop,
		/// and a view can have only one parent, so _Media detaches it before each reuse.
		/// </summary>
		static readonly AnimationView Animation = new AnimationView()
		{
			WidthRequest = 250,
			HeightRequest = 250,
			RepeatCount = -1,
			AutoPlay = true,
			Animation = "lottie_photo_animation.json",
			HorizontalOptions = LayoutOptions.CenterAndExpand
		};


		/// <summary>
		/// The route response is deserialized as GenericContainer&lt;int&gt; and handed to
		/// ContentCallback, where Data is the pose number.
		/// </summary>
		public MainPage() : base(new RouteRequest("verify/photo"))
		{
			Title = Translation.T("Nuotraukos patvirtinimas");
		}


		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			// DropCache is async but OnDisappearing returns void, so the work is queued on the
			// main thread instead of being awaited, and navigation continues without waiting for
			// it.
			ExtendedMainThread.BeginInvokeOnMainThread(async () =>
			{
				await DropCache();
			});
		}


		protected override async Task ContentCallback(DataModels.GenericContainer<int> data, ContentCallbackType type = ContentCallbackType.Default)
		{
			// A null payload or a failed user check returns before Content is assigned, so
			// whatever the page showed before stays on screen.
			if (data is null) return;
			if (!await IsContentCallbackValid(data.User)) return;


			// This is the root layout for the whole flow; later screens clear and refill its
			// children instead of assigning Content again.
			StackLayout content = new StackLayout
			{
				Padding = 20
			};
			_AppendPhotoContent(content, data.Data);


			Content = content;
		}


		/// <summary>
		/// When the DB cache is enabled, the account profile and navigation entries are removed so
		/// their next load is fetched fresh. The reload flags and messages below are sent whether
		/// or not the cache is enabled.
		/// </summary>
		protected override async Task DropCache(long? id = null)
		{
			if (Settings.IsDbCacheEnabled)
			{
				await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.AccountProfile);
				await CacheDbModel.Instance.DropAsync(RouterRequestCacheKey.Navigation);
			}


			PropertyStorage.SetShouldReloadPage(typeof(MenuPage));
			PropertyStorage.SetShouldReloadPage(typeof(Account.MainPage));
			PropertyStorage.SetShouldReloadPage(typeof(Account.MainPage));


			Messaging.SetNavigationReload();
			Messaging.SetAccountPageReload();
		}


		/// <summary>
		/// The pose picks the sample image through Media.VerifyPose and is carried into _Action, so
		/// every retry shows the same pose.
		/// </summary>
		void _AppendPhotoContent(StackLayout layout, int pose)
		{
			StackLayout content = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children =
				{
					new StackLayout
					{
						Margin = new Thickness(50,0,50,10),
						Children =
						{
							_Image(pose)
						}
					},
					_TitleText(Translation.T("Iškelk pirštus, kaip parodyta nuotraukoje")),
					_Text(Translation.T("Nuotraukoje būtinai turi matytis tavo veidas ir iškelta ranka su šia pirštų kombinacija.")),
					_Text(Translation.T("Nuotrauka nebus rodoma tavo profilyje, ją naudosime tik tavo profilio nuotraukos patvirtinimui."))
				}
			};
			StackLayout footer = new StackLayout
			{
				Spacing = 20,
				Children =
				{
					AppButton.Primary(Translation.T("Fotografuoti"), (sender2, args2)=>
					{
						// Passing the root layout lets the capture screen replace this intro
						// screen in place.
						_Action(layout, pose);
					}),
					new StackLayout
					{
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						Children =
						{
							AppButton.Text(Translation.T("Kas yra nuotraukos patvirtinimas?"),async (sender2, args2) =>
							{
								await Navigation.PushAsync(new HelpPage());
							 })
						}
					}
				}
			};


			_AppendContent(layout, content, footer);
		}


		void _Action(StackLayout layout, int pose)
		{
			// Capture, conversion, flipping and building the review screen all run inside the try
			// below. The button handlers attached further down run later, on tap, so that try
			// block does not cover them.
			ExtendedMainThread.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					Stream stream = await DeviceTakePhotoStream();
					// A cancelled or empty capture returns silently and leaves the current screen
					// unchanged.
					if (stream is null) return;
					byte[] bytes = stream.ToByteArray();

					if (bytes is null || bytes.Length is 0) return;

					// The photo is mirrored horizontally. The same flipped bytes are shown in the
					// comparison grid and later sent to ConfirmAsync, so what the user reviews is
					// what gets submitted.
					byte[] bytes2 = Common.Models.Views.Crop.BitmapExtensions.FlipHorizontally(bytes);
					StackLayout content = new StackLayout
					{
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						VerticalOptions = LayoutOptions.CenterAndExpand,
						Children =
						{
							_Grid(bytes2, pose),
							_TitleText(Translation.T("Ar nuotraukos sutampa?")),
							_Text(Translation.T("Nuotraukoje turi aiškiai matytis tavo veidas.")),
							_Text(Translation.T("Nuotraukoje turi laikyti pirštus, kaip parodyta pavyzdyje.")),
							_Text(Translation.T("Nuotrauka turi būti vertikali."))
						}
					};
					StackLayout footer = new StackLayout
					{
						Children =
						{
							AppButton.Primary(Translation.T("Taip, patvirtinti"), async (sender3, args3) =>
							{
								// The review screen, with its buttons, is swapped for the loading
								// animation while ConfirmAsync runs.
								if (layout.Children.Any()) layout.Children.Clear();
								layout.Children.Add(_Media(Translation.T("Nuotrauka apdorojama"), Translation.T("Luktelk, kol apdorosime tavo nuotrauką.")));

								DataModels.GenericContainer<ImageServiceVerifyResult> result = await VerifyModel.ConfirmAsync(bytes2);
								// Success needs a non-null result, Data, FaceMatch and PoseMatch,
								// with both Match flags true; any missing piece goes to the
								// failure branch.
								if (result is not null && result.Data is not null && result.Data.FaceMatch is not null && result.Data.PoseMatch is not null && result.Data.FaceMatch.Match && result.Data.PoseMatch.Match)
								{
									StackLayout contentSuccess = new StackLayout
									{
										HorizontalOptions = LayoutOptions.CenterAndExpand,
										VerticalOptions = LayoutOptions.CenterAndExpand,
										Children =
										{
											new AppImage
											{
												WidthRequest = App.ScreenSize.Width / 4,
												Source = "ico_verify_green.png",
												HorizontalOptions = LayoutOptions.CenterAndExpand
											},
											new StackLayout
											{
												HeightRequest = 10
											},
											_TitleText(Translation.T("Sveikiname tavo nuotrauka patvirtinta!")),
											_Text(Translation.T("Tavo anketoje rodomas patvirtinimo ženkliukas ant nuotraukos!"))
										}
									};
									StackLayout footerSuccess = new StackLayout
									{
										Children =
										{
											AppButton.Default(Translation.T("Grįžti"),async (sender2, args2) =>
											{
												await NavigationPopAsync();
											})
										}
									};


									_AppendContent(layout, contentSuccess, footerSuccess);
								}
								else
								{
									// Each check becomes a pair of a pass flag and a message, and
									// missing data counts as a failed check.
									Tuple<bool, string> resultFace = result is not null && result.Data is not null && result.Data.FaceMatch is not null && result.Data.FaceMatch.Match ? new Tuple<bool, string>(true, Translation.T("Veidas sutampa su pagrindine nuotrauka")) : new Tuple<bool, string>(false, Translation.T("Veidas nesutampa su pagrindine nuotrauka"));
									Tuple<bool, string> resultPose = result is not null && result.Data is not null && result.Data.PoseMatch is not null && result.Data.PoseMatch.Match ? new Tuple<bool, string>(true, Translation.T("Poza sutampa")) : new Tuple<bool, string>(false, Translation.T("Poza nesutampa"));
									StackLayout resultLayout = new StackLayout
									{
										HorizontalOptions = LayoutOptions.CenterAndExpand,
										WidthRequest = App.ScreenSize.Width / 1.5,
										Margin = new Thickness(0,10),
										Spacing = 5,
										Children =
										{
											_TextWithCheck(resultFace.Item2, resultFace.Item1)
										}
									};
									// The pose line is added only when the face matched; a face
									// mismatch shows the face line alone.
									if (resultFace.Item1)
									{
										resultLayout.Children.Add(_TextWithCheck(resultPose.Item2, resultPose.Item1));
									}


									StackLayout contentFailed = new StackLayout
									{
										HorizontalOptions = LayoutOptions.CenterAndExpand,
										VerticalOptions = LayoutOptions.CenterAndExpand,
										Children =
										{
											new AppImage
											{
												WidthRequest = App.ScreenSize.Width / 4,
												Source = "ico_verify_failed.png",
												HorizontalOptions = LayoutOptions.CenterAndExpand
											},
											new StackLayout
											{
												HeightRequest = 10
											},
											_TitleText(Translation.T("Deja, nuotraukos patvirtinti nepavyko.")),
											resultLayout,
											_Text(Translation.T("Pabandyk iš naujo ir stenkis kuo panašiau atkartoti pozą."))
										}
									};
									StackLayout footerFailed = new StackLayout
									{
										Children =
										{
											AppButton.Primary(Translation.T("Bandyti iš naujo"), (sender2, args2) =>
											{
												// Retry restarts capture with the same root layout
												// and pose, so the new review screen replaces this
												// failure screen.
												_Action(layout, pose);
											}),
											AppButton.Default(Translation.T("Atšaukti"),async (sender2, args2) =>
											{
												await NavigationPopAsync();
											})
										}
									};


									_AppendContent(layout, contentFailed, footerFailed);
								}
							}),
							AppButton.Default(Translation.T("Fotografuoti iš naujo"), (sender3, args3) =>
							{
								_Action(layout, pose);
							})
						}
					};


					_AppendContent(layout, content, footer);
				}
				catch (Exception exception)
				{
					Reports.Exception(exception);

					await Notify(Translation.T("Nuotraukos įkelti nepavyko, pabandykite pasirinkti kitą nuotrauką."), Title);
				}
			});
		}


		/// <summary>
		/// Every screen goes through here: the old children are cleared, then the content is
		/// wrapped in a ScrollView and the footer is added below it with a 20-unit top margin. The
		/// footer sits outside the ScrollView, so it does not scroll with the content.
		/// </summary>
		static void _AppendContent(StackLayout layout, View content, View footer)
		{
			if (layout.Children.Any()) layout.Children.Clear();


			layout.Children.Add(new ScrollView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = content
			});
			layout.Children.Add(new StackLayout
			{
				Margin = new Thickness(0,20,0,0),
				Children =
				{
					footer
				}
			});
		}
		/// <summary>
		/// Two equal star columns put the sample pose on the left and the captured photo on the
		/// right. The stream factory creates a new MemoryStream over the same bytes on each call,
		/// so the image can be loaded again from them.
		/// </summary>
		static Grid _Grid(byte[] bytes, int pose)
		{
			Grid grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			grid.Children.Add(_Image(pose), 0, 0);
			grid.Children.Add(_Image(ImageSource.FromStream(() => new MemoryStream(bytes))), 1, 0);
			return grid;
		}
		static AppImage _Image(int pose)
		{
			return _Image(Media.VerifyPose(pose));
		}
		/// <summary>
		/// The requested width is 65% of the screen width, and the height is scaled from it by the
		/// sample image's 683/512 ratio.
		/// </summary>
		static AppImage _Image(ImageSource source)
		{
			return new AppImage
			{
				Source = source,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = App.ScreenSize.Width * 0.65,
				HeightRequest = App.ScreenSize.Width * 0.65 * ImageHeight / ImageWidth
			};
		}
		static StackLayout _Media(string title, string text)
		{
			// Detaching the shared Animation from its previous StackLayout lets it be added to the
			// new one below.
			if (Animation.Parent is Layout<View> parent) parent.Children.Remove(Animation);
			return new StackLayout
			{
				Children =
				{
					Animation,
					_TitleText(title),
					_Text(text)
				}
			};
		}


		static Label _TitleText(string text, bool center = true)
		{
			return new Label
			{
				Text = text,
				HorizontalTextAlignment = center ? TextAlignment.Center : TextAlignment.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontAttributes = FontAttributes.Bold,
				Style = StyleKit.ContentLabelStyleH3()
			};
		}
		static Label _Text(string text, bool bold = false, bool center = true)
		{
			return new Label
			{
				Text = text,
				FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None,
				HorizontalTextAlignment = center ? TextAlignment.Center : TextAlignment.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Style = StyleKit.ContentLabelStyle()
			};
		}
		/// <summary>
		/// The 15x15 icon is the green check when value is true; otherwise it is the cancel icon,
		/// with the white variant used in dark mode.
		/// </summary>
		static Grid _TextWithCheck(string text, bool value, double fontSize = 15)
		{
			Grid grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.Children.Add(new AppImage { Source = value ? "ico_verify_green.png" : PropertyStorage.IsDarkModeEnabled ? "ico_cancel_white.png" : "ico_cancel.png", WidthRequest = 15, HeightRequest = 15 }, 0, 0);
			grid.Children.Add(new Label { Text = text, Style = StyleKit.ContentLabelStyleH5(), FontSize = fontSize }, 1, 0);
			return grid;
		}
	}
}
