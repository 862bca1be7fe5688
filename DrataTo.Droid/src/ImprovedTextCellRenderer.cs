/*
 * Renders ImprovedTextCell rows on Android and hides any row whose Text is null or empty. It does
 * this by collapsing the row view and stripping its content. Reused row views that were collapsed
 * this way are thrown away, so the base renderer builds fresh ones with their child views intact.
 */
using Android.Content;
using Android.Views;
using DrataTo;
using DrataTo.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using TextCell = Xamarin.Forms.TextCell;
using TextCellRenderer = Xamarin.Forms.Platform.Android.TextCellRenderer;

[assembly: ExportRenderer(typeof(ImprovedTextCell), typeof(ImprovedTextCellRenderer))]
namespace DrataTo.Droid
{
    public class ImprovedTextCellRenderer : TextCellRenderer
    {
        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            // A row view collapsed below has lost its children, so it is not reused for another
            // cell.
            if (convertView != null && convertView.Visibility == ViewStates.Gone)
                convertView = null;
            ViewGroup result = base.GetCellCore(item, convertView, parent, context) as ViewGroup;

            var textCell = item as TextCell;
            if (string.IsNullOrEmpty(textCell.Text))
            {
                result.Visibility = ViewStates.Gone;
                // Children are removed from the front until none remain, emptying the row of its
                // label views.
                while (result.ChildCount > 0)
                    result.RemoveViewAt(0);
                // completely remove the cell

                result.SetMinimumHeight(0);
                // A zero minimum height and no padding leave the collapsed row taking no space in
                // the list.
                result.SetPadding(0, 0, 0, 0);
            }

            return result;
        }
    }
}
