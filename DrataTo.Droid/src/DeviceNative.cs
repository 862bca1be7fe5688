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
            // API level 21 or higher reports support; anything older does not.
            if ((int)VERSION.SdkInt >= 21) // Android 5.0
                return true;
            return false;
        }
    } 
}
