/*
 * Adds a bindable SeparatorColor property to TableView that defaults to white and can be set
 * directly, from bindings or from styles.
 */
using Xamarin.Forms;

namespace DrataTo.Controls
{
    public class ColoredTableView : TableView
    {
        public Color SeparatorColor
        {
            get { return (Color)GetValue(SeparatorColorProperty); }
            set { SetValue(SeparatorColorProperty, value); }
        }

        /// <summary>
        /// The getter and setter above read and write through this registration.
        /// </summary>
        public static BindableProperty SeparatorColorProperty = BindableProperty.Create("SeparatorColor", typeof(Color), typeof(ColoredTableView), Color.White);
    }
}
