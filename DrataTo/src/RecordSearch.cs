/*
 * Lists catalogue entries either by free text plus an order chosen in a picker or, when built with
 * a Phylum, by that phylum alone with the picker hidden. On first appearance UpdateData loads the
 * order list and the first page. PerformSearch/Search restart at page 1 and replace the list,
 * while ItemAppearing on the last row fetches the next page and appends it. Every fetched entry is
 * trimmed the same way before it is shown: the thumbnail gets the backend prefix, the name may
 * switch to Maltese, and unused detail fields are blanked. loadingView.IsRunning serves as the
 * busy flag that the clear button and the paging handler check. Tapping a row fetches the full
 * entry and opens its detail page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DrataTo
{
    public class RecordSearch:BasePage
    {
        ListView list;
        ObservableCollection<EntryTO> lstEntry = new ObservableCollection<EntryTO>();
		DrataTo.Controls.CustomSearchBar searchbar;
		ActivityIndicator loadingView;
        Picker pickerOrder;
        CustomButton clearSearch;
        AbsoluteLayout overlay;
        /// <summary>
        /// Number of the last page appended to lstEntry; Search resets it to 1 and paging advances
        /// it.
        /// </summary>
        int page = 1;
        int pagesize = 20;
        /// <summary>
        /// Set on the first OnAppearing so the initial load runs only once per page instance.
        /// </summary>
        bool bInit;
        bool bFilterByPhylum;
        Phylum phylum;
        /// <summary>
        /// Kept index-for-index with pickerOrder.Items, so GetOrderID can map a picker index to an
        /// order Id; element 0 is the "Any" entry.
        /// </summary>
        List<OrderTO> lstOrders;

		public RecordSearch ():base()
		{
            bFilterByPhylum = false;
            Init();
		}

		public RecordSearch(Phylum phylum) : base()
		{
            bFilterByPhylum = true;
			this.phylum = phylum;
			Init();
		}

		void Init()
        {
            Title = App.Title;

            clearSearch = new CustomButton() { Text = bEnglish ? "CLEAR SEARCH" : "NEĦĦI TFITTXIJA" };
            clearSearch.Clicked += (sender, e) =>
            {
                // Ignored while any load is running, since IsRunning doubles as the busy flag.
                if (!loadingView.IsRunning)
                { 
                    searchbar.Text = "";
                    // Index 0 is "Any", whose Id is −1.
                    pickerOrder.SelectedIndex = 0;
                    PerformSearch();
                }
            };

            searchbar = new DrataTo.Controls.CustomSearchBar() { Placeholder = bEnglish ? "Search" : "Fittex" };
            pickerOrder = new Picker() { Title = bEnglish ? "Orders" : "Ordnijiet" };

            lstOrders = new List<OrderTO>();
            // −1 is the same order value the initial load in UpdateData passes when no order is
            // chosen.
            lstOrders.Add(new OrderTO() {Id = -1, Name = bEnglish ? "Any" : "Kwalunkwe"});
            pickerOrder.Items.Add(bEnglish ? "Any" : "Kwalunkwe");
            pickerOrder.SelectedIndex = 1;
            
            searchbar.SearchButtonPressed += (sender, e) =>
            {
                PerformSearch();
            };
            // Leaving the search bar also reruns the query, so the results follow the text without
            // the search key being pressed.
            searchbar.Unfocused += (sender, e) =>
            {
                PerformSearch();
            };
            searchbar.TextColor = App.TextColor;

            // On iOS a new picker choice is applied when the picker loses focus; on other
            // platforms it is applied as soon as the selection changes.
            if ("iOS" == Device.RuntimePlatform)
            {
                pickerOrder.Unfocused += (sender, e) =>
				{
					PerformSearch();
				};
            }
			else
            {
                pickerOrder.SelectedIndexChanged += (sender, e) =>
                {
                    PerformSearch();
                };
            }
            pickerOrder.TextColor = App.TextColor;

            // Element recycling reuses RecordEntryCell instances and rebinds them to each item;
            // the 110 row height fits the 100-high thumbnail.
            list = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = lstEntry,
                ItemTemplate = new DataTemplate(typeof(RecordEntryCell)),
                RowHeight = 110
            };

            var mainStack = new StackLayout
            {
                Padding = new Thickness(10, OnPlatform<int>(20, 20, 0), 10, 10),
            };

			var labelOrder = new CustomLabel() { Text = bEnglish ? "Select Order" : "Agħażel l-ordni", FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
            // Phylum searches always pass −1 as the order, so the order label and picker are not
            // shown for them.
            if (!bFilterByPhylum)
            {
                mainStack.Children.Add(labelOrder);
                mainStack.Children.Add(pickerOrder);
            }
            mainStack.Children.Add(searchbar);
            mainStack.Children.Add(list);
            mainStack.Children.Add(clearSearch);


			loadingView = new ActivityIndicator
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				IsRunning = false
			};


            // Listed entries have their detail fields blanked, so a tap fetches the full entry by
            // Id before opening the detail page. Results other than Success and CommError show
            // nothing.
            list.ItemTapped += async (sender, e) =>
            {         
                loadingView.IsRunning = true;
				try
				{
					var request = await new CatalogueServices().GetEntry(((e.Item as EntryTO).Id));


					if (request.error == Error.Success)
					{
                        await Navigation.PushAsync(new MarineDetailPage(((EntryTO)request.payload),false));
					}
					else if (request.error == Error.CommError)
					{
						await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
					}
				}
				catch
				{
					
					if (bEnglish)
					{
						await DisplayAlert("Alert", "Failed to retrieve details", "OK");
					}
					else
					{
						await DisplayAlert("Nota", "Naqas li jieħu d-dettalji", "OK");
					}
				}
				loadingView.IsRunning = false;
            };


            list.ItemAppearing += async (sender, e) =>
            {
                // Paging is triggered only when the last item in the list appears, matched by
                // reference, and no request is running.
                if (((ListView)sender).ItemsSource is IList items && e.Item == items[items.Count - 1] && !loadingView.IsRunning)
                {
                    loadingView.IsRunning = true;
					try
					{
                        Request request = null;
                        if (bFilterByPhylum)
                        {
                            // Asks for page+1 but advances page only when that response has
                            // entries; an empty page leaves page unchanged, so the same page is
                            // asked for again when the last row next appears.
                            request = await new CatalogueServices().GetSearch(FloraFaunaFilter.All, bFilterByPhylum, ((int)phylum), -1, searchbar.Text, page+1, pagesize);
                        }
                        else
                        {
							request = await new CatalogueServices().GetSearch(FloraFaunaFilter.All, bFilterByPhylum, -1, GetOrderID(), searchbar.Text, page+1, pagesize);
                        }

						if (request.error == Error.Success)
						{
                            var res = ((List<EntryTO>)request.payload);

							foreach (var entry in res)
							{
								// The thumbnail path is prefixed with App.BACKENDADDR.
								entry.Thumbnail = App.BACKENDADDR + entry.Thumbnail;
								// The Maltese name is used only when the UI is not English and
								// Namemt, trimmed and lower-cased, is not "n.a."; e.g. " N.A. "
								// keeps the English Name.
								entry.Name = (!bEnglish && entry.Namemt.ToLower().Trim() != "n.a.") ? entry.Namemt : entry.Name;
								// The cell binds only Thumbnail, Name and Scientificname, and a
								// tap refetches the full entry, so the remaining fields are
								// cleared here.
								entry.Photo = "";
								entry.Namemt = "";
								entry.Description = "";
								entry.Videolink = "";
								entry.Synonyms = "";
								entry.Family = "";
								entry.Habitat = "";
								entry.Order = "";
								entry.Abundance = "";
								entry.Phylum = "";
								entry.PhylumMT = "";
								entry.Toxity = "";
								entry.ToxityMT = "";
								entry.Threat = "";
								entry.ThreatMT = "";
								lstEntry.Add(entry);
							}
                            if (res.Count > 0)
                            {
                                page++;
                            }
						}
						else if (request.error == Error.CommError)
						{
							await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
						}
					}
					catch
					{
						
						if (bEnglish)
						{
							await DisplayAlert("Alert", "Failed to retrieve details", "OK");
						}
						else
						{
							await DisplayAlert("Nota", "Naqas li jieħu d-dettalji", "OK");
						}
					}
					loadingView.IsRunning = false;
                }
            };


            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(.5, .5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            overlay.Children.Add(mainStack, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            overlay.Children.Add(loadingView);

            Content = overlay;
        }

        /// <summary>
        /// Returns the Id stored at the picker's selected index, e.g. index 0 gives −1 ("Any"); it
        /// returns 0 when nothing is selected.
        /// </summary>
        int GetOrderID()
        {
            if (pickerOrder.SelectedIndex != -1)
            {
                return lstOrders[(pickerOrder.SelectedIndex)].Id;
            }
            return 0;
        }

		/// <summary>
		/// Disables every input and shows the spinner for the duration of the search; since the
		/// catch does not rethrow, the controls are re-enabled even after a failure.
		/// </summary>
		async void PerformSearch()
		{
			searchbar.IsEnabled = false;
			pickerOrder.IsEnabled = false;
			clearSearch.IsEnabled = false;
			loadingView.IsRunning = true;
			try
			{
                await Search(searchbar.Text);
			}
			catch
			{
				
				if (bEnglish)
				{
					await DisplayAlert("Alert", "Failed to retrieve details", "OK");
				}
				else
				{
					await DisplayAlert("Nota", "Naqas li jieħu d-dettalji", "OK");
				}
			}
			loadingView.IsRunning = false;
			searchbar.IsEnabled = true;
			pickerOrder.IsEnabled = true;
			clearSearch.IsEnabled = true;
		}

        /// <summary>
        /// Always fetches page 1 and resets paging. The old results stay visible until the response
        /// arrives, then are cleared; on CommError the list is left empty.
        /// </summary>
        async Task Search(string text)
        {
            page = 1;
            Request request = null;
            if (bFilterByPhylum) 
            {
                request = await new CatalogueServices().GetSearch(FloraFaunaFilter.All, bFilterByPhylum, ((int)phylum), -1, text, 1, pagesize);
            }
            else
            {
                request = await new CatalogueServices().GetSearch(FloraFaunaFilter.All, bFilterByPhylum, -1, GetOrderID(), text, 1, pagesize);
            }

            lstEntry.Clear();
			if (request.error == Error.Success)
			{
				foreach (var entry in ((List<EntryTO>)request.payload))
				{
					entry.Thumbnail = App.BACKENDADDR + entry.Thumbnail;
					entry.Name = (!bEnglish && entry.Namemt.ToLower().Trim() != "n.a.") ? entry.Namemt: entry.Name;
					entry.Photo = "";
					entry.Namemt = "";
					entry.Description = "";
					entry.Videolink = "";
					entry.Synonyms = "";
					entry.Family = "";
					entry.Habitat = "";
					entry.Order = "";
					entry.Abundance = "";
					entry.Phylum = "";
					entry.PhylumMT = "";
					entry.Toxity = "";
					entry.ToxityMT = "";
					entry.Threat = "";
					entry.ThreatMT = "";
					lstEntry.Add(entry);
				}
            }
			else if (request.error == Error.CommError)
			{
				await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
			}
        }

        /// <summary>
        /// Later appearances, such as returning from a detail page, keep the current list and page.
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
        /// Loads the order list first and only then the first page of entries; if the order request
        /// fails, it returns before searching.
        /// </summary>
        async void UpdateData()
        {
            searchbar.IsEnabled = false;
            loadingView.IsRunning = true;
            try
            {
                var request = await new CatalogueServices().GetOrders(FloraFaunaFilter.All);
                if (request.error == Error.Success)
                {
                    var res = ((List<OrderTO>)(request.payload));
                    // The fetched orders go after the "Any" entry, so the loop below skips the
                    // first element, which is already in the picker, keeping both lists aligned.
                    lstOrders.AddRange(res);
                    bool first = false;
                    foreach(var order in lstOrders)
                    {
                        if (first)
                        {
                            pickerOrder.Items.Add(order.Name);
                        }
                        else
                        {
                            first = true;
                        }

                    }
                }
                else
                {
                    await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
                    loadingView.IsRunning = false;
                    searchbar.IsEnabled = true;
                    return;
                }


                if (bFilterByPhylum)
                {
					request = await new CatalogueServices().GetSearch(FloraFaunaFilter.All, bFilterByPhylum, ((int)phylum), -1, "", 1, pagesize);	
                }
                else
                {
					// The initial unfiltered load uses order −1 and empty text regardless of the
					// picker's state.
					request = await new CatalogueServices().GetSearch(FloraFaunaFilter.All, bFilterByPhylum, -1, -1, "", 1, pagesize);	   
                }

                lstEntry.Clear();


                if (request.error == Error.Success)
				{
                    foreach (var entry in ((List<EntryTO>)request.payload))
					{
						entry.Thumbnail = App.BACKENDADDR + entry.Thumbnail;
						entry.Name = (!bEnglish && entry.Namemt.ToLower().Trim() != "n.a.") ? entry.Namemt : entry.Name;
						entry.Photo = "";
						entry.Namemt = "";
						entry.Description = "";
						entry.Videolink = "";
						entry.Synonyms = "";
						entry.Family = "";
						entry.Habitat = "";
						entry.Order = "";
						entry.Abundance = "";
						entry.Phylum = "";
						entry.PhylumMT = "";
						entry.Toxity = "";
						entry.ToxityMT = "";
						entry.Threat = "";
						entry.ThreatMT = "";
						lstEntry.Add(entry);
					}
					
				}
				else if (request.error == Error.CommError)
				{
					await DisplayAlert(AppResources.Error, AppResources.ErrorInternet, "OK");
				}

            }
			catch (Exception ex)
			{
               
				if (bEnglish)
				{
					await DisplayAlert("Alert", "Failed to perform search", "OK");
				}
				else
				{
					await DisplayAlert("Nota", "Tfittxija mhux mwettqa", "OK");
				}
			}
			// Reached after both success and a caught exception; the early-return path above
			// resets the same state itself.
			loadingView.IsRunning = false;
			searchbar.IsEnabled = true;
        }
    }
}
