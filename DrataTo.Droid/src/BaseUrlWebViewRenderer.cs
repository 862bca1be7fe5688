/*
 * Supplies the Xamarin.Forms dependency service with a base URL that points at the Android app's
 * packaged assets folder, so web content can load bundled files.
 */
using Android.Content;
using Android.Webkit;
using DrataTo;
using DrataTo.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DrataTo.AlternateWebView), typeof(BaseUrlWebViewRenderer))]
[assembly: Dependency(typeof(BaseUrl_Android))]
namespace DrataTo.Droid
{
    public class BaseUrlWebViewRenderer
    {

    }

    public class BaseUrl_Android : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
