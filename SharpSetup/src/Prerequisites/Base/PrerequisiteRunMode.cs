/*
 * Phases a prerequisite runs in, and the two directions of file providers.
 */
namespace SharpSetup.Prerequisites.Base
{
    public enum PrerequisiteRunMode
    {
        Configure,
        Build,
        Install,
        Extract
    }

    public enum ProviderType
    {
        Retrieve,
        Store
    }
}
