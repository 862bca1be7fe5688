/*
 * Lets the user take a photo, previews it, and passes it on to the details form. The constructor
 * builds the page and wires button handlers that fill one shared FFRecord. The take-photo handler
 * initializes the media plugin, checks or requests camera and storage permissions, captures a
 * medium-size photo at compression quality 90 and stores it in the record. iOS previews through a
 * plain Image and other platforms through a CachedImage, and only the one for the running platform
 * is placed in the layout. NEXT will not continue until the record holds a media file, then pushes
 * RecordDetails with the same record.
 */
using System;

using Xamarin.Forms;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Geolocator;
using Plugin.Messaging;
using FFImageLoading.Forms;


namespace DrataTo
{
	/// <summary>
	/// Carries the chosen photo from this page to RecordDetails; mediaFile starts null, and the
	/// NEXT handler reads null as "no photo yet".
	/// </summary>
	public class  FFRecord
	{
		public    Plugin.Media.Abstractions.MediaFile mediaFile;
		public 	String description;
		public float latitude;
		public float longitude;
		public FFRecord(){
			mediaFile=null;
		}
	}

	public class AddPhotoPage:BasePage
	{

		CachedImage img;
		Image iOSImg;

		CustomButton takePhoto;
		CustomButton pickPhoto;
		CustomButton nextBtn;
		FFRecord record;
		/// <summary>
		/// florafauna is only forwarded to RecordDetails, where it chooses the email subject.
		/// </summary>
		public AddPhotoPage (bool florafauna=true)
		{
			record = new FFRecord ();

			Title =bEnglish?"ADD PHOTO":"EHMEŻ RITRATT";
			img = new CachedImage {
				WidthRequest=300,
				HeightRequest=300,
				DownsampleToViewSize=true,
				BitmapOptimizations=true,
				Aspect=Aspect.AspectFit
			}; 
			// The placeholder stays visible until a photo is stored; both preview images start
			// with it because the platform decides later which one is shown.
			img.Source = ImageSource.FromFile ("placeholder");
			iOSImg = new Image {
				WidthRequest=300,
				HeightRequest=300,
				Aspect=Aspect.AspectFit
			}; 
			iOSImg.Source = ImageSource.FromFile ("placeholder");
			takePhoto =new CustomButton() {Text=bEnglish?"TAKE PHOTO":"ĦU RITRATT"};
			takePhoto.Clicked+= async(object sender, EventArgs e) => {
				try {

					await CrossMedia.Current.Initialize();

					if (CrossMedia.Current.IsTakePhotoSupported)
					{
						var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
						var StorageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
						// If either permission is missing, both are requested together, and both
						// statuses are re-read from the returned dictionary so the check below
						// sees the user's answer.
						if (cameraStatus != PermissionStatus.Granted || StorageStatus != PermissionStatus.Granted)
						{
							var  results = await CrossPermissions.Current.RequestPermissionsAsync( new[] { Permission.Camera, Permission.Storage });

							cameraStatus =results[Permission.Camera];
							StorageStatus=results[Permission.Storage];
						}

						if (cameraStatus == PermissionStatus.Granted && StorageStatus == PermissionStatus.Granted)
						{
						var	file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
							{
								PhotoSize = PhotoSize.Medium,

								CompressionQuality=90,
									
							});
							// A null file, as when the camera is cancelled, leaves the previous
							// record and preview unchanged.
							if (file != null) {		
								record.mediaFile = file;
								// The file's path feeds whichever preview the layout uses, while
								// the record keeps the file itself for NEXT and the email
								// attachment.
								if(Device.RuntimePlatform == "iOS"){
									iOSImg.Source=record.mediaFile.Path;
								}else
								img.Source = record.mediaFile.Path;

							}


						}else
							await DisplayAlert ("Alert", "Take photo permission denied", "OK");

					}else
						if (bEnglish)
							await DisplayAlert ("Alert", "Failed to take photo", "OK");
						else
							await DisplayAlert ("Żball", "Naqset milli tieħu ritratt", "OK");
				

				} catch(Exception ex ) {
					// Any exception from initialization, permission calls or capture ends up here
					// and shows the same failure text as the unsupported-camera case, in the
					// current language.
					if (bEnglish)
						await DisplayAlert ("Alert", "Failed to take photo", "OK");
					else
						await DisplayAlert ("Nota", "Naqset milli tieħu ritratt", "OK");
				}
			};

		
			pickPhoto =new CustomButton() {Text=bEnglish?"PICK PHOTO":"AGĦAŻEL RITRATT"};
			pickPhoto.Clicked+= async(object sender, EventArgs e) => {
				try {  
					await CrossMedia.Current.Initialize();

					if (CrossMedia.Current.IsPickPhotoSupported)
					{

						var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
							{
								PhotoSize = PhotoSize.Medium,

								CompressionQuality=90,

							});
						if (file != null) {		
							Dimensions resoulution=DependencyService.Get<IImageTransform> (DependencyFetchTarget.GlobalInstance).GetJpegDimenstion(file);

							if(resoulution.Width <512 || resoulution.Height<512){
								if (bEnglish)
									await DisplayAlert ("Alert", "Image Dimension too small", "OK");
								else
									await DisplayAlert ("Nota", "Dimensjoni tar-ritratt żgħir wisq ", "OK");
							}else{
								// Only a photo that passes the size check is stored for NEXT.
								record.mediaFile = file;
							if(Xamarin.Forms.Device.RuntimePlatform == "iOS"){

                                    var imageService =DependencyService.Get<IImageTransform>(DependencyFetchTarget.GlobalInstance);

                                    iOSImg.Source = ImageSource.FromStream(()=>
                                    {

										return new System.IO.MemoryStream(imageService.ResizeJpeg(file,400,400));
                                        });
                                    
							}else
								img.Source = record.mediaFile.Path;
							}

						}


					}else
						await DisplayAlert ("Alert", "Photo android permission denied", "OK");
				
				} catch {
					if (bEnglish)
						await DisplayAlert ("Alert", "Failed to take photo", "OK");
					else
						await DisplayAlert ("Nota", "Naqset milli tieħu ritratt", "OK");
				}

			};
		
			nextBtn =new CustomButton(){Text=bEnglish?"NEXT":"LI JMISS"};
					nextBtn.Clicked+= async(object sender, EventArgs e) => {
				// Without a stored file the user is told to take a photo and the page stays put;
				// this is the only check before pushing the details page.
				if(record.mediaFile==null){
					if (bEnglish)
						await DisplayAlert ("Alert", "Please take a photo of the flora or fauna", "OK");
					else
						await DisplayAlert ("Nota", "Jekk jogħġbok ħu ritratt", "OK");
					return;
				}else
					await Navigation.PushAsync (  new RecordDetails(record,florafauna));

			};

			StackLayout stackLayout=null;
			// Each platform gets only its own preview control, matching the one the take-photo
			// handler updates.
			if(Device.RuntimePlatform == "iOS"){
				stackLayout = new StackLayout { 
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness (10, this.OnPlatform(20,20,0), 10, 10),
					Children = {
						iOSImg,
						takePhoto,
						nextBtn
					} 
				};
			}else
				stackLayout = new StackLayout { 
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Padding = new Thickness (10, this.OnPlatform(20,20,0), 10, 10),
					Children = {
						img,
						takePhoto,
						nextBtn
					} 
				};
			ScrollView scrollView = new ScrollView { 
				Padding= new Thickness (10, this.OnPlatform(30,20,0), 10, 10),

				Content  =  stackLayout};
			Content =scrollView;
		}
	}
}
