/*
 * Checks the registry for a required .NET Framework version and service pack level, and runs a
 * chosen redistributable installer silently when that version is missing. Initialize must run
 * first, after VersionToInstall is set. It fills the id, URL and name tables that getId, the file
 * configuration and the translations depend on, and it registers where the installer file can be
 * found. At build time Prepare and Download call PrepareArch to fetch the file and store it in the
 * archive. At setup time Status decides whether Install does anything; Install then fetches the
 * file again, starts it with quiet switches and polls its progress until it exits or the user
 * cancels.
 */
using System;
using System.Collections.Generic;
using SharpSetup.Prerequisites.Base;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using SharpSetup.Base;
using Microsoft.Win32;

namespace SharpSetup.Prerequisites.Standard
{
    /// <summary>
    /// Defines prerequisite that checks for and installs .NET Framework versions
    /// </summary>
    [PrerequisiteId("dotnet", ".NET Framework")]
    [XmlRoot("prerequisiteObject", Namespace = "http://sharpsetup.eu/schemas/prerequisite/2011")]
    public class DotNetPrerequisite : PrerequisiteBase
    {
        /// <summary>
        /// Set by Installer_Cancel and read by the polling loop in Install, which stops waiting for
        /// progress once it is true.
        /// </summary>
        private bool cancelling;
        /// <summary>
        /// Temporary folder that Prepare creates with a fresh GUID name and deletes in its finally
        /// block.
        /// </summary>
        private string tmpFolder;
        /// <summary>
        /// Last parts-per-million value printed by Instance_Progress, reset to 0 by Prepare.
        /// </summary>
        private int lastProgress;

        #region Check properties
        /// <summary>
        /// Drives Status: it picks the registry key under NDP, and it picks whether the service
        /// pack value is named SP or Servicing.
        /// </summary>
        [Description("Version of .NET Framework to check for.")]
        [Category("Check")]
        [TypeConverter(typeof(DescriptionAttributeEnumTypeConverter_DotNetVersion))]
        public DotNetVersion VersionRequired { get; set; }

        /// <summary>
        /// Compared with the SP or Servicing registry value; when greater than 0 it also changes
        /// the id and the display name built by getRequiredId and getRequiredName.
        /// </summary>
        [DefaultValue(0)]
        [Description("Minimum Service Pack number to check for.")]
        [Category("Check")]
        public int ServicePackRequired { get; set; }
        #endregion

        #region Installation properties
        /// <summary>
        /// Looked up in versionToId by getId, so it chooses the installer file name, the download
        /// URL, the product name and whether Install passes the /pipe progress channel.
        /// </summary>
        [Description("Version of .NET Framework that will be installed.")]
        [Category("Installation")]
        [TypeConverter(typeof(DescriptionAttributeEnumTypeConverter_DotNetVersionFull))]
        public DotNetVersionFull VersionToInstall { get; set; }

        /// <summary>
        /// Consulted only when the installer exits with code 3010, the Windows code for success
        /// that needs a restart.
        /// </summary>
        [Description("Specify whether system should be restarted after installing .NET Framework")]
        [TypeConverter(typeof(DescriptionAttributeEnumTypeConverter_RebootPolicy))]
        [DefaultValue(RebootPolicy.IfRequested)]
        [Category("Installation")]
        public RebootPolicy Reboot { get; set; }

        /// <summary>
        /// Appended to the installer arguments as /lang:&lt;value&gt;; an empty or null value omits
        /// the switch.
        /// </summary>
        [DefaultValue("ENU")]
        [Description("Language version of .NET Framework to install (note that additional download may be necessary)")]
        [Category("Installation")]
        public string Language { get; set; }
        #endregion

        /// <summary>
        /// Maps the installer choice to a string id, for example DotNet35Sp1 to "dotnet35sp1"; that
        /// id keys urls and productNames and prefixes translation keys and the file name.
        /// </summary>
        private Dictionary<DotNetVersionFull, string> versionToId = new Dictionary<DotNetVersionFull, string>();
        /// <summary>
        /// Maps the checked version to the id prefix that getRequiredId extends with a service pack
        /// suffix.
        /// </summary>
        private Dictionary<DotNetVersion, string> checkVersionToId = new Dictionary<DotNetVersion, string>();
        private Dictionary<string, string> urls = new Dictionary<string, string>();

        private Dictionary<string, Guid> productCodes = new Dictionary<string, Guid>();
        private Dictionary<string, string> productNames = new Dictionary<string, string>();

        /// <summary>
        /// DefaultValue attributes only describe defaults for designers and serializers, so the
        /// constructor assigns the same values itself.
        /// </summary>
        public DotNetPrerequisite()
        {
            this.Reboot = RebootPolicy.IfRequested;
            this.Language = "ENU";
        }

        #region Prerequisite base
        /// <summary>
        /// Declares one logical file, named after getFileId, with four providers. At build time the
        /// file is downloaded and then stored locally. At run time a local copy is tried before a
        /// download.
        /// </summary>
        [Browsable(false)]
        public override string DefaultFileConfiguration
        {
            get
            {
                return
                    "<files xmlns=\"http://sharpsetup.eu/schemas/prerequisite/2011\">" + 
                    "<file name=\"" + this.getFileId() + "\">" + 
                    "<provider name=\"download\" type=\"retrieve\" executeOn=\"build\" />" +
                    "<provider name=\"local\" type=\"store\" executeOn=\"build\" />" +
                    "<provider name=\"local\" type=\"retrieve\" />" +
                    "<provider name=\"download\" type=\"retrieve\" />" +
                    "</file>" +
                    "</files>";
            }
        }

        /// <summary>
        /// Fetches the installer file and requires it, so a missing file throws instead of
        /// returning null.
        /// </summary>
        public override void Download()
        {
            this.PrepareArch(true);
        }

        /// <summary>
        /// Must be called before Status, Install, Name or PrepareArch, because they read
        /// configuration and the dictionaries that setupUrls fills.
        /// </summary>
        public override void Initialize(PrerequisiteConfiguration pc)
        {
            this.configuration = pc;
            this.setupUrls();
        }

        /// <summary>
        /// Not repeatable: Dictionary.Add throws on a duplicate key, so a second call on the same
        /// instance fails. The urls lookup for the download location needs VersionToInstall to be
        /// set already.
        /// </summary>
        private void setupUrls()
        {
            this.checkVersionToId.Add(DotNetVersion.DotNet20, "dotnet20");
            this.checkVersionToId.Add(DotNetVersion.DotNet30, "dotnet30");
            this.checkVersionToId.Add(DotNetVersion.DotNet35, "dotnet35");
            this.checkVersionToId.Add(DotNetVersion.DotNet40Client, "dotnet40client");
            this.checkVersionToId.Add(DotNetVersion.DotNet40Full, "dotnet40full");
            
            this.versionToId.Add(DotNetVersionFull.DotNet20Sp2_x86, "dotnet20sp2_x86"); 
            this.versionToId.Add(DotNetVersionFull.DotNet20Sp2_x64, "dotnet20sp2_x64");
            this.versionToId.Add(DotNetVersionFull.DotNet35Sp1, "dotnet35sp1");
            this.versionToId.Add(DotNetVersionFull.DotNet40Full, "dotnet40full");
            this.versionToId.Add(DotNetVersionFull.DotNet40Client, "dotnet40client");

            this.urls.Add("dotnet20sp2_x86", "https://download.microsoft.com/download/c/6/e/c6e88215-0178-4c6c-b5f3-158ff77b1f38/NetFx20SP2_x86.exe");
            this.urls.Add("dotnet20sp2_x64", "https://download.microsoft.com/download/c/6/e/c6e88215-0178-4c6c-b5f3-158ff77b1f38/NetFx20SP2_x64.exe");

            this.urls.Add("dotnet35sp1", "https://download.microsoft.com/download/2/0/e/20e90413-712f-438c-988e-fdaa79a8ac3d/dotnetfx35.exe");
            this.urls.Add("dotnet40full", "https://download.microsoft.com/download/9/5/A/95A9616B-7A37-4AF6-BC36-D6EA96C8DAAE/dotNetFx40_Full_x86_x64.exe");
            this.urls.Add("dotnet40client", "https://download.microsoft.com/download/5/6/2/562A10F9-C9F4-4313-A044-9C94E0A8FAC8/dotNetFx40_Client_x86_x64.exe");

            this.productNames.Add("dotnet20sp2_x86", ".NET Framework 2.0 (32-bit)");
            this.productNames.Add("dotnet20sp2_x64", ".NET Framework 2.0 (64-bit)");
            this.productNames.Add("dotnet35sp1", ".NET Framework 3.5");
            this.productNames.Add("dotnet40full", ".NET Framework 4.0 Full Profile");
            this.productNames.Add("dotnet40client", ".NET Framework 4.0 Client Profile");

            // These are the places the file may come from: the download URL, the file name, and the
            // file name under %internal%. The store entry copies a found file into %internal%.
            this.configuration.Context.SuggestedLocations.Add(new SuggestedFileLocation()
            {
                LogicalFilename = this.getFileId(),
                ProviderType = ProviderType.Retrieve,
                ProviderName = "download",
                Location = this.urls[this.getId()]
            });
            this.configuration.Context.SuggestedLocations.Add(new SuggestedFileLocation()
            {
                LogicalFilename = this.getFileId(),
                ProviderType = ProviderType.Retrieve,
                ProviderName = "local",
                Location = this.getFileId()
            });
            this.configuration.Context.SuggestedLocations.Add(new SuggestedFileLocation()
            {
                LogicalFilename = this.getFileId(),
                ProviderType = ProviderType.Retrieve,
                ProviderName = "local",
                Location = Path.Combine("%internal%", this.getFileId())
            });
            this.configuration.Context.SuggestedLocations.Add(new SuggestedFileLocation()
            {
                LogicalFilename = this.getFileId(),
                ProviderType = ProviderType.Store,
                ProviderName = "local",
                Location = "%internal%\\"
            });
        }

        /// <summary>
        /// In Extract mode the 64-bit .NET 2.0 package is refused on a 32-bit OS and the 32-bit
        /// package on a 64-bit OS; every other case defers to the base class.
        /// </summary>
        public override bool InitializationStatus
        {
            get
            {
                if (this.configuration.RunMode == PrerequisiteRunMode.Extract && this.VersionToInstall == DotNetVersionFull.DotNet20Sp2_x64)
                {
                    if (!SetupHelper.Is64BitOperatingSystem())
                    {
                        return false;
                    }
                }

                if (this.configuration.RunMode == PrerequisiteRunMode.Extract && this.VersionToInstall == DotNetVersionFull.DotNet20Sp2_x86)
                {
                    if (SetupHelper.Is64BitOperatingSystem())
                    {
                        return false;
                    }
                }

                return base.InitializationStatus;
            }
        }

        /// <summary>
        /// Does nothing unless a fresh registry check in Status reports WillBeInstalled, so an
        /// already present framework is never reinstalled.
        /// </summary>
        public override void Install()
        {
            if (this.Status.Type != PrerequisiteStatusType.WillBeInstalled)
            {
                return;
            }

            this.cancelling = false;
            // Cancellation from the installer UI only sets a flag; the polling loop below reacts
            // to it.
            SharpSetup.Base.Installer.Cancel += this.Installer_Cancel;

            Process p = new Process();
            // PrepareArch with true returns a local path or throws, so the process never starts
            // without a file.
            p.StartInfo.FileName = this.PrepareArch(true);

            string lang = "";
            if (!String.IsNullOrEmpty(this.Language))
            {
                lang = " /lang:" + this.Language;
            }

            // Gives the shared memory section a unique name of 32 hex digits, with no hyphens or
            // braces, which is passed to the installer after /pipe.
            string mapId = System.Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
            // A handle of -1 asks for a section backed by the paging file rather than a disk file,
            // sized to exactly one IronSpigotMmio.
            IntPtr hMap = NativeMethods.CreateFileMapping((IntPtr)(-1), IntPtr.Zero, FileMapProtection.PageReadWrite, 0, (uint)Marshal.SizeOf(typeof(IronSpigotMmio)), mapId);
            IntPtr mapPtr = NativeMethods.MapViewOfFile(hMap, FileMapAccess.FileMapWrite, 0, 0, (uint)Marshal.SizeOf(typeof(IronSpigotMmio)));

            string mapString = "";
            // Only the 4.0 installers are given the shared section; for the others progress stays
            // -1 and cancelling kills the process.
            if ((this.VersionToInstall == DotNetVersionFull.DotNet40Client) || (this.VersionToInstall == DotNetVersionFull.DotNet40Full))
            {
                mapString = " /pipe " + mapId;
            }

            // For example, DotNet40Full with language ENU gives "/q /norestart /lang:ENU /pipe
            // <mapId>".
            p.StartInfo.Arguments = "/q /norestart" + lang + mapString;
            p.Start();
            // Polls every 100 ms until the installer exits or cancellation is requested.
            while (!p.HasExited && !this.cancelling)
            {
                int ratio = 10;
                int progress = -1;
                if (!String.IsNullOrEmpty(mapString))
                {
                    IronSpigotMmio mmio = (IronSpigotMmio)Marshal.PtrToStructure(mapPtr, typeof(IronSpigotMmio));
                    // Converts the two 0 to 255 byte counters into parts per million, with
                    // download weighted 10% and install 90%. For download 255 and install 128:
                    // 255*10000/255=10000, times 10 is 100000; 128*10000/255=5019, times 90 is
                    // 451710; the total is 551710.
                    progress = (mmio.downloadProgress * 10 * 1000 / 255) * ratio + (mmio.installProgress * 10 * 1000 / 255) * (100 - ratio);

                    // Exactly 1,000,000 is reported only when both finished flags are set;
                    // otherwise the value is capped at 999,999, so rounding never reports
                    // completion early.
                    if (mmio.DownloadFinished && mmio.InstallFinished)
                    {
                        progress = 1000 * 1000;
                    }
                    else if (progress >= 1000 * 1000)
                    {
                        progress = 1000 * 1000 - 1;
                    }
                }
                
                PrerequisiteManager.Instance.ReportProgress(this, "", progress);
                Thread.Sleep(100);
            }

            if (this.cancelling)
            {
                if (!String.IsNullOrEmpty(mapString))
                {
                    IronSpigotMmio mmio = (IronSpigotMmio)Marshal.PtrToStructure(mapPtr, typeof(IronSpigotMmio));
                    // The Abort setter sets both the download and the install abort bytes, and the
                    // struct is written back so the installer sees them in the shared view.
                    mmio.Abort = true;
                    Marshal.StructureToPtr(mmio, mapPtr, false);
                }
                else
                {
                    p.Kill();
                }
            }

            // Reached both after a normal exit and after cancellation, so the exit code below is
            // always read from a finished process.
            p.WaitForExit();

            // With code 3010 and a policy of Never, the method returns normally without a restart.
            if (p.ExitCode == 3010)
            {
                if (this.Reboot == RebootPolicy.IfRequested)
                {
                    SharpSetup.Base.Installer.Reboot(this);
                }
            }
            else if (p.ExitCode != 0)
            {
                // A version-specific message such as "dotnet40full_InstallationFailed" takes {0}
                // as the exit code; without one, the generic message takes the product Name and
                // the exit code.
                string failedFormat = this.configuration.GetTranslation(this.getId() + "_InstallationFailed");
                throw new Exception(
                    (failedFormat != null ? String.Format(failedFormat, p.ExitCode) : null) ??
                    String.Format(this.configuration.GetTranslationOrDefault("dotnet_InstallationFailed"), this.Name, p.ExitCode));
            }
        }

        private void Installer_Cancel(object sender, EventArgs e)
        {
            this.cancelling = true;
        }

        [Browsable(false)]
        public override string Name
        {
            get
            {
                // The key, for example "dotnet35sp1_ProductNameRequired", is the same one that
                // TranslatableStrings registers with the text from getRequiredName.
                return this.configuration.GetTranslationOrDefault(this.getRequiredId() + "_ProductNameRequired");
            }
        }

        [Browsable(false)]
        public override string NameToInstall
        {
            get
            {
                return this.configuration.GetTranslationOrDefault(this.getId() + "_ProductNameToInstall");
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException if setupUrls has not run yet.
        /// </summary>
        private string getId()
        {
            return this.versionToId[this.VersionToInstall];
        }

        private string getFileId()
        {
            return this.getId() + ".exe"; 
        }

        /// <summary>
        /// Walks the descriptors returned by Retrieve and takes the LocalPath of the first one with
        /// no logical name; a descriptor with a logical name throws. A found file is stored again
        /// through the store providers. With no file, it returns null unless filesAreNeededNow is
        /// set, in which case it throws. Build-time providers are removed on every path that
        /// returns.
        /// </summary>
        private string PrepareArch(bool filesAreNeededNow)
        {
            string fileId = this.getFileId();
            if (!this.configuration.Files.ContainsKey(fileId))
            {
                throw new FileNotFoundException(fileId + " not found in prerequisite configuration", fileId);
            }

            string output = null;
            foreach (FileDescriptor desc in this.configuration.Files[fileId].Retrieve())
            {
                if (string.IsNullOrEmpty(desc.LogicalName))
                {
                    output = desc.LocalPath;
                    break;
                }
                else
                {
                    throw new Exception("Unknown file type");
                }
            }

            if (output != null)
            {
                this.configuration.Files[fileId].Store(null, output);
            }
            else if (filesAreNeededNow)
            {
                throw new Exception(String.Format(this.configuration.GetTranslationOrDefault("dotnet_FileNotFound"), fileId));
            }

            this.configuration.Files[fileId].RemoveBuildTimeProviders();

            return output;
        }

        /// <summary>
        /// The temporary folder is removed in finally even when fetching or saving fails.
        /// </summary>
        public override void Prepare()
        {
            try
            {
                this.tmpFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(this.tmpFolder);

                this.lastProgress = 0;
                // Routes manager progress reports to the console during preparation.
                PrerequisiteManager.Instance.Progress += this.Instance_Progress;

                // Passes false, so a file that cannot be found yet does not stop preparation.
                this.PrepareArch(false);

                // Writes the prerequisite configuration as "<Name>.sspf" into the archive folder.
                this.configuration.Xml.Save(Path.Combine(this.configuration.Context.ArchiveDirectory, this.configuration.Name + ".sspf"));
                // The assembly replaces a copy that another prerequisite of it already put into the
                // archive folder.
                System.IO.File.Copy(Assembly.GetExecutingAssembly().Location, Path.Combine(
                    this.configuration.Context.ArchiveDirectory, Path.GetFileName(Assembly.GetExecutingAssembly().Location)), true);
            }
            finally
            {
                Directory.Delete(this.tmpFolder, true);
            }
        }

        /// <summary>
        /// Prints progress only when it rises by more than 1000 parts per million, or 0.1%. With
        /// lastProgress 5000, a report of 6000 is skipped and 6001 is printed. The -1 values from
        /// Install never pass this test.
        /// </summary>
        private void Instance_Progress(object sender, PrerequisiteProgressEventArgs e)
        {
            if (e.Description != null)
            {
                Console.WriteLine(e.Description);
            }

            if (e.PartsPerMillion - this.lastProgress > 1000)
            {
                Console.WriteLine("Progress:" + e.PartsPerMillion);
                this.lastProgress = e.PartsPerMillion;
            }
        }

        /// <summary>
        /// Computed anew from the registry on every read, so Install sees the current state of the
        /// machine.
        /// </summary>
        [Browsable(false)]
        public override PrerequisiteStatus Status
        {
            get
            {
                PrerequisiteStatus ps = new PrerequisiteStatus();

                string versionRegKey;
                if (this.VersionRequired == DotNetVersion.DotNet20)
                {
                    versionRegKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v2.0.50727";
                }
                else if (this.VersionRequired == DotNetVersion.DotNet30)
                {
                    versionRegKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v3.0";
                }
                else if (this.VersionRequired == DotNetVersion.DotNet35)
                {
                    versionRegKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v3.5";
                }
                else if (this.VersionRequired == DotNetVersion.DotNet40Client)
                {
                    versionRegKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Client";
                }
                else if (this.VersionRequired == DotNetVersion.DotNet40Full)
                {
                    versionRegKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full";
                }
                else
                {
                    // Any value outside the five known versions throws before the registry is
                    // touched.
                    throw new MsiException("Unsupported .NET version.");
                }
                string spName;
                
                // Versions before 4.0 keep their service pack level in a value named SP, and 4.0
                // in one named Servicing.
                if (this.VersionRequired == DotNetVersion.DotNet20 || this.VersionRequired == DotNetVersion.DotNet30 ||
                    this.VersionRequired == DotNetVersion.DotNet35)
                {
                    spName = "SP";
                }
                else
                {
                    spName = "Servicing";
                }

                int instSuccess = 0;
                int servicePack = 0;
                try
                {
                    // For .NET 3.0 with no service pack required, success is read from
                    // InstallSuccess under the Setup subkey instead of Install.
                    if (this.ServicePackRequired == 0 && this.VersionRequired == DotNetVersion.DotNet30)
                    {
                        // Registry.GetValue returns null for a missing key, and casting null to
                        // int throws; the empty catch leaves the value 0, which counts as not
                        // installed.
                        instSuccess = (int)Registry.GetValue(Path.Combine(versionRegKey, "Setup"), "InstallSuccess", 0);
                    }
                    else
                    {
                        instSuccess = (int)Registry.GetValue(versionRegKey, "Install", 0);
                    }
                }
                catch { }

                try
                {
                    servicePack = (int)Registry.GetValue(versionRegKey, spName, 0);
                }
                catch { }
                // For example, requiring 3.5 with SP 1 succeeds only when Install is 1 and SP is
                // at least 1.
                bool found = ((instSuccess == 1) && (servicePack >= this.ServicePackRequired));

                if (found)
                {
                    ps.Type = PrerequisiteStatusType.AlreadyInstalled;
                    // A version-specific translation is preferred; the generic fallback fills {0}
                    // with Name.
                    ps.Description = this.configuration.GetTranslation(this.getId() + "_AlreadyInstalled") ??
                            String.Format(this.configuration.GetTranslationOrDefault("dotnet_AlreadyInstalled"), this.Name);
                }
                else
                {
                    ps.Type = PrerequisiteStatusType.WillBeInstalled;
                    ps.Description = this.configuration.GetTranslation(this.getId() + "_WillBeInstalled") ??
                            String.Format(this.configuration.GetTranslationOrDefault("dotnet_WillBeInstalled"), this.Name, this.NameToInstall);
                }

                return ps;
            }
        }

        /// <summary>
        /// Reads the Description attribute of the required enum member by reflection, for example
        /// ".NET Framework 4.0 Full Profile", and appends " with Service Pack N" when a level above
        /// 0 is required.
        /// </summary>
        private string getRequiredName()
        {
            var memInfo = this.VersionRequired.GetType().GetMember(this.VersionRequired.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
            string descr = (attributes[0] as DescriptionAttribute).Description;

            if (this.ServicePackRequired > 0)
            {
                return String.Format("{0} with Service Pack {1}", descr, this.ServicePackRequired);
            }

            return descr;
        }

        /// <summary>
        /// For example, DotNet35 with service pack 1 gives "dotnet35sp1", and with 0 gives
        /// "dotnet35".
        /// </summary>
        private string getRequiredId()
        {
            if (this.ServicePackRequired > 0)
            {
                return this.checkVersionToId[this.VersionRequired] + "sp" + this.ServicePackRequired;
            }

            return this.checkVersionToId[this.VersionRequired];
        }

        /// <summary>
        /// Adds default English texts to the base dictionary: {0} is a product name and {1} is the
        /// second name or the exit code. It also registers the two product-name keys that Name and
        /// NameToInstall look up.
        /// </summary>
        [Browsable(false)]
        public override IDictionary<string, string> TranslatableStrings
        {
            get
            {
                IDictionary<string, string> dict = base.TranslatableStrings;
                dict["dotnet_AlreadyInstalled"] = "{0} is already installed on this computer.";
                dict["dotnet_WillBeInstalled"] = "{0} has not been found on this computer. {1} is about to be installed.";
                dict["dotnet_CannotBeInstalled"] = "{0} cannot be installed on this system.";
                dict["dotnet_InstallationNotNeeded"] = "Installation of {0} is not neeeded on this system.";
                dict["dotnet_InstallationFailed"] = "Installation of {0} failed with error code of {1}.";
                dict[this.getRequiredId() + "_ProductNameRequired"] = this.getRequiredName();
                dict[this.getId() + "_ProductNameToInstall"] = this.productNames[this.getId()];
                dict["dotnet_FileNotFound"] = "Could not locate file: {0}.";
                return dict;
            }
        }
        #endregion

        /// <summary>
        /// Binds the generic description-based enum converter to DotNetVersion, for use by the
        /// TypeConverter attribute on VersionRequired.
        /// </summary>
        private class DescriptionAttributeEnumTypeConverter_DotNetVersion : DescriptionAttributeEnumTypeConverter<DotNetVersion>
        {
        }

        /// <summary>
        /// Binds the same converter to DotNetVersionFull for VersionToInstall.
        /// </summary>
        private class DescriptionAttributeEnumTypeConverter_DotNetVersionFull : DescriptionAttributeEnumTypeConverter<DotNetVersionFull>
        {
        }

        /// <summary>
        /// Binds the same converter to RebootPolicy for Reboot.
        /// </summary>
        private class DescriptionAttributeEnumTypeConverter_RebootPolicy : DescriptionAttributeEnumTypeConverter<RebootPolicy>
        {
        }
    }
}
