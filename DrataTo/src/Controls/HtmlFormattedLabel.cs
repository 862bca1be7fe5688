/*
 * A Label subtype that adds no members and has an empty constructor.
 */
using Xamarin.Forms;

namespace DrataTo.Controls
{
    public class HtmlFormattedLabel : Label
    {
        public HtmlFormattedLabel()
        {
        }
    }
}
