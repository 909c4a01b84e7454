namespace SharpSetup.Prerequisites.Providers
{
    /// <summary>
    /// interface for classes storing files of prerequisite actions
    /// </summary>
    public interface IFileStoreProvider
    {
        void StoreFile(string subFileId, string path);
    }
}
