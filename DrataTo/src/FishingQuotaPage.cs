/*
 * Builds a form for logging a fishing quota catch and posts it through FormServices. The
 * constructor creates the controls, wires the Submit and Cancel handlers, and lays the fields out
 * in a scrolling stack under a coloured heading, with a spinner centred over them in an absolute
 * overlay. Submit checks the fields one by one in a fixed order and stops at the first failure
 * with an alert and focus on that field. Only when every check passes does it disable the buttons,
 * post the record, and then either return to the dashboard or report an error. Cancel returns to
 * the dashboard without posting.
 */
using System;

using Xamarin.Forms;
using DrataTo.Controls;
using System.Collections.Generic;
using static DrataTo.BasePage;
using System.Text.RegularExpressions;
using DrataTo.Services;
using DrataTo.Enums;

namespace DrataTo
{
	public class FishingQuotaPage : BasePage
	{
		/// <summary>
		/// Controls are fields so the Submit handler and EnableControls can still reach them after
		/// the constructor returns.
		/// </summary>
		CustomEntry entryEmail, entryWeightInKg, entryHeads, entryEmailConfirm, entryVesselReg;
		CustomButton btnSubmit, btnCancel;
		CustomDatePicker datePicker;
		ActivityIndicator loadingView;
		AbsoluteLayout overlay;
		CustomPicker speciesPicker;
		public FishingQuotaPage()
		{
			Title = AppResources.FishingQuotaLog;
			// Index 0 holds the prompt and the two species sit at 1 and 2; that index is what gets
			// posted as Species, so reordering this list changes the submitted values.
			List<string> speciesList = new List<string>();
			speciesList.Add(AppResources.SelectSpecies);
			speciesList.Add(bEnglish ? "Dolphin Fish" : "Lampuki");
			speciesList.Add(bEnglish ? "Albacore" : "Alongi");
			speciesPicker = new CustomPicker();
			speciesPicker.ItemsSource = speciesList;
			speciesPicker.SelectedIndex = 0;
			datePicker = new CustomDatePicker();

			entryEmail = new CustomEntry();

			entryVesselReg = new CustomEntry();

			btnSubmit = new CustomButton { Text = AppResources.Submit.ToUpper() };
			btnCancel = new CustomButton { Text = AppResources.Cancel.ToUpper() };
			// The handler reads the control fields when tapped, not when subscribed, so it uses
			// the entries and spinner assigned further down in this constructor.
			btnSubmit.Clicked += async (sender, e) =>
			{
				if(String.IsNullOrEmpty(entryEmail.Text))
				{
					await DisplayAlert(AppResources.Error, AppResources.Emailaddressnotvalid, "OK");
					entryEmail.Focus();
					return;
				}

					if (!Regex.Match(entryEmail.Text, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$").Success)
				{
					await DisplayAlert(AppResources.Error, AppResources.Emailaddressnotvalid, "OK");
					entryEmail.Focus();
					return;
				}

				if (entryEmail.Text != entryEmailConfirm.Text)
				{
					await DisplayAlert(AppResources.Error, AppResources.Emaildoesnotmatch, "OK");
					entryEmail.Focus();

					return;
				}

				// Empty or non-numeric weight and heads are refused here; a decimal weight is
				// rounded to whole kilograms below.
				double weightInKg;
				if (!double.TryParse(entryWeightInKg.Text, out weightInKg))
				{
					await DisplayAlert(AppResources.Error, AppResources.SpecifyWeightInKg, "OK");
					entryWeightInKg.Focus();

					return;
				}

				int heads;
				// int.TryParse refuses fractions, so "2.5" heads is rejected even though the same
				// text is accepted as a weight.
				if (!int.TryParse(entryHeads.Text, out heads))
				{
					await DisplayAlert(AppResources.Error, AppResources.SpecifyHeads, "OK");
					entryHeads.Focus();

					return;
				}

				if (string.IsNullOrEmpty(entryVesselReg.Text))
				{
					await DisplayAlert(AppResources.Error, AppResources.VesselRegNotValid, "OK");
					entryVesselReg.Focus();

					return;
				}
				// Index 0 is the prompt entry, so this catches a form where no species was chosen.
				if (speciesPicker.SelectedIndex == 0)
				{
					await DisplayAlert(AppResources.Error, AppResources.SelectSpecies, "OK");
					speciesPicker.Focus();
					return;
				}
				// The buttons are disabled and the spinner started before the await, so neither
				// button can be tapped again while the request runs.
				EnableControls(false);
				loadingView.IsRunning = true;

				// AwayFromZero sends 2.5 to 3 and 2.4 to 2, where the default banker's rounding
				// would send 2.5 to 2.
				int weight = (int)Math.Round(weightInKg, MidpointRounding.AwayFromZero);
				TO.FishingQuoteLogTO quotaLog = new TO.FishingQuoteLogTO
				{
					Email = entryEmail.Text,
					Vessel = entryVesselReg.Text,
					Species = speciesPicker.SelectedIndex,
					Heads = heads,
					Weighinkgs = weight,
					ReportDate = datePicker.Date
				};
				// Species goes out as the list index rather than its text, so the same value is
				// posted whichever language labels are shown.
				Request req = await new FormServices().PostFishingQuota(quotaLog);
				loadingView.IsRunning = false;
				EnableControls(true);
				// On success the user returns to the dashboard after closing the alert; on failure
				// the page stays with its entries filled so they can be sent again.
				if (req.error == Error.Success)
				{
					await DisplayAlert(AppResources.Information, AppResources.FishingQuotaSubmitted, "OK");
					((App)Application.Current).ShowMainPage(PageType.Dashboard, "");
				}
				else
				{
					await DisplayAlert(AppResources.Error, AppResources.ErrorSubmit, "OK");
					EnableControls(true);
				}
			};
			// Cancel leaves without validating or posting anything.
			btnCancel.Clicked += (sender, e) =>
			{
				((App)Application.Current).ShowMainPage(PageType.Dashboard, "");
			};
			entryEmail = new CustomEntry();
			entryEmailConfirm = new CustomEntry();
			entryWeightInKg = new CustomEntry();
			entryWeightInKg.Keyboard = Keyboard.Numeric;
			entryHeads = new CustomEntry();
			entryHeads.Keyboard = Keyboard.Numeric;
            

			var stackLayout = new StackLayout
			{
				Padding = new Thickness(10, OnPlatform(30, 20, 0), 10, 10),
				Children = {
											new CustomLabel ()
		{
						Text = AppResources.VesselReg.ToUpper()
					},
					entryVesselReg,
					new CustomLabel
					{
						Text = AppResources.Email.ToUpper()
					},
					entryEmail, 
					 new CustomLabel
					{
						Text = AppResources.ConfirmEmail.ToUpper()
					},
					entryEmailConfirm,
					new CustomLabel()
					{
						Text = AppResources.WeightInKg.ToUpper()
					},
					entryWeightInKg, 
					 new CustomLabel()
					{
						Text = AppResources.Heads.ToUpper()
					},
					entryHeads,
					 new CustomLabel()
					{
						Text = AppResources.Species.ToUpper()
					},
					speciesPicker,
					new CustomLabel()
					{
						Text = AppResources.Date.ToUpper()
					},
					datePicker
				}
			};
			stackLayout.Children.Add(btnSubmit);
			stackLayout.Children.Add(btnCancel);



			// Header grid with a 25-unit top spacer, auto-sized rows, 10-unit spacers and a
			// 10-unit left column that indents the heading placed at column 1, row 1.
			var grid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength (25) },
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) },
					new RowDefinition { Height = new GridLength (10) },
					new RowDefinition { Height = new GridLength (1, GridUnitType.Auto) },
					new RowDefinition { Height = new GridLength (10) }
				},
				ColumnDefinitions =                
                {
					new ColumnDefinition { Width = new GridLength (10) },
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
				}
			};

			var heading = new CustomLabel()
			{
				Text = AppResources.EnterQuota,
				FontSize = App.HeadingSize,
				TextColor = Color.White
			};
			grid.Children.Add(heading, 1, 1);
			grid.BackgroundColor = App.headerColor;
			var stack = new StackLayout
			{
				Children = { grid, stackLayout }
			};
			loadingView = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsRunning = false };
			var scrlView = new ScrollView { Content = stack };
			overlay = new AbsoluteLayout();
			AbsoluteLayout.SetLayoutFlags(scrlView, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(scrlView, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(loadingView, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			// The scroll view fills the whole overlay; the spinner, added after it, is drawn on
			// top at the proportional centre (0.5, 0.5).
			overlay.Children.Add(scrlView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			overlay.Children.Add(loadingView);
			Content = overlay;
		}
		/// <summary>
		/// Toggles only the two buttons; the entries and pickers stay editable while a post is in
		/// flight.
		/// </summary>
		public void EnableControls(bool enableControls)
		{
			btnSubmit.IsEnabled = enableControls;
			btnCancel.IsEnabled = enableControls;
		}
	}
}
