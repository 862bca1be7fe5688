/*
 * Builds the application's root page and holds app-wide settings: font sizes, colours, the backend
 * address, the request timeout and the shared SQLite database. Both constructors and HandleLicense
 * set the resource culture through InitDB, then call ShowMainPage. ShowMainPage wraps either the
 * dashboard or the billing page in a navigation page inside a master-detail shell, with the menu
 * as master. The database is set separately through the static SetDatabaseConnection, and Db
 * returns null until that has been called.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Globalization;

namespace DrataTo
{
    public class App : Application
    {
		private static SQLite.SQLiteConnection conn;
		private static Database database;

        public static int HeadingSize 
        {
            get  {
				if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
				{
					return 16;
				}
                return 16;
            }
        }

		public static int SubHeading
		{
			get
			{
				if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
				{
					return 15;
				}
                return 15;
			}
		}

        public static int BodySize
        {
            get
            {
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    return 14;
                }
                return 14;
            }
        }

        /// <summary>
        /// The only size here that differs by platform: 15 on Android, 14 everywhere else.
        /// </summary>
        public static int HtmlSize
        {
            get
            {
				if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
				{
                    return 15;
				}
                return 14;
            }
        }

        public bool bEnglish = true;

        public static string Title = "SEA LIFE GUIDE";
		public static string BACKENDADDR = "https://catalogue-api.example";
		/// <summary>
		/// A count of seconds; each service call turns it into its HttpClient's Timeout, so 60
		/// gives a one-minute limit per request.
		/// </summary>
		public static int HttpTimeout = 60;

		public static Color headerColor = Color.FromRgb(165, 205, 112);
        public static Color TextColor = Color.FromRgb(104, 104, 104);
        public static string TextColorRef = "104, 104, 104";
        public static Color SepColor = Color.FromRgb(156, 178, 190);

        public App ()
        {
            InitDB();

			ShowMainPage(PageType.Dashboard);
        }

        public App(string token)
        {
			InitDB();
            
            ShowMainPage(PageType.LicenseBuyPage, token);
        }

		public void HandleLicense(string token)
		{
			InitDB();
            ShowMainPage(PageType.LicenseBuyPage, token);
		}

        public void InitDB()
        {
			// Fixes the resource culture to English whatever the device setting is; no database
			// work happens in this method.
			AppResources.Culture = new CultureInfo("en");
        }

        /// <summary>
        /// token is used only for LicenseBuyPage, and a page matched by neither case leaves
        /// ShowPage null. Each call builds a fresh menu and detail and replaces MainPage, so
        /// earlier navigation history is dropped.
        /// </summary>
        public void ShowMainPage(PageType page = PageType.Dashboard, string token = "")
        {	
            MasterDetailPage Navigation = new MasterDetailPage();

            Navigation.Master = new MenuPage(Navigation);

			ContentPage ShowPage = null;


			switch(page)
			{
				case PageType.Dashboard:
					ShowPage = new Dashboard(false);
				break;
				case PageType.LicenseBuyPage:
					ShowPage = new BillingPage(token);
				break;
			}

            Navigation.Detail = NavigationPageFactory.GetNavigationPage(ShowPage);

            Navigation.IsGestureEnabled = true;

            MainPage = Navigation;
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
			// Handle when your app sleeps
		}

        protected override void OnResume()
        {
			// Handle when your app resumes
		}

        /// <summary>
        /// Replaces any earlier connection and Database; bUpdate is handed to Database unchanged.
        /// </summary>
        public static void SetDatabaseConnection(String path, bool bUpdate)
        {
			conn = new SQLite.SQLiteConnection(path, false);
			database = new Database(conn, bUpdate);
        }

        public static Database Db
        {
            get
            {
                return database;
            }
        }
    }
}
