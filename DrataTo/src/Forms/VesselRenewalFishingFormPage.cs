/*
 * Shows a read-only summary of a professional vessel licence renewal, collects an email address
 * and submits the renewal for payment. On Pay the email is validated, then the controls are
 * disabled and the spinner runs while FormServices posts a MarineProfessionalLicenseTO. A Success
 * result pushes PaymentGatewayPage with the returned URL and order ID. InUse reports the licence
 * as already paid, and any other result shows a generic submit error.
 */
using System;
using Xamarin.Forms;
using DrataTo.Enums;
using DrataTo.Services;
using System.Text.RegularExpressions;

namespace DrataTo.Forms
{
    public class VesselRenewalFishingFormPage : BasePage
    {
        CustomButton btnSubmit;
        CustomButton btnCancel;
        CustomEntry emailEntry, emailConfirmEntry;
        ActivityIndicator loadingView;
        AbsoluteLayout overlay;

        /// <summary>
        /// Every displayed value comes from the form argument, which the click handler also
        /// captures, so one object feeds both the summary labels and the posted licence.
        /// </summary>
        public VesselRenewalFishingFormPage(ProfessionalForm form)
        {
            Title = AppResources.FormDetails;

            btnSubmit = new CustomButton { Text = AppResources.Pay.ToUpper() };
            btnCancel = new CustomButton { Text = AppResources.Cancel.ToUpper() };

            emailEntry = new CustomEntry { };
            emailConfirmEntry = new CustomEntry { };

            btnSubmit.Clicked += async (sender, e) =>
            {
                // Checks run in order: empty, then pattern, then match. Each failure shows one
                // alert, focuses the first email field and stops before any request is sent.
                if (string.IsNullOrEmpty(emailEntry.Text))
                {
                   await DisplayAlert(AppResources.Error, AppResources.Emailaddressnotvalid, "OK");
                    emailEntry.Focus();
                    return;
                }

                if (!Regex.Match(emailEntry.Text, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$").Success)
                {
                    await DisplayAlert(AppResources.Error, AppResources.Emailaddressnotvalid, "OK");
                    emailEntry.Focus();
                    return;
                }

                // The comparison is exact and case-sensitive, so addresses that differ only in
                // letter case are rejected.
                if (emailEntry.Text != emailConfirmEntry.Text)
                {
                    await DisplayAlert(AppResources.Error, AppResources.Emaildoesnotmatch, "OK");
                    emailEntry.Focus();
                    return;
                }

                // Disabling the buttons before the await stops a second tap from posting a
                // duplicate order.
                EnableControls(false);
                loadingView.IsRunning = true;

                // The amount is sent in cents: 12.5 becomes 1250. Rounding absorbs float error, so
                // a product of 1234.9999 becomes 1235 rather than the 1234 a plain cast gives.
                float preAmountDue = form.amountDue * 100;
                var res = await new FormServices().PostProfessionalLicense(new TO.MarineProfessionalLicenseTO
                {
                    Name = form.Name,
                    Surname = form.Surname,
                    IdCard = form.IdCard,
                    AmountDue = (int)Math.Round(preAmountDue),
                    RenewalRefNo = form.RenewalRefNo,
                    VesselReg = form.VesselReg,
                    Email = emailEntry.Text,
                    Lang = bEnglish ? "en" : "mt",
                    DateFrom = form.PeriodFrom,
                    DateTo = form.PeriodTo
                });
                // Controls are re-enabled for every returned result, including failures, before
                // the result is inspected.
                EnableControls(true);
                loadingView.IsRunning = false;
                if (res.error == Error.Success)
                {
                    // On Success the payload is cast to ResponsePayOrderTO, and its url and
                    // orderID hand the order to the payment page.
                    var payRes = (TO.ResponsePayOrderTO)res.payload;
                    await Navigation.PushAsync(new PaymentGatewayPage(FormType.VesselRenewalLicense, payRes.url, "", payRes.orderID));
                }
                else if (res.error == Error.InUse)
                     await DisplayAlert(AppResources.Error, AppResources.LicenseAlreadyPaid, "OK");

                else

                    await DisplayAlert(AppResources.Error, AppResources.ErrorSubmit, "OK");
            };

            btnCancel.Clicked += (sender, e) =>
            {
                (Application.Current as App).ShowMainPage(PageType.Dashboard);
            };

            var stckForm = new StackLayout
            {
                Padding = new Thickness(10, OnPlatform(30, 20, 0), 10, 10),
                Children =
                {
                    new CustomLabel { Text = AppResources.Name.ToUpper(), FontAttributes = FontAttributes.Bold },
                    new CustomLabel { LineBreakMode=LineBreakMode.WordWrap, Text = form.Name},
                    new CustomLabel { Text = AppResources.Surname.ToUpper(), FontAttributes = FontAttributes.Bold },
                    new CustomLabel { LineBreakMode=LineBreakMode.WordWrap, Text = form.Surname },
                    new CustomLabel { Text = AppResources.VesselReg.ToUpper(), FontAttributes = FontAttributes.Bold },
                    new CustomLabel { LineBreakMode=LineBreakMode.WordWrap, Text = form.VesselReg },
                    new CustomLabel { Text = AppResources.RenewalRefNo.ToUpper(), FontAttributes = FontAttributes.Bold },
                    new CustomLabel { LineBreakMode=LineBreakMode.WordWrap, Text = form.RenewalRefNo },
                    new CustomLabel { Text = AppResources.Period.ToUpper(), FontAttributes = FontAttributes.Bold },
                    new CustomLabel { LineBreakMode=LineBreakMode.WordWrap, Text = GetDateToString(form.PeriodFrom) + " - " + GetDateToString(form.PeriodTo) },
                    new CustomLabel { Text = AppResources.Amount.ToUpper(), FontAttributes = FontAttributes.Bold },
                    new CustomLabel { LineBreakMode=LineBreakMode.WordWrap, Text = DoFormat(form.amountDue) + " €" },
                    new CustomLabel { Text = AppResources.Email.ToUpper(), FontAttributes = FontAttributes.Bold },
                    emailEntry,
                    new CustomLabel { Text = AppResources.ConfirmEmail.ToUpper(), FontAttributes = FontAttributes.Bold },
                    emailConfirmEntry,
                    btnSubmit,
                    btnCancel,
                }
            };

            // The header grid frames the title with a 25-unit top row, a 10-unit bottom row and a
            // 10-unit left column, placing the label in the auto-height middle row.
            var gridHeader = new Grid();
            gridHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            gridHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            gridHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var labelHeader = new CustomLabel
            {
                Text = AppResources.ProfessionalFishingLicense,
                FontSize = App.HeadingSize,
                TextColor = Color.White
            };

            gridHeader.Children.Add(labelHeader, 1, 1);
            gridHeader.BackgroundColor = App.headerColor;

            StackLayout crossPlatform = new StackLayout
            {
                Children =
                {
                    gridHeader,
                    stckForm,

                }
            };

            loadingView = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false
            };

            var scrollView = new ScrollView { Content = crossPlatform };

            // Children added later draw above earlier ones, so the centred indicator sits over the
            // scroll view, which fills the whole layout.
            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            overlay.Children.Add(scrollView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            overlay.Children.Add(loadingView);

            Content = overlay;
        }

        /// <summary>
        /// Toggles both buttons and both email fields together; the summary labels are read-only.
        /// </summary>
        public void EnableControls(bool enableControls)
        {
            btnSubmit.IsEnabled = enableControls;
            btnCancel.IsEnabled = enableControls;
            emailEntry.IsEnabled = enableControls;
            emailConfirmEntry.IsEnabled = enableControls;
        }
        /// <summary>
        /// Formats to two decimals and drops them when they are zero, so 12.5 gives 12.50 and 12
        /// gives 12. The current culture sets the decimal separator.
        /// </summary>
        public static string DoFormat(double myNumber)
        {
            var s = string.Format("{0:0.00}", myNumber);

            if (s.EndsWith("00"))
            {
                // Rounded like the format, so a value such as 24.999 that formats as "25.00"
                // shows as "25".
                return ((int)Math.Round(myNumber)).ToString();
            }
            else
            {
                return s;
            }
        }

        /// <summary>
        /// Builds day/month/year without zero padding, so day 5 of month 3 shows as 5/3 followed by
        /// the year.
        /// </summary>
        string GetDateToString(DateTime time)
        {
            return (time.Day.ToString()+"/"+time.Month.ToString()+"/"+time.Year.ToString());
        }

        /// <summary>
        /// Resets the shared App.Title each time the page appears, for example after returning from
        /// the payment page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.Title = AppResources.FormDetails;
        }
    }
}
