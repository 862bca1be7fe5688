/*
 * Builds one row of the entry list: a 100×100 thumbnail on the left and, beside it, a text stack
 * holding the name over an italic scientific name. The three views are bound to the row item's
 * "Thumbnail", "Name" and "Scientificname" properties. On iOS the thumbnail is a plain Image; on
 * other platforms it is a CachedImage with downsampling and retries. A RelativeLayout pins the
 * image to the cell's top-left corner and sizes the text stack from the image's measured width.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace DrataTo
{
	public class RecordEntryCell : ViewCell
	{
		public RecordEntryCell()
		{
			// Off iOS, the image is decoded downsampled to a height of 70 device-independent units
			// and retried up to twice, 250 apart, if loading fails.
			var image = new CachedImage() { WidthRequest = 100, HeightRequest = 100, DownsampleHeight = 70, DownsampleUseDipUnits = true, BitmapOptimizations = true, Aspect = Aspect.AspectFill, RetryDelay = 250, RetryCount = 2 };
			var iosimage = new Image() { WidthRequest = 100, HeightRequest = 100, Aspect = Aspect.AspectFill,  };


			// Only one of the two image views ever gets a binding and is added to the layout; the
			// other is created but left unused.
			if ("iOS" == Device.RuntimePlatform)
			{
				iosimage.SetBinding(Image.SourceProperty, "Thumbnail");
			}
			else
			{
				image.SetBinding(CachedImage.SourceProperty, "Thumbnail");
			}
            
            var title = new CustomLabel { VerticalTextAlignment = TextAlignment.Center, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) };
            title.SetBinding(Label.TextProperty, "Name");
            title.LineBreakMode = LineBreakMode.WordWrap;
			var scientific = new CustomLabel { VerticalTextAlignment = TextAlignment.Center };
			scientific.SetBinding(Label.TextProperty, "Scientificname");
            scientific.LineBreakMode = LineBreakMode.WordWrap;
			scientific.FontAttributes = FontAttributes.Italic;


			RelativeLayout layout = new RelativeLayout();
			if ("iOS" == Device.RuntimePlatform)
			{
                // Both constraints return 0, so the image sits at the cell's origin and keeps its
                // 100×100 request.
                layout.Children.Add(iosimage,
									 Constraint.RelativeToParent((parent) =>
									 {
										 return 0;
									 }),
									 Constraint.RelativeToParent((parent) =>
									 {
										 return 0;
									 }));	
			}
			else
			{
				layout.Children.Add(image,
									 Constraint.RelativeToParent((parent) =>
									 {
										 return 0;
									 }),
									 Constraint.RelativeToParent((parent) =>
									 {
										 return 0;
									 }));
			}



			var textstack = new StackLayout() { Padding = new Thickness(0, 10, 0, 10), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, Children = { title, scientific } };

			if ("iOS" == Device.RuntimePlatform)
			{
				// The text starts 10 past the image's right edge, aligns with its top and takes
				// the remaining width less 20, e.g. in a 360-wide cell: x = 100 + 10 = 110, width
				// = 360 − 100 − 20 = 240, leaving a 10 margin on the right.
				layout.Children.Add(textstack,
									 Constraint.RelativeToView(iosimage, (parent, sibling) =>
									 {
										 return sibling.Width + 10;
									 }),
									 Constraint.RelativeToView(iosimage, (parent, sibling) =>
									 {
										 return sibling.Y;
									 }),
									 Constraint.RelativeToView(iosimage, (parent, sibling) =>
									 {
										 return parent.Width - iosimage.Width - 20;
									 }));
			}
			else
			{
				layout.Children.Add(textstack,
									 Constraint.RelativeToView(image, (parent, sibling) =>
									 {
										 return sibling.Width + 10;
									 }),
									 Constraint.RelativeToView(image, (parent, sibling) =>
									 {
										 return sibling.Y;
									 }),
									 Constraint.RelativeToView(image, (parent, sibling) =>
									 {
										 return parent.Width - image.Width - 20;
									 }));
			}


            View = layout;
		}
	}
}
