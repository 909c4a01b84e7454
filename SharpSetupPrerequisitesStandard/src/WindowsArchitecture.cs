using System.ComponentModel;

namespace SharpSetup.Prerequisites.Standard
{
	/// <summary>
	/// Windows architecture specification
	/// </summary>
	public enum WindowsArchitecture
	{
		/// <summary>
		/// 32/64-bit system
		/// </summary>
		[Description("32/64-bit system")] Any,
		/// <summary>
		/// 32-bit system
		/// </summary>
		[Description("32-bit system")] X86,
		/// <summary>
		/// 64-bit system
		/// </summary>
		[Description("64-bit system")] X64,
	}
}
