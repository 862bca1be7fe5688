/*
 * Shows one park as a ScrollView stack: a map centred on its coordinates with a labelled pin, its
 * photo, an optional site image, and HTML text built from its fields in a web view. The
 * imagefullqualified flag decides whether Photo and ParkImage are used as complete URLs or
 * appended to App.BACKENDADDR. bEnglish picks each English field or its MT counterpart, together
 * with the matching section heading. Tapping the site image pushes ParkMapPage, which shows that
 * one image centred in a web view.
 */
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DrataTo
{
    public class ParkDetail : BasePage
    {
        /// <summary>
        /// Photo must form an absolute URI once any prefix is added, otherwise new Uri throws out
        /// of the constructor. Pass false when Photo and ParkImage are relative paths from the
        /// backend, as ParksPage does.
        /// </summary>
        public ParkDetail(ParkTO park, bool imagefullqualified = true)
        {

            { 

                Title = AppResources.ParkDetails;

                // The initial span has a 0.3-mile radius, about 483 metres, so the pin sits in the
                // middle of a view roughly a kilometre across.
                var map = new Map(MapSpan.FromCenterAndRadius(new Position(park.Lat, park.Lng), Distance.FromMiles(0.3)))
                {
                    IsShowingUser = false,
                    HeightRequest = 256,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var pin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position(park.Lat, park.Lng),
                    Label = park.Name,
                };

                // Only on iOS does tapping the pin open a maps URL queried with the latitude and
                // longitude strings; other platforms get no Clicked handler.
                if ("iOS" == Device.RuntimePlatform)
                {
                    pin.Clicked += (sender, e) => {
                        Device.OpenUri(new Uri(
                        "http://maps.apple.com/?q=" +
                            park.Lat.ToString() + "," + park.Lng.ToString()
                        ));
                    };
                }

                map.Pins.Add(pin);

                // Two photo views are prepared on every platform, but only one is added below:
                // this cached view off iOS and the plain Image on iOS. The cached view keeps the
                // download for an hour, decodes at view size and makes no retries.
                var photo = new CachedImage()
                {
                    WidthRequest = 300,
                    HeightRequest = 300,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromHours(1),
                    DownsampleToViewSize = true,
                    RetryCount = 0,
                    RetryDelay = 250,
                    BitmapOptimizations = true,
                };

                Image iOSPhoto = new Image()
                {
                    WidthRequest = 300,
                    HeightRequest = 300,
                    Aspect = Aspect.AspectFill
                };

                // Both photo views get the same source. Example: with the flag false and a Photo
                // of images/a.jpg, the URI is App.BACKENDADDR directly followed by images/a.jpg,
                // with no separator added.
                if (imagefullqualified)
                {
                    photo.Source = ImageSource.FromUri(new Uri(park.Photo));
                    iOSPhoto.Source = ImageSource.FromUri(new Uri(park.Photo));
                }
                else
                {
                    photo.Source = ImageSource.FromUri(new Uri(App.BACKENDADDR + park.Photo));
                                        iOSPhoto.Source = ImageSource.FromUri(new Uri(App.BACKENDADDR + park.Photo));

                }

                CachedImage parkImage = new CachedImage()
                {

                    WidthRequest = 300,
                    HeightRequest = 300,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromHours(1),
                    DownsampleToViewSize = true,
                    RetryCount = 0,
                    RetryDelay = 250,
                    BitmapOptimizations = true,
                };



                Image iOSParkImage = new Image()
                {
                    WidthRequest = 300,
                    HeightRequest = 300,
                    Aspect = Aspect.AspectFill
                };

                // Left empty when the park has no image; parkImage is then never added to the
                // layout, though iOSParkImage still receives the same source.
                string parkUrl = "";
                if (!string.IsNullOrEmpty(park.ParkImage))
                {
                    if (imagefullqualified)
                    {
                        parkUrl = park.ParkImage;

                    }
                    else
                    {
                        parkUrl = App.BACKENDADDR + park.ParkImage;
                    }
                }

                parkImage.Source = parkUrl;
                iOSParkImage.Source = parkUrl;

                // A single recognizer is attached to both site image views. A single tap pushes a
                // ParkMapPage for parkUrl, which the closure reads at tap time.
                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.NumberOfTapsRequired = 1;
                tapGestureRecognizer.Tapped += async (s, e) =>
                {
                    await Navigation.PushAsync(new ParkMapPage(parkUrl));
                };
                parkImage.GestureRecognizers.Add(tapGestureRecognizer);
                iOSParkImage.GestureRecognizers.Add(tapGestureRecognizer);

                var layoutdetail = new StackLayout()
                {
                    Spacing = 0,
                    Children = { map,
                        }
                };


                if ("iOS" == Device.RuntimePlatform)
                {
                    layoutdetail.Children.Add(iOSPhoto);

                }
                else {
                    layoutdetail.Children.Add(photo);

                }


                var webView = new Controls.CustomWebView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand

                };

                var htmlSource = new HtmlWebViewSource();


                // The two style blocks differ only in font family. Both place App.TextColorRef
                // inside rgb(), so it has to be a comma-separated triple, and both set the body
                // size from App.HtmlSize.
                var styleTextAndroid = "<head><style> body, p, h1 {font-family: 'Roboto';color: rgb(" + App.TextColorRef + ");text-align: justify}" +
                                  " body { font-size: " + App.HtmlSize.ToString() + "}</style></head>";

                var styleTextiOS = "<head><style> body, p, h1 {font-family: 'San Francisco', sans-serif;color: rgb(" +
                    App.TextColorRef + ");text-align: justify} body { font-size: " + App.HtmlSize.ToString() + "}</style></head>";

                var styleText = "iOS" == Device.RuntimePlatform ? styleTextiOS : styleTextAndroid;


                // Field values are concatenated without escaping, so any markup they hold renders
                // as HTML, and a null field leaves an empty paragraph. Headings are upper-cased at
                // run time, and FLORA is the same in both languages.
                string htmlSrc = @"<html><meta name=""viewport"" content=""width=device-width, initial-scale=1"">" + styleText + "<body>";

                    htmlSrc += "<h4>" + (bEnglish ? "Description" : "Deskrizzjoni").ToUpper() + "</h4>";
                    htmlSrc += "<p>" + (bEnglish ? park.Description : park.DescriptionMT) + "</p>";

                    htmlSrc += "<h4>"+ (bEnglish ? "Activities" : "Attivitajiet").ToUpper() + "</h4>";
                    htmlSrc += "<p>" + (bEnglish ? park.Activities : park.ActivitiesMT) + "</p>";

                    htmlSrc += "<h4>" + "FLORA" + "</h4>";
                    htmlSrc += "<p>" + (bEnglish ? park.Flora : park.FloraMT) + "</p>";

                    htmlSrc += "<h4>" + (bEnglish ? "Fauna" : "Fawna").ToUpper() + "</h4>";
                    htmlSrc += "<p>" + (bEnglish ? park.Fauna : park.FaunaMT) + "</p>";

                    htmlSrc += "<h4>" + (bEnglish ? "Opening Hours" : "Ħinijiet tal-ftuħ").ToUpper() + "</h4>";
                    htmlSrc += "<p>" + (bEnglish ? park.Openinghours : park.OpeninghoursMT) + "</p>";

                    htmlSrc += "</body></html>";

                htmlSource.Html = htmlSrc;
                webView.Source = htmlSource;

                // A fixed height request that does not depend on the HTML length; the outer
                // ScrollView scrolls the whole stack, web view included.
                webView.HeightRequest = 3000;

                var webLayout = new StackLayout  {Padding = new Thickness(5, 10, 5, 0) };

                webLayout.Children.Add(webView);

                // The final order is map, photo, site image when the park has one, then the text.
                if (!string.IsNullOrEmpty(park.ParkImage))
                {
                    layoutdetail.Children.Add(parkImage);
                }

                layoutdetail.Children.Add(webLayout);


                ScrollView scrollview = new ScrollView
                {
                    Content = layoutdetail
                };

                Content = scrollview;

            }
        }
    }

    public class ParkMapPage : ContentPage
    {
        public ParkMapPage(string url)
        {
            Title = App.Title;
            var webview = new WebView();
            // url is interpolated straight into src, so it may be absolute or relative to the
            // BaseUrl set below. The doubled braces are literal CSS braces in the interpolated
            // string, and the absolute box with zero offsets and auto margins centres the image.
            string html = $@"<html>
<head>
  <style>
  .center {{
    position: absolute;
    margin: auto;
    top: 0;
    right: 0;
    bottom: 0;
    left: 0;
    width: 100%;
  }}
  </style>
  <meta name=""viewport"" content=""width=device-width, initial-scale=1""/>
  <title></title>
</head>
<body>
      <img class=""center"" src=""{url}""/></body></html>";



            var htmlwebViewSource = new HtmlWebViewSource();
            htmlwebViewSource.Html = html;
            // BaseUrl comes from the IBaseUrl implementation registered with DependencyService, so
            // relative src paths resolve against it. An implementation must be registered on each
            // platform, because Get returns null otherwise and the chained call would fail.
            htmlwebViewSource.BaseUrl = DependencyService.Get<IBaseUrl>().Get();
            webview.Source = htmlwebViewSource;
            Content = webview;

        }
    }
}
