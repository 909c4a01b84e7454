/*
 * What the manager's list exposes of each prerequisite: its id, display name and current status.
 */
namespace SharpSetup.Prerequisites.Base
{
    public interface IPrerequisite
    {
        string Id
        {
            get;
        }

        string Name
        {
            get;
        }

        PrerequisiteStatus Status
        {
            get;
        }
    }
}
