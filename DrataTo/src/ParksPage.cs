/*
 * Lists parks from CatalogueServices in pages of 20 and loads more as the last row scrolls into
 * view. Tapping a park, or using the button to find the park nearest the device's GPS fix, opens a
 * ParkDetail. The ActivityIndicator loadingView doubles as the busy flag: every handler tests or
 * sets IsRunning, so a load in progress blocks further loads and taps. The first page is requested
 * only on the first OnAppearing, into lstEntry, the ObservableCollection bound to the list. Back
 * goes to the dashboard instead of popping the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace DrataTo
{
    public class ParksPage : BasePage
    {
        private ObservableCollection<ParkTO> lstEntry = new ObservableCollection<ParkTO>();
        private ListView list;
        /// <summary>
        /// The page number last loaded. The initial load uses it as is, and scrolling requests page
        /// + 1, advancing it only on success. Example: after the first 20 rows, the twentieth row
        /// appearing requests page 2 and then sets page to 2.
        /// </summary>
        private int page = 1;
        private int pagesize = 20;

        ActivityIndicator loadingView = null;
        CustomButton btn;
        AbsoluteLayout overlay;

        public ParksPage()
        {
            Title = App.Title;

            // The click handler reads loadingView, which is assigned later in this constructor.
            // This works because the lambda runs at click time, after construction has finished.
            btn = new CustomButton { Text = bEnglish ? "LOCATE NEAREST PARK" : "AGĦAŻEL L-EQREB PARK" };
            btn.Clicked += async (sender, e) => {
                try {
                    if (loadingView.IsRunning)
                        return;

                    // When location services are off, the handler ends before the spinner starts,
                    // so there is no busy state to reset.
                    if (!Plugin.Geolocator.CrossGeolocator.Current.IsGeolocationEnabled)
                    {
                        if (bEnglish)
                        {
                            await DisplayAlert("Info", "GPS location is disabled. Please enable GPS in the mobile settings.", "OK");
                            return;
                        }
                        else
                        {
                            await DisplayAlert("Informazzjoni", "Lokazzjoni GPS mitfija. Jekk jogħġbok ixgħel il-GPS mis-settings tal-mobajl", "OK");
                            return;
                        }
                    }

                    loadingView.IsRunning = true;
                    // Requests location permission only when it is not already granted. It then
                    // asks for one fix with 1000 as the desired accuracy and a 10000 ms timeout. A
                    // timeout or any other exception before navigation lands in the catch, which
                    // stops the spinner and reports a location failure.
                    var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                        status = results[Permission.Location];
                    }
                   
                    Plugin.Geolocator.Abstractions.IGeolocator locator = Plugin.Geolocator.CrossGeolocator.Current;
                    locator.DesiredAccuracy = 1000;

                    Plugin.Geolocator.Abstractions.Position position = await locator.GetPositionAsync(10000);


                    var lat = position.Latitude.ToString();
                    var lng = position.Longitude.ToString();

                    // Coordinates go to the service as ToString strings. On success the payload is
                    // cast to a single ParkTO and shown with relative image paths, hence false.
                    // Error values other than CommError show nothing and only stop the spinner.
                    var response = await new CatalogueServices().GetNearestParks(lat, lng);
                    if (response.error == Error.Success)
                    {
                        await Navigation.PushAsync(new ParkDetail((ParkTO)response.payload, false));
                    }
                    else if (response.error == Error.CommError)
                    {
                        if (bEnglish)
                            await DisplayAlert("Alert", "Internet connectivity is required to perform operation", "OK");
                        else
                            await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
                    }

                    loadingView.IsRunning = false;
                }
                catch
                {
                    loadingView.IsRunning = false;
                    if (bEnglish)
                        await DisplayAlert("Alert", "Failed to retrieve current location. Please retry", "OK");
                    else
                        await DisplayAlert("Nota", "Naqas li tkun irkuprata post attwali", "OK");
                }
            };

            // RecycleElement reuses row views as the list grows; each row is an ImageEntryCell for
            // a ParkTO in lstEntry.
            list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = lstEntry,
                ItemTemplate = new DataTemplate(typeof(ImageEntryCell)),
                RowHeight = 110
            };

            list.SeparatorVisibility = SeparatorVisibility.None;

   
            var stack = new StackLayout {
                Children = { list, btn }
            };

            loadingView = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false,
            };

            // Fetches the full park by Id rather than reusing the list item, so each tap needs a
            // service call. The spinner stops before navigation, and any exception reports that
            // the park could not be retrieved.
            list.ItemTapped += async (sender, e) =>
            {
                if (loadingView.IsRunning)
                    return;
                try
                {
                    loadingView.IsRunning = true;
                    var response = await new CatalogueServices().GetPark(((ParkTO)e.Item).Id);
                    loadingView.IsRunning = false;
                    if (response.error == Error.Success)
                    {
                        await Navigation.PushAsync(new ParkDetail((ParkTO)response.payload, false));
                    }
                    else if (response.error == Error.CommError)
                    {
                        if (bEnglish)
                            await DisplayAlert("Alert", "Internet connectivity is required to perform operation", "OK");
                        else
                            await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
                    }
                }
                catch(Exception ex)
                {
                    loadingView.IsRunning = false;
                    if (bEnglish)
                        await DisplayAlert("Alert", "Failed to retrieve park", "OK");
                    else
                        await DisplayAlert("Nota", "Naqas li tkun irkuprata id-dettalji tal-park", "OK");
                }
            };

            list.ItemAppearing += async (sender, e) =>
            {
                // Loads the next page only when the appearing item is the current last element and
                // nothing else is loading (the spinner is the busy flag); an empty source would
                // index -1, so this relies on the handler only firing for existing rows.
                var items = (sender as ListView).ItemsSource as IList;
                if (items != null && e.Item == items[items.Count - 1] && !loadingView.IsRunning)
                {
                    loadingView.IsRunning = true;
                    try
                    {
                        
                        // Each appended park gets App.BACKENDADDR prefixed to Photo, so list rows
                        // hold full URLs. page advances only on success, so a failed request is
                        // repeated the next time the last row appears. An empty successful page
                        // still advances it.
                        var response = await new CatalogueServices().GetParks(page + 1, pagesize);
                        if (response.error == Error.Success)
                        {

                            foreach (var park in (List<ParkTO>)response.payload)

                            {
                                park.Photo = App.BACKENDADDR + park.Photo;
                                
                                lstEntry.Add(park);
                            }
                            page++;
                        }
                        else if (response.error == Error.CommError)
                        {
                            if (bEnglish)
                                await DisplayAlert("Alert", "Internet connectivity is required to perform operation", "OK");
                            else
                                await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
                        }

                    }
                    catch
                    {
                        if (bEnglish)
                            await DisplayAlert("Alert", "Failed to retrieve park", "OK");
                        else
                            await DisplayAlert("Nota", "Naqas li tkun irkuprata id-dettalji tal-park", "OK");
                    }
                    // Cleared after success, error and caught exceptions alike, which lets a later
                    // appearance of the last row start the next load.
                    loadingView.IsRunning = false;
                }
                return;
            };

            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // The stack fills the whole overlay through proportional bounds 0,0,1,1. The
            // indicator, added afterwards, is drawn over it at the proportional centre 0.5,0.5 at
            // its own size.
            overlay.Children.Add(
             stack,
             new Rectangle(0, 0, 1, 1),
             AbsoluteLayoutFlags.All
            );

            overlay.Children.Add(loadingView);

            Content = overlay;
        }

        bool bInit;
        /// <summary>
        /// bInit stops the first page from being requested again when the page reappears, for
        /// example after popping back from ParkDetail, which would otherwise duplicate rows in
        /// lstEntry.
        /// </summary>
        protected override void OnAppearing()
        {
            
            if (!bInit)
            {
                bInit = true;
                UpdateData();
            }
        }

        /// <summary>
        /// This method is async void and is called without being awaited, so OnAppearing returns
        /// before any data arrives. Failures of the request and list update are caught here. Unlike
        /// scrolling, it loads page without incrementing it.
        /// </summary>
        private async void UpdateData()
        {
            loadingView.IsRunning = true;

            try
            {
                var response = await new CatalogueServices().GetParks(page, pagesize);
                if (response.error == Error.Success)
                {
                    foreach (var park in (List<ParkTO>)response.payload)

                    {
                        park.Photo = App.BACKENDADDR + park.Photo;
                        lstEntry.Add(park);
                    }
                }
                else if (response.error == Error.CommError)
                {
                    if (bEnglish)
                        await DisplayAlert("Alert", "Internet connectivity is required to perform operation", "OK");
                    else
                        await DisplayAlert("Nota", "Konnettivita tal-internet tinħtieġ biex titwettaq l-operazzjoni", "OK");
                }

            }
            catch
            {
                if (bEnglish)
                    await DisplayAlert("Alert", "Failed to retrieve park", "OK");
                else
                    await DisplayAlert("Nota", "Naqas li tkun irkuprata id-dettalji tal-park", "OK");
            }
            
            loadingView.IsRunning = false;
        }

        /// <summary>
        /// Returning true consumes the hardware back press; ShowMainPage shows the dashboard
        /// instead of popping this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((App)Application.Current).ShowMainPage(PageType.Dashboard, "");
            return true;
        }

    }
}
