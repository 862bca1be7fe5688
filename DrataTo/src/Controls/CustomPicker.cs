/*
 * A Picker that starts with the app's text color and a fixed light grey background, with a height
 * request of 40 on iOS only.
 */
using Xamarin.Forms;

namespace DrataTo.Controls
{
    public class CustomPicker : Picker
    {
        public CustomPicker()
        {
            this.TextColor = App.TextColor;
            this.BackgroundColor = Color.FromRgb(232, 235, 237);

            if (Device.RuntimePlatform == Device.iOS)
            {
                this.HeightRequest = 40;
            }
        }
    }
}
