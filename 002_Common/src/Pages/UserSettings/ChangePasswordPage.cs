/*
 * Builds a password change form with old, new and repeat password entries, a save button and a
 * button that opens RemindPasswordWebPage, all created in _Content after the constructor reports
 * the page and sets Title. The save handler runs its checks in order: new against repeat, then all
 * three filled in, then connectivity. Only then does it show the preloader and send the three
 * values through UserSettingsModel.ChangePassword. A non-null result is shown with Notify, and
 * then the form is rebuilt, which leaves every entry empty.
 */
using System;
using Xamarin.Forms;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Service;
using Common.Pages.Guest;
using Views = Common.Models.Views;

namespace Common.Pages.UserSettings
{
	class ChangePasswordPage : BaseContentPage
	{
		public ChangePasswordPage()
		{
			_Constructor();
		}
		void _Constructor()
		{
			Reports.Page(GetType(), TitleReports = "Slaptažodžio keitimas");
			Title=Translation.T("Slaptažodžio keitimas");
			_Content();
		}
		void _Content()
		{
			StackLayout layout=new StackLayout
			{
				Spacing=12,
				Padding=new Thickness(12,12),
				Children=
				{
					new Label
					{
						Text=Translation.T("Slaptažodis negali būti sudarytas: vien iš raidžių ar vien iš skaičių, jame negali būti lietuviškų raidžių, tarpų. Nerekomenduojame naudoti didžiųjų raidžių."),
						Style=StyleKit.ContentLabelStyle(),
						Margin=new Thickness(4),
					},
				}
			};
			// Created here but added to the layout only after the save button, so it appears below
			// it.
			Button remindButton=Views.AppButton.Simple(
				Translation.T("Pamiršai slaptažodį?"),
				async (_, _a)=>
					{
						// Checked before pushing, so the remind page is not opened without a
						// connection.
						if(Connectivity.IsConnected==false) {
							await DisplayNoInternetAlert();
							return;
						}
						await Navigation.PushAsync(new RemindPasswordWebPage());
					}
			);
			layout.Children.Add(
				new Label
				{
					Text=Translation.T("Dėmesio!") + " " + Translation.T("Pakeistas el. paštas galios visuose \"Draugas.lt\" portalo skiltyse, kuriose esi užsiregistravęs."),
					Style=StyleKit.ContentLabelStyle(),
					Margin=new Thickness(4),
				}
			);
			Views.AppEntry oldPassword=Views.AppForm.Entry(parent: layout, title: null, placeholder: Translation.T("Senas slaptažodis"), password: true);
			Views.AppEntry newPassword=Views.AppForm.Entry(
				parent: layout,
				title: null,
				placeholder: Translation.T("Naujas slaptažodis"),
				password: true
			);
			Views.AppEntry confirmPassword=Views.AppForm.Entry(parent: layout, title: null, placeholder: Translation.T("Pakartoti slaptažodį"), password: true);
			layout.Children.Add(
				Views.AppButton.Primary(
					Translation.T("Išsaugoti"),
					async (sender, args)=>
						{
							if(newPassword.Text != confirmPassword.Text) {
								if(Views.AppForm.Validate(newPassword.Text, async ()=> {
									await Notify(Translation.T("Slaptažodžiai nesutampa"), Title);
								})==false) {
									return;
								}
							}
							// If any of the three entries is null or empty, the save continues
							// only when Validate on the new password returns something other than
							// false.
							if(String.IsNullOrEmpty(newPassword.Text) || String.IsNullOrEmpty(confirmPassword.Text) || String.IsNullOrEmpty(oldPassword.Text)) {
								if(Views.AppForm.Validate(newPassword.Text, async ()=> {
									await Notify(Translation.T("Klaida! Užpildyk visus laukelius."), Title);
								})==false) {
									return;
								}
							}
							if(Connectivity.IsConnected==false) {
								await DisplayNoInternetAlert();
								return;
							}
							PreloaderPage();
							GenericContainer<string> result=await UserSettingsModel.ChangePassword(oldPassword.Text,newPassword.Text, confirmPassword.Text);
							// On a null result the handler returns without calling Notify or
							// _Content.
							if(result==null) {
								return;
							}
							await Notify(result, Title);
							_Content();
						}
				)
			);
			layout.Children.Add(remindButton);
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
			var notifyView=new Views.NotifyLayoutView(this, view);
			if(Settings.IsDebugLogEnabled) {
				Content=new Views.DebugLogLayoutView(notifyView, GetType());
				return;
			}
			Content=notifyView;
		}
	}
}
