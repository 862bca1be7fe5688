/*
 * Offers two search entry points, by category and by attributes, each made of an icon with a
 * caption. Both sit in an absolute layout inside a scroll view. Tapping an icon pushes
 * MainCategoryPage or RecordSearch onto the navigation stack. The captions use English or Maltese
 * text depending on bEnglish.
 */
using System;
using Xamarin.Forms;

namespace DrataTo
{
    public class SearchCategoryPage : BasePage
    {
        public SearchCategoryPage()
        {
            Title = App.Title;


            // Both icons load the same Search image; only the captions tell them apart.
            var iconSearchByCategory = new Image
            {
                Aspect = Aspect.AspectFit
            };
            iconSearchByCategory.Source = ImageSource.FromFile("Search");

            var iconSearchByAttributes = new Image
            {
                Aspect = Aspect.AspectFit
            };
            iconSearchByAttributes.Source = ImageSource.FromFile("Search");


            StackLayout layoutSearchByCategory = new StackLayout
            {

                Children = {
                    iconSearchByCategory,
                    new Label {
                        Text = bEnglish ? "SEARCH BY CATEGORY" : "FITTEX SKOND L-KATEGORIJA" ,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = App.TextColor
                    }, 
                }
            };


            StackLayout layoutSearchByAttributes = new StackLayout
            {

                Children = {
                    iconSearchByAttributes,
                    new Label {
                        Text = bEnglish ? "SEARCH BY ATTRIBUTES" : "FITTEX SKOND L-ATTRIBUTI" ,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = App.TextColor
                    }, 
                }
            };


            AbsoluteLayout layout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            // With PositionProportional, each auto-sized stack is placed by fractions of the free
            // space. An x of 0.5 centres it horizontally. The y values passed to OnPlatform, 0.2
            // here and 0.8 below, put the category option in the upper part and the attributes
            // option in the lower part.
            AbsoluteLayout.SetLayoutFlags(layoutSearchByCategory, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(layoutSearchByCategory, new Rectangle(0.5, OnPlatform(0.2, 0.2, 0.2), AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(layoutSearchByAttributes, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(layoutSearchByAttributes, new Rectangle(0.5, OnPlatform(0.8, 0.8, 0.8), AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            layout.Children.Add(layoutSearchByCategory);
            layout.Children.Add(layoutSearchByAttributes);

            ScrollView sw = new ScrollView
            {
                Content = layout
            };
            Content = sw;

            // Recognizers are attached to the icons only, not to their stacks, so tapping a
            // caption label does nothing.
            var layoutSearchByCategoryTGR = new TapGestureRecognizer();
            layoutSearchByCategoryTGR.NumberOfTapsRequired = 1;
            // The handler is async, so the push is awaited inside the handler, but the tap event
            // that raised it does not wait for the push.
            layoutSearchByCategoryTGR.Tapped += async (s, e) => {
                await Navigation.PushAsync(new MainCategoryPage());
            };

            iconSearchByCategory.GestureRecognizers.Add(layoutSearchByCategoryTGR);

            var layoutSearchByAttributesTGR = new TapGestureRecognizer();
            layoutSearchByAttributesTGR.NumberOfTapsRequired = 1;
            layoutSearchByAttributesTGR.Tapped += async (s, e) => {
                 await Navigation.PushAsync(new RecordSearch());
            };


            iconSearchByAttributes.GestureRecognizers.Add(layoutSearchByAttributesTGR);


        }


          
    }
}
