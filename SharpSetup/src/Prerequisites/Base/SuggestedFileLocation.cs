/*
 * Describes one candidate place to get a logical file, tagged with provider type and name.
 * DownloadFileProvider uses entries named "download" of type Retrieve.
 */
namespace SharpSetup.Prerequisites.Base
{
    public class SuggestedFileLocation
    {
        public ProviderType ProviderType
        {
            get;
            set;
        }

        public string ProviderName
        {
            get;
            set;
        }

        public string LogicalFilename
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }

        public object Tag
        {
            get;
            set;
        }
    }
}
