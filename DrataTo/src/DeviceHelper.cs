/*
 * Returns one of three values based on the runtime platform. Any platform other than Android or
 * iOS receives the windows value.
 */
using Xamarin.Forms;

namespace DrataTo 
{
    public class DeviceHelper 
    {
        public static T OnPlatform<T>(T ios, T android, T windows)
        {
            if (Device.RuntimePlatform == Device.Android) { return android; }

            if (Device.RuntimePlatform == Device.iOS) { return ios; }

            return windows;
        }
    }
}
