using Android.OS;
using DrataTo;
using DrataTo.Droid;
using Xamarin.Forms;
using static Android.OS.Build;

[assembly: Dependency(typeof(DeviceNative))]
namespace DrataTo.Droid
{
    public class DeviceNative : IDeviceNative
    {

        public bool IsGovThemeSupported()
        {
            // Lollipop (API level 21) or higher reports support; anything older does not.
            if (VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                return true;
            return false;
        }
    } 
}
