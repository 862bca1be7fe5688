/*
 * Shows the professional authorization forms as a tappable list and opens the matching form page.
 * Each FormTO stores a FormType cast to int as its Id, with a logo key and a name in English or
 * Maltese chosen by bEnglish; a tap casts the Id back and pushes ProfessionalFishingFormPage for
 * it.
 */
using System;

using Xamarin.Forms;
using System.Collections.Generic;

namespace DrataTo
{
	/// <summary>
	/// The professional list lists all the different professional authorization forms available to fill in. 
	/// The user can only select one at a time
	/// </summary>
	public class ProfessionalListPage : BasePage
	{
		/// <summary>
		/// The order of the Add calls is the display order of the eight forms.
		/// </summary>
		public List<FormTO> forms;
		public ListView list;

		public ProfessionalListPage()
		{

			forms = new List<FormTO>();
			forms.Add(new FormTO { Logo = "tunabluefinlogo", Name = bEnglish ? "Tuna(BFT) Authorisation" : "Awtorizzazzjoni tat-Tonn(BFT)", Id = (int)Enums.FormType.TunaFishingLicense });
			forms.Add(new FormTO { Logo = "albacorelogo", Name = bEnglish ? "Albacore Authorisation" : "Awtorizzazzjoni tal-Alongi", Id = (int)Enums.FormType.AlongiFishingLicense });
			forms.Add(new FormTO { Logo = "lamparalogo", Name = bEnglish ? "Lampara Authorisation" : "Awtorizzazzjoni tal-Lampara", Id = (int)Enums.FormType.LamparaFishingLicense });
			forms.Add(new FormTO { Logo = "dolphinfishlogo", Name = bEnglish ? "Dolphin Fish Authorisation" : "Awtorizzazzjoni tal-Lampuki", Id = (int)Enums.FormType.LampukiFishingLicense });
			forms.Add(new FormTO { Logo = "swordfishlogo", Name = bEnglish ? "Swordfish Authorisation" : "Awtorizzazzjoni tal-Pixxispad", Id = (int)Enums.FormType.SwordFishFishingLicense });
			forms.Add(new FormTO { Logo = "tartarunlogo", Name = bEnglish ? "Tartarun Authorisation" : "Awtorizzazzjoni tat-Tartarun", Id = (int)Enums.FormType.TartarunFishingLicense });
			forms.Add(new FormTO { Logo = "trawlinglogo", Name = bEnglish ? "Trawling Authorisation" : "Awtorizzazzjoni tat-Tkarkir", Id = (int)Enums.FormType.TrawlingFinishingLicense });
			forms.Add(new FormTO { Logo = "towinglogo", Name = bEnglish ? "Towing Authorisation" : "Awtorizzazzjoni tat-Towing", Id = (int)Enums.FormType.TowingFinishingLicense });

			Title = AppResources.FormDetails;

			list = new ListView();
			// ProfFormCustomCell builds each row, and every row gets the fixed height of 95.
			list.ItemTemplate = new DataTemplate(typeof(ProfFormCustomCell));
			list.ItemsSource = forms;
			list.SeparatorVisibility = SeparatorVisibility.None;
			list.RowHeight = 95;

			var layout = new StackLayout
			{
				
				Padding = new Thickness(10, this.OnPlatform(20, 20, 0), 10, 10),
				Children = { list }

			};

			Content = layout;

			// Each tap pushes a new form page onto the navigation stack; the dolphin fish row
			// opens the Lampuki form, the only one with district pickers.
			list.ItemTapped += async (sender, e) =>
			{
				FormTO fto = (FormTO)e.Item;
				await Navigation.PushAsync(new ProfessionalFishingFormPage((Enums.FormType)fto.Id));
			};
		}
	}
}
