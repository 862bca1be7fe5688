/*
 * Drives the app through the screen against the full backend to check catalogue search by category
 * and by attributes, QR scanning, aquaculture parks, news, push tokens and the local database, and
 * calls the service classes against a RecordingServer to check request addresses and error
 * mapping. The UI tests use Start, Tap, Menu and Shown from PhoneTest. Each Start closes the
 * screen in use and opens a new one, so one test can begin again in another language or against
 * the empty backend. Paging is checked by counting rendered rows: 20 on the first page, more after
 * More.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrataTo.Phone;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace DrataTo.Tests
{
    public class CatalogueTests : PhoneTest
    {
        public CatalogueTests(Backends backends) : base(backends) { }

        /// <summary>
        /// Each list item renders as a line starting with "- ", so counting those lines gives the
        /// rows shown; for example "TITLE\n- a\n- b" gives 2.
        /// </summary>
        static int Rows(string screenText) => screenText.Split('\n').Count(l => l.StartsWith("- "));

        [Fact]
        public void SearchByCategory_FaunaFishListsThePhylum_AndARowOpensTheDetailInMaltese()
        {
            Start();
            // The language is switched before navigating, so every label tapped afterwards,
            // including the menu rows, is the Maltese text.
            Menu("LANGUAGE");
            Tap("maltese");
            Tap("Fittex il-flora", "FITTEX SKOND L-KATEGORIJA", "fauna");
            Assert.Contains("(tap image) platyheiminthes", Shown);
            Tap("fish");
            var list = Shown;
            // The fish phylum gives 14 rows, fewer than a page. Each row reads thumbnail address |
            // Maltese name | scientific name, and the thumbnail address is built on the backend's
            // Url.
            Assert.Equal(14, Rows(list));
            Assert.Contains(backends.Full.Url + "/images/catalogue/1_thumb.jpg | Ċerna | Epinephelus marginatus", list);
            Assert.DoesNotContain("Mauve stinger", list);

            Tap("Ċerna");
            // Tapping a row opens MarineDetailPage with the Maltese heading and description, and
            // the full picture, whose address lacks the _thumb suffix used in the list.
            Assert.IsType<MarineDetailPage>(screen.Shown);
            Assert.Contains("DETTALLJI TAL-FAWNA", Shown);
            Assert.Contains("Ċerna tinstab fl-ibħra Maltin.", Shown);
            Assert.Contains("(picture) " + backends.Full.Url + "/images/catalogue/1.jpg", Shown);
        }

        [Fact]
        public void SearchByAttributes_OrdersTextClearPagingAndDetail()
        {
            Start();
            Tap("Search flora", "SEARCH BY ATTRIBUTES");
            // The "<1>" prefix marks picker 1. Its options are listed as index=label with 0 as
            // *Any*, and these indexes are what screen.Pick takes.
            Assert.Contains("<1> Orders: 0=*Any* | 1=Perciformes | 2=Spariformes", Shown);
            // The first page holds 20 rows, and More appends the next page of 6, for 26.
            Assert.Equal(20, Rows(Shown));
            screen.More();
            Assert.Equal(26, Rows(Shown));

            // Choosing option 2 in picker 1 narrows the list to 4 rows. Typing "sea" into field 1
            // and searching then leaves the two whose common name, column 1 of each " |
            // "-separated row, matches.
            screen.Pick(1, 2);
            Assert.Equal(4, Rows(Shown));
            screen.Type(1, "sea");
            screen.Search();
            Assert.Equal(new[] { "Gilthead seabream", "White seabream" }, Shown.Split('\n').Where(l => l.StartsWith("- ")).Select(l => l.Split(" | ")[1]));

            // CLEAR SEARCH puts the picker back on *Any* and reloads the first page of 20. The
            // detail check after it shows rows still open after clearing.
            Tap("CLEAR SEARCH");
            Assert.Contains("0=*Any*", Shown);
            Assert.Equal(20, Rows(Shown));
            Tap("Albacore");
            Assert.Contains("Thunnus alalunga", Shown);

            // In Maltese the same entry appears only after More, so the check fails if the second
            // page is not loaded.
            Start();
            Menu("LANGUAGE");
            Tap("maltese");
            Tap("Fittex il-flora", "FITTEX SKOND L-ATTRIBUTI");
            Assert.DoesNotContain("Sargu", Shown);
            screen.More();
            Assert.Contains("| Sargu | Diplodus sargus", Shown);
        }

        [Fact]
        public void SearchByAttributes_UnreachableApiShowsTheInternetAlert()
        {
            // Nothing answers at this address, so the page must show the internet alert, drop the
            // busy indicator and leave the SearchBar enabled for another try.
            Start(url: "http://127.0.0.1:9");
            Tap("Search flora", "SEARCH BY ATTRIBUTES");
            Assert.Equal("Error: " + AppResources.ErrorInternet, screen.LastAlert);
            Assert.DoesNotContain("(busy)", Shown);
            Assert.True(Screen.Descendants(screen.Shown).OfType<SearchBar>().Single().IsEnabled);
        }

        [Fact]
        public void Qr_NumberOpensTheSpecies_NumberPipeParkOpensThePark_OtherTextAlerts()
        {
            Start();
            Tap("Scan a QR");
            // A plain number is taken as a species id and opens its detail; "6" shows that
            // species' scientific name.
            screen.Scan("6");
            Assert.Contains("Coryphaena hippurus", Shown);
            screen.Back();

            Tap("Scan a QR");
            // A number followed by "|Park" opens the park with that id, showing a pin at its
            // coordinates and its picture.
            screen.Scan("3|Park");
            Assert.IsType<ParkDetail>(screen.Shown);
            Assert.Contains("(pin) Sikka l-Bajda at 35.996, 14.35", Shown);
            Assert.Contains("(picture) " + backends.Full.Url + "/images/parks/3.jpg", Shown);
            screen.Back();

            // Text that is not a number, and a number with no entry, must each raise exactly one
            // FailedRetreiveInformation alert and leave the dashboard showing. The
            // before-and-after count catches a second alert from the same scan.
            foreach (var text in new[] { "fish", "999" })
            {
                var alerts = screen.Alerts.Count;
                Tap("Scan a QR");
                screen.Scan(text);
                Assert.Equal("Error: " + AppResources.FailedRetreiveInformation, screen.LastAlert);
                Assert.Equal(alerts + 1, screen.Alerts.Count);
                Assert.IsType<Dashboard>(screen.Shown);
            }
        }

        [Fact]
        public void Aquaculture_ListPagesOpensTheParkAndItsImage_AndLocatesTheNearest()
        {
            Start();
            Menu("AQUACULTURE");
            Assert.Equal(20, Rows(Shown));
            // The last row scrolls out and back into view while its page is still loading.
            screen.Run(() =>
            {
                // The last templated cell is the one whose appearance triggers loading the next
                // page. Sending the event twice while the first load runs must still add that page
                // only once.
                var list = Screen.Descendants(screen.Shown).OfType<ListView>().Single();
                var last = list.TemplatedItems[list.TemplatedItems.Count - 1];
                ((IListViewController)list).SendCellAppearing(last);
                ((IListViewController)list).SendCellAppearing(last);
            });
            // 26 is 20 plus the 6 on the second page; a duplicated load would show more.
            Assert.Equal(26, Rows(Shown));

            // Opening a park centres the map on its latitude and places a single labelled pin. Its
            // map image is tapped by its address and opens ParkMapPage.
            Tap("Marsaxlokk Bay");
            var map = Screen.Descendants(screen.Shown).OfType<Map>().Single();
            Assert.Equal(35.829, map.LastMoveToRegion.Center.Latitude);
            Assert.Equal("Marsaxlokk Bay fish farm", map.Pins.Single().Label);
            Tap(backends.Full.Url + "/images/parks/1_map.jpg");
            Assert.IsType<ParkMapPage>(screen.Shown);
            Assert.Contains("(picture) " + backends.Full.Url + "/images/parks/1_map.jpg", Shown);
            // After two Backs the list still holds 26 rows, so returning to it neither reloads nor
            // appends.
            screen.Back();
            screen.Back();
            Assert.Equal(26, Rows(Shown));

            // With no Fix set the lookup fails with the retry alert, and with geolocation disabled
            // the info alert appears instead. CrossGeolocator.Current is static and so outlives
            // this test, which is why the enabled flag is set back to true; the Fix set here stays
            // for later tests.
            Tap("LOCATE NEAREST PARK");
            Assert.Equal("Alert: Failed to retrieve current location. Please retry", screen.LastAlert);
            CrossGeolocator.Current.IsGeolocationEnabled = false;
            Tap("LOCATE NEAREST PARK");
            Assert.StartsWith("Info: GPS location is disabled", screen.LastAlert);
            CrossGeolocator.Current.IsGeolocationEnabled = true;
            CrossGeolocator.Current.Fix = new Plugin.Geolocator.Abstractions.Position { Latitude = 35.99, Longitude = 14.36 };
            Tap("LOCATE NEAREST PARK");
            Assert.Contains("(pin) Aħrax Point tuna farm", Shown);
        }

        [Fact]
        public void News_ListDetailBackKeepsTheRowsOnce_MorePages_NoNewsShowsTheMessage()
        {
            Start();
            Menu("NEWS & EVENTS");
            Assert.Equal(20, Rows(Shown));
            // Opening a news item and coming back must leave 20 rows, not the first page added a
            // second time.
            Tap("Report alien species");
            Assert.IsType<NewsDetailPage>(screen.Shown);
            Assert.Contains("Spotted a lionfish? Send a photo through the app.", Shown);
            screen.Back();
            Assert.Equal(20, Rows(Shown));
            // 23 is the 20 first-page rows plus 3 on the next page.
            screen.More();
            Assert.Equal(23, Rows(Shown));

            // The empty backend has no news, so the list shows the NoNews message.
            Start(url: backends.Empty.Url);
            Menu("NEWS & EVENTS");
            Assert.Contains(AppResources.NoNews, Shown);
        }

        [Fact]
        public async Task PushTokens_AddAndDelete_UnknownFails_UnreachableIsCommError()
        {
            // The service classes read the static App.BACKENDADDR, so each service test sets it.
            // The unique token cannot match a token stored by another test in the shared Store.
            App.BACKENDADDR = backends.Full.Url;
            var token = "push-" + Unique();
            Assert.Equal(Error.Success, (await new PushTokenServices().AddToken(new TokenTO { token = token, devicetype = 1 })).error);
            // The Store maps each token to its devicetype, 1 here.
            Assert.Equal(1, Store.Tokens[token]);
            Assert.Equal(Error.Success, (await new PushTokenServices().DeleteToken(token)).error);
            // Deleting the same token a second time is Failed, because the first delete removed
            // it.
            Assert.Equal(Error.Failed, (await new PushTokenServices().DeleteToken(token)).error);
            App.BACKENDADDR = "http://127.0.0.1:9";
            Assert.Equal(Error.CommError, (await new PushTokenServices().AddToken(new TokenTO { token = token })).error);
            Assert.Equal(Error.CommError, (await new PushTokenServices().DeleteToken(token)).error);
        }

        [Fact]
        public void LocalDatabase_OpensTheFileAndAppDbHoldsIt()
        {
            // GetTempFileName creates the file, so it is deleted first. Its existence afterwards
            // then shows that SetDatabaseConnection created it.
            var file = System.IO.Path.GetTempFileName();
            System.IO.File.Delete(file);
            App.SetDatabaseConnection(file, false);
            Assert.NotNull(App.Db);
            Assert.True(System.IO.File.Exists(file));
        }

        /// <summary>
        /// Filter All, Flora and Fauna become type 0, 1 and 2, the term goes in the path after
        /// marinesearch/, and order 7, page 2 and size 20 follow. Searching by phylum uses a
        /// different endpoint that sends type=0 whatever the filter, the term as a query value and
        /// phylum 11 as phylymid; for example Flora, true, "crab" gives
        /// marinesearchbyphylum/?type=0&amp;term=crab&amp;phylymid=11&amp;page=2&amp;pageSize=20.
        /// </summary>
        [Theory]
        [InlineData(FloraFaunaFilter.All, false, "", "/api/marinesearch/?type=0&order=7&page=2&pageSize=20")]
        [InlineData(FloraFaunaFilter.Flora, false, "", "/api/marinesearch/?type=1&order=7&page=2&pageSize=20")]
        [InlineData(FloraFaunaFilter.Fauna, false, "", "/api/marinesearch/?type=2&order=7&page=2&pageSize=20")]
        [InlineData(FloraFaunaFilter.All, false, "crab", "/api/marinesearch/crab?type=0&order=7&page=2&pageSize=20")]
        [InlineData(FloraFaunaFilter.Flora, false, "crab", "/api/marinesearch/crab?type=1&order=7&page=2&pageSize=20")]
        [InlineData(FloraFaunaFilter.Fauna, false, "crab", "/api/marinesearch/crab?type=2&order=7&page=2&pageSize=20")]
        [InlineData(FloraFaunaFilter.Flora, true, "", "/api/marinesearchbyphylum/?type=0&term=&phylymid=11&page=2&pageSize=20")]
        [InlineData(FloraFaunaFilter.Flora, true, "crab", "/api/marinesearchbyphylum/?type=0&term=crab&phylymid=11&page=2&pageSize=20")]
        public async Task Search_AddressForEachFilterTermAndPhylum(FloraFaunaFilter filter, bool byPhylum, string term, string address)
        {
            using (var server = new RecordingServer(200, "[]"))
            {
                App.BACKENDADDR = server.Url;
                // In order the arguments are filter, by-phylum flag, phylum id 11, order 7, term,
                // page 2 and page size 20, as the expected addresses show.
                await new CatalogueServices().GetSearch(filter, byPhylum, 11, 7, term, 2, 20);
                Assert.Equal(address, server.Requests.Single());
            }
        }

        /// <summary>
        /// A 200 answer with JSON gives Success and a deserialized EntryTO. 404 gives NotFound and
        /// 500 gives Failed. A 200 whose body does not parse gives CommError, the same as an
        /// unreachable server.
        /// </summary>
        [Theory]
        [InlineData(200, "{\"Id\":5,\"Name\":\"Tuna\"}", Error.Success)]
        [InlineData(404, "", Error.NotFound)]
        [InlineData(500, "", Error.Failed)]
        [InlineData(200, "not json", Error.CommError)]
        public async Task Catalogue_OutcomeOfEachAnswer(int status, string body, Error error)
        {
            using (var server = new RecordingServer(status, body))
            {
                App.BACKENDADDR = server.Url;
                var request = await new CatalogueServices().GetEntry(5);
                Assert.Equal(error, request.error);
                Assert.Equal("/api/marinecatalogue/5", server.Requests.Single());
                if (error == Error.Success)
                    Assert.Equal("Tuna", ((EntryTO)request.payload).Name);
            }
            App.BACKENDADDR = "http://127.0.0.1:9";
            Assert.Equal(Error.CommError, (await new CatalogueServices().GetEntry(5)).error);
        }

        [Fact]
        public void TextToHtml_EncodesBreaksEachLineEndOnceAndKeepsSpaces()
        {
            // Angle brackets are HTML-encoded, and each line end, whether \r\n, \n or \r, becomes
            // one "<br>\r\n". The double space in "e  f" becomes "e &nbsp;f".
            Assert.Equal("a &lt;b&gt;<br>\r\nc<br>\r\nd<br>\r\ne &nbsp;f", NewsDetailPage.TextToHtml("a <b>\r\nc\nd\re  f"));
        }
    }
}
