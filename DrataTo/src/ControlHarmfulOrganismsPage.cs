/*
 * Builds a page in English or Maltese with two buttons that open web content about alien fish and
 * jellyfish, below a coloured header label, all inside a scroll view. Each button first checks
 * connectivity through the Connectivity plugin. When the device is offline, the button shows an
 * alert and does not navigate. Pressing the hardware back button returns to the dashboard instead
 * of popping this page.
 */
using System;
using Xamarin.Forms;

namespace DrataTo
{
    public class ControlHarmfulOrganismsPage : BasePage
    {
        public ControlHarmfulOrganismsPage()
        {
            Title = bEnglish ? "Control Of Harmful Organisms" : "Kontroll Ta' Organiżmi";

            var butAlienFish = new CustomButton
            {
                Text = bEnglish ? "SPOT THE ALIEN FISH" : "IDENTIFIKA L-ĦUT ALJEN" 
            };

            // Opens the site inside the app on a LinkPage pushed onto this page's navigation
            // stack, so going back returns here.
            butAlienFish.Clicked += (sender, e) =>
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    Navigation.PushAsync(new LinkPage("http://www.aliensmalta.eu"));

                }
                else
                {
                    var messageHud = bEnglish ? "Internet connectivity is required to access video library" : "Konnettività ghall-internet hija meħtieġa għall-aċċess";
                    var messageAlert = bEnglish ? "Alert" : "Twissija";
                    DisplayAlert(messageAlert, messageHud, "OK");
                }

            };

            var butJellyFish = new CustomButton
            {
                Text = bEnglish ? "SPOT THE JELLYFISH" : "IDENTIFIKA L-BRAM" 
            };

            // Unlike the alien fish button, this hands the address to the device through
            // Device.OpenUri, so it opens outside the app.
            butJellyFish.Clicked += (sender, e) =>
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    Device.OpenUri(new System.Uri("http://www.ioikids.net/jellyfish"));
                }
                else
                {
                    var messageHud = bEnglish ? "Internet connectivity is required to access video library" : "Konnettività ghall-internet hija meħtieġa għall-aċċess";
                    var messageAlert = bEnglish ? "Alert" : "Twissija";
                    DisplayAlert(messageAlert, messageHud, "OK");
                }

            };

            StackLayout stackJellyFish = new StackLayout
            {

                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, OnPlatform(20, 20, 0), 10, 10),
                Children = { butAlienFish, butJellyFish }
            };

            // The grid has three rows (25 fixed, star, 10 fixed) and two columns (10 fixed, star).
            // The heading is added at column 1, row 1, the star cell, which gives it a 10-unit
            // left inset with 25 above and 10 below.
            Grid titleBarHeader = new Grid()
            {

                RowDefinitions =
                    {
                    new RowDefinition { Height = new GridLength (25, GridUnitType.Absolute)},
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength (10, GridUnitType.Absolute)},

                    },
                ColumnDefinitions =

                    {
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },

                    },
            };
            titleBarHeader.Children.Add(new Label
            {
                Text = bEnglish ? "INFORMATION ABOUT JELLYFISH AND ALIEN FISH" : "INFORMAZZJONI DWAR BRAM U ĦUT ALJEN",
                LineBreakMode = LineBreakMode.WordWrap,
                FontSize = App.HeadingSize,
                TextColor = Color.White
            }, 1, 1);

            titleBarHeader.BackgroundColor = App.headerColor;
         
            StackLayout stackMain = new StackLayout()
            {
                Children = { titleBarHeader, stackJellyFish},
            };

            ScrollView sw = new ScrollView
            {
                Content = stackMain
            };

            Content = sw;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the default pop does not happen; App
        /// is asked to show the dashboard instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((App)Application.Current).ShowMainPage(PageType.Dashboard, "");
            return true;
        }
    }
}
