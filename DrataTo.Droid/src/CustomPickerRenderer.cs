/*
 * Strips the default Android look from every Xamarin.Forms Picker on Android. The underlying edit
 * control gets a transparent background and no text suggestions.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using DrataTo;
using DrataTo.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Picker), typeof(CustomPickerRenderer))]
namespace DrataTo.Droid
{
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            // Styling runs only on first attachment, when a native control and element exist and
            // no earlier element is being replaced.
            if (Control == null || Element == null || e.OldElement != null)
            {
                return;
            }

            Control.InputType = InputTypes.TextFlagNoSuggestions;
            Control?.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }
    }
}
