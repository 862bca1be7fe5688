using Xamarin.Forms;

namespace DrataTo
{
    /// <summary>
    /// Navigation container that the platform styles with the gov theme.
    /// </summary>
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage(Page root) : base(root)
        {
        }
    }

    /// <summary>
    /// Web view that the Android head renders with its base address.
    /// </summary>
    public class AlternateWebView : WebView
    {
    }

    /// <summary>
    /// Text cell that the Android head collapses when it has no text.
    /// </summary>
    public class ImprovedTextCell : TextCell
    {
    }
}
