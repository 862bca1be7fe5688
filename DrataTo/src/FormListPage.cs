/*
 * Lists the fishing forms a user can open and sends a tap on each one to its page, except the
 * vessel licence renewal, which opens a QR scanner instead. The list is built on the first
 * Appearing event only. A scanned code is split into seven '|'-separated fields and parsed into a
 * ProfessionalForm. After the scanner page is popped, the form is sent as a "ShowForm" message,
 * which this same page subscribes to and answers by pushing VesselRenewalFishingFormPage. A
 * malformed code pops the scanner and shows an error alert.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Globalization;
using DrataTo.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace DrataTo
{
    /// <summary>
    /// One row of the form list; Id holds an Enums.FormType value cast to int and decides where a
    /// tap leads.
    /// </summary>
    public class FormTO
    {
        public string Name
        {
            get;
            set;
        }

        public string NameMT
        {
            get;
            set;
        }

        public string Logo
        {
            get;
            set;
        }

        public int Id
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds the values read from a scanned renewal QR code, which are handed to
    /// VesselRenewalFishingFormPage.
    /// </summary>
    public class ProfessionalForm 
    {
        public String VesselReg
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public String Surname
        {
            get;
            set;
        }

        public String RenewalRefNo       
        {
            get;
            set;
        }

        public String IdCard
        {
            get;
            set;
        }

        public DateTime PeriodFrom
        {
            get;
            set;
        }

        public DateTime PeriodTo
        {
            get;
            set;
        }

        public float amountDue
        {
            get ;
            set ;
        }

    }


	class RecreationalForm
	{
		public string Name
		{
			get;
			set;
		}

		public string Surname
		{
			get;
			set;
		}

		public string Email
		{
			get;
			set;
		}

		public string FishingLicense
		{
			get;
			set;
		}

	}

	public class FormListPage : BasePage
    {
		/// <summary>
		/// Rows shown by the list; assigned once on first appearance and used as the list's
		/// ItemsSource.
		/// </summary>
		public List<FormTO> forms;

        public ListView list;
        /// <summary>
        /// A new scanner page is created for every renewal tap, so its result handler sees only
        /// that scan.
        /// </summary>
        private ZXingScannerPage scanPage ;
        private Xamarin.Forms.ActivityIndicator loadingView;
        private bool scanning = false;
        private bool Init = false;

        public FormListPage()
        {
        }

        protected override void OnAppearing()
        {
            // Removing before adding keeps exactly one Page_Appearing handler however often
            // OnAppearing runs. The Init flag keeps the page from being built more than once.
            Appearing -= Page_Appearing;
            Appearing += Page_Appearing;

            base.OnAppearing();
        }

        private async void Page_Appearing(object sender, EventArgs e)
        {
           
            if (Init)
            {
                return;
            }
            else
            {

                Init = true;

			    // Id picks the target in the tap handler; any other Id, here the vessel renewal,
			    // starts the QR scan.
			    forms = new List<FormTO> {
					new FormTO { Name = bEnglish ? "Fishing Vessel Licence Renewal" : "Tiġdid tal-Liċenzja tal-Bastiment tas-Sajd", Id = (int)Enums.FormType.VesselRenewalLicense},
					new FormTO { Name = bEnglish ? "Fishing Commercial Authorisation" : "Awtorizzazzjoni Kummerċjali tas-Sajd", Id = (int)Enums.FormType.ProfessionallLicense },
					new FormTO { Name = bEnglish ? "Fishing Recreational Authorisation" : "Awtorizzazzjoni Rikreazzjonali tas-Sajd", Id = (int)Enums.FormType.RecreationalFishingLicense },
					new FormTO { Name = bEnglish ? "Fishing Quota Log" : "Fishing Quota Log", Id = (int)Enums.FormType.FishingQuotaLog }
				};

		 	    // Must run after forms is filled, because the list takes forms as its ItemsSource
		 	    // when it is created.
		 	    InitForm();
			    return;
            }
        }

		public void InitForm()
        {
            AbsoluteLayout absLayout;

            Title = AppResources.FormDetails;

            // RowHeight is fixed at 95 units, so rows do not size to their content.
            list = new ListView
            {
                ItemTemplate =  new DataTemplate(typeof(FrmCustomeCell)),
                ItemsSource = forms,
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = 95,
            };

            loadingView = new Xamarin.Forms.ActivityIndicator()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false,
            };
                

            var layout = new StackLayout
            {
                Padding = new Thickness(10, OnPlatform(20, 20, 0), 10, 10),
                Children = {
                    list
                }
            };

			absLayout = new AbsoluteLayout();

			Content = absLayout;

			AbsoluteLayout.SetLayoutFlags(layout, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(layout, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

			AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));


			// This overload sets bounds and flags together. The list's stack fills the whole page
			// (0,0,1,1, all values proportional), while the indicator keeps the centred auto-size
			// bounds set above.
			absLayout.Children.Add(layout, new Rectangle(0,0,1,1), AbsoluteLayoutFlags.All);
			absLayout.Children.Add(loadingView);

            // The scan handler sends this message from this page with the parsed form. Send is
            // called inside BeginInvokeOnMainThread, so the renewal page is pushed on the UI
            // thread.
            MessagingCenter.Subscribe<FormListPage, ProfessionalForm>(this, "ShowForm", (sender, arg) =>
            {
                Navigation.PushAsync(new VesselRenewalFishingFormPage(arg));
                return;
            });

            // The tapped item is cast to FormTO, so the list must only hold FormTO items; each
            // matching tap pushes a fresh page instance.
            list.ItemTapped += async (sender, e) =>
            {
                if (((FormTO)e.Item).Id == (int)Enums.FormType.RecreationalFishingLicense)
                {
                    await Navigation.PushAsync(new RecreationalListPage());
                }
                else if (((FormTO)e.Item).Id == (int)Enums.FormType.ProfessionallLicense)
                {
                    await Navigation.PushAsync(new ProfessionalListPage());
                }
                else if (((FormTO)e.Item).Id == (int)Enums.FormType.FishingQuotaLog)
                {
                    await Navigation.PushAsync(new FishingQuotaPage());
                    return;
                }
                else
                {
                

                    // IsRunning stays true while the scanner page push is awaited, so a second tap
                    // in that window returns without creating another scanner.
                    if (loadingView.IsRunning)
                    {
                        return;
                    }
                    scanning = false;

                    scanPage = new ZXingScannerPage();
                    scanPage.Title = App.Title;
                    scanPage.OnScanResult += (result) =>
                    {
                        scanning = true;
                        // Stop scanning
                        scanPage.IsScanning = false;

                        // A valid code has exactly seven fields in this order: vessel
                        // registration, full name, renewal reference, ID card, period from, period
                        // to, amount due. For example, a code with six fields fails the length
                        // check below, which pops the scanner and shows the QR error.
                        string[] strLines = result.Text.Split('|');

                        if (strLines.Length != 7)
                        {
                            // Navigation and alerts are posted to the main thread because the scan
                            // callback is not assumed to run there. The outer return ends this
                            // handler without building a form.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Navigation.PopAsync();
                                DisplayAlert(AppResources.Error, AppResources.QRCodeError, "OK");
                                return;
                            });
                            return;
                        }

                        ProfessionalForm profform = null ;

                        try
                        {
                            string vesselReg, name, renewalNo, idCard;

                            vesselReg = strLines[0] ;
                            
                            string[] nodes ;

                            // The name field splits on spaces into first name plus surname: every
                            // word after the first is the surname ("A B C D" gives Name "A",
                            // Surname "B C D"). A single word has no surname, which throws and
                            // takes the error path.
                            nodes = strLines[1].Split(' ');

                            name = nodes[0];

                            renewalNo = strLines[2];

                            idCard = strLines[3];

                            DateTime pFrom, pTo;

                            // Dates are read with the "mt" culture's formats; an unparsable date
                            // throws and is handled by the catch below like any other bad field.
                            pFrom = DateTime.Parse(strLines[4],new CultureInfo("mt"));
                            pTo = DateTime.Parse(strLines[5], new CultureInfo("mt"));

                            float amntDue ;

                            // The QR code writes the amount with a decimal point, so it is
                            // parsed with the invariant culture whatever the device settings.
                            amntDue = float.Parse(strLines[6], CultureInfo.InvariantCulture); 

                            // Substring skips the first word and exactly one following space, so
                            // the rest is kept as written. For example, "A  B" with two spaces
                            // gives Surname " B", which starts with a space.
                            profform = new ProfessionalForm { VesselReg = vesselReg, Name = name, Surname = strLines[1].Substring(name.Length + 1), RenewalRefNo = renewalNo, IdCard = idCard, PeriodFrom = pFrom, PeriodTo = pTo, amountDue = amntDue }; 

                        }
                        catch
                        {
                            // Any exception from the field parsing, such as an index out of range
                            // or a format error, ends here with the same pop-and-alert as a wrong
                            // field count.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Navigation.PopAsync();
                                DisplayAlert(AppResources.Error, AppResources.QRCodeError, "OK");
                                return;
                            });
                            return;
                        }
   

                        if (scanning)
                        {
                            // The scanner page is popped first and awaited, so the renewal page
                            // pushed by the ShowForm subscriber goes on top of this list page
                            // rather than on top of the scanner.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Navigation.PopAsync();

                                MessagingCenter.Send(this, "ShowForm", profform);
                            });
                        }


                        scanning = false;

                    };

                
                    // Turned off as soon as PushAsync has completed, which is when the scanner
                    // page is shown, not when a code has been scanned.
                    loadingView.IsRunning = true;
                    await Navigation.PushAsync(scanPage);
                    loadingView.IsRunning = false;
                }


               
            };

        }


        static Object objlock = false;
    }
}
