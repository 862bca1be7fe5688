/*
 * Builds a page where the user takes a photo with the camera, or picks one from the gallery, sees
 * a preview, and then taps NEXT to upload it as base64 text. The camera and pick handlers store
 * the accepted photo in mediaFile, and the NEXT handler reads it. What happens after the upload
 * depends on the PhotoType passed in. For an ID card, the returned photo id is written into the
 * licence object and the guide page for the licence photo opens. For a licence, the id is written
 * in, the whole licence object is posted, and the app returns to the dashboard. A spinner drawn
 * over the page runs while each service call is pending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Permission = Plugin.Permissions.Abstractions.Permission;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using DrataTo.Enums;
using DrataTo.TO;
using DrataTo.Services;
using DrataTo.Forms;

namespace DrataTo
{
    public class FormAddPhotoPage : BasePage
    {
        /// <summary>
        /// Preview used on every platform except iOS; it is downsampled to its 300x300 view size.
        /// </summary>
        CachedImage img;
        /// <summary>
        /// Preview used only on iOS, where the picked photo is shown from resized bytes rather than
        /// from its path.
        /// </summary>
        Image iOSImg;


        CustomButton takePhoto;
        CustomButton pickPhoto;
        CustomButton nextBtn;
        /// <summary>
        /// The last photo that was taken or accepted from the gallery; it stays null until then,
        /// and NEXT will not continue while it is null.
        /// </summary>
        public MediaFile mediaFile;
        /// <summary>
        /// Decides what NEXT does with the uploaded photo's id: ID card goes on to the licence
        /// guide page, licence submits the application.
        /// </summary>
        public PhotoType _phototype;
        /// <summary>
        /// The same licence object is handed from page to page, and each photo step fills in its
        /// own photo id fields.
        /// </summary>
        public MarineRecreationalLicenseTO _marineRecreationalLicenseTO;
        /// <summary>
        /// Turned on and off around each service call in the NEXT handler.
        /// </summary>
        public ActivityIndicator _loadingView;
        /// <summary>
        /// Root view of the page, so the spinner can sit on top of the scrolling content.
        /// </summary>
        public AbsoluteLayout _overlay;
        public FormAddPhotoPage(PhotoType type , MarineRecreationalLicenseTO marineRecreationalLicenseTO)
        {
            _marineRecreationalLicenseTO = marineRecreationalLicenseTO;
            _phototype = type;
            _loadingView = new ActivityIndicator()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = false
            };
            // Used in the pick handler to read the JPEG size of a chosen photo and, on iOS, to
            // resize it for the preview.
            var imageService = DependencyService.Get<IImageTransform>();

            Title = AppResources.AddPhoto;
            img = new CachedImage
            {
                WidthRequest = 300,
                HeightRequest = 300,
                DownsampleToViewSize = true,
                BitmapOptimizations = true,
                Aspect = Aspect.AspectFit,
            };
            // The "placeholder" image is shown until a photo is chosen; the iOS preview starts the
            // same way.
            img.Source = ImageSource.FromFile("placeholder");
            iOSImg = new Image
            {
                WidthRequest = 300,
                HeightRequest = 300,
                Aspect = Aspect.AspectFit,
            };
            iOSImg.Source = ImageSource.FromFile("placeholder");
            
            takePhoto = new CustomButton()
            {
                Text = AppResources.TakePhoto
            };
            takePhoto.Clicked += async (sender, e) =>
            {
                try
                {

                    // The media plugin must be initialized before IsTakePhotoSupported gives a
                    // usable answer.
                    await CrossMedia.Current.Initialize();
                    if (CrossMedia.Current.IsTakePhotoSupported)
                    {
                        var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                        var fileStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                        // Permissions are requested only if at least one is not yet granted, and
                        // the request's results replace both statuses.
                        if (cameraStatus != PermissionStatus.Granted || fileStatus != PermissionStatus.Granted)
                        {
                            var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera,Permission.Storage);
                            cameraStatus = results[Permission.Camera];
                            fileStatus = results[Permission.Storage];
                        }

                        // The camera opens only when both camera and storage are granted; if
                        // either is refused, the user sees the denial alert.
                        if (cameraStatus == PermissionStatus.Granted && fileStatus == PermissionStatus.Granted)
                        {
                            // The plugin scales the photo down to its medium size and saves it as
                            // JPEG at quality 70, below the 90 used when picking.
                            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                PhotoSize = PhotoSize.Medium,
                                CompressionQuality = 70
                            });

                            // A null file means the user closed the camera without a photo, so the
                            // earlier photo and preview stay as they were.
                            if (file != null)
                            {
                                mediaFile = file;

                                // Only the preview for the current platform is in the layout, so
                                // only that one is updated.
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    iOSImg.Source = mediaFile.Path;
                                }
                                else
                                {
                                    img.Source = mediaFile.Path;
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "Take photo permission denied", "OK");
                        }
                    }
                    else
                    {
                        // The device reports no camera support; bEnglish picks the English text or
                        // the other language's text.
                        if (bEnglish)
                        {
                            await DisplayAlert("Alert", "Failed to take photo", "OK");
                        }
                        else
                        {
                            await DisplayAlert("Żball", "Naqset milli tieħu ritratt", "OK");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the plugin or from the permission calls ends here with
                    // the same failure message.
                    if (bEnglish)
                    {
                        await DisplayAlert("Alert", "Failed to take photo", "OK");
                    }
                    else
                    {
                        await DisplayAlert("Nota", "Naqset milli tieħu ritratt", "OK");
                    }
                }
            };

            pickPhoto = new CustomButton()
            {
                Text = bEnglish? "PICK PHOTO" : "AGĦAŻEL RITRATT"
            };
            pickPhoto.Clicked += async (sender, e) =>
            {
                try
                {
                    await CrossMedia.Current.Initialize();
                    if (CrossMedia.Current.IsPickPhotoSupported)
                    {

                        var file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
                        {
                            PhotoSize = PhotoSize.Medium,
                            CompressionQuality = 90
                        });
                        if (file != null)
                        {
                            // The platform image service reads the pixel size of the chosen JPEG.
                            Dimensions dimensions = imageService.GetJpegDimenstion(file);
                            // Both sides must be at least 512 pixels: 800x400 is rejected because
                            // the height is under 512, while 512x512 passes.
                            if (dimensions.Width < 512
                                || dimensions.Height < 512)
                            {   
                                if(bEnglish){
						         await DisplayAlert("Alert", "Image Dimension too small", AppResources.OK);
                                }else{
                                await DisplayAlert("Nota", "Dimensjoni tar-ritratt żgħir wisq ", AppResources.OK);

                                }
							}
                            else
                            {
                                // Only a photo that passes the size check replaces the selected one.
                                mediaFile = file;
                                if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                                {
                                    // The stream factory runs whenever the image loads and asks
                                    // the service for a 400x400 resize of the file each time.
                                    iOSImg.Source = ImageSource.FromStream(() =>
                                    {
                                        var resizedBytes = imageService.ResizeJpeg(file, 400, 400);
                                        return new MemoryStream(resizedBytes);
                                    });
                                }
                                else
                                {
                                    img.Source = mediaFile.Path;
                                }
                            }


                        }
                       
                    }
                    else
                    {
                        // Reached when the device reports that picking photos is not supported.
                        await DisplayAlert("Alert", "Photo android permission denied", AppResources.OK);

                    }
                }
                catch
                {
                    if (bEnglish)
                    {
                        await DisplayAlert("Alert", "Failed to take photo", AppResources.OK);
                    }
                    else
                    {
                        await DisplayAlert("Nota", "Naqset milli tieħu ritratt", AppResources.OK);
                    }

                }
            };

            nextBtn = new CustomButton()
            {
                Text = bEnglish?  "NEXT" : "LI JMISS"
            };
            nextBtn.Clicked += async (sender, e) =>
            {

                // The user cannot leave this step without a photo.
                if (mediaFile == null)
                {
                    if(bEnglish){
					      await DisplayAlert("Alert", "Please take a photo", AppResources.OK);
                    }else{
                        await DisplayAlert("Nota", "Jekk jogħġbok ħu ritratt", AppResources.OK);
                    }

                  
                    return;
                }
                // The whole file is copied into memory and encoded, so the text is about 4/3 of
                // the file size: 3 bytes become 4 characters.
                var base64String = "";
                using (var memoryStream = new MemoryStream())
                using (var photoStream = mediaFile.GetStream())
                {
                    // The media file stays open, so NEXT can read it again after a failed upload
                    // or submission; it is disposed once the application is submitted.
                    photoStream.CopyTo(memoryStream);
                    base64String = Convert.ToBase64String(memoryStream.ToArray());
                }

                // The spinner runs only while the upload is pending and stops before the result is
                // checked.
                _loadingView.IsRunning = true;
                var request = await new FormServices().AddFromPhoto(new PhotoDataTO() {Data = base64String});
                _loadingView.IsRunning = false;
                // On success the payload is cast to PhotoTO, so the service must return that type
                // for a photo upload.
                if (request.error == Error.Success)
                {
                    var photoResponse = (PhotoTO)request.payload;
                    if (_phototype == PhotoType.Idcard)
                    {
                        // Only the front of the ID card is uploaded, so the back field is set to
                        // an empty string.
                        _marineRecreationalLicenseTO.IdCardPhotoFront = photoResponse.PhotoId;
                        _marineRecreationalLicenseTO.IdCardPhotoBack = "";
                        // The next page starts the licence photo step with the same licence
                        // object.
                        await Navigation.PushAsync(new ImageGuidePage(PhotoType.License, _marineRecreationalLicenseTO));
                    }
                    else if (_phototype == PhotoType.License)
                    {
                        // Once the licence photo id is stored, the object holds both photo ids and
                        // is posted as a second service call.
                        _marineRecreationalLicenseTO.TmLicensePhoto = photoResponse.PhotoId;
                        _loadingView.IsRunning = true;
                        var lastrequest = await new FormServices().PostRecreationalLicense(_marineRecreationalLicenseTO);
                        _loadingView.IsRunning = false;
                        if (lastrequest.error == Error.Success)
                        {
                            // The photo is released only after the application is accepted.
                            mediaFile.Dispose();
                            // After the user closes the confirmation, the app goes back to its
                            // dashboard.
                            await DisplayAlert(AppResources.Information,AppResources.LicenseSumitted, "OK");

                            ((App)Application.Current).ShowMainPage(PageType.Dashboard, "");
                        }
                        else
                        {
                            // On failure the page, the licence object and the photo are left as
                            // they were, so tapping NEXT again uploads and submits again.
                            await DisplayAlert(AppResources.Error, AppResources.ErrorSubmit, "OK");
                        }
                    }
                }
                else
                {
                    // The upload itself failed; nothing in the licence object was changed.
                    await DisplayAlert("Error", "Error", AppResources.OK);
                }
            };
            StackLayout stack;
            // The two branches differ only in which preview view they hold.
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(10, OnPlatform(20, 20, 0), 10, 10),
                    Children =
				    {
					    iOSImg,
					    takePhoto,
                        nextBtn
				    }
                };
            }
            else
            {
                stack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(10, OnPlatform(20, 20, 0), 10, 10),
                    Children =
				    {
                        img,
					    takePhoto,
                        nextBtn
				    }
                };
            }

            var scroll = new ScrollView
            {
                Padding = new Thickness(10, OnPlatform(30, 20, 0), 10, 10),
                Content = stack
            };

            // The scroll view fills the whole overlay, and the spinner is placed at its
            // proportional centre (0.5, 0.5).
            _overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(0, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(_loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(_loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            _overlay.Children.Add(scroll, new Rectangle(0f, 0f, 1f, 1f), AbsoluteLayoutFlags.All);
            // The spinner is added after the content, so it is drawn above it.
            _overlay.Children.Add(_loadingView);
            Content = _overlay;
        }
    }

}
