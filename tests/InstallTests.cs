/*
 * Install tests run against one shared PreparedArchive: each test reloads a prerequisite in
 * Install mode, runs its installer from the archive and checks status, reported progress, error
 * text and the reboot flag. The constructor clears the .NET registry keys, resets
 * Installer.RebootRequired and subscribes to manager progress. Dispose unsubscribes and undoes the
 * exit-code variable, the registry keys and the dokanctl files, so each test starts from the same
 * state. An environment variable sets the exit code the installer executable returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SharpSetup.Base;
using SharpSetup.Prerequisites.Base;
using SharpSetup.Prerequisites.Standard;
using Xunit;

namespace SharpSetup.Tests
{
    /// <summary>
    /// Installs run the stand-in installers from an archive that the example host prepared.
    /// </summary>
    public class InstallTests : IClassFixture<PreparedArchive>, IDisposable
    {
        const string exitCode = "SHARPSETUP_STUB_EXITCODE";
        readonly PreparedArchive archive;
        /// <summary>
        /// Parts-per-million values from .NET progress events; locked because events may arrive on
        /// another thread while a test polls the list.
        /// </summary>
        readonly List<int> progress = new List<int>();

        public InstallTests(PreparedArchive archive)
        {
            this.archive = archive;
            TestFiles.ClearNdp();
            Installer.RebootRequired = false;
            // The manager is a singleton, so the handler is removed in Dispose or later tests
            // would keep recording into this list.
            PrerequisiteManager.Instance.Progress += record;
        }

        public void Dispose()
        {
            PrerequisiteManager.Instance.Progress -= record;
            Environment.SetEnvironmentVariable(exitCode, null);
            TestFiles.ClearNdp();
            TestFiles.RemoveDokan();
        }

        void record(object sender, PrerequisiteProgressEventArgs e)
        {
            // Only .NET progress is kept, so other prerequisites' events do not affect the Max and
            // Any checks.
            if (sender is DotNetPrerequisite)
                lock (progress)
                    progress.Add(e.PartsPerMillion);
        }

        DotNetPrerequisite dotnet(DotNetVersionFull version)
        {
            // Loading clears the manager's list first, so each call yields a fresh instance from
            // the archive.
            return archive.Load<DotNetPrerequisite>(p => p.VersionToInstall == version);
        }

        [Theory]
        [InlineData(DotNetVersionFull.DotNet40Full, 1000000)]
        [InlineData(DotNetVersionFull.DotNet35Sp1, -1)]
        public void DotNetInstallRecordsTheVersion(DotNetVersionFull version, int topProgress)
        {
            DotNetPrerequisite prerequisite = dotnet(version);
            Assert.Equal(PrerequisiteStatusType.WillBeInstalled, prerequisite.Status.Type);
            prerequisite.Install();
            // For 4.0 the highest value is 1000000, a full million parts; for 3.5 SP1 it is -1, so
            // that install reported nothing above -1.
            Assert.Equal(topProgress, progress.Max());
            Assert.Equal(PrerequisiteStatusType.AlreadyInstalled, prerequisite.Status.Type);
            Assert.False(Installer.RebootRequired);
        }

        [Fact]
        public void FailedInstallThrowsTheTranslatedText()
        {
            // With 112 as the exit code, Install throws with a message built from the product name
            // and that code.
            Environment.SetEnvironmentVariable(exitCode, "112");
            var e = Assert.Throws<Exception>(() => dotnet(DotNetVersionFull.DotNet35Sp1).Install());
            Assert.Equal("Installation of .NET Framework 3.5 with Service Pack 1 failed with error code of 112.", e.Message);
        }

        [Fact]
        public void CancelEndsThe40Install()
        {
            DotNetPrerequisite prerequisite = dotnet(DotNetVersionFull.DotNet40Full);
            Task install = Task.Run(() => prerequisite.Install());
            // Waits up to ten seconds for a positive progress value so the cancel lands while the
            // installer is running.
            Assert.True(SpinWait.SpinUntil(() => { lock (progress) return progress.Any(p => p > 0); }, 10000));
            Installer.CancelInstallation(this);
            // The stand-in stops without installing only when it sees the abort flags.
            Assert.Throws<Exception>(() => install.GetAwaiter().GetResult());
            // A cancelled install leaves the prerequisite still to be installed.
            Assert.Equal(PrerequisiteStatusType.WillBeInstalled, prerequisite.Status.Type);
        }

        [Fact]
        public void DokanInstallPutsDokanctlInPlace()
        {
            TestFiles.RemoveDokan();
            var dokan = archive.Load<DokanPrerequisite.DokanPrerequisite>(p => true);
            // A nonzero exit code makes Install throw, and a failed install must not set the
            // reboot flag.
            Environment.SetEnvironmentVariable(exitCode, "1");
            Assert.Throws<Exception>(() => dokan.Install());
            Assert.False(Installer.RebootRequired);

            // Clearing the variable lets the second run succeed, and that successful install sets
            // RebootRequired.
            Environment.SetEnvironmentVariable(exitCode, null);
            dokan.Install();
            Assert.Equal(PrerequisiteStatusType.AlreadyInstalled, dokan.Status.Type);
            Assert.True(Installer.RebootRequired);
        }
    }
}
