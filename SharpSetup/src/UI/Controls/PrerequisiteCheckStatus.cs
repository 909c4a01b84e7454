/*
 * States one check row can show, from not yet run to failed.
 */
namespace SharpSetup.UI.Controls
{
	public enum PrerequisiteCheckStatus
	{
		Unknown,
		InProgress,
		Ok,
		Warning,
		Error
	}
}
