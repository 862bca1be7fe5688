/*
 * Builds and submits a professional fishing authorization form for one form type. The constructor
 * creates the entries, two district pickers (shown only for the Lampuki type), the buttons and a
 * header whose title depends on the form type. It stacks them in a scroll view under an
 * absolute-layout overlay that centres an activity indicator. The Submit handler checks the fields
 * in order and stops at the first failure with an alert and focus on that field. It then locks the
 * buttons, asks FormServices to verify the vessel registration and, only if that succeeds, posts a
 * MarineLicenseTO built from the fields; success returns to the dashboard, failure unlocks the
 * page and shows an error.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace DrataTo
{



	public class ProfessionalFishingFormPage : BasePage
	{
		CustomEntry entryName;
		CustomEntry entrySurname;
		CustomEntry entryEmail;
		CustomEntry entryEmailConfirm;
		CustomEntry entryVesselReg;
		CustomButton btnSubmit;
		CustomButton btnCancel;
		CustomEntry entryIdCard;
		/// <summary>
		/// Assigned near the end of the constructor; the Submit handler only touches it when
		/// clicked, after construction has finished, so the late assignment is in time.
		/// </summary>
		ActivityIndicator loadingView;
		AbsoluteLayout overlay;

		/// <summary>
		/// Both pickers share one items list whose index 0 is the select-district prompt, so
		/// SelectedIndex 0 means nothing chosen and the real districts are indices 1 to 11.
		/// </summary>
		DrataTo.Controls.CustomPicker pickerPrimaryDistrict;
		DrataTo.Controls.CustomPicker pickerSecondaryDistrict;

		/// <summary>
		/// formType sets the header title, decides whether the district pickers appear and are
		/// required, and is sent both to vessel verification and as the licence Type.
		/// </summary>
		public ProfessionalFishingFormPage(Enums.FormType formType)
		{
			Title = AppResources.ProfessionalAuthorization;
			entryName = new CustomEntry();
			entrySurname = new CustomEntry();
			entryEmail = new CustomEntry();
			entryVesselReg = new CustomEntry();
			entryIdCard = new CustomEntry();

			var list = new System.Collections.Generic.List<string>();
			list.Add(AppResources.SelectDistrict);
			list.Add("Marsaxlokk S/E (Xlokk) ISFEL");
			list.Add ("Marsaskala");
			list.Add ("Mġarr S/W (Lbic)");
			list.Add ("Mġarr N/E (Grigal)");
			list.Add ("Xlendi");
			list.Add ("Marsaxlokk S/W (Lbic) FUQ");
			list.Add ("Marsalforn");
			list.Add ("Żurrieq");
			list.Add ("San Pawl il-Baħar");
			list.Add ("Valletta");
			list.Add ("Ġnejna");

			pickerPrimaryDistrict = new Controls.CustomPicker ();
			pickerPrimaryDistrict.ItemsSource = list;
			// Starting on index 0 shows the prompt, which the Lampuki checks treat as no
			// selection.
			pickerPrimaryDistrict.SelectedIndex = 0;

			pickerSecondaryDistrict = new Controls.CustomPicker ();
			pickerSecondaryDistrict.ItemsSource = list;
			pickerSecondaryDistrict.SelectedIndex = 0;
			
			btnSubmit = new CustomButton { Text = AppResources.Submit.ToUpper() };
			btnCancel = new CustomButton { Text = AppResources.Cancel.ToUpper() };

			// Checks run top to bottom and return at the first failure: name, surname, ID card,
			// email, email match, districts for Lampuki, then vessel registration; nothing is sent
			// until all pass.
			btnSubmit.Clicked += async (sender, e) =>
			{

				if (string.IsNullOrEmpty(entryName.Text))
				{
					await this.DisplayAlert(AppResources.Error, AppResources.NameEmpty, "OK");
					entryName.Focus();
					return;
				}
				if (string.IsNullOrEmpty(entrySurname.Text))
				{
					await this.DisplayAlert(AppResources.Error, AppResources.SurnameEmpty, "OK");
					entrySurname.Focus();
					return;
				}
				if (string.IsNullOrEmpty(entryIdCard.Text))
				{
					await this.DisplayAlert(AppResources.Error, AppResources.IDCardNotValid, "OK");
					entryIdCard.Focus();
					return;
				}
				// The whole text must be one to seven digits followed by one letter, for example
				// "1234567M"; "x1234567Mx" fails.
				if (!Regex.IsMatch(entryIdCard.Text, @"^\d{1,7}[a-zA-Z]$"))
				{
					await this.DisplayAlert(AppResources.Error, AppResources.IDCardNotValid, "OK");
					entryIdCard.Focus();
					return;
				}
				if (string.IsNullOrEmpty(entryEmail.Text))
				{
					await this.DisplayAlert(AppResources.Error, AppResources.Emailaddressnotvalid, "OK");
					entryEmail.Focus();
					return;
				}
				if (!Regex.Match(entryEmail.Text, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$").Success)
				{
					await this.DisplayAlert(AppResources.Error, AppResources.Emailaddressnotvalid, "OK");
					entryEmail.Focus();
					return;
				}

				if (entryEmail.Text != entryEmailConfirm.Text)
				{
					await this.DisplayAlert(AppResources.Error, AppResources.Emaildoesnotmatch, "OK");
					entryEmail.Focus();
					return;
				}

				// For Lampuki only, the secondary district is checked before the primary; for
				// other form types the pickers are not on screen, stay at 0 and are not checked.
				if (formType == Enums.FormType.LampukiFishingLicense && pickerSecondaryDistrict.SelectedIndex == 0)
				{
					await this.DisplayAlert(AppResources.Error, AppResources.SelectDistrict, "OK");
					pickerSecondaryDistrict.Focus();
					return;
				}
				if (formType == Enums.FormType.LampukiFishingLicense && pickerPrimaryDistrict.SelectedIndex == 0)
				{
					await this.DisplayAlert(AppResources.Error, AppResources.SelectDistrict, "OK");
					pickerPrimaryDistrict.Focus();
					return;
				}
				// Both indices are non-zero by now, so this only rejects picking the same district
				// twice, for example primary 3 and secondary 3.
				if (formType == Enums.FormType.LampukiFishingLicense && pickerPrimaryDistrict.SelectedIndex == pickerSecondaryDistrict.SelectedIndex)
				{
					await this.DisplayAlert(AppResources.Error, AppResources.DifferentDistrict, "OK");
					pickerPrimaryDistrict.Focus();
					return;
				}


				if (string.IsNullOrEmpty(entryVesselReg.Text))
				{
					await this.DisplayAlert(AppResources.Error, AppResources.VesselRegNotValid, "OK");
					entryVesselReg.Focus();
					return;
				}

				// The buttons are locked and the spinner started before the network calls so
				// Submit and Cancel cannot be clicked while they run.
				EnableControls(false);
				loadingView.IsRunning = true;

				// Prefixes are tested on the lower-cased text: "valletta", then any "s", then
				// "mfc"; the "mfa" and "mfb" ifs are separate and override an earlier match. For
				// example "MFA 12" gives MFA, "SK12" gives S, and "X1" stays UNKOWN.
				DrataTo.Enums.VesselType vesselType = DrataTo.Enums.VesselType.UNKOWN;

				if (entryVesselReg.Text.ToLower().StartsWith("valletta"))
				{
					vesselType = Enums.VesselType.VALLETTA;
				}
				else if (entryVesselReg.Text.ToLower().StartsWith("s"))
				{
					vesselType = Enums.VesselType.S;
				}
				else if (entryVesselReg.Text.ToLower().StartsWith("mfc"))
				{
					vesselType = Enums.VesselType.MFC;
				}

				if (entryVesselReg.Text.ToLower().StartsWith("mfa"))
				{
					vesselType = Enums.VesselType.MFA;
				}
				if (entryVesselReg.Text.ToLower().StartsWith("mfb"))
				{
					vesselType = Enums.VesselType.MFB;
				}


				// District indices are sent as picked, so forms without pickers send 0 for both;
				// Lang is "en" when bEnglish is set, otherwise "mt"; Type and Vesseltype are the
				// enum values as ints.
				TO.MarineLicenseTO licenseTO = new TO.MarineLicenseTO
				{

					Name = entryName.Text,
					Surname = entrySurname.Text,
					Email = entryEmail.Text,
					IdCard = entryIdCard.Text,
					Lang = bEnglish ? "en" : "mt",
					Vesseltype = (int)vesselType,
					Type = (int)formType,
					VesselReg = entryVesselReg.Text,
					PrimaryDistrict = pickerPrimaryDistrict.SelectedIndex,
					SecondaryDistrict = pickerSecondaryDistrict.SelectedIndex
				};

				// The registration is verified for this form type first; any result other than
				// Success stops before posting and unlocks the page for another try.
				var verifyVessel = await new Services.FormServices().VerifyVesselForForm(entryVesselReg.Text, (int)formType);
				if (verifyVessel.error != Error.Success)
				{
					await this.DisplayAlert(AppResources.Error, AppResources.ErrorVerifyVessel, "OK");
					loadingView.IsRunning = false;
					EnableControls(true);
					return;
				}

				var result = await new Services.FormServices().PostMarineLicense(licenseTO);
				// The spinner stops and the buttons unlock whatever the post result was.
				loadingView.IsRunning = false;
				EnableControls(true);
				if (result.error == Error.Success)
				{
					// After the alert is dismissed the app shows the dashboard in place of this
					// page.
					await this.DisplayAlert(AppResources.Information, AppResources.ProfessionalLicenseSumitted, "OK");
					((App)Application.Current).ShowMainPage(PageType.Dashboard, "");
				}
				else
				{
					await this.DisplayAlert(AppResources.Error, AppResources.ErrorSubmit, "OK");
					EnableControls(true);
				}
			};

			// Cancel skips all checks and returns to the dashboard, dropping whatever was typed.
			btnCancel.Clicked += (sender, e) =>
			{
				((App)Application.Current).ShowMainPage(PageType.Dashboard, "");

			};

			// These email entries are the ones placed in the layout below and read by the Submit
			// handler, which reads the fields when clicked.
			entryEmail = new CustomEntry();
			entryEmailConfirm = new CustomEntry();
			
			// The top padding is chosen per platform through OnPlatform.
			var layoutViews = new StackLayout
			{
				Padding = new Thickness(10, this.OnPlatform(30, 20, 0), 10, 10),
				Children = {
					new CustomLabel{ Text=AppResources.Name.ToUpper()},
					entryName,
					new CustomLabel{Text=AppResources.Surname.ToUpper()},
					entrySurname,
					new CustomLabel{ Text=AppResources.IdCard.ToUpper()},
					entryIdCard,
					new CustomLabel{Text=AppResources.Email.ToUpper()},
					entryEmail,
					new CustomLabel{Text=AppResources.ConfirmEmail.ToUpper()},
					entryEmailConfirm,
					new CustomLabel{ Text= AppResources.VesselReg.ToUpper()},
					entryVesselReg
				}
			};

			// The district labels and pickers go between the vessel registration and the buttons,
			// only for Lampuki.
			if (formType == Enums.FormType.LampukiFishingLicense)
			{
				layoutViews.Children.Add(new CustomLabel { Text = AppResources.PrimaryDistrict.ToUpper() });
				layoutViews.Children.Add(pickerPrimaryDistrict);
				layoutViews.Children.Add(new CustomLabel { Text = AppResources.SecondaryDistrict.ToUpper() });
				layoutViews.Children.Add(pickerSecondaryDistrict);
			}

				layoutViews.Children.Add(btnSubmit);
				layoutViews.Children.Add(btnCancel);

			// Starts with the recreational title, which stays only if formType matches none of the
			// cases below.
			var lNameHeader = new CustomLabel { Text = AppResources.RecreationalFishingLicense, FontSize = App.HeadingSize, TextColor = Color.White };
			switch (formType)
			{
				case Enums.FormType.AlongiFishingLicense:
					lNameHeader.Text = AppResources.AlongiAuth;
					break;
				case Enums.FormType.LamparaFishingLicense:
					lNameHeader.Text = AppResources.LamparaAuth;
					break;
				case Enums.FormType.LampukiFishingLicense:
					lNameHeader.Text = AppResources.DolphinFishAuth;
					break;
				case Enums.FormType.SwordFishFishingLicense:
					lNameHeader.Text = AppResources.SwordfishAuth;
					break;
				case Enums.FormType.TartarunFishingLicense:
					lNameHeader.Text = AppResources.TartarunAuth;
					break;
				case Enums.FormType.TowingFinishingLicense:
					lNameHeader.Text = AppResources.TowingAuth;
					break;
				case Enums.FormType.TrawlingFinishingLicense:
					lNameHeader.Text = AppResources.TrawlingAuth;
					break;
				case Enums.FormType.TunaFishingLicense:
					lNameHeader.Text = AppResources.TunaAuth;
					break;
			}

			// A 25-unit row sits above the title, which is placed at column 1, row 1, so the
			// 10-unit first column indents it; the two later rows add spacing.
			var layoutHeader = new Grid
			{

				RowDefinitions = {
					new RowDefinition{ Height= new GridLength(25)},
					new RowDefinition{Height=new GridLength(1,GridUnitType.Auto)},
					new RowDefinition{Height=new GridLength( 10)},
					new RowDefinition{ Height= new GridLength(1, GridUnitType.Auto) },
					new RowDefinition{Height=new GridLength(10)},

				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = new GridLength(10) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				},



				Children = {

					{lNameHeader,1,1 },
				}
			};

			layoutHeader.BackgroundColor = App.headerColor;

			var layoutMain = new StackLayout
			{
				Children = { layoutHeader, layoutViews },
			};




			loadingView = new ActivityIndicator()
			{

				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,

				IsRunning = false
			};

			var scrollview = new ScrollView()
			{
				Content = layoutMain
			};

			overlay = new AbsoluteLayout();

			AbsoluteLayout.SetLayoutFlags(scrollview, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(scrollview, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
			// A proportional position of .5,.5 with auto size centres the indicator over the page.
			AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			// The scroll view fills the whole overlay; the indicator is added after it, so it
			// draws on top.
			overlay.Children.Add(scrollview, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			overlay.Children.Add(loadingView);

			Content = overlay;

			 


		}
		/// <summary>
		/// Only the two buttons are toggled; entries and pickers stay editable while a submission
		/// is in progress.
		/// </summary>
		public void EnableControls(bool enableControls)
		{
			btnSubmit.IsEnabled = enableControls;
			btnCancel.IsEnabled = enableControls;
		}
	}
}
