/*
 * A SearchBar whose constructor sets a width request of 50.
 */
using Xamarin.Forms;

namespace DrataTo.Controls
{
    public class CustomSearchBar : SearchBar
    {
        public CustomSearchBar()
        {
            this.WidthRequest = 50;
        }
    }
}
