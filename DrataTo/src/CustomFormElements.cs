/*
 * Styled Xamarin.Forms controls that take the app's colours and sizes from App, plus a menu row.
 * MenuCell lays an image and a right-aligned label side by side. When the cell is tapped, it
 * passes its label text to its host MenuPage's Selected method, so Host must be assigned before
 * any tap. BorderColor, TextOn and TextOff are bindable properties that only store values.
 */
using Xamarin.Forms;

namespace DrataTo
{
    public class MenuCell : ViewCell
    {
        public CustomLabel label;
        public Image image;

		/// <summary>
		/// Reads and writes the label's text directly, so this text is also the value sent to
		/// Host.Selected on a tap.
		/// </summary>
		public string Text
		{
            set
            {
				label.Text = value;
			}
            get
            {
                return label.Text;
            }
		}
		public MenuPage Host { get; set; }
        /// <summary>
        /// Write-only; each set loads the image from a file of that name.
        /// </summary>
        public string Image { set { image.Source = ImageSource.FromFile(value); } }

        public MenuCell()
        {
            label = new CustomLabel
            {
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				HorizontalTextAlignment = TextAlignment.End, 
				VerticalTextAlignment = TextAlignment.Center, 
				FontSize = App.SubHeading,
            };

            image = new Image { Aspect = Aspect.AspectFit, HeightRequest = 35 };

            // Adds 13 units of padding on the left and right and none above or below.
            StackLayout v = new StackLayout { Children = { image, label }, Padding = new Thickness(13, 0, 13, 0), Orientation = StackOrientation.Horizontal };
            View = v;
        }

		protected override void OnTapped()
		{
			base.OnTapped();

			Host.Selected(label.Text);
		}
    }




    public class ExtendedEditor : Editor
    {
        /// <summary>
        /// Defaults to white and binds one-way.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Entry), Color.White, BindingMode.OneWay, null, null, null, null, null);

        public ExtendedEditor()
        {
            BackgroundColor = Color.FromRgb(232, 235, 237);
            TextColor = App.TextColor;
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
    }

    public class CustomEntry : Entry
    {
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(Entry), Color.White, BindingMode.OneWay, null, null, null, null, null);

        public CustomEntry()
        {
            TextColor = App.TextColor;
            BackgroundColor = Color.FromRgb(232, 235, 237);
            HeightRequest = 40;


        }

		public Color BorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}
    }

    public class CustomButton : Button
    {
        public object Value { get; set; }

        public CustomButton()
        {
            BackgroundColor = Color.FromHex("#86BC40");
            TextColor = Color.White;
            BorderRadius = 0;
        }
    }

    public class CustomLabel : Label
    {
		public CustomLabel()
        {
            TextColor = App.TextColor;
            FontSize = App.BodySize;
        }
    }

    public class CustomSwitch : Switch
    {
        /// <summary>
        /// Both are assigned in the static constructor below, so they exist before any CustomSwitch
        /// instance is created.
        /// </summary>
        public static readonly BindableProperty TextOnProperty;
        public static readonly BindableProperty TextOffProperty;

        public string TextOn
        {
            get { return (string)GetValue(TextOnProperty); }
            set { SetValue(TextOnProperty, value); }
        }

        public string TextOff
        {
            get { return (string)GetValue(TextOffProperty); }
            set { SetValue(TextOffProperty, value); }
        }

        static CustomSwitch()
        {
            // The texts default to "Yes" and "No" until they are set.
            TextOnProperty = BindableProperty.Create<CustomSwitch, string>(p => p.TextOn, "Yes");
            TextOffProperty = BindableProperty.Create<CustomSwitch, string>(p => p.TextOff, "No");
        }
    }

    public class MenuTableView : TableView
    {
		public MenuTableView()
        {

        }
    }
}
