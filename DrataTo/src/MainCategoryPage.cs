/*
 * Builds the landing screen with two tappable category images, flora above and fauna below, each
 * with a caption, centred in an absolute layout inside a scroll view. Tapping an image pushes a
 * PhylumPage onto the navigation stack, passing false for flora and true for fauna.
 */
using System;
using Xamarin.Forms;

namespace DrataTo
{
    public class MainCategoryPage : BasePage
    {
        public MainCategoryPage()
        {
            Title = App.Title;
            var floraImage = new Image { Source = ImageSource.FromFile("flora"), Aspect = Aspect.AspectFit };
            var faunaImage = new Image { Source = ImageSource.FromFile("fauna"), Aspect = Aspect.AspectFit };
            var stackF = new StackLayout { Children = { floraImage,
                                                       new Label{Text=("FLORA"), HorizontalTextAlignment= TextAlignment.Center, 
                                                           FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor= App.TextColor}}};
            // The fauna caption changes with bEnglish, while the flora caption reads the same in
            // both languages.
            var stackFa = new StackLayout { Children = { faunaImage,
                                                       new Label{Text=(bEnglish?"FAUNA":"FAWNA"), HorizontalTextAlignment= TextAlignment.Center, 
                                                           FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor= App.TextColor} }};
            var stack = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(stackF, AbsoluteLayoutFlags.PositionProportional);
            // Position-proportional flags make X and Y fractions of the layout. X 0.5 centres the
            // stack horizontally and Y 0.2 places it near the top, with its size taken from its
            // content. OnPlatform gets the same value for every argument.
            AbsoluteLayout.SetLayoutBounds(stackF, new Rectangle(0.5, OnPlatform(0.2, 0.2, 0.2), AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(stackFa, AbsoluteLayoutFlags.PositionProportional);
            // Y 0.8 places the fauna stack near the bottom, mirroring the flora stack's 0.2.
            AbsoluteLayout.SetLayoutBounds(stackFa, new Rectangle(0.5, OnPlatform(0.8, 0.8, 0.8), AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            stack.HorizontalOptions = LayoutOptions.FillAndExpand;
            stack.Children.Add(stackF);
            stack.Children.Add(stackFa);
            var page = new ScrollView { Content = stack };
            Content = page;
            var tapeventF = new TapGestureRecognizer();
            tapeventF.NumberOfTapsRequired = 1;
            // The handler awaits the push inside the async lambda, and the flora image passes
            // false to PhylumPage.
            tapeventF.Tapped += async (s, e) =>
            {
                await Navigation.PushAsync(new PhylumPage(false));

            };
            var tapeventFa = new TapGestureRecognizer();
            tapeventFa.NumberOfTapsRequired = 1;
            tapeventFa.Tapped += async (s, e) =>
            {
                await Navigation.PushAsync(new PhylumPage(true));

            };

            // Only the images get recognizers, so tapping a caption label does nothing.
            floraImage.GestureRecognizers.Add(tapeventF);
            faunaImage.GestureRecognizers.Add(tapeventFa);
        }
    }

}
