/*
 * Defines the app's launch path and application class. SplashActivity shows a splash layout, waits
 * one second on a background thread, then starts MainActivity. MainApplication registers itself
 * for activity lifecycle callbacks. It records each created, started or resumed activity in
 * CrossCurrentActivity so plugins can reach the foreground activity. Registration happens in
 * OnCreate and is undone in OnTerminate.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using Plugin.CurrentActivity;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DrataTo.Droid
{
    public class SplashScreen
    {
        /// <summary>
        /// This is the launcher entry; NoHistory means pressing back from MainActivity does not
        /// return to the splash.
        /// </summary>
        [Activity(Theme = "@android:style/Theme.NoTitleBar", MainLauncher = true, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
        [IntentFilter(new[] { "android.intent.action.VIEW" }, DataScheme = "seaharvestapp", Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" })]
		public class SplashActivity : Android.App.Activity
        {
            protected override void OnCreate(Bundle bundle)
            {
                base.OnCreate(bundle);
                SetContentView(Resource.Layout.splash);

                // Sleeping on a background thread lets the UI thread keep drawing the splash
                // layout during the wait.
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(1000);
                    StartActivity(typeof(MainActivity));
                });
            }
        }
    }


    [Application]
    public class MainApplication : Android.App.Application, Android.App.Application.IActivityLifecycleCallbacks
    {

        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registering here, at process start, lets the callbacks see every activity created
            // afterwards, including the first.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityDestroyed(Android.App.Activity activity) { }
        public void OnActivityPaused(Android.App.Activity activity) { }
        public void OnActivityResumed(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState) { }
        /// <summary>
        /// Started, resumed and created all update the tracked activity, so it follows whichever
        /// activity most recently came forward.
        /// </summary>
        public void OnActivityStarted(Android.App.Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }
        public void OnActivityStopped(Android.App.Activity activity) { }
    }
}
