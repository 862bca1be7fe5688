/*
 * Shows a paged news list and a detail page for one item. NewsPage loads page 1 of 20 items from
 * CatalogueServices.GetNews on its first appearance. It then fetches the next page each time the
 * last loaded row appears, appending to an ObservableCollection the ListView is bound to. Titles
 * are overwritten with the Maltese text when bEnglish is false, so the bound Title shows the
 * chosen language. Tapping a row opens NewsDetailPage, which renders date, title and description
 * as HTML in a web view with platform-specific styling, and an ActivityIndicator's IsRunning
 * doubles as a guard against overlapping page requests.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using System.Threading.Tasks;
using System.Linq;
using System.Net;

namespace DrataTo
{
	public class NewsDetailPage : BasePage
	{
		CustomButton backBtn;

		public NewsDetailPage(NewsTO newsTO)
		{
			this.Title = App.Title;

			// bEnglish picks the English or Maltese text, here and in the HTML below.
			backBtn = new CustomButton { Text = bEnglish ? "CLOSE" : "AGĦLAQ" };
			backBtn.Clicked += async (sender, e) =>
			{
				await Navigation.PopAsync();
			};

			// Rows: 25-unit top pad, auto-height heading, 10-unit bottom pad, star-sized web view,
			// auto-height close button; column 0 is a 10-unit left gutter.
			Grid mainGrid = new Grid();
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			Label headerlbl = new Label { Text = bEnglish ? "NEWS & EVENTS DETAIL" : "DETTALJI TAL-AĦBARIJIET U AVVENIMENTI", FontSize = App.HeadingSize, TextColor = Color.White };

			//Header
			BoxView headerBG = new BoxView { BackgroundColor = App.headerColor };
			mainGrid.Children.Add(headerBG, 0, 0);
			// The header colour spans both columns and the first three rows, so the heading in row
			// 1, column 1 sits on a band padded above, below and on the left.
			Grid.SetColumnSpan(headerBG, 2);
			Grid.SetRowSpan(headerBG, 3);

			mainGrid.Children.Add(headerlbl, 1, 1);

			DrataTo.Controls.CustomWebView webview = new DrataTo.Controls.CustomWebView
			{
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			var htmlSource = new HtmlWebViewSource();

			var customStyleForAndroid ="<head><style> body, p, h1 {font-family: 'Roboto';color: rgb(" + App.TextColorRef + ");text-align: justify} body { font-size: "+ App.HtmlSize +";padding: 8px}</style></head>";
			var customStyleForiOS = "<head><style> body, p, h1 {font-family: 'San Francisco', sans-serif;color: rgb(" + App.TextColorRef + ");text-align: justify} body { font-size: " + App.HtmlSize + ";padding: 8px}</style></head>";

			// Only the font family differs between the two styles; text colour and size come from
			// App.TextColorRef and App.HtmlSize.
			var customStyle = Device.RuntimePlatform == Device.iOS ? customStyleForiOS : customStyleForAndroid;


			string html = "<html><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" + customStyle + "<body>";
			html += "<h4>" + (bEnglish ? "Date" : "Data") + "</h4>";
			// Date, title and description are all HTML-encoded before insertion, so markup
			// characters in the data show as text.
			html += "<p align=\"justify\">" + WebUtility.HtmlEncode(Convert.ToString(newsTO.Date)) + "</p>";
			html += "<h4>" + WebUtility.HtmlEncode(bEnglish ? newsTO.Title : newsTO.TitleMT) + "</h4>";
			html += "<p align=\"justify\">" + TextToHtml(bEnglish ? newsTO.Description : newsTO.DescriptionMT) + "</p>";
			html += "</body></html>";
			htmlSource.Html = html;
			webview.Source = htmlSource;
			mainGrid.Children.Add(webview, 0, 3);
			Grid.SetColumnSpan(webview, 2);

			StackLayout backLayout = new StackLayout
			{
				Children ={
					backBtn
				},
				Padding = new Thickness(10, 10, 10, 10)
			};

			mainGrid.Children.Add(backLayout, 0, 4);
			Grid.SetColumnSpan(backLayout, 2);


			Content = mainGrid;

		}

		/// <summary>
		/// HTML-encodes text and keeps its layout: each line break of any style becomes one
		/// &lt;br&gt; and runs of spaces stay visible. All breaks are first turned into \r so a
		/// \r\n pair does not yield two &lt;br&gt;. For "a\r\nb  c" the result is "a&lt;br&gt;\r\nb
		/// &amp;nbsp;c". The text must be non-null, since Replace runs on HtmlEncode's result.
		/// </summary>
		public static string TextToHtml(string text)
		{
			text = WebUtility.HtmlEncode(text);
			text = text.Replace("\r\n", "\r");
			text = text.Replace("\n", "\r");
			text = text.Replace("\r", "<br>\r\n");
			// Each pair keeps one ordinary space, so three spaces become " &nbsp; " and the
			// browser does not collapse them.
			text = text.Replace("  ", " &nbsp;");
			return text;
		}

	}


	public class NewsPage : BasePage
	{
		ListView list;

		ActivityIndicator loadingView;

		AbsoluteLayout overlay;

		/// <summary>
		/// Bound to the ListView; appending here adds rows without resetting the list.
		/// </summary>
		ObservableCollection<NewsTO> lstEntry = new ObservableCollection<NewsTO>();

		/// <summary>
		/// page is the last page loaded, starting at 1; pagesize is sent with every request.
		/// </summary>
		int page = 1;
		int pagesize = 20;

		public NewsPage()
		{
			Title = App.Title;

			//Set data template
			DataTemplate itemTemplate = new DataTemplate(typeof(TextCell));
			// After loading, Title holds the language-chosen title; Date is shown as the detail
			// line.
			itemTemplate.SetBinding(TextCell.TextProperty, "Title");
			itemTemplate.SetBinding(TextCell.DetailProperty, "Date");
			itemTemplate.SetValue(TextCell.TextColorProperty, App.TextColor);
			itemTemplate.SetValue(TextCell.DetailColorProperty, App.TextColor);

			list = new ListView { ItemsSource = lstEntry, ItemTemplate = itemTemplate };

			StackLayout mainView = new StackLayout
			{
				Children ={
					list
				},
				Padding = new Thickness(0, Device.OnPlatform(iOS: 30, Android: 20, WinPhone: 0), 0, 10)
			};

			Grid grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			Label headerlbl = new Label { Text = AppResources.NewsEvents, FontSize = App.HeadingSize, TextColor = Color.White };
			grid.Children.Add(headerlbl, 1, 1);
			grid.BackgroundColor = App.headerColor;


			StackLayout mainStack = new StackLayout
			{
				Children = {
					grid, mainView
				}
			};

			this.loadingView = new ActivityIndicator
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				IsRunning = false
			};

			// The tapped NewsTO already has its Title swapped for the chosen language; the push is
			// not awaited.
			list.ItemTapped += (sender, e) =>
			{
				this.Navigation.PushAsync(new NewsDetailPage((NewsTO)e.Item));
			};

			list.ItemAppearing += async (sender, e) =>
			 {
				 var items = (sender as ListView).ItemsSource as System.Collections.IList;

				 // An empty list never enters this branch because no item appears, and a page still
				 // loading (spinner running) is not asked for again.
				 if (items != null && e.Item == items[items.Count - 1] && !this.loadingView.IsRunning)
				 {
					 this.loadingView.IsRunning = true;
					 // Requests page + 1 and bumps page only on success, so a failed request is
					 // retried for the same page when the last row appears again; an empty
					 // successful reply still advances page.
					 Request request = await new CatalogueServices().GetNews(this.page + 1, this.pagesize);

					 if (request.error == Error.Success)
					 {
						 List<NewsTO> lstNews = (List<NewsTO>)request.payload;

						 foreach (NewsTO news in lstNews)
						 {
							 news.Title = bEnglish ? news.Title : news.TitleMT;
							 lstEntry.Add(news);
						 }

						 this.page++;
					 }

					 // Cleared on success and failure alike, so a later scroll to the end can
					 // start the next request.
					 this.loadingView.IsRunning = false;
				 }
			 };

			list.HasUnevenRows = true;

			


			overlay = new AbsoluteLayout();

			AbsoluteLayout.SetLayoutFlags(
				mainStack,
				AbsoluteLayoutFlags.PositionProportional);

			AbsoluteLayout.SetLayoutBounds(
				mainStack,
				new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));




			AbsoluteLayout.SetLayoutFlags(
				loadingView,
				AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(
				loadingView,
				new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


			// mainStack fills the whole overlay with proportional bounds 0,0,1,1, and loadingView,
			// added after it, draws above it at the proportional centre set earlier.
			overlay.Children.Add(
					mainStack,
					new Rectangle(0, 0, 1, 1),
					AbsoluteLayoutFlags.All
			);

			overlay.Children.Add(this.loadingView);

			Content = overlay;
		}

		protected override void OnAppearing()
		{
			// Removing before adding keeps exactly one subscription however many times the page
			// appears.
			this.Appearing -= Page_Appearing;
			this.Appearing += Page_Appearing;
			base.OnAppearing();
		}

		bool bInit;

		async void Page_Appearing(object sender, EventArgs e)
		{
			// The first page loads only once, so coming back from a detail page keeps the rows
			// as they are instead of adding page 1 again.
			if (bInit)
				return;
			// Set before the await, so an appearance during the first load does not start a second
			// one.
			bInit = true;
			await this.UpdateData();
		}

		async Task<bool> UpdateData()
		{
			this.loadingView.IsRunning = true;
			// Runs once per page, from its first appearance; later pages come from scrolling.
			Request request = await new CatalogueServices().GetNews(page, pagesize);

			if (request.error == Error.Success)
			{
				List<NewsTO> lstNews = (List<NewsTO>)request.payload;
			
				foreach (NewsTO news in lstNews)
				{
					news.Title = bEnglish ? news.Title : news.TitleMT;
					lstEntry.Add(news);
				}
			}

			// No rows after the first load, whether from an empty reply or a failed request,
			// replaces the whole content, overlay and spinner included, with a centred NoNews
			// message.
			if (lstEntry.Count == 0)
			{

				StackLayout sp = new StackLayout
				{
					Padding = new Thickness(20, 0, 20, 0),
					Children ={
						new CustomLabel{ HorizontalTextAlignment = TextAlignment.Center, Text = AppResources.NoNews, LineBreakMode = LineBreakMode.WordWrap }
					},
				};

				sp.VerticalOptions = LayoutOptions.CenterAndExpand;
				sp.HorizontalOptions = LayoutOptions.Center;
				Content = sp;
			}

			this.loadingView.IsRunning = false;

			// Always returns true, so callers get no signal of a failed request.
			return true;
		}

		/// <summary>
		/// Asks App to show the dashboard and returns true to consume the back press, so the
		/// default back navigation does not also run.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			((App)Application.Current).ShowMainPage(PageType.Dashboard);
			return true;
		}
	}
}
