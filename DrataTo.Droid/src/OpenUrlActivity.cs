/*
 * Handles links using the govmtdratato scheme and sends the user either straight into MainActivity
 * or through the splash screen. A SkipSplashScreen=true query parameter or a non-empty token
 * parameter goes directly to MainActivity. The token is passed as the "license" extra. Any other
 * link starts the splash activity. NoHistory keeps this routing activity out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using System;
using Application = Android.App.Application;
using Intent = Android.Content.Intent;
using Uri = Android.Net.Uri;

namespace DrataTo.Droid
{
    [Activity(NoHistory = true, Exported = true)]
    [IntentFilter(new[] { "android.intent.action.VIEW" }, DataScheme = "govmtdratato", Categories = new[] { "android.intent.category.DEFAULT", "android.intent.category.BROWSABLE" })]
    public class OpenUrlActivity : Activity
    {
        private bool wait;
        private string token = "";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.RequestWindowFeature(WindowFeatures.NoTitle);
            Uri uri = this.Intent.Data;

            // Only the exact lowercase string "true" counts; "True" or "1" still show the splash.
            var skipSplashScreen = uri.GetQueryParameter("SkipSplashScreen");
            if (skipSplashScreen != null && skipSplashScreen == "true")
            {
                wait = true;
                this.SetTheme(Resource.Style.NoTitleTheme);
            }

            token = uri.GetQueryParameter("token");

            if ((skipSplashScreen != null && skipSplashScreen == "true") || !string.IsNullOrEmpty(token))
            {
                var intent = new Intent(this, typeof(DrataTo.Droid.MainActivity));
                intent.PutExtra("license", token);
                this.StartActivity(intent);
                return;
            }

            StartActivity(typeof(SplashScreen.SplashActivity));
            return;
        }
    }
}
