using System;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using SharpSetup.Base;
using SharpSetup.Prerequisites.Base;
using System.Collections.ObjectModel;
using System.Management;
using System.Collections.Generic;

namespace SharpSetup.Prerequisites.Standard
{
    /// <summary>
    /// Windows version
    /// </summary>
    [PrerequisiteId("win", "Windows version")]
    [XmlRoot("prerequisiteObject", Namespace = "http://sharpsetup.eu/schemas/prerequisite/2011")]
    [XmlInclude(typeof(VersionSpecification))]
	[Serializable()]
	public class WindowsPrerequisite : SharpSetup.Prerequisites.Base.PrerequisiteBase
	{
		private Dictionary<WindowsRelease, string> productNames = new Dictionary<WindowsRelease, string>();
		
		public WindowsPrerequisite()
		{
			productNames.Add(WindowsRelease.Windows2000, "Windows 2000");
			productNames.Add(WindowsRelease.WindowsXP, "Windows XP");
			productNames.Add(WindowsRelease.Windows2003, "Windows 2003");
			productNames.Add(WindowsRelease.WindowsVista, "Windows Vista");
			productNames.Add(WindowsRelease.Windows7, "Windows 7");
		}

		/// <summary>
		/// Do nothing
		/// </summary>
		public override void Download()
		{
		}

		/// <summary>
		/// Do nothing
		/// </summary>
		public override void Install()
		{
		}

		/// <summary>
		/// Translated "Windows version"
		/// </summary>
		[Browsable(false)]
		public override string Name {
			get { return configuration.GetTranslationOrDefault("win_ProductName"); }
		}

		public override void Prepare()
		{
			// The configuration and this assembly are written into the archive directory so the
			// check can run from the packaged setup. The assembly replaces a copy that another
			// prerequisite of it already put there.
			configuration.Xml.Save(System.IO.Path.Combine(configuration.Context.ArchiveDirectory, configuration.Name + ".sspf"));
			File.Copy(System.Reflection.Assembly.GetExecutingAssembly().Location, System.IO.Path.Combine(configuration.Context.ArchiveDirectory, System.IO.Path.GetFileName(System.Reflection.Assembly.GetExecutingAssembly().Location)), true);
		}
		
		/// <summary>
		/// List of acceptable windows versions
		/// </summary>
		public Collection<VersionSpecification> Versions {
			get { return this.versions; }
			set { versions = value; }
		}
		
		/// <summary>
		/// Windows architecture
		/// </summary>
		[Description("Architecture of the operating system")]
		[TypeConverter(typeof(DescriptionAttributeEnumTypeConverter_WindowsArchitecture))]
		[DefaultValue(WindowsArchitecture.Any)]
		public WindowsArchitecture Architecture { get; set; }
		
		/// <summary>
		/// Windows installation type
		/// </summary>
		[Description("If selected only server version will pass the check")]
		[TypeConverter(typeof(DescriptionAttributeEnumTypeConverter_WindowsType))]
		[DefaultValue(WindowsType.Any)]
		public WindowsType Type { get; set; }
		
		private Collection<VersionSpecification> versions = new Collection<VersionSpecification>();
		
		/// <summary>
		/// Get translation of message including version string
		/// </summary>
		/// <param name="type">Kind of message. It must correspond with translation string name</param>
		/// <param name="version">VersionSpecification item</param>
		/// <returns>Translated string</returns>
		private string getTranslation(string type, VersionSpecification version)
		{
			string message = configuration.GetTranslationOrDefault("win_" + type);
			if (version == null) {
				return message;
			}
			// The release name comes from the "win_" + release key; with a service pack above
			// zero, the with-service-pack pattern replaces the plain one.
			string versionStr = string.Format(configuration.GetTranslationOrDefault("win_WithoutServicePack"), configuration.GetTranslationOrDefault("win_" + version.Release.ToString()));
			if (version.ServicePack > 0) {
				versionStr = string.Format(configuration.GetTranslationOrDefault("win_WithServicePack"), configuration.GetTranslationOrDefault("win_" + version.Release.ToString()), version.ServicePack);
			}
			return string.Format(message,
			                     versionStr);
		}
		
		/// <summary>
		/// Get current operation system type (client / server)
		/// </summary>
		/// <returns>WindowsType enum value</returns>
		private WindowsType getCurrentType()
		{
			ManagementScope ms = new ManagementScope("\\\\.\\root\\cimv2");
			// ProductType 1 is a workstation, 2 a domain controller and 3 a server; 2 and 3 count
			// as server.
			uint type;
			using (var mo = new ManagementObject(ms, new ManagementPath("Win32_OperatingSystem=@"), new ObjectGetOptions()))
				type = (uint)mo.GetPropertyValue("ProductType");
			
			switch (type) {
				case 1:
					return WindowsType.Workstation;
				case 3:
		        case 2:
		            	return WindowsType.ServerOrDomainController;
		        default:
		            throw new Exception("Unknown ProductType");
			}			
		}
		
		/// <summary>
		/// Get VersionSpecification of the lowest available version
		/// </summary>
		private VersionSpecification getLowestVersion()
		{
			// The start value is Windows 7 SP255, so any listed spec below that replaces it.
			VersionSpecification lowestVersion = new VersionSpecification() { Release = WindowsRelease.Windows7, ServicePack = 255 };
			
			foreach (VersionSpecification spec in Versions) {
				if (spec < lowestVersion) {
					lowestVersion = spec;
				}
			}
			return lowestVersion;
		}
		
		/// <summary>
		/// Get VersionSpecification of the highest available version
		/// </summary>
		private VersionSpecification getHighestVersion()
		{
			// The start value is Windows2000 SP0, so with no larger spec listed, that value is
			// returned.
			VersionSpecification highestVersion = new VersionSpecification() { Release = WindowsRelease.Windows2000, ServicePack = 0 };
			
			foreach (VersionSpecification spec in Versions) {
				if (spec > highestVersion) {
					highestVersion = spec;
				}
			}
			return highestVersion;
		}
		
		/// <summary>
		/// Get VersionSpecification of acceptable available version which is less or equal to current version
		/// </summary>
		/// <returns>VersionSpecification or null</returns>
		private VersionSpecification getRequiredVersion()
		{
			// The status check cannot be reached with an empty list; it throws instead.
			if (Versions.Count == 0) {
				throw new Exception("No version specification");
			}
			// Windows2000 SP0 is the start point; a spec with the same major.minor never replaces
			// it, because the comparison is strict.
			VersionSpecification requiredVersion = new VersionSpecification() { Release = WindowsRelease.Windows2000, ServicePack = 0 };
			
			Version currentMajorMinor = new Version(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor);
			// MajorRevision of the OS version carries the service pack number here, so current is
			// major.minor.servicepack, matching the Version shape of VersionSpecification.
			Version current = new Version(Environment.OSVersion.Version.Major, Environment.OSVersion.Version.Minor, Environment.OSVersion.Version.MajorRevision);
			
			foreach (VersionSpecification spec in Versions) {
				// Only major.minor of each spec is compared, so the pick is the highest listed
				// release not newer than the running system. For example, on 6.0 with XP and
				// Windows 7 listed, XP is chosen.
				Version sv = new Version(spec.Version.Major, spec.Version.Minor);
				if (sv > requiredVersion.Version && sv <= currentMajorMinor) {
					requiredVersion = spec;
				}
			}
			
			// A system older than every listed release is reported against the lowest listed one,
			// not the matched one.
			if (current < getLowestVersion().Version) {
				return getLowestVersion();
			}
			// Any system newer than the highest listed release passes, even with no service pack
			// installed.
			if (current > getHighestVersion().Version) {
				return null;
			}
			
			// The running system's version and service pack are compared with the chosen release's.
			// For example, on 6.0 SP1 with Vista SP2 chosen, 6.0.1 < 6.0.2 and Vista SP2 is
			// returned; on 6.0 SP0 with XP SP3 chosen, 6.0.0 >= 5.1.3 and the check passes.
			if (current >= requiredVersion.Version) {
				return null;
			}
			return requiredVersion;
		}
		
		/// <summary>
		/// Returns status of prerequisite
		/// </summary>
		[Browsable(false)]
		public override SharpSetup.Prerequisites.Base.PrerequisiteStatus Status {
			get {
				string s = "";
				
				// The client/server checks both query WMI; with Type set to Any, getCurrentType is
				// never called.
				if (Type == WindowsType.ServerOrDomainController && getCurrentType() == WindowsType.Workstation) {
					s += getTranslation("AbsentServerOrDomainController", null) + Environment.NewLine;
				}
				if (Type == WindowsType.Workstation && getCurrentType() == WindowsType.ServerOrDomainController) {
					s += getTranslation("AbsentWorkstation", null) + Environment.NewLine;
				}
				if (SetupHelper.Is64BitOperatingSystem() && Architecture == WindowsArchitecture.X86) {
					s += getTranslation("Absent32", null) + Environment.NewLine;
				}
				if (!SetupHelper.Is64BitOperatingSystem() && Architecture == WindowsArchitecture.X64) {
					s += getTranslation("Absent64", null) + Environment.NewLine;
				}
				
				if (!string.IsNullOrEmpty(s)) {
					// When a type or architecture check fails, the message names the lowest listed
					// version, whatever the running release is.
					return new PrerequisiteStatus() { Type = PrerequisiteStatusType.CannotBeInstalled, Description = s + getTranslation("Absent", getLowestVersion()) };
				}
				
				// A null result means AlreadyInstalled, and getTranslation then returns the Present text
				// unformatted.
				VersionSpecification v = getRequiredVersion();
				if (v == null) {
					return new PrerequisiteStatus() { Type = PrerequisiteStatusType.AlreadyInstalled, Description = getTranslation("Present", v) };
				}
					
				return new PrerequisiteStatus() { Type = PrerequisiteStatusType.CannotBeInstalled, Description = getTranslation("Absent", v ) };
			}
		}
		
		[Browsable(false)]
		public override IDictionary<string, string> TranslatableStrings {
			get {
				IDictionary<string, string> d = base.TranslatableStrings;
				
				d["win_Present"] = "Required version of Windows has been found.";
				
				d["win_Absent"] = "This program requires at least {0}.";
				d["win_Absent32"] = "This program requires 32-bit version of Windows.";
				d["win_Absent64"] = "This program requires 64-bit version of Windows.";
				d["win_AbsentServerOrDomainController"] = "This program requires server version of Windows.";
				d["win_AbsentWorkstation"] = "This program requires client version of Windows.";
				d["win_ProductName"] = "Windows version";
				
				d["win_WithServicePack"] = "{0} with Service Pack {1}";
				d["win_WithoutServicePack"] = "{0}";
				
				// Add throws when the key is already present, so the release names must not be set
				// in the base dictionary.
				foreach (KeyValuePair<WindowsRelease, string> e in productNames) {
					d.Add ("win_" + e.Key.ToString(), e.Value);
				}
				
				return d;
			}
		}
		
		private class DescriptionAttributeEnumTypeConverter_WindowsArchitecture : DescriptionAttributeEnumTypeConverter<WindowsArchitecture>
		{
		}
		
		private class DescriptionAttributeEnumTypeConverter_WindowsType : DescriptionAttributeEnumTypeConverter<WindowsType>
		{
		}
	}
}
