/*
 * Builds a form for changing the account email: an email entry prefilled from
 * PropertyStorage.AuthEmail, a repeat entry and a save button, all created by _Content, which the
 * constructor calls once after reporting the page and setting Title. The save handler compares the
 * two entries, requires connectivity, shows the preloader and sends both values through
 * UserSettingsModel.ChangeEmail. Both a null and a non-null result end with _Content being called
 * again, so the form is put back after the request.
 */
using System;
using Xamarin.Forms;
using Common.DataModels;
using Common.Helpers;
using Common.Models;
using Common.Models.Locale;
using Common.Models.Service;
using Views = Common.Models.Views;

namespace Common.Pages.UserSettings
{
	class ChangeEmailPage : BaseContentPage
	{
		public ChangeEmailPage()
		{
			_Constructor();
		}
		void _Constructor()
		{
			Reports.Page(GetType(), TitleReports = "El. pašto adreso keitimas");
			Title=Translation.T("El. pašto adreso keitimas");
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
						Text=Translation.T("El. pašto adresas turi būti veikiantis, kitaip prie savo profilio nebegalėsi prisijungti."),
						Style=StyleKit.ContentLabelStyle(),
						Margin=new Thickness(4),
					},
					new Label
					{
						Text=Translation.T("Dėmesio!") + " " + Translation.T("Pakeistas el. paštas galios visuose \"Draugas.lt\" portalo skiltyse, kuriose esi užsiregistravęs."),
						Style=StyleKit.ContentLabelStyle(),
						Margin=new Thickness(4),
					},
				}
			};
			// Prefilled with the stored email, so each rebuild by _Content shows the latest saved
			// value while the repeat field starts empty.
			Views.AppEntry email=Views.AppForm.Entry(parent: layout, title: null, placeholder: Translation.T("El. paštas"), value: PropertyStorage.AuthEmail);
			Views.AppEntry repeatEmail=Views.AppForm.Entry(parent: layout, title: null, placeholder: Translation.T("Pakartoti el. paštą"));
			layout.Children.Add(
				Views.AppButton.Primary(
					Translation.T("Išsaugoti"),
					async (sender, args)=>
						{
							// A mismatch stops the save only when Validate returns false for the
							// first entry; the mismatch notice is handed to Validate as its
							// callback.
							if(email.Text != repeatEmail.Text) {
								if(Views.AppForm.Validate(email.Text, async ()=> {
									await Notify(Translation.T("El. pašto adresai nesutampa!"), Title);
								})==false) {
									return;
								}
							}
							if(Connectivity.IsConnected==false) {
								await DisplayNoInternetAlert();
								return;
							}
							PreloaderPage();
							GenericContainer<string> result=await UserSettingsModel.ChangeEmail(email.Text, repeatEmail.Text);
							if(result==null) {
								_Content();
								return;
							}
							// Stored before _Content runs, so the rebuilt form is prefilled with
							// the new address.
							PropertyStorage.AuthEmail=email.Text;
							await Notify(result, Title);
							_Content();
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
			var notifyView=new Views.NotifyLayoutView(this, view);
			if(Settings.IsDebugLogEnabled) {
				Content=new Views.DebugLogLayoutView(notifyView, GetType());
				return;
			}
			Content=notifyView;
		}
	}
}
