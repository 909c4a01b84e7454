/*
 * A prerequisite's state as a kind plus display text; the example's install loop acts only on
 * WillBeInstalled.
 */
namespace SharpSetup.Prerequisites.Base
{
    public enum PrerequisiteStatusType
    {
        AlreadyInstalled,
        WillBeInstalled,
        CannotBeInstalled,
        InstallationNotNeeded
    }

    public class PrerequisiteStatus
    {
        public PrerequisiteStatusType Type
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
    }
}
