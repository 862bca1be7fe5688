/*
 * Builds the terms-of-use screen. Two complete HTML documents, one English and one Maltese, are
 * each assembled with a platform-specific style block and a photo-credits list. The one matching
 * the page's language flag becomes the web view's source. The web view sits under a coloured
 * header grid whose heading text also follows the language flag. The legal text is fixed in code,
 * only the choice of document happens at runtime, and pressing back returns to the dashboard.
 */
using System.Linq;

using Xamarin.Forms;
using Newtonsoft.Json;

namespace DrataTo
{
	public class TermsAndConditionsPage : BasePage
	{
		/// <summary>
		/// All content is built here from the language flag that BasePage set during construction.
		/// A culture change made later does not alter an existing instance, so the text only
		/// switches when a new page is created.
		/// </summary>
		public TermsAndConditionsPage ()
		{
			// The page title comes from the app, as in LanguagePage; the localised heading is
			// placed in the header grid further down.
			Title = App.Title;

			// The web view is given this fixed height request rather than a height measured from
			// the document it shows.
			double height = 1000;

			var webView = new WebView { VerticalOptions = LayoutOptions.FillAndExpand };
			// The HTML string is handed to the web view directly, and no base URL is set here.
			var source = new HtmlWebViewSource ();


			// Both style blocks splice App.TextColorRef inside rgb(...), so it must hold the
			// comma-separated red, green and blue components. App.HtmlSize is written as the body
			// font-size. The two blocks differ only in their font-family lists.
			string fontBody = @"<head><style> body, p, h1 {font-family: 'Roboto';color: rgb("+App.TextColorRef+@");} body { font-size: "+App.HtmlSize.ToString()+"}</style></head>";
			string fontBodyIOS = @"<head><style> body, p, h1 {font-family: 'San Francisco', sans-serif;color: rgb("+App.TextColorRef+@");} body { font-size: "+App.HtmlSize.ToString()+"}</style></head>";

			string fb;
			// This is the same test as IsIOS, and every non-iOS platform, Windows included, gets
			// the Roboto block.
			if (Device.iOS == Device.RuntimePlatform)
				fb = fontBodyIOS;
			else
				fb = fontBody;


			// English document. The viewport meta tag makes the text lay out at device width
			// instead of a zoomed-out page width. In HTML the \n sequences render as ordinary
			// whitespace, so only the p elements separate paragraphs on screen. The string is not
			// final here, because the credits are appended below before it is used.
			string contentEn = "<html><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" + fb + "<body>" + "<p align=\"justify\">“MobileApp” means the software application provided by us which enables access to Government services on mobile devices including any other software or documentation which enables the use of the software application and any upgrades thereto made available from time to time. \n\nWe hereby grant you a non-exclusive, non-transferable, royalty-free, revocable licence to use the MobileApp for your personal use in accordance with these terms and conditions. We licence use of the MobileApp to you on the basis of these terms and conditions and subject to any rules or policies applied by any appstore provider or operator from whose site the MobileApp has been downloaded (‘Appstore’).</p>" +
				"<p align=\"justify\">All trademarks, copyright, database rights and other intellectual property rights of any nature in the MobileApp together with the underlying software code are owned either directly by us or by our licensors. We do not sell the MobileApp to you. We remain the owners of the MobileApp at all times.\n\nThe MobileApp  is currently made available to you free of charge for your personal, non-commercial use. We reserve the right to amend or withdraw the MobileApp or charge for the MobileApp or service provided to you, at any time and for any reason.</p>" +
				"<p align=\"justify\">You acknowledge that the terms of agreement with your respective mobile network provider (‘Mobile Provider’) will  continue to apply when using the MobileApp. As a result, you may be charged by the Mobile Provider for access to network connection services for the duration of the connection while accessing the MobileApp or any such third party charges as may arise. You accept responsibility for any such charges that arise. \n " +
				"\nIf you are not the bill payer for the mobile telephone or handheld device being used to access the MobileApp, you will be assumed to have received permission from the bill payer for using the MobileApp.\n\nYou will not, nor allow third parties on your behalf to (a) attempt to copy, reproduce, alter, modify, reverse engineer, disassemble, decompile, transfer, exchange or translate the MobileApp; or (b) create derivative works of the MobileApp of any kind whatsoever. </p>" +
				"<p align=\"justify\">We shall use all reasonable efforts for the MobileApp to be fully functional and deliver a homogenous user experience where a) this is technically feasible and b) on devices (i) that are considered mainstream; (ii) having a mainstream operating system; (iii) having the software stack configured as supported by the original device vendor; (iv) having the operating system patched with the latest updates.\n\nWe do not accept any responsibility whatsoever for unavailability of the MobileApp or any difficulty or inability to download or access content or any other communication system failure which may result in the MobileApp being unavailable. \n\nYou acknowledge the MobileApp may be affected by factors which are beyond our reasonable control including but not limited to the internet and mobile networks which directly impact the quality and availability of the MobileApp. </p>" +
				"<p align=\"justify\">From time to time updates to the MobileApp may be issued through the Appstore. Depending on the update, you may not  be able to use the MobileApp until you have downloaded or streamed the latest version of the MobileApp and accepted any new terms.\n\nWe will not be responsible for any support or maintenance for the MobileApp. </p>" +
				"<p align=\"justify\">The version of the MobileApp may be upgraded from time to time to add support for new functions and services.</p>" +
				"<p align=\"justify\">We may terminate use of the MobileApp at any time by giving notice of termination to you. Upon any termination: (a) the rights and licenses granted to you herein shall terminate; (b) you must cease all use of the MobileApp. </p>" +
				"<p align=\"justify\">Without prejudice to the other terms on limitation of liability and disclaimer of warranties set out within, we are not liable to you for any damage or alteration to your equipment including but not limited to computer equipment, handheld device or mobile telephones as a result of the installation or use of the MobileApp. </p>" +
				"<p align=\"justify\">The downloading of other applications, any technical faults, misuse of your device, battery life, connectivity issues, and any other factors may arise beyond any reasonable control. In this regard, we shall not be held liable in the event of any technical malfunctions of the MobileApp arising from any of the aforementioned factors during the usage.</p>" +
				"<html><body>";

			// The Maltese document is built the same way with the same style block. Its paragraph
			// grouping differs from the English string, so any edit to the terms has to be made in
			// both strings separately.
			string contentMt = "<html><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">" + fb + "<body>" +
				"<p align=\"justify\"><p align=\"justify\">MobileApp tfisser li is-software mgħoti minna tippermetti aċċess għall servizzi tal-Gvern fuq apparat  tal-mobajl li jinkludu kull software jew dokumentazzjoni oħra li tippermetti l-użu tal-applikazzjoni ta' softwer u kull aġġornamenti għalihom disponibbli minn żmien għal żmien.</p>" +

				"<p align=\"justify\">Aħna nagħtu liċenzja mhux esklussiva, mhux trasferibbli, ħielsa mir-royalties, liċenzja revokabbli li jużaw il-MobileApp għall-użu personali tiegħek skond dawn it-termini u kundizzjonijiet." +
				"\nAħna naghtu liċenzja għall użu tal-MobileApp lilek fuq bażi ta dawn it-termini u l-kondizzjonijiet u suġġett għal kwalunkwe regoli jew proceduri ipprattakati minn kwalunkwe fornitur appstore jew operatur li mis-sit tal-MobileApp kien tniżżel (\"Appstore\")." +
				" Trademarks, drittijiet tal awtur, id-drittijiet kollha tad-database u drittijiet oħra ta’ kull xorta fuq il-MobileApp flimkien mal-kodiċi ta' softwer sottostanti huma proprjetà jew direttament minna jew minn konċedenti tagħna." +
				"Aħna ma nbiegħux l-MobileApp lilek." +
				"Aħna nibqgħu sidien tal-MobileApp dejjem." +
				"Il - MobileApp bħalissa hija disponibbli għalik mingħajr ħlas jekk tintuża għal raġunijiet personali u mhux kummerċjali." +
				"Nirriżervaw id-dritt li nemendaw jew nneħħu l - MobileApp jew li jintagħlab ħlas għal MobileApp jew servizzi mogħtija lilek fi kwalunkwe ħin u għal kwalunkwe raġuni." +

				"Il - ftehim mal - fornitur tan - netwerk mobbli(\" Mobile provider\") rispettiv tiegħek ser ikompli japplika meta tintuża l MobileApp. </p>" +

				"<p align=\"justify\">Riżultat ta’ dan, inti tista tiġi mitlub ħlas mill-fornitur mobbli tiegħek għal aċċess għas servizz ta' konnessjoni man-netwerk tul il-konnessjoni filwaqt li taċċessa l-MobileApp jew xi mobile app ta’ terzi persuni li jista jkun hemm bżonn. Int mistenni terfa ir-responsabbilta tiegħek għal kwalunkwe spejjeż li jistgħu jinqalgħu. Jekk inti m'intix responsabbli għall ħlas tal - kont tat - telefown ċellulari jew apparat elettroniku ieħor li jintuża biex tiġi aċċessata il - MobileApp inti ser tkun preżunt li rċevejt il - permess ta’ min iħallas il - kont tat - telefown ċellulari." +
				"Int marbut li ma thallix terzi persuni f’ismek li ma jagħmlux (a)tentattiv li jikkopjaw, jirriproduċu, jibdlu, jimmodifikaw, ‘reverse engineer’, jaqsmu f’biċċiet, jiddekompilaw, jitrasferixxu, jibdlu jew jittraduċu l - MobileApp; jew" +
				"(b) joħolqu xogħlijiet tal - MobileApp ta' kull tip. Aħna nintrabtu li nagħmlu kull sforz raġonevoli li il-MobileApp tkun kompletament funzjonali u tagħti esperjenza komuni lil uteni,fejn dan huwa a) teknikament fattibbli u b) fuq mezzi (i) li huma kkunsidrati ġeneriċi; (ii) li jkollha sistema operattiva ewlenija; (iii) li is-software  ikun ikkonfigurat kif mibjugħ oriġinalment mat-tagħmir eletroniku; (iv) is-sistema operattiva għandha tkun aġġornata. "+
				"Aħna ma naċċettaw l-ebda responsabbiltà għall indisponibbiltà tal-MobileApp jew kwalunkwe diffikultà jew inabbiltà biex jitniżżel xi kontenut  jew aċċess għal mobile app jew kwalunkwe nuqqas ieħor fis-sistema ta' komunikazzjoni li jistgħu jirriżultaw li il-MobileApp ma tkunx disponibbli." +
				"Inti tirrikonoxxi li il-MobileApp tista tiġi affettwata minn fatturi li huma lil hinn min kontroll raġonevoli tagħna inklużi iżda mhux limitati għall internet u l - kwalità u d-disponibbiltà fuq netwerks mobbli li jkollhom impatt direttament tal-MobileApp." +
				"Minn żmien għal żmien aġġornamenti tal - MobileApp jistgħu jinħarġu mill - Appstore." +
				"Skond l - aġġornament, jista jkun li inti ma tkunx tista tuża l - MobileApp sakemm jitniżżel l - aħħar verżjoni tal-MobileApp u jiġi aċċettat kwalunkwe termini ġodda. " +
				"<p>" +

				"<p align=\"justify\">Aħna mhux se nkunu responsabbli għal kwalunkwe sapport jew manutenzjoni għall - MobileApp." +
				"Il - verżjoni tal - MobileApp tista tiġi aġġornata min żmien għal żmien biex jiżdied l-appoġġ għall - funzjonijiet u servizzi ġodda." +
				"Aħna nistgħu ntemmu l-użu tal - MobileApp fi kwalunkwe ħin billi jingħatalek avviż ta’ terminazzjoni." +
				"Ma kull terminazzjoni: (a)id - drittijiet u liċenzji mogħtija lilek jiġu itterminati; (b)trid twaqqaf kull użu tal-MobileApp." +
				"Bla preġudizzju għall termini oħra dwar il-limitazzjoni tar - responsabbiltà u ċaħda ta garanziji stabbiliti, aħna mahniex responsabbli ghal kwalunkwe ħsara jew modifika fit - tagħmir tiegħek li jinkludi iżda mhux limitati għall tagħmir ta’ kompjuter, apparat elektroniku ieħor jew telefowns ċellulari b’ riżultat tal installazzjoni jew l - użu tal - MobileApp.</p>" +
				"<p align=\"justify\">Tniżżil ta' apps oħra, b'xi difetti tekniċi, użu ħażin ta' tagħmir tiegħek, ħajja tal-batterija, kwistjonijiet ta’ konnettività u kwalunkwe fattur ieħor li jistgħu jinqalgħu lil hinn minn kull kontroll raġonevoli.</p>" +
				"<p align=\"justify\">F'dan ir-rigward, aħna ma nistgħux ninżammu responsabbli f’każ ta’ xi ħsarat tekniċi li jirriżultaw min kwalunkwe fattur msemmija hawn fuq waqt l-uzu ta’ din il mobile app.</p>" +
				"<html><body>";

			// The credits heading is localised for each language, while the link list appended
			// next is the same for both.
			contentEn += "</br><p>Following sites have been used as the source for some photos</p>";
			contentMt += "</br><p>Dawn is-siti ntuzaw biex nbena' parti mill-katalogu</p>";

			contentEn += "<ul><li><a href=\"http://oceanfoto.co.uk\">oceanfoto.co.uk</a></li>" +
				"<li><a href=\"http://commons.wikipedia.org\">commons.wikipedia.org</a></li>" +
				"<li><a href=\"http://www.flickr.com\">www.flickr.com</a></li>" +
				"<li><a href=\"https://www.naturamediterraneo.com\">www.naturamediterraneo.com</a></li>" +
				"<li><a href=\"http://www.fishbase.org\">www.fishbase.org</a></li>" +
				"<li><a href=\"http://oceania.research.um.edu.mt/jellyfish\"> Spot the Jellyfish campaign </a></li></ul>";

			// This is the same list as the English one; a change to one should be copied to the
			// other to keep both languages matching.
			contentMt += "<ul><li><a href=\"http://oceanfoto.co.uk\">oceanfoto.co.uk</a></li>" +
				"<li><a href=\"http://commons.wikipedia.org\">commons.wikipedia.org</a></li>" +
				"<li><a href=\"http://www.flickr.com\">www.flickr.com</a></li>" +
				"<li><a href=\"https://www.naturamediterraneo.com\">www.naturamediterraneo.com</a></li>" +
				"<li><a href=\"http://www.fishbase.org\">www.fishbase.org</a></li>" +
				"<li><a href=\"http://oceania.research.um.edu.mt/jellyfish\"> Spot the Jellyfish campaign </a></li></ul>";

			// Only here is one of the two documents chosen, and the other is discarded. A culture
			// named "mt" gives contentMt, and every other culture gives contentEn.
			source.Html = bEnglish ? contentEn : contentMt;


			webView.Source = source;
			// Applies the fixed height declared at the top of the constructor.
			webView.HeightRequest = height;

			// Top padding through OnPlatform is 30 on iOS, 20 on Android and 0 on any other
			// platform. LanguagePage instead uses 20 for every non-iOS platform.
			StackLayout contentLayout = new StackLayout {
				Padding = new Thickness (10.0, OnPlatform(30, 20, 0), 10.0, 10.0),
				Children = 
				{ 
					webView,
				}
			};


			// The header grid has a 25-point top row, a content row and a 10-point bottom row. Its
			// columns are a 10-point left margin and a star column that takes the remaining width.
			var header = new Grid ();
			header.RowDefinitions.Add (new RowDefinition {Height = new GridLength (25)});
			// Auto sizes the middle row to the heading's measured height, so a larger
			// App.HeadingSize makes the header taller. LanguagePage uses a star row here instead.
			header.RowDefinitions.Add (new RowDefinition{ Height = new GridLength (1, GridUnitType.Auto)});
			header.RowDefinitions.Add (new RowDefinition {Height = new GridLength (10)});

			header.ColumnDefinitions.Add (new ColumnDefinition {Width = new GridLength (10)});
			header.ColumnDefinitions.Add (new ColumnDefinition {Width = new GridLength (1, GridUnitType.Star)});

			// The heading text is written here for each language rather than taken from
			// AppResources, so it follows the language flag alone.
			var heading = new CustomLabel () { Text = bEnglish? "TERMS OF USE" : "TERMINI TAL-UŻU", FontSize = App.HeadingSize, TextColor = Color.White };

			// Column 1, row 1 puts the heading inside the margins: 10 points from the left edge,
			// with 25 above and 10 below.
			header.Children.Add (heading, 1, 1);

			header.BackgroundColor = App.headerColor;

			// The header is listed first, so the vertical stack draws it above the web view.
			StackLayout main = new StackLayout {
				Children = 
				{ 
					header,
					contentLayout,
				}
			};

			Content = main;
		}

		/// <summary>
		/// Returning true stops the default back navigation, and ShowMainPage shows the dashboard
		/// instead, just as on the language page.
		/// </summary>
		protected override bool OnBackButtonPressed ()
		{
			((App)Application.Current).ShowMainPage (PageType.Dashboard, "");
			return true;
		}


	}
}
