/*
 * Language picker: two flag images share one tap handler that records the choice in settings,
 * switches the resource culture and opens the dashboard. The back button also leads to the
 * dashboard.
 */
using System;

using Xamarin.Forms;
using Newtonsoft.Json;

namespace DrataTo
{
	public class LanguagePage : BasePage
	{
		Settings settings;

		public LanguagePage ()
		{
			Title = App.Title;
		
			settings = new Settings ();

			var header = new Grid ();
			header.RowDefinitions.Add (new RowDefinition {Height = new GridLength (25)});
			header.RowDefinitions.Add (new RowDefinition{ Height = new GridLength (1, GridUnitType.Star)});
			header.RowDefinitions.Add (new RowDefinition {Height = new GridLength (10)});

			header.ColumnDefinitions.Add (new ColumnDefinition {Width = new GridLength (10)});
			header.ColumnDefinitions.Add (new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)});

			var heading = new CustomLabel () { Text =  AppResources.SelectLanguage, FontSize = App.HeadingSize, TextColor = Color.White };
			header.Children.Add (heading, 1, 1);

			header.BackgroundColor = App.headerColor;

			var mtLogo = new Xamarin.Forms.Image { Aspect = Aspect.AspectFit };
			mtLogo.Source = ImageSource.FromFile("maltese");

			var en = new Xamarin.Forms.Image { Aspect = Aspect.AspectFit };
			en.Source = ImageSource.FromFile("english");

			// The top padding is 30 on iOS and 20 elsewhere. Because topNicer wraps this stack
			// with the same padding, the first image starts 60 points down on iOS and 40
			// elsewhere.
			var top = new StackLayout {
				Spacing = 10,
				Padding = new Thickness (10.0, IsIOS()? 30 :20.0, 10.0, 10.0),
				Children = {
				    mtLogo,
				    new CustomLabel() { Text =  AppResources.LabelMaltese.ToUpper(), HorizontalTextAlignment = TextAlignment.Center, FontSize = 16 },
					new BoxView
					{
						HeightRequest = 10
					},
					en,
					new CustomLabel() { Text =  AppResources.LabelEnglish.ToUpper(), HorizontalTextAlignment = TextAlignment.Center, FontSize = 16 },
				}
			};


			StackLayout topNicer = new StackLayout {
				Padding = new Thickness (10.0, IsIOS()? 30 :20.0, 10.0, 10.0),
				Children = { top }
			};

			// One recognizer is attached to both images, so the handler tells them apart by
			// sender: the Maltese image gives "mt", and any other sender gives "en".
			var tapRecon = new TapGestureRecognizer {
				NumberOfTapsRequired = 1
			};
			tapRecon.Tapped += (object s, EventArgs e) => {
			
				if (s == mtLogo)
					settings.Language = "mt"; 
				else
					settings.Language = "en"; 
						
				// The culture is chosen from the value read back from settings, not from the local
				// choice, and anything other than "en" selects Maltese.
				if (settings.Language == "en")
					AppResources.Culture = new System.Globalization.CultureInfo ("en");
				else
					AppResources.Culture = new System.Globalization.CultureInfo ("mt");

				((App)Application.Current).ShowMainPage (PageType.Dashboard, "");
			};

			mtLogo.GestureRecognizers.Add (tapRecon);
			en.GestureRecognizers.Add (tapRecon);

			StackLayout main = new StackLayout {
				Children = 
				{ 
					header,
					topNicer,
				}
			};

			Content = main;

		}

		/// <summary>
		/// Returning true consumes the back press, so the platform does not pop or close this page;
		/// ShowMainPage moves to the dashboard instead.
		/// </summary>
		protected override bool OnBackButtonPressed ()
		{
			((App)Application.Current).ShowMainPage (PageType.Dashboard, "");
			return true;
		}

	}
}
