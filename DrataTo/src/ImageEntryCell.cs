/*
 * List cell showing a 70-unit thumbnail bound to the item's Photo and a label bound to its Name,
 * side by side in an absolute layout.
 */
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace DrataTo
{
	public class ImageEntryCell : ViewCell
	{
		public ImageEntryCell()
		{
			// Off iOS, the cached image is downsampled to a height of 70 dip and, if loading
			// fails, retried twice, 250 ms apart.
			var img =new CachedImage () {
				WidthRequest=70,
				HeightRequest=70,
				DownsampleHeight=70,
				DownsampleUseDipUnits=true,
				BitmapOptimizations=true, 
				Aspect=Aspect.AspectFill,
				RetryDelay=250,
				RetryCount=2
			};
			var iOSImg =new  Image () {
				WidthRequest = 70,
				HeightRequest = 70,
				Aspect = Aspect.AspectFill
			};
			img.SetBinding(CachedImage.SourceProperty, "Photo");
			iOSImg.SetBinding(Image.SourceProperty, "Photo");
			var lblName = new CustomLabel {VerticalTextAlignment=TextAlignment.Center}; 
			lblName.SetBinding(Label.TextProperty, "Name"); 
			var layout=new AbsoluteLayout{ 
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions=LayoutOptions.FillAndExpand,
				Padding=5
			};

			if (Device.RuntimePlatform == "iOS")
				layout.Children.Add (iOSImg, new Rectangle (0, 0, 100, 100));
				else
			layout.Children.Add (img, new Rectangle (0, 0, 100, 100));
			// The label starts at x 120, clear of the image's 100-wide slot.
			layout.Children.Add (lblName, new Rectangle (120, 10, 200, 50));
			View=layout;

		}
	}
}
