/*
 * Checks whether the Dokan 0.6.0 library is present and, if it is not, obtains its installer and
 * runs it silently as a setup prerequisite. Status looks for the installed dokanctl tool and picks
 * one of three states, and Install acts only when that state is WillBeInstalled. Initialize must
 * run first, since it sets the shared configuration and adds the suggested installer locations.
 * PrepareFiles is shared by Download, Install and Prepare to resolve the installer's local path.
 * Prepare also writes the configuration and this assembly into the archive directory.
 */
using System;
using System.Linq;
using SharpSetup.Prerequisites.Base;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Threading;
using SharpSetup.Base;

namespace DokanPrerequisite
{
	[XmlRoot("prerequisiteObject", Namespace = "http://sharpsetup.eu/schemas/prerequisite/2011")]
	[PrerequisiteId("dokan", "Dokan Library 0.6.0 Prerequisite")]
	public class DokanPrerequisite : PrerequisiteBase
	{

		public override void Download()
		{
			PrepareFiles(true);
		}

		/// <summary>
		/// Takes the first retrieved descriptor with no logical name, stores its path back under an
		/// empty name, then removes the build-time providers. If no such descriptor exists it
		/// throws when filesAreNeededNow is true, and otherwise returns null.
		/// </summary>
		private string PrepareFiles(bool filesAreNeededNow)
		{
			if (!this.configuration.Files.ContainsKey("DokanInstall_0.6.0.exe"))
			{
				throw new FileNotFoundException("Dokan Installer not found in prerequisite configuration","customPrerequisiteFile.exe");
			}
			string path = null;
			foreach (FileDescriptor fd in configuration.Files["DokanInstall_0.6.0.exe"].Retrieve())
			{
				// Only descriptors without a logical name qualify, and the loop stops at the first
				// one.
				if (String.IsNullOrEmpty(fd.LogicalName))
				{
					path = fd.LocalPath;
					break;
				}
			}
			if (path != null)
			{
				configuration.Files["DokanInstall_0.6.0.exe"].Store(String.Empty, path);
			}
			else if (filesAreNeededNow)
			{
				throw new Exception("File is missing");
			}
			// This runs whether or not a path was found.
			configuration.Files["DokanInstall_0.6.0.exe"].RemoveBuildTimeProviders();
			return path;
		}

		public override void Install()
		{
			// For any other status, including CannotBeInstalled, Install does nothing.
			if (Status.Type == PrerequisiteStatusType.WillBeInstalled)
			{
				string path =PrepareFiles(true);

				PrerequisiteManager.Instance.ReportProgress(this, "", "Installing Dokan Library 0.6.0");
				// PrepareFiles(true) throws rather than return null, so path is set here; "/S" is
				// passed to the installer as its only argument.
				using (Process p = Process.Start(path,"/S"))
				{

					// Progress starts at 10 and rises by 10 on each 10 ms poll, so the first three
					// polls report 20, 30 and 40.
					int progress = 10;
					while (!p.HasExited)
					{
						PrerequisiteManager.Instance.ReportProgress(this,"Installing Dokan Library 0.6.0", progress +=10);
						Thread.Sleep(10);
					}
					// A non-zero exit code counts as failure, so a reboot is requested only after
					// exit code 0.
					if (p.ExitCode != 0)
					{
						throw new Exception("Installation cannot complete: Dokan Library 0.6.0 not installed");
					}
				}
				Installer.Reboot(this);
			}
		}


		[Browsable(false)]
		public override string Name
		{
			get { return "Dokan Library 0.6.0"; }
		}

		[Browsable(false)]
		public override PrerequisiteStatus Status
		{

			get
			{
                // Installation is detected only by whether dokanctl.exe exists under the Program
                // Files folder.
                string dokanctl = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Dokan\DokanLibrary\dokanctl.exe");
                bool exists = File.Exists(dokanctl);
                bool compatible = false;

                if(exists)
                {
                    ProcessStartInfo info = new ProcessStartInfo();

                    info.FileName = dokanctl;
                    info.Arguments = "/v";
                    // Redirecting standard error requires UseShellExecute to be false.
                    info.UseShellExecute = false;
                    info.RedirectStandardError = true;
                    info.CreateNoWindow = true;

                    using (Process p = Process.Start(info))
                    {
                        // The version text is read from standard error, and the install counts as
                        // compatible only if that text contains the 600 version marker.
                        compatible = p.StandardError.ReadToEnd().Contains("Dokan version : 600");
                    }
                }

                // A missing tool gives WillBeInstalled, a present but non-matching one gives
                // CannotBeInstalled, and a matching one gives AlreadyInstalled.
                if (!exists)
                {
                    PrerequisiteStatus st = new PrerequisiteStatus();
                    st.Type = PrerequisiteStatusType.WillBeInstalled;
                    st.Description = "Dokan 0.6.0 Library could not be found and will be installed.";
                    return st;
                }
                else
                    if (!compatible)
                    {
                        PrerequisiteStatus st = new PrerequisiteStatus();
                        st.Type = PrerequisiteStatusType.CannotBeInstalled;
                        st.Description = "Incompatible version of Dokan Library is already installed.\nPlease unistall it manualy and restart the setup";
                        return st;
                    }
                else
                {
      				PrerequisiteStatus st = new PrerequisiteStatus();

                    st.Type = PrerequisiteStatusType.AlreadyInstalled;
                    st.Description = "Dokan 0.6.0 Library is already installed.";
                    return st;
                }
			}
		}

		public override void Initialize(PrerequisiteConfiguration pc)
		{
			// The base call sets configuration, and the location additions below depend on it.
			base.Initialize(pc);
			// Three retrieve locations follow (download, a local file, and a local file under
			// %internal%), plus one store location under %internal%.
			base.configuration.Context.SuggestedLocations.Add(new SuggestedFileLocation() { LogicalFilename = "DokanInstall_0.6.0.exe", ProviderType = ProviderType.Retrieve, ProviderName = "download", Location = "http://dokan-dev.net/wp-content/uploads/DokanInstall_0.6.0.exe" });
			base.configuration.Context.SuggestedLocations.Add(new SuggestedFileLocation() { LogicalFilename = "DokanInstall_0.6.0.exe", ProviderType = ProviderType.Retrieve, ProviderName = "local", Location = "DokanInstall_0.6.0.exe" });
			base.configuration.Context.SuggestedLocations.Add(new SuggestedFileLocation() { LogicalFilename = "DokanInstall_0.6.0.exe", ProviderType = ProviderType.Retrieve, ProviderName = "local", Location = Path.Combine("%internal%", "DokanInstall_0.6.0.exe") });
			base.configuration.Context.SuggestedLocations.Add(new SuggestedFileLocation() { LogicalFilename = "DokanInstall_0.6.0.exe", ProviderType = ProviderType.Store, ProviderName = "local", Location = "%internal%\\" });
		}

		[Browsable(false)]
		public override string DefaultFileConfiguration
		{
			get
			{
				// The download retrieve and the local store run at build time, while the two
				// providers without executeOn carry no build-time marker.
				return @"<files xmlns=""http://sharpsetup.eu/schemas/prerequisite/2011""><file name=""DokanInstall_0.6.0.exe""><provider name=""download"" type=""retrieve"" executeOn=""build"" /><provider name=""local"" type=""store"" executeOn=""build"" /><provider name=""local"" type=""retrieve"" /><provider name=""download"" type=""retrieve"" /></file></files>";
			}
		}

		public override void Prepare()
		{
			// Passing false means a missing installer does not stop preparation.
			PrepareFiles(false);
			// The configuration is saved as an .sspf file named after it, and this assembly is
			// copied next to it, overwriting any existing copy.
			configuration.Xml.Save(Path.Combine(configuration.Context.ArchiveDirectory, configuration.Name + ".sspf"));
			File.Copy(System.Reflection.Assembly.GetExecutingAssembly().Location, 
				Path.Combine(configuration.Context.ArchiveDirectory, Path.GetFileName(System.Reflection.Assembly.GetExecutingAssembly().Location)),true);
		}
	}
}
