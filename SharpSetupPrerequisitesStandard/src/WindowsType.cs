using System;
using System.ComponentModel;

namespace SharpSetup.Prerequisites.Standard
{
	/// <summary>
	/// Windows Type specification
	/// </summary>
	public enum WindowsType
	{
		/// <summary>
		/// Don't check
		/// </summary>
		[Description("Do not check type")] Any,
		/// <summary>
		/// Client OS
		/// </summary>
		[Description("Client OS")] Workstation,
		/// <summary>
		/// Server or Domain Controller
		/// </summary>
		[Description("Server OS")] ServerOrDomainController
	}
}
