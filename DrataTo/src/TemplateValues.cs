/*
 * Plain field bag that RecordDetails fills and EmailTemplate.GetEmail substitutes into the email
 * body.
 */
namespace DrataTo
{
    public class TemplateValues
    {
        public TemplateValues()
        {
        }

        public string namesurname; 
		public string telephoneno;
		public string description;
        public double latitiude;
        public double longitude;
	}
}
