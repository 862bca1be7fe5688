/*
 * Shows a guide screen before photo capture: a bold instruction, a sample image and a Next button.
 * The instruction and the sample both depend on whether an ID card photo is wanted. Next pushes
 * FormAddPhotoPage with the same photo type and licence transfer object, so this page only
 * previews and passes the data on.
 */
using DrataTo.Enums;
using DrataTo.TO;
using System;
using Xamarin.Forms;

namespace DrataTo.Forms
{
    public class ImageGuidePage : ContentPage
    {
        CustomButton btnNext;
        MarineRecreationalLicenseTO _marineRecreationalLicenseTO;
        public ImageGuidePage(PhotoType type, MarineRecreationalLicenseTO marineRecreationalLicenseTO)
        {
            Title = AppResources.GUIDE;
            _marineRecreationalLicenseTO = marineRecreationalLicenseTO;
            btnNext = new CustomButton();
            btnNext.Text = AppResources.NEXT;
            btnNext.Clicked += async (sender, e) =>
            {
                // Passes the constructor argument, which is the same object stored in the field.
                await Navigation.PushAsync(new FormAddPhotoPage(type, marineRecreationalLicenseTO));
            };

            var image = new Image
            {
                Aspect = Aspect.AspectFit

            };
            // Any type other than Idcard, which here is only License, gets the second sample.
            if (type == PhotoType.Idcard)
            {
                image.Source = ImageSource.FromFile("idcard");
            }
            else
            {
                image.Source = ImageSource.FromFile("tmsample");
            }

            // On tablets and other idioms the image height is left to the layout.
            if(Device.Idiom == TargetIdiom.Phone)
            {
                image.HeightRequest = 300;
            }

            var label = "";
            if (type == PhotoType.Idcard)
            {
                label = AppResources.TakePhotoIDCard;
            }
            else
            {
                label = AppResources.TakeTransportMaltaRegistion;
            }

            var stckForm = new StackLayout
            {
                Padding = new Thickness(10, 10, 10, 10),
                Spacing = 15,
                Children =
                {
                    new CustomLabel { Text = label, FontAttributes = FontAttributes.Bold, FontSize = 18, HorizontalTextAlignment = TextAlignment.Center },
                    image,
                    btnNext
                }
            };

            // The ScrollView keeps the button reachable when the fixed-height image and the text
            // do not fit a small screen.
            Content = new ScrollView { Content = stckForm };
        }
    }
}
