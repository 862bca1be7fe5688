/*
 * Builds the app's home screen as a two-by-two grid of tiles, each opening another page, and runs
 * a QR scan flow. Every tile stacks a coloured BoxView, a caption placed 10 units from the cell's
 * top-left, a centred image, and a transparent Button on top that takes the tap. All four tap
 * handlers return early while loadingView.IsRunning is set, and the QR flow sets it during its
 * catalogue request, so no navigation starts mid-lookup. The QR flow pushes a scanner page, parses
 * the scanned text into an id, fetches a park or an entry, then pops the scanner and pushes the
 * matching detail page. OnAppearing shows a one-time email failure alert when the constructor was
 * given emailerror true.
 */
using System;

using Xamarin.Forms;
using System.Linq;

using ZXing.Net.Mobile.Forms;

namespace DrataTo
{
	public class Dashboard : BasePage
	{
		/// <summary>
		/// Recreated on each QR tap; the field lets the scan-result handler reach the scanner it
		/// belongs to so it can stop scanning.
		/// </summary>
		ZXingScannerPage scanPage;
		/// <summary>
		/// Its IsRunning value serves as the busy flag checked at the start of every tile's tap
		/// handler.
		/// </summary>
		ActivityIndicator loadingView;
		/// <summary>
		/// Set from the constructor and cleared the first time OnAppearing sees it, so the alert
		/// shows only once.
		/// </summary>
		bool emailerror;

		public Dashboard(bool emailerror = false)
		{
			Title = App.Title;
			this.emailerror = emailerror;

			Image recordImg = new Image
			{
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("record")
			};

			Image formImg = new Image
			{
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("form")
			};

			Image searchImg = new Image
			{
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("Search")
			};

			Image qrImg = new Image
			{
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromFile("qrcode")
			};
			/* App Layout */
			var relRecord = new CustomLabel { Text = AppResources.DashboardMarineOrganisms, HorizontalTextAlignment = TextAlignment.Start, FontSize = 13, TextColor = App.TextColor, LineBreakMode = LineBreakMode.WordWrap };
			var relSearch = new CustomLabel { Text = AppResources.DashboardSearchFloraFauna, HorizontalTextAlignment = TextAlignment.Start, FontSize = 13, TextColor = App.TextColor };
			var relQR = new Label { Text = AppResources.DashboardQRCode, HorizontalTextAlignment = TextAlignment.Start, FontSize = 13, TextColor = App.TextColor };
			var relForms = new CustomLabel { Text = AppResources.DashboardForms, HorizontalTextAlignment = TextAlignment.Start, FontSize = 13, TextColor = App.TextColor, LineBreakMode = LineBreakMode.WordWrap };

			var lRecord = new StackLayout { Children = { recordImg }, 
				HorizontalOptions = LayoutOptions.CenterAndExpand, 
				VerticalOptions = LayoutOptions.CenterAndExpand };
			var lForms = new StackLayout { Children = { formImg }, 
				HorizontalOptions = LayoutOptions.CenterAndExpand, 
				VerticalOptions = LayoutOptions.CenterAndExpand };
			var lSearch = new StackLayout { Children = { searchImg },
				HorizontalOptions = LayoutOptions.CenterAndExpand, 
				VerticalOptions = LayoutOptions.CenterAndExpand };
			var lQR = new StackLayout { Children = { qrImg }, 
				HorizontalOptions = LayoutOptions.CenterAndExpand, 
				VerticalOptions = LayoutOptions.CenterAndExpand };

			// Two equal star rows and two equal star columns split the page into four equal tiles;
			// spacing is set to zero below so the tile colours meet without gaps.
			var grid = new Grid {
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star)}
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				}
			};

			loadingView = new ActivityIndicator
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				IsRunning = false
			};

			var relRecordLayout = new RelativeLayout();
			relRecordLayout.Children.Add(
						relRecord,
						Constraint.Constant(10),
						Constraint.Constant(10)
			);

			var relSearchLayout = new RelativeLayout();
			relSearchLayout.Children.Add(
						relSearch,
						Constraint.Constant(10),
						Constraint.Constant(10)
			);

			var relQRLayout = new RelativeLayout();
			relQRLayout.Children.Add(
					   relQR,
					   Constraint.Constant(10),
					   Constraint.Constant(10)
			);

			var relFormsLayout = new RelativeLayout();
			relFormsLayout.Children.Add(
					   relForms,
					   Constraint.Constant(10),
					   Constraint.Constant(10)
			);

			// These fill-and-expand buttons are added last in each cell, so they sit over the
			// image and caption and take taps anywhere on the tile.
			Button record = new Button { BackgroundColor = Color.Transparent, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand };
			Button search = new Button { BackgroundColor = Color.Transparent, 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand };
			Button qr = new Button { BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand };
			Button forms = new Button { BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.FillAndExpand };

			BoxView recordBG = new BoxView { BackgroundColor = Color.FromRgb(230, 240, 225) };
			BoxView formBG = new BoxView { BackgroundColor = Color.FromRgb(215, 236, 209) };
			BoxView searchBG = new BoxView { BackgroundColor = Color.FromRgb(218, 234, 196) };
			BoxView qrBG = new BoxView { BackgroundColor = Color.FromRgb(255, 255, 255) };

			// Later children in a cell draw above earlier ones, which is why each cell adds
			// background, caption, image, then button in that order.
			grid.Children.Add(recordBG, 0, 0);
			grid.Children.Add(relRecordLayout, 0, 0);
			grid.Children.Add(lRecord, 0, 0);
			grid.Children.Add(record, 0, 0);

			grid.Children.Add(formBG, 1, 0);
			grid.Children.Add(relSearchLayout, 1, 0);
			grid.Children.Add(lSearch, 1, 0);
			grid.Children.Add(search, 1, 0);

			grid.Children.Add(searchBG, 0, 1);
			grid.Children.Add(relQRLayout, 0, 1);
			grid.Children.Add(lQR, 0, 1);
			grid.Children.Add(qr, 0, 1);

			grid.Children.Add(qrBG, 1, 1);
			grid.Children.Add(relFormsLayout, 1, 1);
			grid.Children.Add(lForms, 1, 1);
			grid.Children.Add(forms, 1, 1);

			grid.VerticalOptions = LayoutOptions.FillAndExpand;
			grid.ColumnSpacing = 0;
			grid.RowSpacing = 0;

			Content = grid;

			record.Clicked += async (s, e) =>
			{
				if (this.loadingView.IsRunning)
				{
					return;
				}

				await Navigation.PushAsync(new AddPhotoPage(true));
			};

			search.Clicked += async (s, e) =>
			{
				if (this.loadingView.IsRunning)
				{
					return;
				}

				await Navigation.PushAsync(new SearchCategoryPage());
			};

			forms.Clicked += async (s, e) =>
			{
				if (this.loadingView.IsRunning)
				{
					return;
				}

				await Navigation.PushAsync(new FormListPage());
			};

			qr.Clicked += async (s, e) =>
			{
				if (this.loadingView.IsRunning)
				{
					return;
				}

				scanPage = new ZXingScannerPage();
				scanPage.Title = App.Title;

				scanPage.OnScanResult += async (result) =>
				{
					// Stops scanning first so no further results arrive while this one is being
					// handled.
					scanPage.IsScanning = false;

					int entryID = -1;
					bool bPark = false;
					string text = "";

					// A "|Park" marker selects a park lookup and every occurrence is removed
					// before parsing, so "42|Park" gives id 42 with bPark true, while plain "42"
					// gives entry 42.
					if (result.Text.Contains("|Park"))
					{
						text = result.Text;
						text = text.Replace("|Park", "");
						bPark = true;
					}
					else
					{
						text = result.Text;
						bPark = false;
					}

					//check result to see if int or not; if not, the scanner closes with the error.
					if (!int.TryParse(text, out entryID) || entryID == -1)
					{
						// Text such as "abc" fails to parse and "-1" parses to the sentinel; both
						// close the scanner and show the error without making any request.
						Device.BeginInvokeOnMainThread(async () =>
						{
							await Navigation.PopAsync();
							await DisplayAlert(AppResources.Error, AppResources.FailedRetreiveInformation, "OK");
						});
						return;
					}

					// Navigation, alerts and the loadingView changes below are all run through
					// Device.BeginInvokeOnMainThread.
					Device.BeginInvokeOnMainThread(async () =>
					{
						if (bPark)
						{
							// IsRunning stays true across the await, so tile taps are ignored
							// until the park reply arrives.
							loadingView.IsRunning = true;
							Request request = await new CatalogueServices().GetPark(entryID);
							loadingView.IsRunning = false;

							if (request.error == Error.Success)
							{
								// The scanner is popped before the detail page is pushed, so Back
								// from the detail returns to the dashboard rather than the
								// scanner.
								await Navigation.PopAsync();
								await Navigation.PushAsync(new ParkDetail((ParkTO)request.payload, false));
							}
							else
							{
								await Navigation.PopAsync();
								await DisplayAlert(AppResources.Error, AppResources.FailedRetreiveInformation, "OK");
							}
						}
						else
						{
							loadingView.IsRunning = true;
							// Same flow as the park branch, but for a catalogue entry shown in
							// MarineDetailPage.
							Request request = await new CatalogueServices().GetEntry(entryID);
							loadingView.IsRunning = false;

							if (request.error == Error.Success)
							{
								await Navigation.PopAsync();
								await Navigation.PushAsync(new MarineDetailPage((EntryTO)request.payload));
							}
							else
							{
								await Navigation.PopAsync();
								await DisplayAlert(AppResources.Error, AppResources.FailedRetreiveInformation, "OK");
							}
						}
					});
				};

				// The result handler is attached before the page is pushed, so no scan can arrive
				// unhandled.
				await Navigation.PushAsync(scanPage);
			};


		}

		protected override void OnAppearing()
		{
			if (emailerror)
			{
				// Cleared before the alert so later returns to this page do not repeat it; the
				// alert is not awaited.
				emailerror = false;

				DisplayAlert(App.Title, AppResources.FailedToSendEmail, "OK");
			}
		}


	}
}
