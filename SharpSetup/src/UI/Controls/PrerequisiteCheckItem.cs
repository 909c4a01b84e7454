/*
 * Describes a custom check by id, with a localizable display title.
 */
using System.ComponentModel;

namespace SharpSetup.UI.Controls
{
	public class PrerequisiteCheckItem
	{
		public string Id
		{
			get;
			set;
		}

		[Localizable(true)]
		public string Title
		{
			get;
			set;
		}
	}
}
