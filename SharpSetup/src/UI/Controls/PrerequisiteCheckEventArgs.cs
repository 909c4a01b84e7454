/*
 * Passes a check's id to a Check handler, which fills in its status and message.
 */
using System;

namespace SharpSetup.UI.Controls
{
	public class PrerequisiteCheckEventArgs : EventArgs
	{
		public string Id
		{
			get;
			set;
		}

		public PrerequisiteCheckStatus Status
		{
			get;
			set;
		}

		public string Message
		{
			get;
			set;
		}
	}
}
