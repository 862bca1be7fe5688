/*
 * Shows one EntryTO's details: a photo at the top and an HTML page below it with the entry's
 * names, taxonomy, habitat, description, toxicity, abundance and threat text, all under a coloured
 * header band. bEnglish picks the English or Maltese heading text and, for most fields, the
 * English or MT variant of the value. The photo is an FFImageLoading CachedImage on most platforms
 * and a plain Xamarin Image on iOS. Both views are built and given a source, but only the one for
 * the running platform is put in the layout.
 */
using FFImageLoading.Forms;
using DrataTo.Controls;
using System;
using Xamarin.Forms;

namespace DrataTo
{
    public class MarineDetailPage : BasePage
    {
        /// <summary>
        /// fullqualified says whether entry.Photo is already an absolute URL or a path to be
        /// appended to App.BACKENDADDR.
        /// </summary>
        public MarineDetailPage(EntryTO entry, bool fullqualified = false)
        {
            // The image is cached for one hour and downsampled to its 250 by 250 view. If loading
            // fails, it is retried twice with a 250 ms pause.
            var img = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 250,
                HeightRequest = 250,
                CacheDuration = TimeSpan.FromHours(1),
                DownsampleToViewSize = true,
                RetryCount = 2,
                RetryDelay = 250,
                BitmapOptimizations = true,
            };

            var iOSImg = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 250,
                HeightRequest = 250,
            };

            if (fullqualified)
            {
                // new Uri throws UriFormatException unless Photo is an absolute URI, so with
                // fullqualified true the photo string must include its scheme and host.
                img.Source = ImageSource.FromUri(new Uri(entry.Photo));
                iOSImg.Source = ImageSource.FromUri(new Uri(entry.Photo));
            }
            else
            {
                // The two strings are joined with no separator added, so any slash between host
                // and path must already be in one of them.
                img.Source = ImageSource.FromUri(new Uri(App.BACKENDADDR + entry.Photo));
                iOSImg.Source = ImageSource.FromUri(new Uri(App.BACKENDADDR + entry.Photo));

            }

            Title = App.Title;
            // The top padding comes from OnPlatform with the values 30, 20 and 0, and the other
            // three sides are 10.
            var descriptionstack = new StackLayout { Padding = new Thickness(10, OnPlatform(30,20,0), 10, 10), Spacing = 10 };
            if (Device.RuntimePlatform == Device.iOS)
            {
                descriptionstack.Children.Add(iOSImg);
            }
            else
            {
                descriptionstack.Children.Add(img);
            }

            var webview = new CustomWebView { VerticalOptions = LayoutOptions.FillAndExpand};

            string fontsize = App.HtmlSize.ToString();
            // The two style headers differ only in font family. font-size is the App.HtmlSize
            // number with no unit appended, and App.TextColorRef goes inside rgb(), so it must be
            // a comma-separated r,g,b triple.
            var webviewsourceAndroid = new HtmlWebViewSource { Html = "<head><style> body, p, h1 {font-family: 'Roboto';color: rgb(" + App.TextColorRef + ");text-align: justify} body { padding:7px;font-size: " + fontsize + "}</style></head>" };
            var webviewsourceiOS = new HtmlWebViewSource { Html = "<head><style> body, p, h1 {font-family: 'San Francisco', sans-serif;color: rgb(" + App.TextColorRef + ");text-align: justify} body { padding:7px;font-size: " + fontsize + "}</style></head>" };
            // Only the header for the running platform is kept. The other HtmlWebViewSource serves
            // just to hold its string.
            string content = (Device.RuntimePlatform == Device.iOS) ? webviewsourceiOS.Html : webviewsourceAndroid.Html;

            var htmlsource = "<html><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" + content + "<body>";
            // Each line adds a heading, chosen by language and then upper-cased, followed by the
            // field in a paragraph. The scientific name is the only value in italics.
            htmlsource += "<h4>" + (bEnglish ? "Scientific Name" : "Isem xjentifiku").ToUpper() + "</h4>" + "<p><i>" + entry.Scientificname + "</i></p>";
            htmlsource += "<h4>" + (bEnglish ? "English Name" : "Isem bl-Ingliż").ToUpper() + "</h4>" + "<p>" + entry.Name + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Maltese Name" : "Isem bil-Malti").ToUpper() + "</h4>" + "<p>" + entry.Namemt + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Synonyms" : "Sinonimi").ToUpper() + "</h4>" + "<p>" + entry.Synonyms + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Family" : "Familja").ToUpper() + "</h4>" + "<p>" + entry.Family + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Order" : "Ordni").ToUpper() + "</h4>" + "<p>" + entry.Order + "</p>";
            // The PHYLUM heading is the same in both languages, and only the value switches
            // between Phylum and PhylumMT.
            htmlsource += "<h4>" + "PHYLUM" + "</h4>" + "<p>" + (bEnglish ? entry.Phylum : entry.PhylumMT) + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Habitat" : "Ħabitat").ToUpper() + "</h4>" + "<p>" + (bEnglish ? entry.Habitat : entry.HabitatMT) + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Description" : "Deskrizzjoni").ToUpper() + "</h4>" + "<p>" + (bEnglish ? entry.Description : entry.DescriptionMT) + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Toxity" : "Tossiċita").ToUpper() + "</h4>" + "<p>" + (bEnglish ? entry.Toxity : entry.ToxityMT) + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Abundance" : "Abbundanti").ToUpper() + "</h4>" + "<p>" + (bEnglish ? entry.Abundance : entry.AbundanceMT) + "</p>";
            htmlsource += "<h4>" + (bEnglish ? "Threat to Native Biodiversity" : "Theddida għall-Bijodiversita' Nattiva").ToUpper() + "</h4>" + "<p>" + (bEnglish ? entry.Threat : entry.ThreatMT) + "</p>";

            htmlsource += "<html><body>";

            webview.Source = new HtmlWebViewSource { Html = htmlsource };

            var webstack = new StackLayout { Padding = new Thickness(0, 10, 0, 0) };
            webstack.Children.Add(webview);

            var grid = new Grid();
            // The rows are a 25-unit band, an auto row for the heading, a 10-unit gap, an auto row
            // for the photo, and a star row that takes the rest of the height for the web view.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // The 10-unit first column indents the heading. The photo and the web view span both
            // columns, so they are not indented.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var lb = new Label
            {
                Text = (entry.Flora) ? (bEnglish ? "FLORA DETAILS" : "DETTALJI TAL-FLORA") : (bEnglish ? "FAUNA DETAILS" : "DETTALLJI TAL-FAWNA"),
                FontSize = App.HeadingSize,
                TextColor = Color.White
            };
            // The header box is added before the label, so the label draws over it. Spanning rows
            // 0 to 2 and both columns makes the colour band cover the heading and the space above
            // and below it.
            BoxView headerview = new BoxView { BackgroundColor = App.headerColor };
            grid.Children.Add(headerview, 0, 0);
            Grid.SetColumnSpan(headerview, 2);
            grid.Children.Add(lb, 1, 1);
            Grid.SetRowSpan(headerview, 3);
            grid.Children.Add(descriptionstack, 0, 3);
            Grid.SetColumnSpan(descriptionstack, 2);
            // The web view goes straight into the grid's star row and spans both columns.
            grid.Children.Add(webview, 0, 4);
            Grid.SetColumnSpan(webview, 2);

            var page = new ScrollView { Content = grid };
            Content = page;
        }
    }
}
