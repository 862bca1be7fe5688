/*
 * Shows the given address in a web view inside a padded stack; the view asks for a fixed height of
 * 1000 and fills the remaining vertical space.
 */
using Xamarin.Forms;

namespace DrataTo
{
    public class LinkPage : BasePage
    {
        public LinkPage(string url)
        {
            Title = App.Title;
            var webView = new WebView
            {

               VerticalOptions = LayoutOptions.FillAndExpand
            };
            webView.Source = url;
            webView.HeightRequest = 1000;

            StackLayout stackLayout = new StackLayout()
            {
                Padding = new Thickness(10, OnPlatform(30,20,0), 10, 10),
                Children = { webView }
            };

            Content = stackLayout;

        }
    }
}
