//------------------------------------------------------------------------------
// Strongly typed access to Resources.resx.
//------------------------------------------------------------------------------

namespace SharpSetup.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("SharpSetup.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get;
            set;
        }

        internal static string PL_Unknown
        {
            get { return ResourceManager.GetString("PL_Unknown", Culture); }
        }

        internal static string PL_InProgress
        {
            get { return ResourceManager.GetString("PL_InProgress", Culture); }
        }

        internal static string PL_Ok
        {
            get { return ResourceManager.GetString("PL_Ok", Culture); }
        }

        internal static string PL_Warning
        {
            get { return ResourceManager.GetString("PL_Warning", Culture); }
        }

        internal static string PL_Error
        {
            get { return ResourceManager.GetString("PL_Error", Culture); }
        }

        internal static string PL_Result
        {
            get { return ResourceManager.GetString("PL_Result", Culture); }
        }

        internal static string PL_Image
        {
            get { return ResourceManager.GetString("PL_Image", Culture); }
        }

        internal static string PL_Rule
        {
            get { return ResourceManager.GetString("PL_Rule", Culture); }
        }

        internal static string PL_CheckInProgress
        {
            get { return ResourceManager.GetString("PL_CheckInProgress", Culture); }
        }

        internal static string DownloadFileProvider_DownloadingFile
        {
            get { return ResourceManager.GetString("DownloadFileProvider_DownloadingFile", Culture); }
        }

        internal static System.Drawing.Icon Blank
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Blank", Culture); }
        }

        internal static System.Drawing.Icon InProgress
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("InProgress", Culture); }
        }

        internal static System.Drawing.Icon Ok
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Ok", Culture); }
        }

        internal static System.Drawing.Icon Warning
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Warning", Culture); }
        }

        internal static System.Drawing.Icon Error
        {
            get { return (System.Drawing.Icon)ResourceManager.GetObject("Error", Culture); }
        }
    }
}
