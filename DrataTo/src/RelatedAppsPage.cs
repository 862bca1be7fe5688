/*
 * Shows a fixed list of two related apps in a ListView with AppInfoCell rows, under a coloured
 * heading band. The constructor builds the entries. When the base page's bEnglish flag is false,
 * each Description is replaced by its DescriptionMT text. Tapping a row opens that app's store URL
 * for the current platform.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DrataTo
{
    public class RelatedAppsPage : BasePage
    {

        ListView list;
        /// <summary>
        /// This is a plain List, so the ListView is not notified of entries added after it is
        /// bound.
        /// </summary>
        List<AppInfo> lstEntry = new List<AppInfo>();

        public RelatedAppsPage()
        {
            Title = App.Title;

            lstEntry.Add(new AppInfo() { ImageName = "spotthejelly", Title = "SPOT THE JELLY FISH", PlaystoreURL="https://play.google.com/store/apps/details?id=edu.mcast.jellyfish", ApplestoreURL = "https://play.google.com/store/apps/details?id=edu.mcast.jellyfish", Description = "Plan your beach day ahead by checking where jellyfish have been spotted lately through our Sightings section.", DescriptionMT = "Ippjana il-ġurnata tal-baħar tiegħek bil-quddiem. Fittex fejn intlemah il-bram billi tfittex fis-sezzjoni \"Sightings\"." });

            lstEntry.Add(new AppInfo() { ImageName = "spotthealien", Title = "SPOT THE ALIEN FISH", PlaystoreURL = "https://play.google.com/store/apps/details?id=edu.mcast.alienfish", ApplestoreURL = "https://play.google.com/store/apps/details?id=edu.mcast.alienfish", Description = "Spot the Alien Fish is an informative app on alien fish species that can be found mainly around the Maltese waters and the Mediterranean.", DescriptionMT = "\"Spot the Alien Fish\" hija \"app\" informattiva fuq l-ispeci ta' ħut aljen li jista' jiġi misjub madwar l-ibħra Maltin u il-Mediterran." });

            DataTemplate datatemplate = new DataTemplate(typeof(AppInfoCell));

            // Description is overwritten in place because AppInfoCell binds only to Description.
            // The English text is then gone from these objects.
            if(!bEnglish)
            {
                foreach(AppInfo p in lstEntry)
                {
                    p.Description = p.DescriptionMT;
                }
            }

            list = new ListView
            {
                ItemsSource = lstEntry,
                ItemTemplate = datatemplate
            };

            // AppInfoCell centres its 100-unit image in this 150-unit row, leaving 25 units above
            // and below.
            list.RowHeight = 150;

            // The top padding is 30 on iOS, 20 on Android and 0 elsewhere.
            var stack = new StackLayout
            {
                Padding = new Thickness(10, DeviceHelper.OnPlatform<int>(30,20,0), 10, 10),
                Children =
                {
                   list
                }
            };


            // The BoxView spans columns 0 to 1 and rows 0 to 2 (25, auto and 10 units) as a
            // coloured band behind the heading in cell (1,1). The list stack spans both columns in
            // the star row.
            Grid grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(10) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength (25) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto)},
                    new RowDefinition { Height = new GridLength (10) },
                    new RowDefinition { Height = new GridLength (2, GridUnitType.Star) },

                },
                Children =
                {
                    { new BoxView { BackgroundColor = App.headerColor }, 0,0} ,
                    {new Label { Text = AppResources.RelatedApps, FontSize= Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor =Color.White }, 1,1},
                    { stack,0,3 }
                }
            };

            Grid.SetColumnSpan(stack, 2);
            Grid.SetColumnSpan(grid.Children[0], 2);
            Grid.SetRowSpan(grid.Children[0], 3);

            // iOS opens ApplestoreURL and every other platform opens PlaystoreURL. new Uri throws
            // on a null or malformed string.
            list.ItemTapped += (sender, e) =>
            {
                string url = "";

                if(Device.RuntimePlatform== "iOS")
                {
                    url = ((AppInfo)e.Item).ApplestoreURL;
                }
                else
                {
                    url = ((AppInfo)e.Item).PlaystoreURL;
                }

                Device.OpenUri(new Uri(url));
            };


            Content = grid;

        }
    }
}
