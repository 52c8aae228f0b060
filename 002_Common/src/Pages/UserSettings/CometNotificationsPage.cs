/*
 * Loads a list of notification settings through the route usersettings/cometnotifications and
 * shows one switch per item. ContentCallback receives the loaded data, drops null data and data
 * whose User fails IsContentCallbackValid, then builds the form, or shows NoResultsPage when the
 * list is missing. Saving sends each switch state, keyed by its setting name, through
 * UserSettingsModel.CometNotifications. On a non-null result it notifies and calls Update with
 * force, so the list is loaded again and the form rebuilt.
 */
using System;
using System.Collections.Generic;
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
	class CometNotificationsPage : GenericJsonContentPage<GenericContainer<List<CometSettingsItem>>>
	{
		#region Init
		public const string RouterRequestPath="usersettings/cometnotifications";
		/// <summary>
		/// The nav overload builds its route from the given navigation; the parameterless one uses
		/// RouterRequestPath.
		/// </summary>
		public CometNotificationsPage(RouterNavigation nav=null) : base(new RouteRequest(nav))
		{
			_Constructor();
		}
		public CometNotificationsPage() : base(new RouteRequest(RouterRequestPath))
		{
			_Constructor();
		}
		#endregion
		#region Hooks
		protected override async Task ContentCallback(GenericContainer<List<CometSettingsItem>> data, ContentCallbackType type=ContentCallbackType.Default)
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
			Reports.Page(GetType(), TitleReports = "Įvykiai debesėlyje");
			Title=Translation.T("Įvykiai debesėlyje");
		}
		void _Content(List<CometSettingsItem> data, ContentCallbackType type)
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
						Text=Translation.T("Nustatyk, apie kokius naujus įvykius nori būti informuotas apačioje atsirandančiame geltoname debesėlyje."),
						Style=StyleKit.ContentLabelStyle(),
						Margin=new Thickness(4),
					},
				}
			};
			// Keys are SettingName values; Dictionary.Add throws ArgumentException if two items
			// share one.
			Dictionary<string, Xamarin.Forms.Switch> inputs=new Dictionary<string, Switch>();
			foreach(CometSettingsItem itm in data) {
				Switch input=Views.AppForm.Switcher(
					parent: layout,
					title: itm.Title,
					isToggled: itm.IsChecked,
					isEnabled: itm.IsEnabled
				);
				inputs.Add(itm.SettingName, input);
			}
			layout.Children.Add(
				Views.AppButton.Primary(
					Translation.T("Išsaugoti"),
					async (sender, args)=>
						{
							if(Connectivity.IsConnected==false) {
								await DisplayNoInternetAlert();
								return;
							}
							// Read at save time, so the request carries the switches' current
							// IsToggled states, not the loaded IsChecked values; disabled switches
							// are sent too.
							RouteParams parsms=new RouteParams();
							foreach(KeyValuePair<string, Xamarin.Forms.Switch> kvp in inputs) {
								parsms.Set(kvp.Key, kvp.Value.IsToggled);
							}
							PreloaderPage();
							GenericContainer<string> result=await UserSettingsModel.CometNotifications(parsms);
							if(result==null) {
								return;
							}
							await Notify(result, Title);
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
			// Passes on the callback type received in ContentCallback.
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
