/*
 * Builds a scrolling page of tappable picture tiles, one per marine group, and opens a
 * RecordSearch page for the group whose picture is tapped. The bFauna flag picks which tiles
 * appear: the twelve animal groups when true, or only the algae and sea-grass tiles when false.
 * Each tile is a vertical stack of an image over a centred caption whose text follows bEnglish.
 * Each image gets its own tap recognizer, which passes a fixed Phylum value to the next page. The
 * constructor builds everything once, and the page sets only its Title and Content.
 */
using System;
using Xamarin.Forms;

namespace DrataTo
{
	public class PhylumPage : BasePage
	{ 
		/// <summary>
		/// bFauna is read only once, near the end, to choose the column's children. It has no
		/// effect on how the images, captions or tap handlers are built.
		/// </summary>
		public PhylumPage(bool bFauna)
		{
			// The heading comes from the app-wide App.Title, so every page built this way shows
			// the same title.
			Title = App.Title;

			// ImageSource.FromFile looks up each name as a platform image resource. AspectFit
			// scales the picture to fit its space without cropping and keeps its proportions, so
			// tiles of different shapes all show in full.
			var ifAnnelida = new Image
			{
				Source = ImageSource.FromFile("annelida"),
				Aspect = Aspect.AspectFit
			};
			var ifCnidarians = new Image
			{
				Source = ImageSource.FromFile("cnidarians"),
				Aspect = Aspect.AspectFit
			};
			var ifAlgae = new Image
			{
				Source = ImageSource.FromFile("algae"),
				Aspect = Aspect.AspectFit
			};
			var ifBryzoa = new Image
			{
				Source = ImageSource.FromFile("bryzoa"),
				Aspect = Aspect.AspectFit
			};
			var ifCrustaceans = new Image
			{
				Source = ImageSource.FromFile("crustaceans"),
				Aspect = Aspect.AspectFit
			};
			var ifCtenphora = new Image
			{
				Source = ImageSource.FromFile("ctenpphora"),
				Aspect = Aspect.AspectFit
			};
			var ifEchinodermata = new Image
			{
				Source = ImageSource.FromFile("echinodermata"),
				Aspect = Aspect.AspectFit
			};
			var ifMollusca = new Image
			{
				Source = ImageSource.FromFile("mollusca"),
				Aspect = Aspect.AspectFit
			};
			var ifReptillia = new Image
			{
				Source = ImageSource.FromFile("reptillia"),
				Aspect = Aspect.AspectFit
			};

			var ifSeagrasses = new Image
			{
				Source = ImageSource.FromFile("seagrasses"),
				Aspect = Aspect.AspectFit
			};
			var ifSponges = new Image
			{
				Source = ImageSource.FromFile("sponges"),
				Aspect = Aspect.AspectFit
			};
			var ifTunicata = new Image
			{
				Source = ImageSource.FromFile("tunicata"),
				Aspect = Aspect.AspectFit
			};
			var ifPlatyheiminthes = new Image
			{
				Source = ImageSource.FromFile("platyheiminthes"),
				Aspect = Aspect.AspectFit
			};
			var ifFish = new Image
			{
				Source = ImageSource.FromFile("fish"),
				Aspect = Aspect.AspectFit
			};

			// Each tile is a StackLayout with the image first and its caption below it. The stack
			// uses its default vertical orientation, which puts the caption under the picture.
			var stkAlgae = new StackLayout();
			stkAlgae.Children.Add(ifAlgae);
			// bEnglish picks the first caption when true and the alternative caption otherwise.
			// For example, the algae tile reads "ALGAE " in English and "ALKA" in the other
			// language.
			stkAlgae.Children.Add(new Label
			{
				Text = bEnglish ? "ALGAE " : "ALKA",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkFish = new StackLayout();
			stkFish.Children.Add(ifFish);
			stkFish.Children.Add(new Label
			{
				Text = bEnglish ? "FISH " : "ĦUT",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkAnnelida = new StackLayout();
			stkAnnelida.Children.Add(ifAnnelida);
			stkAnnelida.Children.Add(new Label
			{
				Text = bEnglish ? "ANNELIDA " : "ANNELIDA",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkBryzoa = new StackLayout();
			stkBryzoa.Children.Add(ifBryzoa);
			// For many groups both branches hold the same text, so the caption does not change
			// with the language. Keep the conditional if one of these captions might later be
			// translated.
			stkBryzoa.Children.Add(new Label
			{
				Text = bEnglish ? "BRYZOA" : "BRYZOA",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkCnidarians = new StackLayout();
			stkCnidarians.Children.Add(ifCnidarians);
			stkCnidarians.Children.Add(new Label
			{
				Text = bEnglish ? "CNIDARIANS" : "CNIDARIANS",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkCrustaceans = new StackLayout();
			stkCrustaceans.Children.Add(ifCrustaceans);
			stkCrustaceans.Children.Add(new Label
			{
				Text = bEnglish ? "CRUSTACEANS" : "CRUSTACEANS",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkCtenphora = new StackLayout();
			stkCtenphora.Children.Add(ifCtenphora);
			stkCtenphora.Children.Add(new Label
			{
				Text = bEnglish ? "CTENPHORA" : "CTENPHORA",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkEchinodermata = new StackLayout();
			stkEchinodermata.Children.Add(ifEchinodermata);
			stkEchinodermata.Children.Add(new Label
			{
				Text = bEnglish ? "ECHINODERMATA" : "ECHINODERMATA",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkMollusca = new StackLayout();
			stkMollusca.Children.Add(ifMollusca);
			stkMollusca.Children.Add(new Label
			{
				Text = bEnglish ? "MOLLUSCA" : "MOLLUSCA",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});
							
			var stkReptillia = new StackLayout();
			stkReptillia.Children.Add(ifReptillia);
			stkReptillia.Children.Add(new Label
			{
				Text = bEnglish ? "REPTILLIA" : "REPTILLIA",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});


			var stkSeagrasses = new StackLayout();
			stkSeagrasses.Children.Add(ifSeagrasses);
			// This tile and the algae tile are the only two placed in the column when bFauna is
			// false.
			stkSeagrasses.Children.Add(new Label
			{
				Text = bEnglish ? "SEA GRASSES" : "ALKI TAL-BAĦAR",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});
				
			var stkSponges = new StackLayout();
			stkSponges.Children.Add(ifSponges);
			stkSponges.Children.Add(new Label
			{
				Text = bEnglish ? "SPONGES" : "SPONOŻ TAL-BAĦAR",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});
				
			var stkTunicata = new StackLayout();
			stkTunicata.Children.Add(ifTunicata);
			stkTunicata.Children.Add(new Label
			{
				Text = bEnglish ? "TUNICATA" : "TUNICATA",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});

			var stkPlatyheiminthes = new StackLayout();
			stkPlatyheiminthes.Children.Add(ifPlatyheiminthes);
			stkPlatyheiminthes.Children.Add(new Label
			{
				Text = bEnglish ? "PLATYHEIMINTHES" : "PLATYHEIMINTHES",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = App.TextColor
			});


			// events
			var tgrAlgae = new TapGestureRecognizer();
			// One tap is already the default for TapGestureRecognizer. Setting it here makes plain
			// that a single tap, not a double tap, opens the search page.
			tgrAlgae.NumberOfTapsRequired = 1;
			// The handler is an async lambda attached to Tapped, so the gesture system does not
			// await it. PushAsync works only when this page is hosted inside a NavigationPage.
			// Every tap builds and pushes a new RecordSearch page for the Phylum value fixed in
			// that handler.
			tgrAlgae.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.MarineAlgae));
			};

			var tgrAnnelida = new TapGestureRecognizer();
			tgrAnnelida.NumberOfTapsRequired = 1;
			tgrAnnelida.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Annelida));
			};
				
			var tgrBryzoa = new TapGestureRecognizer();
			tgrBryzoa.NumberOfTapsRequired = 1;
			tgrBryzoa.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Bryzoa));
			};

			var tgrCnidarians = new TapGestureRecognizer();
			tgrCnidarians.NumberOfTapsRequired = 1;
			tgrCnidarians.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Cnidarians));
			};

			var tgrCrustaceans = new TapGestureRecognizer();
			tgrCrustaceans.NumberOfTapsRequired = 1;
			tgrCrustaceans.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Crustaceans));
			};

			var tgrCtenphora = new TapGestureRecognizer();
			tgrCtenphora.NumberOfTapsRequired = 1;
			tgrCtenphora.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Ctenphora));
			};

			var tgrEchinodermata = new TapGestureRecognizer();
			tgrEchinodermata.NumberOfTapsRequired = 1;
			tgrEchinodermata.Tapped += async (s, e) => {
				// The enum member is spelled Echinodermamta. Its spelling must match the Phylum
				// declaration, not the caption text.
				await Navigation.PushAsync(new RecordSearch(Phylum.Echinodermamta));
			};

			var tgrMollusca = new TapGestureRecognizer();
			tgrMollusca.NumberOfTapsRequired = 1;
			tgrMollusca.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Mollusca));
			};

			var tgrReptillia = new TapGestureRecognizer();
			tgrReptillia.NumberOfTapsRequired = 1;
			tgrReptillia.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Reptillia));
			};

			var tgrSeagrasses = new TapGestureRecognizer();
			tgrSeagrasses.NumberOfTapsRequired = 1;
			tgrSeagrasses.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Seagrasses));
			};

			var tgrSponges = new TapGestureRecognizer();
			tgrSponges.NumberOfTapsRequired = 1;
			tgrSponges.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Sponges));
			};

			var tgrTunicata = new TapGestureRecognizer();
			tgrTunicata.NumberOfTapsRequired = 1;
			tgrTunicata.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Tunicata));
			};

			var tgrPlatyheiminthes = new TapGestureRecognizer();
			tgrPlatyheiminthes.NumberOfTapsRequired = 1;
			tgrPlatyheiminthes.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Platyhelminthes));
			};

			var tgrFish = new TapGestureRecognizer();
			tgrFish.NumberOfTapsRequired = 1;
			tgrFish.Tapped += async (s, e) => {
				await Navigation.PushAsync(new RecordSearch(Phylum.Fish));
			};
				
			// The recognizers are attached to the images only, so tapping a caption does nothing.
			// To make a whole tile tappable, add the recognizer to its stack instead.
			ifAlgae.GestureRecognizers.Add(tgrAlgae);
			ifAnnelida.GestureRecognizers.Add(tgrAnnelida);
			ifBryzoa.GestureRecognizers.Add(tgrBryzoa);
			ifCnidarians.GestureRecognizers.Add(tgrCnidarians);
			ifCrustaceans.GestureRecognizers.Add(tgrCrustaceans);
			ifCtenphora.GestureRecognizers.Add(tgrCtenphora);
			ifEchinodermata.GestureRecognizers.Add(tgrEchinodermata);
			ifMollusca.GestureRecognizers.Add(tgrMollusca);
			ifReptillia.GestureRecognizers.Add(tgrReptillia);

			ifSeagrasses.GestureRecognizers.Add(tgrSeagrasses);
			ifSponges.GestureRecognizers.Add(tgrSponges);
			ifTunicata.GestureRecognizers.Add(tgrTunicata);
			ifPlatyheiminthes.GestureRecognizers.Add(tgrPlatyheiminthes);
			ifFish.GestureRecognizers.Add(tgrFish);
				
			// The variable is declared without a value because exactly one of the two branches
			// below assigns it. This is why the compiler accepts it in the ScrollView initializer.
			StackLayout stk;

			if (bFauna)
			{
				// The order of this list is the order shown on screen, with fish first and the
				// rest alphabetical. Twelve stacks sit here, each one an image plus its caption.
				stk = new StackLayout
				{
					Spacing = 10,
					Children = {
						stkFish,
						stkAnnelida,
						stkBryzoa,
						stkCnidarians,
						stkCrustaceans,
						stkCtenphora,
						stkEchinodermata,
						stkMollusca,
						stkPlatyheiminthes,
						stkReptillia,
						stkSponges,
						stkTunicata
					}
				};
			}
			else
			{
				// With bFauna false, the column holds the algae tile and then the sea-grass tile.
				// Each algae or sea-grass image still opens RecordSearch through the same tap
				// handler it has in the fauna layout.
				stk = new StackLayout
				{
					Spacing = 10,
					Children = {
						stkAlgae, 
						stkSeagrasses
					}
				};
			}


			// Wrapping the column in a ScrollView lets the user scroll when the tiles are taller
			// than the screen. Without it, a twelve-tile column would cut off the lower tiles.
			var scrollView = new ScrollView { Content = stk };
			// Setting Content last means the page shows the finished layout, with every tile and
			// recognizer already in place.
			Content = scrollView;
		}


	}
}
