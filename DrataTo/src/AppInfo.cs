/*
 * Plain data holder for one listed app. RelatedAppsPage fills it in code, and AppInfoCell binds
 * its image, title and description by property name.
 */
namespace DrataTo 
{
    public class AppInfo 
    {
        #region

        public string ImageName 
        {
            get ;set;
        }

        public string Title 
        {
            get;set;
        }

        public string Description 
        {
            get;set;
        }

        public string DescriptionMT 
        {
            get;set;
        }

        public string PlaystoreURL 
        {
            get;set;
        }

        public string ApplestoreURL 
        {
            get;set;
        }

        #endregion
    }
}
