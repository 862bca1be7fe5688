using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using System.IO;
using Xamarin.Forms.Platform.Android;

namespace DrataTo.Droid
{
    /// <summary>
    /// Hosts the shared app: starts Xamarin.Forms and the plug-ins whose Android parts need it,
    /// opens the database, and loads the app, on the licence payment page when the deep link
    /// handed a token in the "license" extra.
    /// </summary>
    [Activity(Label = "SEA LIFE GUIDE", Theme = "@style/Theme.AppCompat.Light.DarkActionBar", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            CrossCurrentActivity.Current.Init(this, bundle);
            Xamarin.Forms.Forms.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            App.SetDatabaseConnection(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "drata.db3"), false);

            var token = Intent.GetStringExtra("license");
            LoadApplication(string.IsNullOrEmpty(token) ? new App() : new App(token));
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
