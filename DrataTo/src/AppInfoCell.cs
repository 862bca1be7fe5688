/*
 * Builds one list row for an AppInfo: a fixed 100 by 100 image on the left, with a stacked bold
 * title and description to its right. The texts and image come from bindings on the cell's
 * BindingContext, so these binding paths must match the AppInfo property names exactly.
 */
using DrataTo;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace DrataTo
{
    public class AppInfoCell : ViewCell
    {

        public AppInfoCell()
        {
            var Image = new Xamarin.Forms.Image()
            {
                WidthRequest = 100,
                HeightRequest = 100
            };

            // The binding is by string path, so renaming ImageName in AppInfo would leave the
            // image empty without any error.
            Image.SetBinding(Image.SourceProperty, "ImageName");

            var lblbanner = new CustomLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };


            lblbanner.SetBinding(Label.TextProperty, "Title");
            lblbanner.LineBreakMode = LineBreakMode.WordWrap;

            var lbldesc = new CustomLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
            };

            lbldesc.SetBinding(Label.TextProperty, "Description");
            lbldesc.LineBreakMode = LineBreakMode.WordWrap;


            RelativeLayout rl = new RelativeLayout();

            // The image sits 5 units from the left and is centred vertically. In a 150-high row, Y
            // is (150 - 100) / 2 = 25.
            rl.Children.Add(Image, Constraint.RelativeToParent((parent) => { return 5; }),
                                   Constraint.RelativeToParent((parent) => { return (parent.Height - 100) / 2; }), null, null);

            StackLayout st = new StackLayout() { Padding = new Thickness(0, 10, 0, 10), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = { lblbanner, lbldesc } };
            
            // With the 100-wide image, the text starts at X 110, which is 5 past the image's right
            // edge at 105. Its width is the parent width minus 120, so it ends 10 short of the
            // right edge.
            rl.Children.Add(st, Constraint.RelativeToView(Image, (parent, sibling) =>
            {
                return (Image.Width) + 10;
            }),
            Constraint.RelativeToView(Image, (parent, sibling) =>
            {
                return (sibling.Y);
            }),
            Constraint.RelativeToView(Image, (parent, sibling) =>
            { 
                return (parent.Width - Image.Width - 20);
            }),
            null);


            View = rl;
        }

    }
}
