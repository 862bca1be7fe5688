/*
 * Defines a list row whose icon comes from the item's Logo and whose label shows its Name, laid
 * out as an 80-unit image column beside a vertically centred, middle-truncated label.
 */
using Xamarin.Forms;

namespace DrataTo
{
	public class ProfFormCustomCell : ViewCell
	{
		public ProfFormCustomCell()
		{
			var icon = new Image
			{
				HeightRequest = 80,
				Aspect = Aspect.Fill
			};
			// Both bindings resolve against the row's item, so each item supplies its own image
			// through Logo instead of sharing one fixed icon.
			icon.SetBinding (Image.SourceProperty, "Logo");
			var nameLabel = new CustomLabel
			{
				LineBreakMode = LineBreakMode.MiddleTruncation,
			};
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
			// Column width matches the icon's 80-unit height request, and Aspect.Fill stretches
			// each logo to that box regardless of its shape.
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
