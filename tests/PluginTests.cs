/*
 * Tests the prerequisite plugins both from the shared prepared archive and as freshly configured
 * objects. The configured helper initializes a new prerequisite from an in-memory configuration,
 * in Build mode by default, so status, names and extraction can be checked against the registry,
 * the running system and the dokanctl files without an archive. The constructor and Dispose clear
 * the .NET registry keys, and Dispose also removes dokanctl, so the registry- and file-based
 * status checks start from nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using SharpSetup.Base;
using SharpSetup.Prerequisites.Base;
using SharpSetup.Prerequisites.Standard;
using Xunit;

namespace SharpSetup.Tests
{
    public class PluginTests : IClassFixture<PreparedArchive>, IDisposable
    {
        readonly PreparedArchive archive;

        public PluginTests(PreparedArchive archive)
        {
            this.archive = archive;
            TestFiles.ClearNdp();
        }

        public void Dispose()
        {
            TestFiles.ClearNdp();
            TestFiles.RemoveDokan();
        }

        /// <summary>
        /// Initialize receives the wrapped elements; returning the same object lets a test build
        /// and configure it inline.
        /// </summary>
        static T configured<T>(T prerequisite, string elements = "", PrerequisiteRunMode mode = PrerequisiteRunMode.Build) where T : PrerequisiteBase
        {
            prerequisite.Initialize(TestFiles.Configuration(prerequisite, elements, mode));
            return prerequisite;
        }

        [Fact]
        public void PrepareWritesInstallersConfigurationsAndPlugins()
        {
            // The download cache was emptied, so the installers came from the test's mirror.
            foreach (var file in archive.Mirror.Files)
                Assert.Equal(file.Value, File.ReadAllBytes(Path.Combine(archive.Folder, file.Key)));
            // Every prepared name has a .sspf file, and none of them may contain executeOn.
            foreach (string name in new[] { "windows", "dotnet35", "dotnet40", "dokan" })
            {
                string sspf = File.ReadAllText(Path.Combine(archive.Folder, name + ".sspf"));
                Assert.DoesNotContain("executeOn", sspf);
            }
            // The plugin assemblies for the standard and Dokan prerequisites must sit in the
            // archive as well.
            Assert.True(File.Exists(Path.Combine(archive.Folder, "SharpSetupPrerequisitesStandard.dll")));
            Assert.True(File.Exists(Path.Combine(archive.Folder, "DokanPrerequisite.dll")));
        }

        [Fact]
        public void DownloadInInstallModeTakesTheFileFromTheArchive()
        {
            // Downloads in Install mode must not reach the mirror, so the request count stays the
            // same.
            int requests = archive.Mirror.Requests;
            archive.Load<DotNetPrerequisite>(p => p.VersionToInstall == DotNetVersionFull.DotNet40Full).Download();
            archive.Load<DokanPrerequisite.DokanPrerequisite>(p => true).Download();
            Assert.Equal(requests, archive.Mirror.Requests);
        }

        [Fact]
        public void DotNetStatusFollowsTheRegistry()
        {
            var dotnet35 = configured(new DotNetPrerequisite() { VersionRequired = DotNetVersion.DotNet35, ServicePackRequired = 1, VersionToInstall = DotNetVersionFull.DotNet35Sp1 },
                "<translation key='dotnet35sp1_AlreadyInstalled'>Ready.</translation>");
            // Install=1 alone under v3.5 is not enough when service pack 1 is required.
            TestFiles.SetNdp("v3.5", "Install", 1);
            PrerequisiteStatus missing = dotnet35.Status;
            Assert.Equal(PrerequisiteStatusType.WillBeInstalled, missing.Type);
            // With no translation for this case, the default text names both the required version
            // and the version to install.
            Assert.Equal(".NET Framework 3.5 with Service Pack 1 has not been found on this computer. .NET Framework 3.5 is about to be installed.", missing.Description);
            // SP=1 meets the requirement, and the status then uses the translation given for the
            // AlreadyInstalled key.
            TestFiles.SetNdp("v3.5", "SP", 1);
            Assert.Equal(PrerequisiteStatusType.AlreadyInstalled, dotnet35.Status.Type);
            Assert.Equal("Ready.", dotnet35.Status.Description);

            // 3.0 without a required service pack counts Setup\InstallSuccess instead of Install.
            var dotnet30 = configured(new DotNetPrerequisite() { VersionRequired = DotNetVersion.DotNet30, VersionToInstall = DotNetVersionFull.DotNet35Sp1 });
            Assert.Equal(PrerequisiteStatusType.WillBeInstalled, dotnet30.Status.Type);
            TestFiles.SetNdp(@"v3.0\Setup", "InstallSuccess", 1);
            Assert.Equal(".NET Framework 3.0 is already installed on this computer.", dotnet30.Status.Description);
            // Once a service pack is required, the Install value under v3.0 counts instead of
            // InstallSuccess; it is unset, so SP=2 alone still leaves it to be installed.
            TestFiles.SetNdp("v3.0", "SP", 2);
            dotnet30.ServicePackRequired = 2;
            Assert.Equal(PrerequisiteStatusType.WillBeInstalled, dotnet30.Status.Type);
        }

        [Fact]
        public void WindowsStatusFollowsTheSystemAndTheArchitecture()
        {
            var windows = new WindowsPrerequisite();
            windows.Versions.Add(new VersionSpecification() { Release = WindowsRelease.WindowsXP, ServicePack = 3 });
            configured(windows);
            // The test expects the running system to meet XP SP3, so with no architecture set it
            // is already installed.
            Assert.Equal(PrerequisiteStatusType.AlreadyInstalled, windows.Status.Type);

            // The matching architecture keeps it found; the opposite one makes it impossible to
            // install, and the description puts the architecture line before the version line.
            bool is64 = SetupHelper.Is64BitOperatingSystem();
            windows.Architecture = is64 ? WindowsArchitecture.X64 : WindowsArchitecture.X86;
            Assert.Equal("Required version of Windows has been found.", windows.Status.Description);
            windows.Architecture = is64 ? WindowsArchitecture.X86 : WindowsArchitecture.X64;
            PrerequisiteStatus wrong = windows.Status;
            Assert.Equal(PrerequisiteStatusType.CannotBeInstalled, wrong.Type);
            Assert.Equal("This program requires " + (is64 ? "32" : "64") + "-bit version of Windows." + Environment.NewLine +
                "This program requires at least Windows XP with Service Pack 3.", wrong.Description);
        }

        [Fact]
        public void DokanStatusFollowsDokanctl()
        {
            var dokan = configured(new DokanPrerequisite.DokanPrerequisite());
            TestFiles.RemoveDokan();
            // With dokanctl removed, the status is WillBeInstalled.
            Assert.Equal(PrerequisiteStatusType.WillBeInstalled, dokan.Status.Type);

            // Running the installer silently puts dokanctl in place, and the status then reads it
            // as version 0.6.0.
            Process.Start(TestFiles.Beside("DokanInstall.exe"), "/S").WaitForExit();
            Assert.Equal("Dokan 0.6.0 Library is already installed.", dokan.Status.Description);

            // Another program in its place tells no version 600.
            foreach (string path in TestFiles.DokanctlPaths())
                File.WriteAllBytes(path, File.ReadAllBytes(TestFiles.Beside("Example.exe")));
            // A different executable at the same paths gives CannotBeInstalled rather than
            // WillBeInstalled.
            Assert.Equal(PrerequisiteStatusType.CannotBeInstalled, dokan.Status.Type);
        }

        [Fact]
        public void ExtractKeepsOnlyThePackageOfTheSystemsBitness()
        {
            bool is64 = SetupHelper.Is64BitOperatingSystem();
            // In Extract mode, InitializationStatus tells whether a package is kept for this
            // system.
            Func<DotNetVersionFull, bool> initialized = version => configured(new DotNetPrerequisite() { VersionToInstall = version }, "", PrerequisiteRunMode.Extract).InitializationStatus;
            // On 64-bit only the x64 2.0 SP2 package is kept, on 32-bit only the x86 one; 4.0 Full
            // is kept on both.
            Assert.Equal(is64, initialized(DotNetVersionFull.DotNet20Sp2_x64));
            Assert.Equal(!is64, initialized(DotNetVersionFull.DotNet20Sp2_x86));
            Assert.True(initialized(DotNetVersionFull.DotNet40Full));
        }

        [Fact]
        public void NamesComeFromTheTranslatableStrings()
        {
            var dotnet = configured(new DotNetPrerequisite() { VersionRequired = DotNetVersion.DotNet35, ServicePackRequired = 1, VersionToInstall = DotNetVersionFull.DotNet35Sp1 });
            // Name follows the required version and service pack, while NameToInstall follows the
            // version to install.
            Assert.Equal(".NET Framework 3.5 with Service Pack 1", dotnet.Name);
            Assert.Equal(".NET Framework 3.5", dotnet.NameToInstall);
            // A translation keyed by the product name of the required version replaces the default
            // name.
            var translated = configured(new DotNetPrerequisite() { VersionRequired = DotNetVersion.DotNet40Full, VersionToInstall = DotNetVersionFull.DotNet40Full },
                "<translation key='dotnet40full_ProductNameRequired'>NET 4</translation>");
            Assert.Equal("NET 4", translated.Name);
            // A Windows prerequisite has a fixed NameToInstall even with no versions added.
            Assert.Equal("Windows version", configured(new WindowsPrerequisite()).NameToInstall);
        }
    }
}
