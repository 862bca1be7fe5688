/*
 * Builds the email body by choosing the English or Maltese template and replacing each bracketed
 * placeholder with a value from TemplateValues.
 */
using System;

namespace DrataTo
{
    public class EmailTemplate
    {
        public static string GetEmail(TemplateValues values,bool English)
        {
            string template = "";
            if (English)
            {
                template= "Submission Form [DATE]\n\n" +
"Name & Surname : [NAMESURNAME]\n\n" +
            "Telephone No: [TELEPHONENO]\n\n" +
            "Latitude: [LATITUDE]\n\n" +
            "Longitude:[LONGITUDE]\n\n" +
            "Description :\n\n" +
            "[DESCRIPTION]";
            }
            else
            {
                template = "Formola [DATE]\n\n" +
"Isem u kunjom : [NAMESURNAME]\n\n" +
            "Numru tat-telefon: [TELEPHONENO]\n\n" +
            "Altitudni: [LATITUDE]\n\n" +
            "Lonġitudni:[LONGITUDE]\n\n" +
            "Deskrizzjoni :\n\n" +
            "[DESCRIPTION]";
            }
			var today=DateTime.Now;
			// The date is day/month/year without zero padding, so the 5th of March gives 5/3/
			// followed by the year.
			template =template.Replace("[DATE]",today.Day.ToString()+"/"+today.Month.ToString()+"/"+today.Year.ToString());

            // A null or empty name or phone number becomes an empty string, so no placeholder text
            // reaches the email.
            if(!string.IsNullOrEmpty(values.namesurname))
            template=template.Replace("[NAMESURNAME]",values.namesurname);
			else
				template = template.Replace("[NAMESURNAME]","");
            
			if(!string.IsNullOrEmpty(values.telephoneno))
				template = template.Replace("[TELEPHONENO]", values.telephoneno);
			else
				template = template.Replace("[TELEPHONENO]","");
            template = template.Replace("[DESCRIPTION]", values.description);
            // Coordinates use double.ToString with the current culture, so a location that was
            // never obtained prints as 0.
            template = template.Replace("[LATITUDE]", values.latitiude.ToString());
            template = template.Replace("[LONGITUDE]", values.longitude.ToString());

            return template;
        }
    }
}
