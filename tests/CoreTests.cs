/*
 * Exercises the library through xUnit: the check list run in a real window, how file providers are
 * chosen by run mode, download and local retrieval and storage, translation fallback, the
 * description enum converter and stream seeking. The list tests share the process-wide
 * PrerequisiteManager, so check() empties its collection before and after each run. The download
 * test detaches its progress handler in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using SharpSetup.Example;
using SharpSetup.Packaging;
using SharpSetup.Prerequisites.Base;
using SharpSetup.Prerequisites.Providers;
using SharpSetup.Prerequisites.Standard;
using SharpSetup.UI.Controls;
using Xunit;

namespace SharpSetup.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// One file with four providers, two marked executeOn='build'; the run-mode test shows
        /// which of them each mode takes.
        /// </summary>
        const string files = "<files><file name='setup.exe'>" +
            "<provider name='download' type='retrieve' executeOn='build' />" +
            "<provider name='local' type='store' executeOn='build' />" +
            "<provider name='local' type='retrieve' />" +
            "<provider name='download' type='retrieve' /></file></files>";

        [Fact]
        public void PrerequisiteListChecksItemsAndPrerequisites()
        {
            var windows = new WindowsPrerequisite();
            windows.Versions.Add(new VersionSpecification() { Release = WindowsRelease.WindowsXP });
            var list = new PrerequisiteList() { Dock = DockStyle.Fill };
            list.CheckItems.Add(new PrerequisiteCheckItem() { Id = "space", Title = "Disk space" });
            list.Check += (sender, e) =>
            {
                // Any id but 'space' would get Error, yet the Windows row reads OK: that row's
                // result follows the prerequisite's status.
                e.Status = e.Id == "space" ? PrerequisiteCheckStatus.Warning : PrerequisiteCheckStatus.Error;
                e.Message = "low";
            };
            // Rows come as list items first, then prerequisites; the overall status is Warning for
            // a Warning row and an OK row.
            Assert.Equal(new[] { "Disk space|low|Warning", "Windows version|Required version of Windows has been found.|OK" }, check(list, windows));
            Assert.Equal(PrerequisiteCheckStatus.Warning, list.Status);
        }

        [Fact]
        public void PrerequisiteListShowsAStatusThatThrowsAsAnError()
        {
            // A throwing status getter becomes an Error row whose message is the exception's, and
            // it makes the whole list Error.
            var list = new PrerequisiteList() { Dock = DockStyle.Fill };
            // With no versions listed the status getter throws.
            Assert.Equal(new[] { "Windows version|No version specification|Error" }, check(list, new WindowsPrerequisite()));
            Assert.Equal(PrerequisiteCheckStatus.Error, list.Status);
        }

        /// <summary>
        /// Runs the list's checks in a window, with the prerequisite registered, and returns its rows
        /// as title|message|result.
        /// </summary>
        static List<string> check(PrerequisiteList list, WindowsPrerequisite windows)
        {
            // Configure initializes the prerequisite; with a null archive and an empty mirror, any
            // download location is just '/' plus the file name.
            Program.Configure(windows, "windows", null, "");
            // The manager is shared across tests, so stale entries are removed before this one is
            // added.
            PrerequisiteManager.Instance.Prerequisites.Clear();
            PrerequisiteManager.Instance.Prerequisites.Add(windows);
            var form = new Form();
            form.Controls.Add(list);
            var seen = new List<string>();
            list.Finish += (sender, e) =>
            {
                // The list's first child control is its grid; only the Title, Message and
                // link-column cells are kept, joined with '|'.
                foreach (DataGridViewRow row in ((DataGridView)list.Controls[0]).Rows)
                    seen.Add(string.Join("|", row.Cells.Cast<DataGridViewCell>()
                        .Where(c => c.OwningColumn.DataPropertyName == "Title" || c.OwningColumn.DataPropertyName == "Message" || c.OwningColumn is DataGridViewLinkColumn)
                        .Select(c => c.Value)));
                form.Close();
            };
            form.Shown += (sender, e) => list.Start();
            // The grid is touched from the window's thread only.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                // Returns once the Finish handler closes the form, so seen is complete when it is
                // returned.
                Application.Run(form);
            }
            finally
            {
                // In finally, so a failed run still restores the flag and empties the shared
                // collection.
                Control.CheckForIllegalCrossThreadCalls = false;
                PrerequisiteManager.Instance.Prerequisites.Clear();
            }
            return seen;
        }

        [Fact]
        public void PrerequisiteFileTakesTheProvidersOfItsRunMode()
        {
            var dokan = new DokanPrerequisite.DokanPrerequisite();
            // In Build mode only the executeOn='build' providers appear: download to retrieve,
            // local to store.
            PrerequisiteFile build = TestFiles.Configuration(dokan, files, PrerequisiteRunMode.Build).Files["setup.exe"];
            Assert.IsType<DownloadFileProvider>(build.RetrieveProviders.Single());
            Assert.IsType<LocalFileProvider>(build.StoreProviders.Single());

            PrerequisiteConfiguration install = TestFiles.Configuration(dokan, files, PrerequisiteRunMode.Install);
            // Install mode takes every retrieve provider in document order, the build-time
            // download included, and no store provider.
            Assert.Equal(new[] { typeof(DownloadFileProvider), typeof(LocalFileProvider), typeof(DownloadFileProvider) },
                install.Files["setup.exe"].RetrieveProviders.Select(p => p.GetType()));
            Assert.Empty(install.Files["setup.exe"].StoreProviders);
            // Configure mode takes no providers at all.
            Assert.Empty(TestFiles.Configuration(dokan, files, PrerequisiteRunMode.Configure).Files["setup.exe"].RetrieveProviders);
            Assert.Throws<Exception>(() => TestFiles.Configuration(dokan, files, PrerequisiteRunMode.Extract).Files);

            // Deletes the two build-time provider elements from the document, leaving two of four.
            install.Files["setup.exe"].RemoveBuildTimeProviders();
            Assert.Equal(2, install.Xml.GetElementsByTagName("provider", TestFiles.Namespace).Count);
            // A file built afresh from the edited element finds no store provider left, even in
            // Build mode.
            Assert.Empty(new PrerequisiteFile(install.Xml.GetElementsByTagName("file", TestFiles.Namespace)[0],
                TestFiles.Configuration(dokan, "", PrerequisiteRunMode.Build)).StoreProviders);

            // An unknown provider name fails when Files is built, with the name in the message.
            var unknown = Assert.Throws<ArgumentException>(() => TestFiles.Configuration(dokan,
                "<files><file name='a'><provider name='ftp' type='retrieve' /></file></files>", PrerequisiteRunMode.Install).Files);
            Assert.Contains("ftp", unknown.Message);
        }

        [Fact]
        public void DownloadProviderFetchesIntoTheCacheWithProgress()
        {
            // A fresh name keeps the cache file and the progress filter apart from any earlier
            // run.
            string name = Guid.NewGuid().ToString("N") + ".exe";
            using (var server = new TestServer())
            {
                server.Files[name] = new byte[100000];
                var progress = new List<int>();
                EventHandler<PrerequisiteProgressEventArgs> record = (sender, e) => { if (e.Filename == name) progress.Add(e.PartsPerMillion); };
                PrerequisiteManager.Instance.Progress += record;
                try
                {
                    FileDescriptor got = download(server, name, PrerequisiteRunMode.Build).Get();
                    Assert.Equal(TestFiles.Cache(name), got.LocalPath);
                    Assert.Equal(100000, new FileInfo(got.LocalPath).Length);
                    // Progress starts at 0 and ends at 1000000 parts per million, i.e. 100%;
                    // negative values are skipped when finding the start.
                    Assert.Equal(0, progress.First(p => p >= 0));
                    Assert.Equal(1000000, progress.Last());
                }
                finally
                {
                    PrerequisiteManager.Instance.Progress -= record;
                    File.Delete(TestFiles.Cache(name));
                }

                // A missing file throws in Build mode but yields null in Install mode.
                Assert.Throws<WebException>(() => download(server, "missing.exe", PrerequisiteRunMode.Build).Get());
                Assert.Null(download(server, "missing.exe", PrerequisiteRunMode.Install).Get());
                Directory.Delete("test.tmpdir", true);
            }
        }

        /// <summary>
        /// Wraps one build-time download provider pointing at the server; Install mode keeps
        /// build-time retrieve providers, so index 0 exists in both modes.
        /// </summary>
        static IFileRetrieveProvider download(TestServer server, string name, PrerequisiteRunMode mode)
        {
            return TestFiles.Configuration(new DokanPrerequisite.DokanPrerequisite(), "<files><file name='" + name + "'>" +
                "<provider name='download' type='retrieve' executeOn='build'><location path='" + server.Url + name + "' /></provider></file></files>",
                mode).Files[name].RetrieveProviders[0];
        }

        [Fact]
        public void LocalProviderStoresIntoTheArchiveAndRetrievesFromIt()
        {
            // Two fresh folders: the archive, and one holding the source file 'a'.
            string archive = TestFiles.NewFolder(), source = Path.Combine(TestFiles.NewFolder(), "a");
            File.WriteAllText(source, "setup");
            PrerequisiteConfiguration build = TestFiles.Configuration(null, files, PrerequisiteRunMode.Build, archive);
            // The store suggestion '%internal%\' is the archive folder itself.
            build.Context.SuggestedLocations.Add(new SuggestedFileLocation() { LogicalFilename = "setup.exe", ProviderName = "local", ProviderType = ProviderType.Store, Location = "%internal%\\" });
            build.Files["setup.exe"].Store(null, source);
            // Stored under the file's name, not the source's 'a'.
            Assert.Equal("setup", File.ReadAllText(Path.Combine(archive, "setup.exe")));

            PrerequisiteConfiguration install = TestFiles.Configuration(null, files, PrerequisiteRunMode.Install, archive);
            // The retrieve suggestion names the file itself; with either separator it resolves to
            // the archive's setup.exe.
            install.Context.SuggestedLocations.Add(new SuggestedFileLocation() { LogicalFilename = "setup.exe", ProviderName = "local", ProviderType = ProviderType.Retrieve, Location = "%internal%\\setup.exe" });
            Assert.Equal(Path.Combine(archive, "setup.exe"), install.Files["setup.exe"].Retrieve().First().LocalPath);

            // A location under the provider node replaces the suggested ones.
            PrerequisiteConfiguration own = TestFiles.Configuration(null, files.Replace("<provider name='local' type='retrieve' />",
                "<provider name='local' type='retrieve'><location path='%internal%\\other.exe' /></provider>"), PrerequisiteRunMode.Install, archive);
            // Shares the same suggestion list; other.exe was never stored, so nothing is found
            // although setup.exe is in the archive.
            own.Context.SuggestedLocations = install.Context.SuggestedLocations;
            Assert.Empty(own.Files["setup.exe"].Retrieve());
            Directory.Delete(archive, true);
        }

        [Fact]
        public void TranslationInTheDocumentReplacesTheDefault()
        {
            var windows = new WindowsPrerequisite();
            // The document translates only win_Absent32.
            PrerequisiteConfiguration configuration = TestFiles.Configuration(windows, "<translation key='win_Absent32'>Nur 32 Bit.</translation>", PrerequisiteRunMode.Install);
            Assert.Equal("Nur 32 Bit.", configuration.GetTranslationOrDefault("win_Absent32"));
            // win_Absent64 falls back to the prerequisite's built-in text, while GetTranslation
            // alone gives null for it.
            Assert.Equal("This program requires 64-bit version of Windows.", configuration.GetTranslationOrDefault("win_Absent64"));
            Assert.Null(configuration.GetTranslation("win_Absent64"));
        }

        [Fact]
        public void DescriptionConverterGoesBothWays()
        {
            var versions = new DescriptionAttributeEnumTypeConverter<DotNetVersion>();
            // Values convert to and from their description text; the bare enum name is refused
            // when a description exists.
            Assert.Equal(".NET Framework 3.5", versions.ConvertTo(DotNetVersion.DotNet35, typeof(string)));
            Assert.Equal(DotNetVersion.DotNet35, versions.ConvertFrom(".NET Framework 3.5"));
            Assert.Throws<NotSupportedException>(() => versions.ConvertFrom("DotNet35"));

            // Values without a description go by their names.
            var types = new DescriptionAttributeEnumTypeConverter<PrerequisiteRunMode>();
            Assert.Equal("Build", types.ConvertTo(PrerequisiteRunMode.Build, typeof(string)));
            Assert.Equal(PrerequisiteRunMode.Build, types.ConvertFrom("Build"));
        }

        [Fact]
        public void StreamSeekerFindsThePatternAfterTheSeparator()
        {
            var data = new byte[3000];
            byte[] separator = { 1, 2, 3, 4 }, pattern = { 9, 8, 7 };
            // The pattern at 100 lies before the separator at 998 and is ignored; the one at 2500
            // is reported as an absolute offset, although seeking started from position 7.
            pattern.CopyTo(data, 100);
            separator.CopyTo(data, 998);
            pattern.CopyTo(data, 2500);
            var stream = new MemoryStream(data) { Position = 7 };
            using (var seeker = new StreamSeeker(stream, separator, pattern))
                Assert.Equal(2500, seeker.Offset);
            // Once disposed, the seeker has put the stream back at 7.
            Assert.Equal(7, stream.Position);

            // Without the separator nothing is found.
            using (var seeker = new StreamSeeker(stream, new byte[] { 5, 5 }, pattern))
                Assert.Equal(-1, seeker.Offset);
            // A missing separator gives -1, and the position is again restored.
            Assert.Equal(7, stream.Position);
        }
    }
}
