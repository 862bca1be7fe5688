/*
 * Drives the app through the PhoneTest helpers (Start, Tap, Menu, Type, screen, Shown) and the
 * plugin singletons to check the reporting, linking and contact screens. The plugin members each
 * test sets (NextPhoto, Fix, IsGeolocationEnabled, IsConnected, CanSendEmail) must be set before
 * the tap that reads them. The recorded lists (Sent, Dialled, Opened, Asked) are then asserted.
 * The EmailTemplate and CustomWebView tests call their code directly instead of going through
 * pages.
 */
using System;
using System.Linq;
using DrataTo.Controls;
using DrataTo.Phone;
using Plugin.Connectivity;
using Plugin.Geolocator;
using Plugin.Media;
using Plugin.Messaging;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace DrataTo.Tests
{
    public class InformationTests : PhoneTest
    {
        public InformationTests(Backends backends) : base(backends) { }

        /// <summary>
        /// Expression-bodied, so each use reads CrossMessaging.Current again rather than keeping
        /// one instance.
        /// </summary>
        static EmailMessenger Mail => CrossMessaging.Current.EmailMessenger;


        [Fact]
        public void ReportSighting_PhotoDetailsAndGps_MailsTheReportWithThePhoto()
        {
            Start();
            // NEXT before any photo exists must stop the flow with an alert.
            Tap("Report a marine organism", "NEXT");
            Assert.Equal("Alert: Please take a photo of the flora or fauna", screen.LastAlert);
            // With no photo queued, the taps only reach AddPhotoPage, and the camera permission
            // has been asked for by then.
            Tap("TAKE PHOTO", "NEXT");
            Assert.IsType<AddPhotoPage>(screen.Shown);
            Assert.Contains(Permission.Camera, CrossPermissions.Current.Asked);

            // The second TAKE PHOTO on AddPhotoPage consumes this queued photo, and NEXT then
            // leads to RecordDetails.
            var photo = Photo();
            CrossMedia.Current.NextPhoto = photo;
            Tap("TAKE PHOTO", "TAKE PHOTO", "NEXT");
            Assert.IsType<RecordDetails>(screen.Shown);
            // Submitting with every field empty is rejected before any mail is built.
            Tap("SUBMIT DESCRIPTION BY EMAIL");
            Assert.Equal("Alert: Please provide a description", screen.LastAlert);

            // Type fills the fields in order: name, telephone, description, as the body assertion
            // below confirms.
            Type("Maria Borg", "79000000", "Lionfish near the reef");
            // The fix must be in place before submitting; 35.5 and 14.25 come out as "Latitude:
            // 35.5" and "Longitude:14.25" in the body.
            CrossGeolocator.Current.Fix = new Plugin.Geolocator.Abstractions.Position { Latitude = 35.5, Longitude = 14.25 };
            Tap("SUBMIT DESCRIPTION BY EMAIL");
            // Last picks the report mail out of everything Sent holds.
            var mail = Mail.Sent.Last();
            Assert.Equal(("submissions@agency.example", "Marine Organisims App Report"), (mail.To, mail.Subject));
            // The attachment is the same photo object queued above, and nothing else.
            Assert.Equal(new[] { photo }, mail.Attachments);
            Assert.Contains("Name & Surname : Maria Borg\n\nTelephone No: 79000000\n\nLatitude: 35.5\n\nLongitude:14.25\n\nDescription :\n\nLionfish near the reef", mail.Message);
            Assert.IsType<Dashboard>(screen.Shown);
        }

        [Fact]
        public void ReportSighting_GpsSwitchOffAsks_GpsOffHints_InMaltese()
        {
            Start();
            Menu("LANGUAGE");
            Tap("maltese");
            CrossMedia.Current.NextPhoto = Photo();
            Tap("Irrapporta organiżmu", "ĦU RITRATT", "LI JMISS");
            // Fills a single field by position, leaving the others empty.
            screen.Type(3, "Bram");

            // With geolocation disabled, submitting only shows the Maltese GPS-off alert and sends
            // nothing.
            CrossGeolocator.Current.IsGeolocationEnabled = false;
            Tap("ISSOTTOMETTI DESKRIZZJONI BL-IMEJL");
            Assert.StartsWith("Informazzjoni: Lokazzjoni GPS mitfija", screen.LastAlert);
            Assert.Empty(Mail.Sent);

            // After the toggle, the same submit raises a question instead; answering false still
            // sends exactly one mail.
            screen.Toggle(1);
            Tap("ISSOTTOMETTI DESKRIZZJONI BL-IMEJL");
            Assert.True(screen.Asking);
            screen.Answer(false);
            var mail = Mail.Sent.Single();
            Assert.Equal("Formola ta' Organiżmi tal-Baħar", mail.Subject);
            // No Fix is set in this test, so the Maltese latitude line, labelled Altitudni as in
            // the template test, reads 0.
            Assert.Contains("Altitudni: 0", mail.Message);
        }

        [Fact]
        public void ControlOfHarmfulOrganisms_AlienFishInTheApp_JellyfishInTheBrowser_OfflineAlerts()
        {
            Start();
            Menu("CONTROL OF HARMFUL ORGANISM");
            Tap("SPOT THE ALIEN FISH");
            // The alien fish link loads inside the app on a LinkPage, while the jellyfish link
            // below leaves the app through Platform.Opened.
            Assert.IsType<LinkPage>(screen.Shown);
            Assert.Contains("(web page) http://www.aliensmalta.eu", Shown);
            screen.Back();
            Tap("SPOT THE JELLYFISH");
            Assert.Equal("http://www.ioikids.net/jellyfish", screen.Platform.Opened.Single().ToString());

            // Offline, the in-app link is refused with an alert and the page does not change.
            CrossConnectivity.Current.IsConnected = false;
            Tap("SPOT THE ALIEN FISH");
            Assert.Equal("Alert: Internet connectivity is required to access video library", screen.LastAlert);
            Assert.IsType<ControlHarmfulOrganismsPage>(screen.Shown);
        }

        [Fact]
        public void RelatedApps_TapOpensTheStore_MalteseDescriptions()
        {
            Start();
            Menu("RELATED APPS");
            Tap("SPOT THE ALIEN FISH");
            // Single also proves no other URL was opened since Start.
            Assert.Equal("https://play.google.com/store/apps/details?id=edu.mcast.alienfish", screen.Platform.Opened.Single().ToString());

            Menu("LANGUAGE");
            Tap("maltese");
            Menu("RELATED APPS");
            Assert.Contains("Ippjana il-ġurnata tal-baħar tiegħek", Shown);
        }

        [Fact]
        public void ContactUs_TapDials_AddressesOpenMailWhenMailCanBeSent()
        {
            Start();
            Menu("CONTACT US");
            Tap("555");
            // Tapping a number dials it exactly as written.
            Assert.Equal("555", CrossMessaging.Current.PhoneDialer.Dialled.Single());
            Tap("unit@agency.example", "service@agency.example");
            Assert.Equal(new[] { "unit@agency.example", "service@agency.example" }, Mail.Sent.Select(m => m.To));
            // Once mail cannot be sent, tapping an address adds nothing, so the count stays at the
            // two mails from before.
            Mail.CanSendEmail = false;
            Tap("unit@agency.example");
            Assert.Equal(2, Mail.Sent.Count);
        }

        [Fact]
        public void ReportIssue_MailsTheIssue_OrTheDashboardAlertsOnceWhenMailCannotBeSent()
        {
            Start();
            Menu("REPORT ISSUE");
            // Choosing the menu entry composes the issue mail at once, with no further tap, and
            // leaves the Dashboard shown.
            Assert.Equal(("issues@agency.example", AppResources.ReportProblem), (Mail.Sent.Single().To, Mail.Sent.Single().Subject));
            Assert.IsType<Dashboard>(screen.Shown);

            Mail.CanSendEmail = false;
            Menu("REPORT ISSUE");
            Assert.Equal("SEA LIFE GUIDE: " + AppResources.FailedToSendEmail, screen.LastAlert);
            // Counting alerts, leaving and coming back checks that the failure alert is not raised
            // again when the Dashboard reappears.
            var alerts = screen.Alerts.Count;
            Tap("Search flora");
            screen.Back();
            Assert.Equal(alerts, screen.Alerts.Count);
        }

        [Fact]
        public void TermsOfUse_InTheChosenLanguage()
        {
            Start();
            Menu("TERMS OF USE");
            Assert.Contains("We will not be responsible for any support or maintenance for the MobileApp.", Shown);
            Menu("LANGUAGE");
            Tap("maltese");
            Menu("TERMS OF USE");
            Assert.Contains("Aħna ma nbiegħux l-MobileApp lilek.", Shown);
        }

        [Fact]
        public void EmailTemplate_BothLanguages_BlanksForNoNameOrPhone_DayMonthYear()
        {
            // Day, month and year are concatenated as plain integers, so day 5 of month 3 gives
            // "5/3/" with no zero padding.
            var today = DateTime.Now;
            // namesurname and telephoneno stay null and render as nothing after their labels;
            // longitude 2 prints as "2". The bool picks English when true and Maltese when false.
            var values = new TemplateValues { description = "Seen", latitiude = 1.5, longitude = 2 };
            Assert.Equal("Submission Form " + today.Day + "/" + today.Month + "/" + today.Year + "\n\nName & Surname : \n\nTelephone No: \n\n" +
                "Latitude: 1.5\n\nLongitude:2\n\nDescription :\n\nSeen", EmailTemplate.GetEmail(values, true));
            values.namesurname = "Ġorġ";
            values.telephoneno = "21";
            Assert.StartsWith("Formola " + today.Day + "/" + today.Month + "/" + today.Year + "\n\nIsem u kunjom : Ġorġ\n\nNumru tat-telefon: 21\n\nAltitudni: 1.5",
                EmailTemplate.GetEmail(values, false));
        }

        [Fact]
        public void CustomWebView_HttpGoesToTheBrowser_TelDials_MailWrites_OtherLoads()
        {
            Start();
            var web = new CustomWebView();
            // Raises Navigating through IWebViewController and returns Cancel; true means the view
            // handed the URL elsewhere instead of loading it.
            bool Navigate(string url)
            {
                var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                ((IWebViewController)web).SendNavigating(args);
                return args.Cancel;
            }
            Assert.True(Navigate("https://fish.example/a"));
            Assert.Equal("https://fish.example/a", screen.Platform.Opened.Single().ToString());
            // The tel: prefix is dropped and the remaining number is dialled.
            Assert.True(Navigate("tel:21234567"));
            Assert.Equal("21234567", CrossMessaging.Current.PhoneDialer.Dialled.Single());
            Assert.True(Navigate("mailto:unit@agency.example"));
            Assert.Equal("unit@agency.example", Mail.Sent.Single().To);
            // A file URL is not cancelled, so it loads inside the web view.
            Assert.False(Navigate("file:///android_asset/park.html"));
        }
    }
}
