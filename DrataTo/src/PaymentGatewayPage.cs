/*
 * Hosts an online payment inside a web view and turns the provider's return redirect into a result
 * screen. The constructor checks connectivity and shows either the web view or a retry screen;
 * each screen replaces the page Content wholesale. When navigation lands on the provider's return
 * prefix, the query string is parsed, the payment status is fetched by its ProviderRef, and
 * ShowCompletePage renders success or failure. From the failure view, a retry asks the form
 * service for a fresh payment link, picking the call by form type, and loads it back into the web
 * view.
 */
namespace DrataTo
{
    using DrataTo.Enums;
    using DrataTo.Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Xamarin.Forms;

    /// <summary>
    /// The fields persist across screen swaps: url is reused by the connectivity retry, and
    /// loadingView is reassigned each time ShowLoginPage builds a new web view.
    /// </summary>
    public class PaymentGatewayPage : BasePage
    {
        PaymentStatus loginStatus;
        ActivityIndicator loadingView;
        AbsoluteLayout overlay;

        string url;
        int recordid;
        string token;
        FormType formType;

        /// <summary>
        /// recordid defaults to -1 and is read only when a vessel renewal link must be
        /// re-requested; token is read for every other form type.
        /// </summary>
        public PaymentGatewayPage(FormType formType, string url, string token, int recordid = -1)
        {
            this.url = url;
            this.recordid = recordid;
            this.token = token;
            this.formType = formType;
            loginStatus = PaymentStatus.Init;
            Title = App.Title;
            this.url = url;
           

            // Connectivity is checked once here; if the device is offline, nothing loads until the
            // user presses Retry on the fallback screen.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                ShowLoginPage(url);
            }
            else
            {
                ShowRetryPage();
            }
        }

        /// <summary>
        /// Builds an offline message with a Retry button that re-checks connectivity on each press
        /// and, once connected, reloads the current url field, which may already hold a link
        /// refreshed by the failure view.
        /// </summary>
        void ShowRetryPage()
        {
            var button = new CustomButton
            {
                Text = AppResources.Retry.ToUpper()
            };

            // If the device is still offline, the click does nothing and the same screen stays up.
            button.Clicked += (sender, e) =>
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    ShowLoginPage(url);
                }
            };

            var errorLabel = new CustomLabel
            {
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                Text = AppResources.ErrorInternet,
                LineBreakMode = LineBreakMode.WordWrap
            };
            Content = new StackLayout
            {
                Padding = new Thickness(20, 0, 20, 0),
                Children = { errorLabel, button },
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
        }

        /// <summary>
        /// paymentReference is accepted but the layouts built here do not read it; the status alone
        /// decides which view appears.
        /// </summary>
        void ShowCompletePage(PaymentState paymentStatus, string paymentReference)
        {
            var exitButton = new CustomButton
            {
                Text = AppResources.Exit.ToUpper(),
            };

            exitButton.Clicked += (sender, e) =>
            {
                ((App)App.Current).ShowMainPage(PageType.Dashboard, "");
            };
            // Completed, InProgress and Authorised all count as a successful outcome; every other
            // state, including the Error set when the status lookup fails, falls to the failure
            // view.
            if (paymentStatus.Equals(PaymentState.Completed) || paymentStatus.Equals(PaymentState.InProgress) || paymentStatus.Equals(PaymentState.Authorised))
            {
          

                var labelStatus = new Label();
                var formattedString = new FormattedString() { };
                labelStatus.FormattedText = formattedString;

                Content = new StackLayout
                {
                    Padding = new Thickness(20, IsIOS() ? 30 : 20, 20, 10),
                    Spacing = 15,
                    Children = {
                        new Label { Text = AppResources.Thankyou },
                            labelStatus,
                        exitButton
                    }
                };
               

            }
            else
            {

                var buttonRetry = new CustomButton
                {
                    Text = AppResources.Retry.ToUpper(),
                };

                // The retry handler disables its own button during the request so repeated taps
                // cannot start parallel link requests. This handler only runs after ShowLoginPage
                // has run, so loadingView has already been assigned.
                buttonRetry.Clicked += async (sender, e) =>
                {
                    if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                    {
                        buttonRetry.IsEnabled = false;
                        loadingView.IsRunning = true;

                        Request request = null;

                        // Vessel renewal links are requested by record id, and every other form
                        // type by token, matching how the page was constructed.
                        if (formType == FormType.VesselRenewalLicense)
                        {
                            request = await new FormServices().Professionallicensebuylink(Language, recordid);
                        }
                        else
                        {
                            request = await new FormServices().Recreationallicensebuylink(Language, token);
                        }
                        loadingView.IsRunning = false;
                        buttonRetry.IsEnabled = true;

                        if (request.error == Error.Success)
                        {
                            DrataTo.TO.ResponsePayOrderTO payment = (DrataTo.TO.ResponsePayOrderTO)request.payload;
                            // The new link is stored in the field, so a later offline Retry
                            // reloads this link rather than the original one.
                            url = payment.url;
                            ShowLoginPage(url);
                        }
                        else
                        {
                            ShowRetryPage();
                        }
                    }
                    else
                    {
                        ShowRetryPage();
                    }

                };

                var errorLabel = new CustomLabel
                {

                    FormattedText = new FormattedString
                    {
                        Spans =
                        {
                            new Span { Text = AppResources.PaymentCancel, ForegroundColor = App.TextColor },
                            new Span { Text = GetPaymentFailureReason(paymentStatus), ForegroundColor = App.TextColor, FontAttributes = FontAttributes.Bold}
                        }
                    },
                };

                var labelContact = new CustomLabel { Text = AppResources.ContactBank };
                Content = new StackLayout
                {
                    Padding = new Thickness(20, IsIOS() ? 30 : 20, 20, 10),
                    Spacing = 15,

                    Children = {
                        errorLabel,
                        labelContact,
                        buttonRetry,
                        exitButton
                    }
                };

            }
        }

        /// <summary>
        /// Maps Cancelled, Declined, Expired and Abandoned to their specific messages; any other
        /// state, for example Error, gets the generic payment error text.
        /// </summary>
        string GetPaymentFailureReason(PaymentState paymentState)
        {
            if (paymentState.Equals(PaymentState.Cancelled))
                return AppResources.PaymentCancelled;
            else if (paymentState.Equals(PaymentState.Declined))
                return AppResources.PaymentDeclined;
            else if (paymentState.Equals(PaymentState.Expired))
                return AppResources.PaymentExpired;
            else if (paymentState.Equals(PaymentState.Abandoned))
                return AppResources.PaymentAbandoned;
            return AppResources.PaymentError;
        }

        /// <summary>
        /// Replaces the page Content with a fresh web view and activity indicator; the indicator
        /// starts running and is toggled by the navigation events.
        /// </summary>
        void ShowLoginPage(string siteurl)
        {
            var webView = new WebView()
            {
                Source = siteurl,
            };
            
            webView.Navigating += (sender, e) =>
            {
                loadingView.IsRunning = true;
            };
            // Each completed navigation stops the spinner, then checks whether the browser has
            // reached the provider's return prefix; other pages leave the flow in its initial
            // state.
            webView.Navigated += async (sender, e) =>
            {
                
                loadingView.IsRunning = false;
                string url = e.Url as string;

                if (url.StartsWith("https://payments.example/"))
                {
                    var dicParams = GetParams(url);
                    // The return URL must carry a ProviderRef query parameter, otherwise the
                    // dictionary indexer throws KeyNotFoundException.
                    Request request = await new FormServices().GetPaymentStatus(dicParams["ProviderRef"]);

                    DrataTo.TO.PaymentStatusTO paymentStatus = null;
                    if (request.error == Error.Success)
                    {
                        paymentStatus = (DrataTo.TO.PaymentStatusTO)request.payload;
                        
                    }else
                    {
                        // If the status request fails, the Error state is used so the page still
                        // shows the failure view.
                        paymentStatus = new DrataTo.TO.PaymentStatusTO();
                        paymentStatus.status = (int)PaymentState.Error;
                    }

                    // The integer status from the service is cast straight to PaymentState, so its
                    // numbering must match the enum's values.
                    ShowCompletePage((PaymentState)paymentStatus.status, dicParams["ProviderRef"]);
                }
                else
                {
                    loginStatus = PaymentStatus.Init;
                }
            };
            // A fixed tall height request keeps the web view from collapsing inside the auto-sized
            // stack.
            webView.HeightRequest = 1000;

            var stack = new StackLayout
            {
                Children = { webView }
            };
            loadingView = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true,
            };
            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            // Adding with bounds (0,0,1,1) and All flags makes the stack fill the whole overlay,
            // superseding the auto-size bounds set above; the indicator sits centred at
            // proportional position 0.5,0.5 on top.
            overlay.Children.Add(stack, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            overlay.Children.Add(loadingView);
            Content = overlay;
        }

        /// <summary>
        /// Each match needs a leading ? or &amp;, then a key and an equals sign; the value stops at
        /// &amp;, = or #. For "?ProviderRef=a%20b&amp;x=1#top" this gives {ProviderRef: "a b", x:
        /// "1"}. Keys without an equals sign are skipped, and a repeated key makes ToDictionary
        /// throw ArgumentException.
        /// </summary>
        private static Dictionary<string, string> GetParams(string uri)
        {
            return Regex.Matches(uri, @"[\?&](([^&=]+)=([^&=#]*))")
               .Cast<Match>()
               .ToDictionary(
                   m => Uri.UnescapeDataString(m.Groups[2].Value),
                   m => Uri.UnescapeDataString(m.Groups[3].Value)
               );
        }

        
    }

}
