using System.ComponentModel;

namespace SharpSetup.Prerequisites.Standard
{
	/// <summary>
	/// Windows release specification
	/// </summary>
	public enum WindowsRelease
	{
		/// <summary>
		/// Windows 2000
		/// </summary>
		[Description("Windows 2000 (5.0)")] Windows2000,
		/// <summary>
		/// Windows XP
		/// </summary>
		[Description("Windows XP (5.1)")] WindowsXP,
		/// <summary>
		/// Windows XP x64 / Windows 2003
		/// </summary>
		[Description("Windows XP 64-bit/Windows 2003 (5.2)")] Windows2003,
		/// <summary>
		/// Windows Vista / Windows 2008
		/// </summary>
		[Description("Windows Vista/Windows 2008 (6.0)")] WindowsVista,
		/// <summary>
		/// Windows 7 / Windows 2008 R2
		/// </summary>
		[Description("Windows 7/Windows 2008 R2 (6.1)")] Windows7,
	}
}
