/*
 * Routes WebView navigation by URL: web links are cancelled and opened outside the view, tel:
 * links dial, and mailto: links open an email with an empty subject and body. Any other URL loads
 * in the view as usual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Messaging;
using Xamarin.Forms;

namespace DrataTo.Controls
{
    public class CustomWebView : WebView
    {
        public CustomWebView()
        {
            this.Navigating += (sender, e) =>
            {
                // This check runs first, so a tel: or mailto: URL containing "http" anywhere is
                // opened as a web address.
                if (e.Url.Contains("http"))
                {
                    e.Cancel = true;
                    Device.OpenUri(new Uri(e.Url));
                }
                else
                {
                    var number = e.Url;
                    if (e.Url.Contains("tel:"))
                    {
                        e.Cancel = true;
                        // Drops "tel:", so "tel:5551234" dials "5551234".
                        number = number.Remove(0, 4);
                        CrossMessaging.Current.PhoneDialer.MakePhoneCall(number, null);
                    }
                    else if (e.Url.Contains("mailto:"))
                    {
                        e.Cancel = true;
                        // Drops the first seven characters, the length of "mailto:".
                        number = number.Remove(0, 7);
                        CrossMessaging.Current.EmailMessenger.SendEmail(number, "", "");
                    }
                }
            };
        }
    }
}
