/*
 * Base page for the app's screens. It fixes the display language once, when the page is
 * constructed, from the resource culture and exposes it through Language. It also offers platform
 * checks and per-platform value selection, and declares bindable title and subtitle properties
 * that derived pages can bind. Derived pages may read the protected language flag in their own
 * constructors, because this constructor runs first.
 */
using Xamarin.Forms;

namespace DrataTo
{
    public class BasePage : ContentPage
    {
		public static readonly BindableProperty FormattedTitleProperty =
			BindableProperty.Create (propertyName: "FormattedTitle",
				returnType: typeof(FormattedString),
				declaringType: typeof(BasePage),
				defaultValue: null);

		public static readonly BindableProperty FormattedSubtitleProperty =
			BindableProperty.Create (propertyName: "FormattedSubtitle",
				returnType: typeof(FormattedString),
				declaringType: typeof(BasePage),
				defaultValue: null);

		public static readonly BindableProperty SubtitleProperty =
			BindableProperty.Create (propertyName: "Subtitle",
				returnType: typeof(string),
				declaringType: typeof(BasePage),
				defaultValue: null);
		/// <summary>
		/// True unless the resource culture name is exactly "mt"; for example, "en-GB" or "fr" both
		/// give English.
		/// </summary>
		protected bool bEnglish = true;

        public BasePage()
        {
			this.bEnglish = AppResources.Culture.Name != "mt";
        }


		public bool IsIOS()
		{
			if (Device.RuntimePlatform == Device.iOS)
				return true;

			return false;
		}



		/// <summary>
		/// Returns a CSS font-family declaration with no trailing semicolon, so a caller that
		/// appends more rules must add one.
		/// </summary>
		public string GetHTMLFont()
		{
			if (IsIOS())
				return "font-family: -apple-system, BlinkMacSystemFont,'San Francisco',sans-serif";
			else
				return "font-family: Roboto";
		}
			

		public string Language
		{
			get 
			{ 
				if (bEnglish) 
					return "en"; 
				else
					return "mt";
			}
		}

		public FormattedString FormattedTitle { 
			get {
				return (FormattedString)GetValue (FormattedTitleProperty); }
			set { SetValue (FormattedTitleProperty, value); }
		}

		public FormattedString FormattedSubtitle { 
			get { return (FormattedString)GetValue (FormattedSubtitleProperty); }
			set { SetValue (FormattedSubtitleProperty, value); }
		}

		public string Subtitle { 
			get { return (string)GetValue (SubtitleProperty); }
			set { SetValue (SubtitleProperty, value); }
		}

		/// <summary>
		/// Android gets the second argument, and any platform that is neither iOS nor Android gets
		/// the third.
		/// </summary>
		public T OnPlatform<T>(T iOS, T android, T win)
		{
			
			if (Device.RuntimePlatform == Device.iOS)
				return iOS;

			if (Device.RuntimePlatform == Device.Android)
				return android;

			return win;
		}

    }
}
