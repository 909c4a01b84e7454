/*
 * Pairs a Windows release with a service pack number, orders such pairs by release first and then
 * by service pack, and maps each release to the major.minor version Windows reports, with the
 * service pack as the third component.
 */
using System;
using System.ComponentModel;
using SharpSetup.Prerequisites.Base;

namespace SharpSetup.Prerequisites.Standard
{
    /// <summary>
    /// Windows release and service pack specification
    /// </summary>
	[Serializable()]
	public class VersionSpecification
	{
		/// <summary>
		/// Windows release to check for
		/// </summary>
		[Description("Windows release to check for")]
		[TypeConverter(typeof(DescriptionAttributeEnumTypeConverter_WindowsRelease))]
		public WindowsRelease Release { get; set; }

		/// <summary>
		/// Service pack to check for
		/// </summary>
		/// <remarks>
		/// If ServicePack is zero it is required that no Service Pack is installed
		/// </remarks>
		[Description("Windows Service Pack number to check for")]
		[DefaultValue(0)]
		public int ServicePack { get; set; }

		/// <summary>
		/// Release decides first and the service pack only breaks ties, so XP SP3 is less than
		/// Vista SP0 because WindowsXP precedes WindowsVista in the enum.
		/// </summary>
		public static bool operator <(VersionSpecification vs1, VersionSpecification vs2) {
			return (vs1.Release < vs2.Release || ((vs1.Release == vs2.Release) && (vs1.ServicePack < vs2.ServicePack)));
		}
		
		public static bool operator >(VersionSpecification vs1, VersionSpecification vs2) {
			return (vs1.Release > vs2.Release || ((vs1.Release == vs2.Release) && (vs1.ServicePack > vs2.ServicePack)));
		}
		
		/// <summary>
		/// A zero service pack is still printed, as in "WindowsXP SP0".
		/// </summary>
		public override string ToString() {
			return Release.ToString() + " SP" + ServicePack;
		}
		
		/// <summary>
		/// For example, WindowsXP with service pack 2 gives 5.1.2; any release not listed below
		/// throws.
		/// </summary>
		internal Version Version {
			get {
				if (Release == WindowsRelease.Windows2000) {
					return new Version(5, 0, ServicePack);
				}
				else if (Release == WindowsRelease.WindowsXP) {
					return new Version(5, 1, ServicePack);
				}
				else if (Release == WindowsRelease.Windows2003) {
					return new Version(5, 2, ServicePack);
				}
				else if (Release == WindowsRelease.WindowsVista) {
					return new Version(6, 0, ServicePack);
				}
				else if (Release == WindowsRelease.Windows7) {
					return new Version(6, 1, ServicePack);
				}
				throw new Exception("Unknown enum value");
			}
		}
		
		private class DescriptionAttributeEnumTypeConverter_WindowsRelease : DescriptionAttributeEnumTypeConverter<WindowsRelease>
		{
		}
	}
}
