/*
 * Builds a contact page that shows one telephone number and two email addresses as underlined HTML
 * labels, under a coloured heading band. Each link label gets its own single-tap recognizer that
 * calls the messaging plugin's phone dialer or email composer. The HTML font markup differs by
 * platform: it uses IsIOS and GetHTMLFont from the base page.
 */
using Plugin.Messaging;
using Xamarin.Forms;

namespace DrataTo
{
    public class ContactPage : BasePage
    {
        public ContactPage()
        {
            Title = App.Title;

            // Only the first email tap handler uses this value. The displayed address is a
            // separate literal, so both must be changed together.
            string email = "unit@agency.example";

            // Child 0 is the bold caption and child 1 is the HTML link. The tap recognizer below
            // attaches by index 1, so this order matters.
            StackLayout lbltelephone = new StackLayout
            {
                Children =
                    {
                        new CustomLabel {Text = AppResources.Telephones, FontAttributes = FontAttributes.Bold},
                        new Controls.HtmlFormattedLabel {TextColor = Color.Blue, Text = "<html><body style=\"" + GetHTMLFont() + "\">"  + (IsIOS() ? "<font color=\"blue\" size='4'>": "<font size='5'>") + "<u>555</u></font></body></html>" }
                    }
            };

            TapGestureRecognizer crtel = new TapGestureRecognizer();
            crtel.NumberOfTapsRequired = 1;
            crtel.Tapped += (s, e) =>
            {
                // The dialled number is a separate literal from the displayed one.
                CrossMessaging.Current.PhoneDialer.MakePhoneCall("555");
            };
            lbltelephone.Children[1].GestureRecognizers.Add(crtel);


            StackLayout lblemail = new StackLayout
            {
                Children =
                    {
                        new CustomLabel {Text = AppResources.Email, FontAttributes = FontAttributes.Bold},
                        new Controls.HtmlFormattedLabel {TextColor = Color.Blue, Text ="<html><body style=\"" + GetHTMLFont() + "\">" + (IsIOS() ? "<font color=\"blue\" size='4'>": "<font size='5'>" ) + "<u>unit@agency.example</u></font></body></html>"  }
                    }
            };

            

            TapGestureRecognizer cr = new TapGestureRecognizer();
            cr.NumberOfTapsRequired = 1;
            cr.Tapped += (s, e) =>
            {
                // If the device reports that it cannot send email, the tap does nothing and no
                // message is shown.
                if (CrossMessaging.Current.EmailMessenger.CanSendEmail)
                {
                    CrossMessaging.Current.EmailMessenger.SendEmail(email, "", "");
                }
            };
            lblemail.Children[1].GestureRecognizers.Add(cr);

            // The second address is appended after the first link. Its recognizer therefore finds
            // it as the last child rather than at a fixed index.
            lblemail.Children.Add(new Controls.HtmlFormattedLabel {  TextColor = Color.Blue, Text ="<html><body style=\"" + GetHTMLFont() + "\">" + (IsIOS() ? "<font color=\"blue\" size='4'>" : "<font size='5'>") + "<u>service@agency.example</u></font></body></html>" });

            TapGestureRecognizer cr2 = new TapGestureRecognizer();
            cr2.NumberOfTapsRequired = 1;
            cr2.Tapped += (s, e) =>
            {
                if (CrossMessaging.Current.EmailMessenger.CanSendEmail)
                {
                    CrossMessaging.Current.EmailMessenger.SendEmail("service@agency.example", "", "");
                }
            };
            lblemail.Children[lblemail.Children.Count - 1].GestureRecognizers.Add(cr2);


            // The 10-unit first column and the 35-unit first row act as margins, which places the
            // heading in cell (1,1). A 10-unit spacer row follows below it.
            Grid grid=new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength (35) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength (10) },
                },
                ColumnDefinitions =
                 {
                    new ColumnDefinition { Width = new GridLength (10) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
                },
                Children = {
                    { new CustomLabel { Text = AppResources.ContactDetails, FontSize = App.HeadingSize, TextColor = Color.White }, 1, 1 },
                },
                BackgroundColor = App.headerColor
            };

           StackLayout contentLayout = new StackLayout
           {
                Padding = new Thickness(15, IsIOS() ? 30 : 20, 15, 0),
               Spacing =20,
               Children = { lbltelephone, lblemail },
            };


            // The ScrollView lets content taller than the screen scroll.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children = { grid, contentLayout }
                }
            };
        }
    }
}
