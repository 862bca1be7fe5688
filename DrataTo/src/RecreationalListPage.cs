/*
 * Shows the recreational fishing authorisations open at the current time and opens the form for
 * the one tapped. The constructor shows only a spinner. The first time the page appears, it
 * fetches the licence period settings and adds one row for each authorisation whose window
 * contains the current time. With at least one row, InitForm swaps in a list whose taps push
 * RecreationFishingFormPage for that row's form type; with none, or when the request fails, a
 * centred not-available message replaces the content.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using DrataTo.Services;
using DrataTo.Enums;
using static DrataTo.BasePage;

namespace DrataTo
{
	public class RecreationalListPage : BasePage
	{
		public List<FormTO> forms;
		public ListView list;
		ZXing.Net.Mobile.Forms.ZXingScannerPage scanPage;
		ActivityIndicator loadingView;

		bool scanning;

		public RecreationalListPage()
		{

			AbsoluteLayout overlay = new AbsoluteLayout();

			loadingView = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsRunning = false };
			AbsoluteLayout.SetLayoutFlags(loadingView, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			overlay.Children.Add(loadingView);

			Content = overlay;

		}


		/// <summary>
		/// Set on the first load so later appearances keep what was built instead of fetching
		/// again.
		/// </summary>
		bool Init;

		static object objlock = false;
		protected override void OnAppearing()
		{
			// Another handler is added on every appearance; the Init check in Page_Appearing makes
			// every run after the first return at once.
			Appearing += Page_Appearing;
			base.OnAppearing();
		}
		async void Page_Appearing(object sender, EventArgs e)
		{
			if(Init)
			{
				return;
			}
			// Set before the await, so an Appearing raised while the request is still pending does
			// not start a second fetch.
			Init = true;
			Title = AppResources.FormDetails;
			loadingView.IsRunning = true;
			Request req = await new FormServices().GetRecreationalLicensePeriod();
			loadingView.IsRunning = false;
			if(req.error == Error.Success)
			{
				// The payload is cast without a check, so a success result must carry this
				// settings type.
				DrataTo.TO.MarineRecreationalLicenseSettingTO c = (DrataTo.TO.MarineRecreationalLicenseSettingTO)req.payload;
				DateTime dt = DateTime.Now;
				// Each Id is cast back to FormType when the row is tapped.
				forms = new List<FormTO>();
				// Both ends are inclusive and compared against local DateTime.Now, so a window
				// whose To equals the current moment still adds its row; the three windows are
				// checked independently, so zero to three rows result.
				if (dt >= c.From && dt <= c.To)
					forms.Add(new FormTO { Name = bEnglish ? "BFT Authorisation" : "Awtorizzazzjoni għat-Tonn", Id = (int)FormType.RecreationalFishingLicense });
				if (dt >= c.AlongiRecFrom && dt <= c.AlongiRecTo)
					forms.Add(new FormTO { Name = bEnglish ? "Albacore Authorisation" : "Awtorizzazzjoni għall-Alongi", Id = (int)FormType.RecreationalAlongiFishingLicense });
				if (dt >= c.LampukiRecFrom && dt <= c.LampukiRecTo)
					forms.Add(new FormTO { Name = bEnglish ? "Dolphinfish Authorisation" : "Awtorizzazzjoni għall-Lampuki", Id = (int)FormType.RecreationalLampukiFishingLicense });
				if (forms.Count > 0)
				{
					InitForm();
				}
				else
				{

					Content = new StackLayout
					{
						Padding = new Thickness(20, 0, 20, 0),
						Children = { new CustomLabel { HorizontalTextAlignment = TextAlignment.Center, Text = AppResources.RecreationalNotAvailable, LineBreakMode = LineBreakMode.MiddleTruncation } },
						VerticalOptions = LayoutOptions.CenterAndExpand,
						HorizontalOptions = LayoutOptions.Center
					};

				}
			}
			else
				Content = new StackLayout
				{
					Padding = new Thickness(20, 0, 20, 0),
					Children = { new CustomLabel { HorizontalTextAlignment = TextAlignment.Center, Text = AppResources.RecreationalNotAvailable, LineBreakMode = LineBreakMode.MiddleTruncation } },
					VerticalOptions = LayoutOptions.CenterAndExpand,
					HorizontalOptions = LayoutOptions.Center
				};
		}
		/// <summary>
		/// Replaces the whole page content, including a new spinner in loadingView, so the spinner
		/// from the constructor is no longer on screen.
		/// </summary>
		public void InitForm ()
		{
			
			AbsoluteLayout overlay = new AbsoluteLayout();
			list = new ListView();
			list.ItemTemplate = new DataTemplate(typeof(FormCustomCell));
			list.ItemsSource = forms;
			list.SeparatorVisibility = SeparatorVisibility.None;
			// Rows have a fixed height rather than sizing to their content.
			list.RowHeight = 95;

			loadingView = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsRunning = false };
			StackLayout layout = new StackLayout { Padding = new Thickness(10, OnPlatform(20, 20, 0), 10, 10), Children = { list } };
			overlay = new AbsoluteLayout();
			Content = overlay;
			AbsoluteLayout.SetLayoutFlags(layout, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			AbsoluteLayout.SetLayoutFlags(loadingView, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
			overlay.Children.Add(layout, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			overlay.Children.Add(loadingView);


			list.ItemTapped += async (sender, e) =>
			{
				FormTO f = (FormTO)e.Item;
				// The pushed page goes onto this page's navigation stack, so going back returns to
				// this list, which Init keeps from being rebuilt.
				await Navigation.PushAsync(new RecreationFishingFormPage((FormType)f.Id));
			};

		}
	}
}
