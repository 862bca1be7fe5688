/*
 * Collects applicant details for a recreational fishing authorisation and either submits them or
 * hands off to photo capture. The submit handler validates fields in display order and stops at
 * the first failure, showing an alert and focusing that field. The license code's prefix sets a
 * vessel type: VALLETTA and S codes need an ID photo, so the filled transfer object goes to an
 * image guide page, while MFC codes are posted directly and the app returns to the dashboard. The
 * buttons are disabled and the spinner is shown while work is pending.
 */
namespace DrataTo
{
    using System;
    using ZXing.Net.Mobile.Forms;
    using Xamarin.Forms;
    using DrataTo.Enums;
    using System.Text.RegularExpressions;
    using ZXing;
    using DrataTo.Services;
    using DrataTo.TO;
    using Plugin.Messaging;
    using Plugin.Messaging.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;

    public class RecreationFishingFormPage : BasePage
    {
        CustomEntry entryName;
        CustomEntry entrySurname;
        CustomEntry entryEmail;
        CustomEntry entryEmailConfirm;
        CustomEntry entryFishingLicense;
        CustomButton btnSubmit;
        CustomButton btnCancel;
        CustomEntry entryIdCard;

        ActivityIndicator loadingView;
        AbsoluteLayout overlay;

        public RecreationFishingFormPage(FormType formType)
        {
            Title = AppResources.FormDetails;

            // Form types other than the three authorisations leave formText empty, so the header
            // shows no title.
            string formText = "";
            if (formType == FormType.RecreationalFishingLicense)
            {
                // bEnglish chooses between English and Maltese header text; the same flag later
                // sets Lang to "en" or "mt".
                formText = bEnglish ? "BFT Authorisation" : "Awtorizzazzjoni għat-Tonn";
            }
            else if (formType == FormType.RecreationalAlongiFishingLicense)
            {
                formText = bEnglish ? "Albacore Authorisation" : "Awtorizzazzjoni għall-Alongi";
            }
            else if (formType == FormType.RecreationalLampukiFishingLicense)
            {
                formText = bEnglish ? "Dolphinfish Authorisation" : "Awtorizzazzjoni għall-Lampuki";
            }

            entryName = new CustomEntry();
            entrySurname = new CustomEntry();
            entryEmail = new CustomEntry();
            entryFishingLicense = new CustomEntry();
            entryIdCard = new CustomEntry();

            btnSubmit = new CustomButton { Text = AppResources.Submit.ToUpper() };
            btnCancel = new CustomButton { Text = AppResources.Cancel.ToUpper() };
            // The handler reads the entry fields when clicked, not when attached, so it checks
            // whichever instances the fields hold after the constructor finishes, which are the
            // ones placed in the layout.
            btnSubmit.Clicked += async (sender, e) =>
            {

                // Checks run in the order the fields are laid out, except that the license code
                // comes last; only the first failing field is reported.
                if (string.IsNullOrEmpty(entryName.Text))
                {
                    await DisplayAlert(AppResources.Error, AppResources.NameEmpty, "OK");
                    entryName.Focus();
                    return;
                }


                if (string.IsNullOrEmpty(entrySurname.Text))
                {
                    await DisplayAlert(AppResources.Error, AppResources.SurnameEmpty, "OK");
                    entrySurname.Focus();
                    return;
                }


                if (string.IsNullOrEmpty(entryIdCard.Text))
                {
                    await DisplayAlert(AppResources.Error, AppResources.IDCardNotValid, "OK");
                    entryIdCard.Focus();
                    return;
                }

                // The whole text must be a digit run of 1 to 7 followed by one letter, e.g.
                // "1234567M"; "x1234567Mx" fails.
                if (!Regex.IsMatch(entryIdCard.Text, @"^\d{1,7}[a-zA-Z]$"))
                {
                    await DisplayAlert(AppResources.Error, AppResources.IDCardNotValid, "OK");
                    entryIdCard.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(entryEmail.Text))
                {
                    await DisplayAlert(AppResources.Error, AppResources.Emailaddressnotvalid, "OK");
                    entryEmail.Focus();
                    return;
                }
                string email = entryEmail.Text;
                Match match = Regex.Match(email, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
                if (!match.Success)
                {
                    await DisplayAlert(AppResources.Error, AppResources.Emailaddressnotvalid, "OK");
                    entryEmail.Focus();
                    return;
                }


                if (entryEmail.Text != entryEmailConfirm.Text)
                {
                    await DisplayAlert(AppResources.Error, AppResources.Emaildoesnotmatch, "OK");
                    entryEmail.Focus();
                    return;
                }

                if (string.IsNullOrEmpty(entryFishingLicense.Text))
                {
                    await DisplayAlert(AppResources.Error, AppResources.LicenseNoNotValid, "OK");
                    entryFishingLicense.Focus();
                    return;
                }

                string licenseText = entryFishingLicense.Text;

                // Prefixes are matched case-insensitively, so "Valletta12", "S123" and "MFC9"
                // pass; any code beginning with s is accepted on that basis alone.
                if (!licenseText.ToLower().StartsWith("valletta") && !licenseText.ToLower().StartsWith("s") && !licenseText.ToLower().StartsWith("mfc"))
                {
                    await DisplayAlert(AppResources.Error, AppResources.LicenseNoNotValid, "OK");
                    entryFishingLicense.Focus();
                    return;
                }

                // The buttons are disabled before any await, so a second tap cannot start another
                // submission while this one is pending.
                EnableControls(false);
                loadingView.IsRunning = true;

                bool bNeedId = false;
                VesselType vesselType = VesselType.UNKOWN;
                // The prefix check above guarantees that one branch matches, so vesselType never
                // stays UNKOWN when the object is built. None of these prefixes is a prefix of
                // another, so the branch order does not change the outcome.
                if (licenseText.ToLower().StartsWith("valletta"))
                {
                    vesselType = VesselType.VALLETTA;
                    bNeedId = true;
                }
                else if (licenseText.ToLower().StartsWith("s"))
                {
                    vesselType = VesselType.S;
                    bNeedId = true;
                }
                else if (licenseText.ToLower().StartsWith("mfc"))
                {
                    vesselType = VesselType.MFC;
                }

                // Type and LicenseType carry the enum values as integers, so the receiving side
                // depends on the enum numbering.
                MarineRecreationalLicenseTO recreationalLicenseTO = new MarineRecreationalLicenseTO
                {
                    Name = entryName.Text,
                    Surname = entrySurname.Text,
                    Email = entryEmail.Text,
                    FishingLicense = entryFishingLicense.Text,
                    IdCard = entryIdCard.Text,
                    Lang = bEnglish ? "en" : "mt",
                    Type = (int)vesselType,
                    LicenseType = (int)formType
                };

                // For codes that need an ID, nothing is posted here: controls are re-enabled first
                // so the form is usable if the user navigates back, and the image guide page
                // receives the prepared object.
                if (bNeedId)
                {
                    loadingView.IsRunning = false;
                    EnableControls(true);
                    await Navigation.PushAsync(new DrataTo.Forms.ImageGuidePage(PhotoType.Idcard, recreationalLicenseTO));
                }
                else
                {
                    Request response = await new FormServices().PostRecreationalLicense(recreationalLicenseTO);

                    loadingView.IsRunning = false;
                    EnableControls(true);
                    if (response.error == Error.Success)
                    {
                        // The Dolphinfish authorisation gets a message for a submission without
                        // payment; the other types get the standard submitted message.
                        if (formType == FormType.RecreationalLampukiFishingLicense)
                        {
                            await DisplayAlert(AppResources.Information, AppResources.LicenseSumittedNoPayment, "OK");
                        }
                        else
                        {
                            await DisplayAlert(AppResources.Information, AppResources.LicenseSumitted, "OK");
                        }
                        ((App)App.Current).ShowMainPage(PageType.Dashboard, "");
                    }
                    else
                    {   
                        // On failure the user stays on the form with the values intact, so they
                        // can submit again.
                        await DisplayAlert(AppResources.Error, AppResources.ErrorSubmit, "OK");
                        EnableControls(true);
                    }
                }
            };

            btnCancel.Clicked += (sender, e) =>
            {
                ((App)Application.Current).ShowMainPage(PageType.Dashboard, "");
            };

            // The email entries are created here and placed in the layout below; the submit
            // handler sees these instances because it reads the fields at click time.
            entryEmail = new CustomEntry();
            entryEmailConfirm = new CustomEntry();

            var stackForm = new StackLayout
            {
                Padding = new Thickness(10, OnPlatform<int>(30, 20, 0), 10, 10),
                Children = {
                    new CustomLabel{Text=AppResources.Name.ToUpper()},
                    entryName,
                    new CustomLabel{Text=AppResources.Surname.ToUpper()},
                    entrySurname,
                    new CustomLabel{Text=AppResources.IdCard.ToUpper()},
                    entryIdCard,
                    new CustomLabel{Text=AppResources.Email.ToUpper()},
                    entryEmail,
                    new CustomLabel{Text=AppResources.ConfirmEmail.ToUpper()},
                    entryEmailConfirm,
                    new CustomLabel{Text=AppResources.LicenseCode.ToUpper()},
                    entryFishingLicense,
                    btnSubmit,
                    btnCancel
                }
            };

            var headerTopGrid = new Grid();

            // The rows are 25 top spacing, an auto title row, 10, an unused auto row, and 10; the
            // columns are a 10-unit left margin plus a star column, so the title goes to column 1,
            // row 1.
            headerTopGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25) });
            headerTopGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            headerTopGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(10) });
            headerTopGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            headerTopGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(10) });
            headerTopGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10) });
            headerTopGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });


            CustomLabel formTitle = new CustomLabel { Text = formText.ToUpper(), FontSize = App.HeadingSize, TextColor = Color.White };
            headerTopGrid.Children.Add(formTitle, 1, 1);
            headerTopGrid.BackgroundColor = App.headerColor;

            var headerStack = new StackLayout
            {
                Children = {
                    headerTopGrid, stackForm,
                }
            };

            // Unlike the payment page, the indicator starts stopped here and runs only during
            // submission.
            loadingView = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false,
            };

            var scrollView = new ScrollView { Content = headerStack };
            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            // The scroll view fills the overlay through All flags with (0,0,1,1), and the
            // indicator is centred over it.
            overlay.Children.Add(scrollView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            overlay.Children.Add(loadingView);

            Content = overlay;
        }

        /// <summary>
        /// Only the two buttons are toggled; the entries stay editable while a submission is in
        /// progress.
        /// </summary>
        public void EnableControls(bool enableControls)
        {
            btnSubmit.IsEnabled = enableControls;
            btnCancel.IsEnabled = enableControls;
        }
    }
}
