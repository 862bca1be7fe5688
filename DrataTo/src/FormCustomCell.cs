/*
 * Defines a list cell that shows a fixed document icon on the left and, beside it, a word-wrapped
 * label bound to the Name property of the cell's binding context.
 */
using Xamarin.Forms;


namespace DrataTo
{
    public class FormCustomCell : ViewCell
    {
        public FormCustomCell()
        {

            Image image = new Image
            {
                Source = ImageSource.FromFile("documenticon"),
                HeightRequest = 80,
                Aspect = Aspect.AspectFit

            };


            // set up the Name label 
            var labelName = new CustomLabel
            {
                LineBreakMode = LineBreakMode.WordWrap,
            };

            // The binding is by property name, so each row shows whatever Name its item holds; an
            // item without a Name property leaves the label empty.
            labelName.SetBinding(Label.TextProperty, "Name");
            labelName.VerticalTextAlignment = TextAlignment.Center;
            labelName.FontSize = 16;

            var nameStackLayout = new StackLayout
            {
                Padding = new Thickness(5, 10, 5, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,

                Children =   {
                                                  labelName  
                                                  }


            };

            // The grid has one star-height row and two columns. The first column is a fixed 80
            // wide to match the icon's HeightRequest of 80, and the second takes the remaining
            // width for the wrapping name.
            var CellLayout = new Grid
            {

                RowDefinitions =
                    {
                       new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }


                   },
                ColumnDefinitions =

                    {

                      new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },

                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    },
            };

            CellLayout.Children.Add(image, 0, 0);
            CellLayout.Children.Add(nameStackLayout, 1, 0);

            CellLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            CellLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            // Return an assembled ViewCell.
            View = CellLayout;
        }

    }


}
