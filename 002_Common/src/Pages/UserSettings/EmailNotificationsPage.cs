/*
 * Loads a single list setting through the route usersettings/emailnotifications and shows it as a
 * picker with a save button. ContentCallback ignores null data and data whose User fails
 * IsContentCallbackValid, then builds the form from data.Data, or shows NoResultsPage when that is
 * null. Saving maps the picker choice back through PickerSelected and sends it with
 * UserSettingsModel.EmailNotifications. On a non-null result it notifies and calls Update with
 * force, so the page is loaded and built again.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Route;
using Common.Models.Service;
using Views = Common.Models.Views;

namespace Common.Pages.UserSettings
{
	class EmailNotificationsPage : GenericJsonContentPage<GenericContainer<ListPropertyItem>>
	{
		#region Init
		public const string RouterRequestPath="usersettings/emailnotifications";
		public EmailNotificationsPage(RouterNavigation nav=null) : base(new RouteRequest(nav))
		{
			_Constructor();
		}
		public EmailNotificationsPage() : base(new RouteRequest(RouterRequestPath))
		{
			_Constructor();
		}
		#endregion
		#region Hooks
		protected override async Task ContentCallback(GenericContainer<ListPropertyItem> data, ContentCallbackType type=ContentCallbackType.Default)
		{
			if(data==null) {
				return;
			}
			if(await IsContentCallbackValid(data.User)==false) {
				return;
			}
			if(data.Data != null) {
				_Content(data.Data, type);
			}
			else {
				NoResultsPage();
			}
		}
		#endregion
		#region UI
		void _Constructor()
		{
			Reports.Page(GetType(), TitleReports = "Pranešimai el. paštu");
			Title=Translation.T("Pranešimai el. paštu");
		}
		void _Content(ListPropertyItem data, ContentCallbackType type)
		{
			if(data==null) {
				return;
			}
			StackLayout layout=new StackLayout
			{
				Spacing=12,
				Padding=new Thickness(12,12),
				Children=
				{
					new Label
					{
						Text=Translation.T("Gali pasirinkti ir gauti pranešimus apie naujas žinutes ir kvietimus draugauti tik kartą per dieną – kitos dienos ryte tau ateitų pranešimas el. paštu apie naujas žinutes ar kvietimus draugauti, kurie susikaupė per praėjusią dieną."),
						Style=StyleKit.ContentLabelStyle(),
						Margin=new Thickness(4),
					},
				}
			};
			// Options come from data.ToList() and the initial choice from data.ListSelected(); the
			// same data object is captured by the save handler.
			Picker picker=Views.AppForm.Picker(
				parent: layout,
				title: String.Empty,
				values: data.ToList(),
				selected: data.ListSelected()
			);
			layout.Children.Add(
				Views.AppButton.Primary(
					Translation.T("Išsaugoti"),
					async (sender, args)=>
						{
							if(Connectivity.IsConnected==false) {
								await DisplayNoInternetAlert();
								return;
							}
							PreloaderPage();
							// Uses the same data instance that filled the picker to turn the
							// picker's choice into the value sent.
							GenericContainer<string> result=await UserSettingsModel.EmailNotifications(data.PickerSelected(picker));
							if(result==null) {
								return;
							}
							await Notify(result, Title);
							// Runs only after the notice has been awaited; a null result skips
							// both the notice and the update.
							await Update(force: true);
						}
				)
			);
			ScrollView view = new ScrollView
			{
				Content = new StackLayout
				{
					Spacing=5,
					Children =
					{
						layout,
					},
				},
			};
			BackgroundColor = StyleKit.ContentBackgroundColor;
			var notifyView=new Views.NotifyLayoutView(this, view, null, null, type);
			if(Settings.IsDebugLogEnabled) {
				Content=new Views.DebugLogLayoutView(notifyView, GetType());
				return;
			}
			Content=notifyView;
		}
		#endregion
	}
}
