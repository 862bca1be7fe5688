/*
 * Builds the slide-out menu of a master-detail app and sends each menu choice to a page. The
 * constructor creates one table section of nine image cells, each given this page as Host, and
 * shows it in a colored table view with 70-unit rows. Selected receives an item label and compares
 * it with both the English and the Maltese texts, so either label set leads to the same page. Most
 * choices replace the Detail of the MasterDetailPage passed to the constructor, wrapped by
 * NavigationPageFactory. The home choice instead builds a fresh master-detail page and makes it
 * the application's main page.
 */
using Xamarin.Forms;
using DrataTo.Controls;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace DrataTo
{
	public class MenuPage : ContentPage
	{
        /// <summary>
        /// The container whose Detail and IsPresented Selected changes; it is expected to be the
        /// MasterDetailPage that holds this menu as its Master.
        /// </summary>
        MasterDetailPage master;

        ColoredTableView tableView;
        /// <summary>
        /// Chooses between the English and the Maltese cell labels; the constructor assigns true
        /// before making that choice.
        /// </summary>
        bool bEnglish = true;
        public MenuPage (MasterDetailPage m)
		{
            master = m;

            Title = App.Title;
            Icon = "slideout.png";

            TableSection tableSection;

            bEnglish = true;
            if (bEnglish)
                tableSection = new TableSection { 
                    new MenuCell { Text = "HOME", Host = this, Image="homemenu" },
                    new MenuCell { Text = "AQUACULTURE", Host = this, Image="parksmenu" },
                    new MenuCell { Text = "CONTROL OF HARMFUL ORGANISM", Host = this, Image="hazardmenu" },
                    new MenuCell { Text = "NEWS & EVENTS", Host = this, Image="menunews" },
                    new MenuCell { Text = "RELATED APPS", Host = this, Image="linksmenu" },
                    new MenuCell { Text = "LANGUAGE", Host = this, Image="settingsmenu" },
                    new MenuCell { Text = "CONTACT US", Host = this, Image="aboutmenu" },
                    new MenuCell { Text = "REPORT ISSUE", Host = this, Image="errormenu" },
                    new MenuCell { Text = "TERMS OF USE", Host = this, Image="termsmenu" }
                };
            else
                tableSection = new TableSection { 
                    new MenuCell { Text = "DĦUL", Host = this, Image="homemenu" },
                    new MenuCell { Text = "AKKWAKULTURA", Host = this, Image="parksmenu" },
                    new MenuCell { Text = "KONTROLL TA' ORGANIŻMI", Host = this, Image="hazardmenu" },
                    new MenuCell { Text = "AĦBARIJIET U AVVENIMENTI", Host = this, Image="menunews" },
                    new MenuCell { Text = "APPS RELATATI", Host = this, Image="linksmenu" },
                    new MenuCell { Text = "LINGWA", Host = this, Image="settingsmenu" },
                    new MenuCell { Text = "IKKUNTATJANA", Host = this, Image="aboutmenu" },
                    new MenuCell { Text = "IRRAPORTA PROBLEMA", Host = this, Image="errormenu" },
                    new MenuCell { Text = "TERMINI TAL-UŻU", Host = this, Image="termsmenu" }
                };
            TableRoot tableRoot = new TableRoot {
                tableSection

            };

            tableView = new ColoredTableView
            {
                Root = tableRoot,
                Intent = TableIntent.Menu,
                RowHeight = 70
            };

            StackLayout stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                tableView
                }
            };

            Content = stackLayout;
        }
        /// <summary>
        /// Dispatches on the exact label text. String equality here is ordinal and case-sensitive,
        /// so labels must match the cell texts character for character, including the Maltese
        /// letters. A string that matches no branch changes no page and only closes the menu
        /// through the final IsPresented assignment.
        /// </summary>
        public void Selected(string item)
        {
            if (item == "HOME" || item == "DĦUL")
            {
                // Home does not reuse master. It builds a new MasterDetailPage with its own new
                // MenuPage as Master and a Dashboard created with false, then installs it as
                // MainPage, so the current detail's navigation history is no longer shown.
                var newpage = new MasterDetailPage();
                newpage.Master = new MenuPage(newpage);
                newpage.IsGestureEnabled = true;

                newpage.Detail = NavigationPageFactory.GetNavigationPage(new Dashboard(false));

                ((App)Application.Current).MainPage = newpage;

            }

            else if (item == "LANGUAGE" || item == "LINGWA")
            {
                master.Detail = NavigationPageFactory.GetNavigationPage(new LanguagePage());
            }

            else if (item == "NEWS & EVENTS" || item == "AĦBARIJIET U AVVENIMENTI")
            {
                master.Detail = NavigationPageFactory.GetNavigationPage(new NewsPage());
            }

            else if (item == "AQUACULTURE" || item == "AKKWAKULTURA")
            {
                master.Detail = NavigationPageFactory.GetNavigationPage(new ParksPage());
            }
            else if (item == "TERMS OF USE" || item == "TERMINI TAL-UŻU")
            {
                master.Detail = NavigationPageFactory.GetNavigationPage(new TermsAndConditionsPage());
            }
            else if (item == "CONTROL OF HARMFUL ORGANISM" || item == "KONTROLL TA' ORGANIŻMI")
            {
                master.Detail = NavigationPageFactory.GetNavigationPage(new ControlHarmfulOrganismsPage());
            }
            else if (item == "APPS RELATATI" || item == "RELATED APPS")
            {
                master.Detail = NavigationPageFactory.GetNavigationPage(new RelatedAppsPage());
            }
            else if (item == "CONTACT US" || item == "IKKUNTATJANA")
            {
                master.Detail = NavigationPageFactory.GetNavigationPage(new ContactPage());
            }

            else if (item == "REPORT ISSUE" || item == "IRRAPORTA PROBLEMA")
            {
                // Opens the mail composer only when the messenger reports it can send mail, with
                // AppResources.ReportProblem as the subject and an empty body. The Dashboard then
                // receives the negation of that check, which is true when no mail could be
                // composed.
                var email = Plugin.Messaging.CrossMessaging.Current.EmailMessenger;
                bool canSendEmail = email.CanSendEmail;
                if (canSendEmail)
                {
                    email.SendEmail("issues@agency.example", AppResources.ReportProblem, "");
                }
                master.Detail = NavigationPageFactory.GetNavigationPage(new Dashboard(!canSendEmail));
            }

            // Runs after every branch to slide the menu closed, including home, where master is
            // the page that was just replaced.
            master.IsPresented = false;
        }
    }
}
