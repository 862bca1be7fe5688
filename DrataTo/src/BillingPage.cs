/*
 * Shows the holder and amount due for a recreational fishing licence identified by a token, and
 * starts payment for it. Each time the page appears, GetFormData fetches the licence record and
 * fills the labels. If the fetch fails, it swaps in a retry screen instead. The pay button
 * requests a payment link and pushes the payment gateway page with it. Both calls share one
 * activity indicator and lock the button while a request is pending.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;

using DrataTo.TO;
using DrataTo.Services;
using DrataTo.Enums;
namespace DrataTo
{
	public class BillingPage : BasePage
	{
		CustomButton btnSubmit;

		ActivityIndicator loadingView;
		AbsoluteLayout overlay;

		public String token = ""; 
		CustomLabel lbnameValue;
		CustomLabel lbsurnameValue;
		CustomLabel lbAmountValue;
		CustomLabel lbfishinglicenseValue;

		public BillingPage(string token)
		{
			this.token = token;
			this.Title = App.Title;
		

			btnSubmit = new CustomButton { Text = AppResources.Pay.ToUpper() };

			// The button is re-enabled before the result is checked, so a failed request leaves it
			// clickable for another try.
			btnSubmit.Clicked += async (sender, e) => {
				EnableControls(false);
				loadingView.IsRunning = true;

				// The language code follows bEnglish, giving "en" or "mt".
				var request = await new FormServices().Recreationallicensebuylink(bEnglish ? "en" : "mt", token);

				EnableControls(true); 
				loadingView.IsRunning = false;
				if (request.error == Error.Success)
				{
					ResponsePayOrderTO  payorder = (ResponsePayOrderTO)request.payload; 
					await Navigation.PushAsync(new PaymentGatewayPage(FormType.RecreationalFishingLicense, payorder.url,  this.token,  -1));
				}
				else
				{
					    await DisplayAlert(AppResources.Error, AppResources.ErrorSubmit, "OK"); 
				}
			};
		
			StackLayout contentArea = new StackLayout
			{
				Padding = new Thickness(15, 10, 15, 10),

				Children =
				{

				new CustomLabel { Text = AppResources.Name.ToUpper() , FontAttributes = FontAttributes.Bold},
				(lbnameValue = new CustomLabel { LineBreakMode = LineBreakMode.WordWrap}),
				 new CustomLabel { Text = AppResources.Surname.ToUpper() , FontAttributes = FontAttributes.Bold},
				(lbsurnameValue = new CustomLabel { LineBreakMode = LineBreakMode.WordWrap}),

				new CustomLabel { Text = AppResources.LicenseCode.ToUpper() , FontAttributes = FontAttributes.Bold},
				(lbfishinglicenseValue = new CustomLabel { LineBreakMode = LineBreakMode.WordWrap}),

				 new CustomLabel { Text = AppResources.Amount.ToUpper() , FontAttributes = FontAttributes.Bold},
				(lbAmountValue = new CustomLabel { LineBreakMode = LineBreakMode.WordWrap}),
				new BoxView { HeightRequest= 15},
				btnSubmit
				}

			};
			 
			// Row 0 is a 25-unit top gap, row 1 sizes to the title and row 2 is a 10-unit bottom
			// gap. Column 0 is a 10-unit left indent.
			var header = new Grid
			{
				RowDefinitions =
				{
			        new RowDefinition { Height = new GridLength (25)},	
					new RowDefinition { Height = new GridLength (1, GridUnitType.Auto)},
					new RowDefinition { Height = new GridLength (10)}
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength (10) },
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
				},
			};
			// The arguments are column 1, row 1, which puts the title in the indented, auto-sized
			// row.
			header.Children.Add(new CustomLabel { Text = AppResources.RecreationalAuthorization , FontSize = App.HeadingSize, TextColor = Color.White}, 1,1);
			header.BackgroundColor = App.headerColor;


			StackLayout pageLayout = new StackLayout
			{
				Children =
				{

				header,
				contentArea

				}
			};
		 

			// The indicator starts running so it shows before the first fetch completes.
			loadingView = new ActivityIndicator
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				IsRunning = true
			};

			ScrollView scrollView = new ScrollView()
			{
				 Content = pageLayout
			};
	 

			overlay = new AbsoluteLayout { };
			AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0f, 0f, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			// The scroll view is added with proportional bounds covering the whole layout. The
			// indicator is added after it, so it is drawn on top at the centre.
			overlay.Children.Add(scrollView, new Rectangle(0, 0, 1,  1), AbsoluteLayoutFlags.All);
			overlay.Children.Add(loadingView);

			Content = overlay;

		}


		public void EnableControls(bool enableControls) {
			btnSubmit.IsEnabled =  enableControls;
		}

		/// <summary>
		/// Trims a zero fraction. For example, 12.5 gives "12.50", while 12.0 gives "12.00", which
		/// ends in "00" and returns "12". Formatting uses the current culture.
		/// </summary>
		public static string DoFormat(double myNumber)
		{
			var s = string.Format("{0:0.00}", myNumber);

			if (s.EndsWith("00"))
			{
				return ((int)myNumber).ToString();
			}
			else
			{
				return s;
			}
		}


		/// <summary>
		/// Builds day/month/year with no zero padding.
		/// </summary>
		private String GetDateToString(DateTime time)
		{
			return time.Day.ToString() + "/" + time.Month.ToString() + "/" + time.Year.ToString();
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The call is not awaited, and it runs on every appearance, so the data also reloads
			// after returning from the payment page.
			this.GetFormData();
		}

		private async Task<bool> GetFormData()
		{
			loadingView.IsRunning = true;
			// The button is locked for the request and unlocked afterwards. A paid licence
			// disables it again below, so that disable must stay after the unlock.
			EnableControls(false);
			var request = await new FormServices().GetRecreationallicense(token);

			EnableControls(true);
			loadingView.IsRunning = false;

			if (request.error == Error.Success)
			{
				MarineRecreationalLicenseTO license = (MarineRecreationalLicenseTO)request.payload;

				lbnameValue.Text =  license.Name;
				lbsurnameValue.Text = license.Surname;
				lbfishinglicenseValue.Text = license.FishingLicense;
				var total = license.AmountDue;

				// AmountDue is treated as cents. For example, 1250 becomes 12.5 and displays as
				// "12.50 €".
				lbAmountValue.Text = DoFormat((double)total / 100) + " €";

				// Restores the normal layout in case a previous failure replaced it with the retry
				// screen.
				this.Content = overlay;

				if (license.Paid)
				{
					await DisplayAlert(AppResources.Error, AppResources.RecordAlreadyPaid, "OK");
					btnSubmit.IsEnabled = false;
				}
				return true;
			}
			else
			{
				CustomButton btnRetry = new CustomButton
				{
					Text = AppResources.Retry.ToUpper(),
				};

				btnRetry.Clicked += (sender, e) =>
				{
					// The retry starts a fresh fetch, and on success that fetch puts the overlay
					// back.
					GetFormData();
				};

				StackLayout stack = new StackLayout
				{
					Padding = new Thickness(20, 0, 20, 0),
					Children = {
						new CustomLabel { HorizontalTextAlignment = TextAlignment.Center, Text = AppResources.ErrLicenseInformation, LineBreakMode = LineBreakMode.WordWrap },
						btnRetry
					},

					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Center,
				};

				this.Content = stack;
				return false;
			}
		}
	}
}
