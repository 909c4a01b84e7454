/*
 * Pairs a retrieved file's local path with the logical name its provider gave it.
 */
namespace SharpSetup.Prerequisites.Base
{
    public class FileDescriptor
    {
        public string LocalPath
        {
            get;
            set;
        }

        public string LogicalName
        {
            get;
            set;
        }
    }
}
