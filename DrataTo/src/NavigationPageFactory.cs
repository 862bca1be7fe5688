/*
 * Wraps a page in a navigation page with white bar text. Every platform other than Android gets
 * the custom navigation page type.
 */
using Xamarin.Forms;

namespace DrataTo
{
    public class NavigationPageFactory
    {
        public static NavigationPage GetNavigationPage(ContentPage page)
        {
            if (Device.RuntimePlatform == "Android")
            {
                // On Android, the custom type is used only when the native dependency reports
                // theme support. Otherwise a stock NavigationPage is returned.
                if (DependencyService.Get<IDeviceNative>().IsGovThemeSupported())
                {
                    return new CustomNavigationPage(page)
                        {
                            BarTextColor = Color.White
                        };
                }
                else
                {
                    return new NavigationPage(page)
                    {
                        BarTextColor = Color.White
                    };
                }
            }
            else
            {
                return new CustomNavigationPage(page)
                {
                    BarTextColor = Color.White
                };
            }
        }
    }
}
