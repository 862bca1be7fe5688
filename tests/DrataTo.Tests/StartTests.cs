/*
 * Checks startup, the side menu, language switching and the resource tables. The UI tests read the
 * page text dump in Shown. They compare Application.Current.MainPage before and after a menu
 * choice to prove the shell is rebuilt. The resource test inspects AppResources by reflection
 * under each culture and then restores the previous one.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using DrataTo.Phone;
using Xamarin.Forms;
using Xunit;

namespace DrataTo.Tests
{
    public class StartTests : PhoneTest
    {
        public StartTests(Backends backends) : base(backends) { }

        [Fact]
        public void Start_OpensDashboardWithNineMenuRows_AndHomeRebuildsTheShell()
        {
            Start();
            Assert.IsType<Dashboard>(screen.Shown);
            screen.Menu();
            var menu = (MenuPage)screen.Shown;
            // Menu rows are the dump's lines beginning "- ", and exactly nine must exist.
            var rows = Shown.Split('\n').Where(l => l.StartsWith("- ")).ToList();
            Assert.Equal(9, rows.Count);

            // Kept so the NotSame check can prove that HOME replaces MainPage with a new shell
            // rather than just navigating.
            var shell = Application.Current.MainPage;
            Tap("AQUACULTURE");
            Assert.IsType<ParksPage>(screen.Shown);
            Menu("HOME");
            Assert.NotSame(shell, Application.Current.MainPage);
            Assert.IsType<Dashboard>(screen.Shown);
            // IsPresented false means the menu drawer is closed on the rebuilt shell.
            Assert.False(((MasterDetailPage)Application.Current.MainPage).IsPresented);
        }

        [Fact]
        public void Language_MalteseFlagRebuildsTheShellInMaltese_EnglishFlagGoesBack()
        {
            Start();
            Menu("LANGUAGE");
            Tap("maltese");
            // Choosing maltese sets the static AppResources.Culture, which every page rebuilt
            // afterwards reads.
            Assert.Equal("mt", AppResources.Culture.Name);
            Assert.Contains("Irrapporta organiżmu tal-baħar", Shown);
            Assert.IsType<Dashboard>(screen.Shown);

            Tap("Fittex il-flora");
            Assert.Contains("FITTEX SKOND L-KATEGORIJA", Shown);

            Menu("LANGUAGE");
            Tap("english");
            Assert.Equal("en", AppResources.Culture.Name);
            Assert.Contains("Report a marine organism", Shown);
        }

        [Fact]
        public void Resources_EveryKeyHasTextInBothLanguages()
        {
            // Only non-public static string properties count as keys; pinning the number at 101
            // makes any added or removed key fail the test.
            var keys = typeof(AppResources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).ToList();
            Assert.Equal(101, keys.Count);
            // Culture is static state shared by all tests, so it is restored in finally even when
            // an assertion throws.
            var previous = AppResources.Culture;
            try
            {
                foreach (var culture in new[] { "en", "mt" })
                {
                    AppResources.Culture = new CultureInfo(culture);
                    foreach (var key in keys)
                        Assert.False(string.IsNullOrWhiteSpace((string)key.GetValue(null)), culture + " " + key.Name);
                }
                // Spot-checks that one key really changes text between the two cultures.
                AppResources.Culture = new CultureInfo("mt");
                Assert.Equal("Żball", AppResources.Error);
                AppResources.Culture = new CultureInfo("en");
                Assert.Equal("Error", AppResources.Error);
            }
            finally
            {
                AppResources.Culture = previous;
            }
        }
    }
}
