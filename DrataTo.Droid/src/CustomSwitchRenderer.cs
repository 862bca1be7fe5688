/*
 * Shows a CustomSwitch as a native Android Switch and keeps the two in step in both directions. A
 * native CheckedChange writes the Forms element's IsToggled, and the element's Toggled event
 * writes back to the native Checked state. Handlers move from the old element to the new one
 * whenever the element changes, and are detached on disposal.
 */
using Android.Widget;
using DrataTo;
using DrataTo.Droid;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomSwitch), typeof(CustomSwitchRenderer))]
namespace DrataTo.Droid
{
    public class CustomSwitchRenderer : ViewRenderer<CustomSwitch, Android.Widget.Switch>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<CustomSwitch> e)
        {
            base.OnElementChanged(e);

            // The native switch is created once and reused when the Forms element is swapped.
            if (Control == null)
            {
                var toggleSwitch = new Android.Widget.Switch(Forms.Context);
                toggleSwitch.CheckedChange += OnControlValueChanged;
                SetNativeControl(toggleSwitch);
            }

            // Unhooking the old element stops a detached element from still driving this control.
            if (e.OldElement != null)
            {
                e.OldElement.Toggled -= OnElementToggled;
            }

            if (e.NewElement != null)
            {
                e.NewElement.Toggled += OnElementToggled;
                Control.TextOn = e.NewElement.TextOn;
                Control.TextOff = e.NewElement.TextOff;

                // The initial state is copied so the native switch starts matching the element
                // rather than unchecked.
                Control.Checked = e.NewElement.IsToggled;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Control.CheckedChange -= OnControlValueChanged;
                Element.Toggled -= OnElementToggled;
            }

            base.Dispose(disposing);
        }
        private void OnElementToggled(object sender, ToggledEventArgs e)
        {
            Control.Checked = Element.IsToggled;
        }
        private void OnControlValueChanged(object sender, EventArgs e)
        {
            Element.IsToggled = Control.Checked;
        }
    }
}
