/*
 * Collects a name, phone number and description for the photo held in an FFRecord, optionally adds
 * a GPS position, and hands an email with the photo attached to the mail client. The submit
 * handler validates the description, resolves the location switch, asks for location permission
 * and tries for a position, then builds the body through EmailTemplate with TemplateValues. It
 * returns the app to the dashboard before sending, and florafauna picks one of two subjects.
 * loadingView's running state doubles as a busy flag that both buttons check.
 */
using System;

using Xamarin.Forms;
using Plugin.Messaging;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace DrataTo
{
	public class RecordDetails:BasePage
	{
		
		CustomButton submitButton;
		CustomButton exitButton;
		ExtendedEditor description;
		CustomEntry entryNameSurname;
		CustomEntry entryTelNo;
		FFRecord record;
		ActivityIndicator loadingView;


		/// <summary>
		/// record must already hold a media file, since submit reads its path directly;
		/// AddPhotoPage's NEXT guarantees this.
		/// </summary>
		public RecordDetails ( FFRecord record,bool florafauna)
		{
			Title = App.Title;
			this.record=record;
		

			// Build the page.
			description =new ExtendedEditor(){
				HeightRequest=250
			};
			entryNameSurname =new CustomEntry(){Text=""};
			entryTelNo=new CustomEntry(){Text="",Keyboard=Keyboard.Telephone};

			var  switcher=new  CustomSwitch(){
				HorizontalOptions=LayoutOptions.Center,
				VerticalOptions=LayoutOptions.CenterAndExpand
			};
			// The switch starts on, so by default a location is requested on submit.
			switcher.IsToggled=true;

			submitButton =new CustomButton(){Text=bEnglish?"SUBMIT DESCRIPTION BY EMAIL":"ISSOTTOMETTI DESKRIZZJONI BL-IMEJL"};
			loadingView=new ActivityIndicator {
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				IsRunning=false,
				Color=Color.Black
			
		};

			submitButton.Clicked += async (sender, e) => {
				// Ignoring taps while the indicator runs keeps a second submit from starting
				// during the location lookup.
				if(loadingView.IsRunning)
					return;
				// Both coordinates stay 0 when the switch is off, the lookup fails or any
				// exception is thrown, and the email then shows 0 for each.
				double lat=0;
				double lng=0;

				if(string.IsNullOrEmpty(description.Text))
				{
					if (bEnglish)
						await DisplayAlert ("Alert", "Please provide a description", "OK");
					else
						await DisplayAlert ("Nota", "Jekk jogħġbok ipprovdi deskrizzjoni", "OK");
				    return;

				}
				try{


					// With the switch on and GPS switched off, the submit is abandoned with a hint to
					// switch GPS on.
					if(switcher.IsToggled && !CrossGeolocator.Current.IsGeolocationEnabled){
						if (bEnglish)
							await DisplayAlert ("Info", "GPS location is disabled. Please enable GPS in the mobile settings.", "OK");
						else
							await DisplayAlert ("Informazzjoni", "Lokazzjoni GPS mitfija. Jekk jogħġbok ixgħel il-GPS mis-settings tal-mobajl","OK");
							return;
					}else
					if(!switcher.IsToggled){
						if (bEnglish){
							if(await DisplayAlert ("Info", "Providing us with the GPS location will help us to categorize the specimen. Do you wish to send the GPS location?", "Yes", "No")){
							switcher.IsToggled=true;
							}
						}
						else{
							if(await DisplayAlert ("Informazzjoni", "Jekk tagħtina il-lokazzjoni tal-GPS se tgħinna biex  jigi kkategorizzat l-ispeci. Tixtieq li tibgħat il-lokazzjoni tal-GPS?", "Yes", "No")){
								switcher.IsToggled=true;
							}
						}
					}
					if(switcher.IsToggled){
					
						var status=await  CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
						if(status != PermissionStatus.Granted)
						{
							var  results = await CrossPermissions.Current.RequestPermissionsAsync( new[] { Permission.Location });
							var result=results[Permission.Location];
						}

						// Up to two attempts are made, each asking for 1000-metre accuracy with a
						// 10000 ms timeout; the first success breaks out, and an exception from an
						// attempt is swallowed so the second one runs.
						loadingView.IsRunning=true;
						for(int nCnt=0;nCnt<2;nCnt++){
							try{
								var locator = CrossGeolocator.Current;
								locator.DesiredAccuracy = 1000;
								var position = await locator.GetPositionAsync (10000);
								lat = position.Latitude;
								lng = position.Longitude;
							break;
							}catch{}
						}
						// The indicator is stopped after the attempts either way, which lets both
						// buttons react again.
						loadingView.IsRunning=false;
					}	

				}catch(Exception e2){
					lat = 0;
					lng = 0;
				}
				TemplateValues templateValues=new TemplateValues();
				templateValues.namesurname=entryNameSurname.Text;
				templateValues.telephoneno=entryTelNo.Text;
				templateValues.longitude=lng;
				templateValues.latitiude=lat;
				templateValues.description=description.Text;
				var body =EmailTemplate.GetEmail(templateValues,bEnglish);

				var email=new System.Collections.Generic.List<string>();
				email.Add(record.mediaFile.Path);
				if(Device.RuntimePlatform == "iOS"){
					if (bEnglish)
						await DisplayAlert ("Information", "Please select appropriate mail client to send description", "OK");
					else
						await DisplayAlert ("Informazzjoni", "Jekk jogħġbok agħażel klijent tal-imejl xieraq ħa tibgħat deskrizzjoni", "OK");
				}

				((App)App.Current).ShowMainPage(PageType.Dashboard,"");
				// Both branches send the same body and JPEG attachment to the same recipient;
				// florafauna only changes the subject.
				if(florafauna){
					var emailMessage=new EmailMessageBuilder()
						.To("submissions@agency.example")
						.Subject(bEnglish?"Marine Organisims App Report":"Formola ta' Organiżmi tal-Baħar")
						.Body(body)
						.WithAttachment(record.mediaFile.Path,"image/jpeg")
						.Build();
					CrossMessaging.Current.EmailMessenger.SendEmail (emailMessage);
				}else{
					var emailMessage=new EmailMessageBuilder()
						.To("submissions@agency.example")
						.Subject(bEnglish?"Report to Fisheries Monitor Control Centre":"Rapport lil Fisheries Monitor Control Centre")
						.Body(body)
						.WithAttachment(record.mediaFile.Path,"image/jpeg")
						.Build();
					CrossMessaging.Current.EmailMessenger.SendEmail (emailMessage);
				}
			};


			exitButton =new CustomButton(){Text=bEnglish?"CANCEL":"IKKANCELLA"};  
			exitButton.Clicked  += (sender, e) =>{ 
				// Cancel is ignored during the location lookup; otherwise it pops back to the
				// photo page with the record unchanged.
				if(loadingView.IsRunning)
					return;
				 Navigation.PopAsync(); };

			// This editor replaces the one created above, and is the instance placed in the form
			// and read by the submit handler.
			description =new ExtendedEditor(){Text="", HeightRequest=100};
				
			Grid GPSFields=new Grid();
			GPSFields.RowDefinitions.Add(new RowDefinition(){ Height = new GridLength(1, GridUnitType.Star) });
			GPSFields.ColumnDefinitions.Add(new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) });
			GPSFields.ColumnDefinitions.Add(new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Auto) });
			var labelGPS=new CustomLabel{Text=bEnglish?"Use Current GPS Location":"Uża l-lokaliżazzjoni kurrenti tal-GPS",VerticalTextAlignment=TextAlignment.Center}; 
		
			GPSFields.Children.Add(labelGPS,0,0);
			GPSFields.Children.Add(switcher,1,0);
			StackLayout infoPanel=new StackLayout{
				Padding=new Thickness(10,this.OnPlatform(30,20,0), 10, 10),
				Children={
				   new CustomLabel{Text=bEnglish?"Name & Surname":"Isem u kunjom"},
			 	   entryNameSurname,
				   new CustomLabel{Text=bEnglish?"Telephone No.":"Numru tat-telefown"},
				   entryTelNo,
				   new CustomLabel{Text=bEnglish?"Description":"Deskrizzjoni"},
				   description,
				   GPSFields
				}
			};
			infoPanel.Children.Add(submitButton);
			infoPanel.Children.Add(exitButton);
			Grid labelPanel=new Grid();
			// A 25-unit top row, a star row holding the title and a 10-unit bottom row, with a
			// 10-unit left margin column, frame the header text.
			labelPanel.RowDefinitions.Add(new RowDefinition(){ Height = new GridLength(25) });
			labelPanel.RowDefinitions.Add(new RowDefinition(){ Height = new GridLength(1, GridUnitType.Star) });

			labelPanel.RowDefinitions.Add(new RowDefinition(){ Height = new GridLength(10) });
			labelPanel.ColumnDefinitions.Add(new ColumnDefinition(){ Width = new GridLength(10)});
			labelPanel.ColumnDefinitions.Add(new ColumnDefinition(){ Width = new GridLength(1, GridUnitType.Star) });
			Label labelTitle=new Label(){Text=bEnglish?"SUBMIT FORM":"ISSOTTOMETTI L-FORMOLA",FontSize=App.HeadingSize,TextColor=Color.White};
			labelPanel.Children.Add(labelTitle,1, 1);
			labelPanel.BackgroundColor=App.headerColor;
			StackLayout stackLayout = new StackLayout{
			
				Children={labelPanel,infoPanel},
				
			};
			ScrollView scrollView=new ScrollView{Content=stackLayout};
		
			AbsoluteLayout.SetLayoutFlags(scrollView,AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0,0,AbsoluteLayout.AutoSize,AbsoluteLayout.AutoSize));

			AbsoluteLayout.SetLayoutFlags(loadingView, AbsoluteLayoutFlags.PositionProportional);
			AbsoluteLayout.SetLayoutBounds(loadingView, new Rectangle(0.5,0.5,AbsoluteLayout.AutoSize,AbsoluteLayout.AutoSize));
			AbsoluteLayout absolute=new AbsoluteLayout();
			// The scroll view fills the whole page and the indicator, added second, is centred
			// over it.
			absolute.Children.Add(scrollView, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
			absolute.Children.Add(loadingView);
			Content =absolute;
		}
		
	}
}
