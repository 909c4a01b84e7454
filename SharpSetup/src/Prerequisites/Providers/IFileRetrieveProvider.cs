using SharpSetup.Prerequisites.Base;

namespace SharpSetup.Prerequisites.Providers
{
    /// <summary>
    /// interface for classes providing actual files to prerequisite actions
    /// </summary>
    public interface IFileRetrieveProvider
    {
        /// <returns>returns descriptor of the local file</returns>
        FileDescriptor Get();
    }
}
