/*
 * Defines a list row with a fixed document icon in an 80-unit left column beside a label bound to
 * the item's Name, vertically centred, with long names truncated in the middle.
 */
using Xamarin.Forms;

namespace DrataTo
{
	public class FrmCustomeCell : ViewCell
	{
		public FrmCustomeCell()
		{
			var icon = new Image
			{
				Source = "documenticon",
				HeightRequest = 80,
				Aspect = Aspect.Fill
			};
			var nameLabel = new CustomLabel
			{
				LineBreakMode = LineBreakMode.MiddleTruncation,
			};
			// The "Name" path resolves against the cell's binding context, which a ListView sets
			// to the row's item, so items need a Name property for text to appear.
			nameLabel.SetBinding(CustomLabel.TextProperty, "Name");
			nameLabel.VerticalTextAlignment = TextAlignment.Center;
			nameLabel.FontSize = 16;
			var stackLayout = new StackLayout
			{
				Padding = new Thickness(5, 10, 5, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Children = { nameLabel }
			};
			var grid = new Grid();
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			// Column width matches the icon's 80-unit height request; Aspect.Fill stretches the
			// image to fill that box whatever its own ratio.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			grid.Children.Add(icon, 0, 0);
			grid.Children.Add(stackLayout, 1, 0);
			grid.HorizontalOptions = LayoutOptions.FillAndExpand;
			grid.VerticalOptions = LayoutOptions.FillAndExpand;
			View = grid;
		}
	}
}
