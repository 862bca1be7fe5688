/*
 * Fills in and submits the fishing forms through the screen: licence renewal from a QR code,
 * commercial and recreational authorisations, and the quota log. It also covers billing opened
 * from a deep-link token and the payment gateway's result handling. Most form tests tap SUBMIT,
 * check that the alert names the first failing check, fix that one field and submit again, so the
 * order of the checks is itself under test. Outcomes are read from the full backend's Store, which
 * every test shares, so keys come from Unique or a random ID card to avoid matching other tests'
 * records. Private helpers of PaymentGatewayPage and the non-public AppResources properties are
 * reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DrataTo.Backend;
using DrataTo.Controls;
using DrataTo.Enums;
using DrataTo.Forms;
using DrataTo.Phone;
using DrataTo.Services;
using DrataTo.TO;
using Plugin.Media;
using Xamarin.Forms;
using Xunit;

namespace DrataTo.Tests
{
    public class FormTests : PhoneTest
    {
        public FormTests(Backends backends) : base(backends) { }

        /// <summary>
        /// The gateway page holds one WebView, and the payment reference is the last path segment
        /// of its URL.
        /// </summary>
        string GatewayReference() =>
            ((UrlWebViewSource)Screen.Descendants(screen.Shown).OfType<WebView>().Single().Source).Url.Split('/').Last();


        [Fact]
        public void Renewal_QrOpensTheRenewal_PayOpensTheGateway_RepeatIsAlreadyPaid()
        {
            Start();
            var renewal = "RN-" + Unique();
            // The QR text is split on "|" into vessel, holder name, renewal reference, ID card,
            // start date, end date and amount. The first word of the name becomes the first name
            // and the rest the surname. The amount 150.5 is shown as "150.50 €" and the dates
            // without leading zeros.
            var code = "MFA1234|Joe Camilleri Borg|" + renewal + "|123456M|05/03/2027|31/12/2027|150.5";
            Tap("Fishing authorisations", "Fishing Vessel Licence Renewal");
            screen.Scan(code);
            Assert.IsType<VesselRenewalFishingFormPage>(screen.Shown);
            var page = Shown;
            foreach (var value in new[] { "Joe", "Camilleri Borg", "MFA1234", renewal, "5/3/2027 - 31/12/2027", "150.50 €" })
                Assert.Contains(value, page);

            // PAY checks the email first. The renewal page's first two fields take the email and
            // its confirmation.
            Tap("PAY");
            Assert.Equal("Error: " + AppResources.Emailaddressnotvalid, screen.LastAlert);
            Type("joe@example.com", "joe@example.com");
            Tap("PAY");
            Assert.IsType<PaymentGatewayPage>(screen.Shown);
            var stored = Store.Renewals.Single(r => r.RenewalRefNo == renewal);
            // AmountDue is stored in cents: 150.5 becomes 15050.
            Assert.Equal(15050, stored.AmountDue);
            Assert.Equal("Camilleri Borg", stored.Surname);
            Assert.Contains("amount 150.50 EUR", Shown);

            // Returning from the gateway and paying again for the same renewal reference is
            // refused with LicenseAlreadyPaid.
            screen.Back();
            Tap("PAY");
            Assert.Equal("Error: " + AppResources.LicenseAlreadyPaid, screen.LastAlert);

            // A phone set to a comma decimal separator, and a holder whose surname has three words.
            var culture = CultureInfo.CurrentCulture;
            // The de-DE culture writes decimals with a comma, so the same amount must render as
            // "150,50 €". The finally block restores the culture so later tests keep their number
            // format.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                screen.Back();
                Tap("Fishing Vessel Licence Renewal");
                screen.Scan("MFA1|Ann Marie Camilleri Borg|RN-" + Unique() + "|1M|01/01/2027|31/12/2027|150.5");
                // With a four-word name only the first word is the first name, so the remaining
                // three words form the surname.
                Assert.Contains("Marie Camilleri Borg", Shown);
                Assert.Contains("150,50 €", Shown);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Each code is a different wrong shape: only six fields, a one-word name, and a start date
        /// that does not parse. Each must give QRCodeError and leave FormListPage showing.
        /// </summary>
        [Theory]
        [InlineData("MFA1|Joe Borg|R1|1M|01/01/2027|31/12/2027")]
        [InlineData("MFA1|Joe|R1|1M|01/01/2027|31/12/2027|10")]
        [InlineData("MFA1|Joe Borg|R1|1M|2027-13-45|31/12/2027|10")]
        public void Renewal_QrOfAnotherShapeIsAQrError(string code)
        {
            Start();
            Tap("Fishing authorisations", "Fishing Vessel Licence Renewal");
            screen.Scan(code);
            Assert.Equal("Error: " + AppResources.QRCodeError, screen.LastAlert);
            Assert.IsType<FormListPage>(screen.Shown);
        }

        [Fact]
        public void Commercial_ChecksInOrder_VesselVerified_SubmittedThenRepeatFails()
        {
            Start();
            Tap("Fishing authorisations", "Fishing Commercial Authorisation", "Dolphin Fish Authorisation");
            // A random six-digit ID card keeps this test's licence apart from any earlier one in
            // the shared Store.
            var idCard = new Random().Next(100000, 999999) + "M";
            var expected = new List<string>
            {
                AppResources.NameEmpty, AppResources.SurnameEmpty, AppResources.IDCardNotValid, AppResources.Emailaddressnotvalid,
                AppResources.Emaildoesnotmatch, AppResources.SelectDistrict, AppResources.SelectDistrict, AppResources.DifferentDistrict,
                AppResources.VesselRegNotValid, AppResources.ErrorVerifyVessel, AppResources.ProfessionalLicenseSumitted
            };
            // steps[i] fixes whatever SUBMIT number i failed on. Pick(2,3) sets only the second
            // district, so SelectDistrict repeats. Pick(1,3) makes both districts 3, giving
            // DifferentDistrict, and Pick(1,2) separates them. An empty vessel fails
            // VesselRegNotValid, and MFC5555 gets past that check but ends in ErrorVerifyVessel,
            // while MFB0101 is accepted.
            var steps = new List<Action>
            {
                () => screen.Type(1, "Joe"), () => screen.Type(2, "Borg"), () => screen.Type(3, idCard), () => screen.Type(4, "joe@example.com"),
                () => screen.Type(5, "joe@example.com"), () => screen.Pick(2, 3), () => screen.Pick(1, 3), () => screen.Pick(1, 2),
                () => screen.Type(6, "MFC5555"), () => screen.Type(6, "MFB0101")
            };
            for (int i = 0; i < expected.Count; i++)
            {
                Tap("SUBMIT");
                Assert.EndsWith(expected[i], screen.LastAlert);
                // The eleventh SUBMIT succeeds and needs no fix, so there are ten steps for eleven
                // alerts.
                if (i < steps.Count)
                    steps[i]();
            }
            Assert.IsType<Dashboard>(screen.Shown);
            var license = Store.MarineLicenses.Single(l => l.IdCard == idCard);
            // The stored licence keeps primary district 2, secondary district 3, and the type for
            // the Dolphin Fish form.
            Assert.Equal((2, 3, (int)FormType.LampukiFishingLicense), (license.PrimaryDistrict, license.SecondaryDistrict, license.Type));

            // A second submission with the same ID card, now valid in every field, is refused by
            // the backend with ErrorSubmit.
            Tap("Fishing authorisations", "Fishing Commercial Authorisation", "Dolphin Fish Authorisation");
            Type("Joe", "Borg", idCard, "joe@example.com", "joe@example.com", "MFB0101");
            screen.Pick(1, 2);
            screen.Pick(2, 3);
            Tap("SUBMIT");
            Assert.Equal("Error: " + AppResources.ErrorSubmit, screen.LastAlert);
        }

        [Fact]
        public void Recreational_SeasonRows_MfcPostsAtOnce_VallettaSendsBothPhotosFirst()
        {
            Start();
            Tap("Fishing authorisations", "Fishing Recreational Authorisation");
            // Only the forms whose seasons are open in the full backend are listed, which are
            // albacore and dolphin fish.
            Assert.Equal(new[] { "- documenticon | Albacore Authorisation", "- documenticon | Dolphinfish Authorisation" },
                Shown.Split('\n').Where(l => l.StartsWith("- ")));

            var idCard = new Random().Next(100000, 999999) + "A";
            Tap("Dolphinfish Authorisation");
            // The sixth field takes the licence number. An MFC number is posted at once and stored
            // as already paid, with no photos.
            Type("Ann", "Vella", idCard, "ann@example.com", "ann@example.com", "MFC100");
            Tap("SUBMIT");
            Assert.Equal("Information: " + AppResources.LicenseSumittedNoPayment, screen.LastAlert);
            Assert.IsType<Dashboard>(screen.Shown);
            Assert.True(Store.Licenses.Single(l => l.IdCard == idCard).Paid);

            Tap("Fishing authorisations", "Fishing Recreational Authorisation", "Albacore Authorisation");
            // A Valletta licence number leads to the photo guide before anything is posted.
            Type("Ann", "Vella", idCard, "ann@example.com", "ann@example.com", "Valletta 12");
            Tap("SUBMIT");
            Assert.IsType<ImageGuidePage>(screen.Shown);
            Assert.Contains(AppResources.TakePhotoIDCard, Shown);
            Tap("NEXT");
            CrossMedia.Current.NextPhoto = Photo();
            Tap("TAKE PHOTO");
            // With the backend unreachable, NEXT after the photo alerts "Error: Error". Once the
            // address is restored, NEXT succeeds without a new photo and moves on to the second
            // guide.
            App.BACKENDADDR = "http://127.0.0.1:9";
            Tap("NEXT");
            Assert.Equal("Error: Error", screen.LastAlert);
            App.BACKENDADDR = backends.Full.Url;
            Tap("NEXT");
            Assert.Contains(AppResources.TakeTransportMaltaRegistion, Shown);
            Tap("NEXT");
            CrossMedia.Current.NextPhoto = Photo();
            Tap("TAKE PHOTO", "NEXT");
            Assert.Equal("Information: " + AppResources.LicenseSumitted, screen.LastAlert);
            Assert.IsType<Dashboard>(screen.Shown);

            var license = Store.Licenses.Single(l => l.IdCard == idCard && l.LicenseType == (int)FormType.RecreationalAlongiFishingLicense);
            Assert.Equal((int)VesselType.VALLETTA, license.Type);
            // 1250 is the amount in cents, so 12.50. Both stored photo keys must exist in the
            // Store's photos.
            Assert.Equal(1250, license.AmountDue);
            Assert.True(Store.Photos.ContainsKey(license.IdCardPhotoFront) && Store.Photos.ContainsKey(license.TmLicensePhoto));

            // Every season in the empty backend is closed, so the list shows
            // RecreationalNotAvailable.
            Start(url: backends.Empty.Url);
            Tap("Fishing authorisations", "Fishing Recreational Authorisation");
            Assert.Contains(AppResources.RecreationalNotAvailable, Shown);
        }

        [Fact]
        public void Recreational_ChecksInOrder_AndLicencePrefixes()
        {
            Start();
            Tap("Fishing authorisations", "Fishing Recreational Authorisation", "Albacore Authorisation");
            // Each tuple is the alert that SUBMIT must raise, then the text typed into the field;
            // the next SUBMIT judges that text. So "M123" is rejected and "123M" accepted, "ann@"
            // is rejected, and "X1" is rejected while "s 9" passes.
            var steps = new[]
            {
                (1, "Ann", AppResources.NameEmpty), (2, "Vella", AppResources.SurnameEmpty), (3, "M123", AppResources.IDCardNotValid),
                (3, "123M", AppResources.IDCardNotValid), (4, "ann@", AppResources.Emailaddressnotvalid),
                (4, "ann@example.com", AppResources.Emailaddressnotvalid), (5, "ann@example.com", AppResources.Emaildoesnotmatch),
                (6, "X1", AppResources.LicenseNoNotValid), (6, "s 9", AppResources.LicenseNoNotValid)
            };
            foreach (var (field, text, message) in steps)
            {
                Tap("SUBMIT");
                Assert.Equal("Error: " + message, screen.LastAlert);
                screen.Type(field, text);
            }
            Tap("SUBMIT");
            Assert.IsType<ImageGuidePage>(screen.Shown);
            Assert.Contains(AppResources.TakePhotoIDCard, Shown);
        }

        [Fact]
        public void QuotaLog_ChecksThenPosts_RepeatFails()
        {
            Start();
            var vessel = "MFA" + Unique();
            // Weight "abc" is rejected and "12.5" accepted. The vessel is only checked after
            // weight and heads, and the species after the vessel.
            var expected = new[]
            {
                AppResources.Emailaddressnotvalid, AppResources.Emaildoesnotmatch, AppResources.SpecifyWeightInKg,
                AppResources.SpecifyWeightInKg, AppResources.SpecifyHeads, AppResources.VesselRegNotValid, AppResources.SelectSpecies, AppResources.FishingQuotaSubmitted
            };
            var steps = new Action[]
            {
                () => screen.Type(2, "q@example.com"), () => screen.Type(3, "q@example.com"), () => screen.Type(4, "abc"), () => screen.Type(4, "12.5"),
                () => screen.Type(5, "3"), () => screen.Type(1, vessel), () => screen.Pick(1, 2)
            };
            // The second round enters the same log again, and its final SUBMIT must end in
            // ErrorSubmit instead of FishingQuotaSubmitted.
            for (int round = 0; round < 2; round++)
            {
                Tap("Fishing authorisations", "Fishing Quota Log");
                // The date's binding context is set twice while the date is still empty.
                var date = Screen.Descendants(screen.Shown).OfType<CustomDatePicker>().Single();
                date.BindingContext = 1;
                date.BindingContext = 2;
                screen.Type(6, "12/12/2026");
                // After the context changes and a typed date, the picker's Format must be "d".
                Assert.Equal("d", date.Format);
                for (int i = 0; i < expected.Length; i++)
                {
                    Tap("SUBMIT");
                    Assert.EndsWith(round == 1 && i == expected.Length - 1 ? AppResources.ErrorSubmit : expected[i], screen.LastAlert);
                    if (i < steps.Length)
                        steps[i]();
                }
                if (round == 1)
                    break;
                Assert.IsType<Dashboard>(screen.Shown);
                var log = Store.QuotaLogs.Single(q => q.Vessel == vessel);
                // The species comes from option 2, and the weight typed as 12.5 is stored as 13.
                Assert.Equal((2, 13, 3, new DateTime(2026, 12, 12)), (log.Species, log.Weighinkgs, log.Heads, log.ReportDate));
            }
        }

        /// <summary>
        /// Posts an MFC recreational licence straight through FormServices and returns the token
        /// the backend stored for it. The billing test opens the app with that token.
        /// </summary>
        async Task<string> LicenceToken(string idCard)
        {
            App.BACKENDADDR = backends.Full.Url;
            await new FormServices().PostRecreationalLicense(new MarineRecreationalLicenseTO
            {
                Name = "Ann", Surname = "Vella", Email = "ann@example.com", IdCard = idCard, FishingLicense = "MFC7",
                Type = (int)VesselType.MFC, LicenseType = (int)FormType.RecreationalAlongiFishingLicense
            });
            return Store.Licenses.Single(l => l.IdCard == idCard).Token;
        }

        [Fact]
        public async Task Billing_FromTheDeepLinkToken_PayFailsUnpaid_RetryGetsANewLink_PaidShowsThanks()
        {
            var token = await LicenceToken(Unique() + "1A");
            // Starting with a token opens BillingPage for that licence instead of the dashboard.
            Start(token);
            Assert.IsType<BillingPage>(screen.Shown);
            foreach (var value in new[] { "Ann", "Vella", "MFC7", "12.50 €" })
                Assert.Contains(value, Shown);

            Tap("PAY");
            // The Store has not marked this reference completed, so returning with it shows the
            // cancel and error text.
            var reference = GatewayReference();
            Assert.Contains("The bank returns to https://payments.example/return?ProviderRef=" + reference, Shown);
            screen.Open("https://payments.example/return?ProviderRef=" + reference);
            Assert.Contains(AppResources.PaymentCancel + AppResources.PaymentError, Shown);
            // RETRY asks for a new gateway link, whose reference must differ, and the licence
            // stays unpaid.
            Tap("RETRY");
            var second = GatewayReference();
            Assert.NotEqual(reference, second);
            Assert.False(Store.Licenses.Single(l => l.Token == token).Paid);

            // Marking the new reference Completed in the Store makes the return page show the
            // thanks text.
            Store.SetPaymentState(second, DrataTo.PaymentState.Completed);
            screen.Open("https://payments.example/return?ProviderRef=" + second);
            Assert.Contains(AppResources.Thankyou, Shown);
            Tap("EXIT");
            Assert.IsType<Dashboard>(screen.Shown);

            // Opening a paid licence's token alerts RecordAlreadyPaid and disables PAY. An unknown
            // token shows ErrLicenseInformation with a RETRY button.
            Start(token);
            Assert.Equal("Error: " + AppResources.RecordAlreadyPaid, screen.LastAlert);
            Assert.Contains("[PAY] (disabled)", Shown);

            Start("no-such-token");
            Assert.Contains(AppResources.ErrLicenseInformation, Shown);
            Assert.Contains("[RETRY]", Shown);
        }

        [Theory]
        [InlineData(DrataTo.PaymentState.Cancelled, "PaymentCancelled")]
        [InlineData(DrataTo.PaymentState.Declined, "PaymentDeclined")]
        [InlineData(DrataTo.PaymentState.Expired, "PaymentExpired")]
        [InlineData(DrataTo.PaymentState.Abandoned, "PaymentAbandoned")]
        [InlineData(DrataTo.PaymentState.Initialised, "PaymentError")]
        public void Payment_FailureReasonForEachState(DrataTo.PaymentState state, string key)
        {
            Start();
            var page = new PaymentGatewayPage(FormType.RecreationalFishingLicense, "http://127.0.0.1:9/", "t");
            // Each failing state maps to the AppResources text named after it. Initialised has no
            // text of its own and gets PaymentError.
            var reason = typeof(PaymentGatewayPage).GetMethod("GetPaymentFailureReason", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(typeof(AppResources).GetProperty(key, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null), reason.Invoke(page, new object[] { state }));
        }

        [Fact]
        public void GetParams_DecodesEachQueryValue()
        {
            var getParams = typeof(PaymentGatewayPage).GetMethod("GetParams", BindingFlags.NonPublic | BindingFlags.Static);
            // GetParams splits the query into a dictionary and URL-decodes each value: "ab%20c"
            // becomes "ab c".
            var values = (Dictionary<string, string>)getParams.Invoke(null, new object[] { "https://payments.example/return?ProviderRef=ab%20c&x=1" });
            Assert.Equal("ab c", values["ProviderRef"]);
            Assert.Equal("1", values["x"]);
        }

        [Theory]
        [InlineData(15.0, "15")]
        [InlineData(12.5, "12.50")]
        [InlineData(0.07, "0.07")]
        public void DoFormat_DropsZeroCentsOnly(double amount, string text)
        {
            // A whole amount is written without decimals, anything else with two: 15.0 gives "15",
            // 12.5 gives "12.50" and 0.07 gives "0.07".
            Assert.Equal(text, BillingPage.DoFormat(amount));
        }
    }
}
