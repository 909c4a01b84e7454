/*
 * Shared fixtures for the prerequisite tests. TestServer runs an HttpListener on a free loopback
 * port and answers each request from its Files dictionary on a background thread. PreparedArchive
 * fills one such server with installer bytes read from beside the test assembly. It then has the
 * example Program configure and prepare four prerequisites into a new temporary folder against
 * that server's URL, and lets tests reload them in Install mode. TestFiles holds the path helpers
 * and the registry and file setup and cleanup that tests run around each case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using SharpSetup.Example;
using SharpSetup.Prerequisites.Base;
using SharpSetup.Prerequisites.Standard;
using Xunit;

// The tests share the registry, the current folder and the prerequisite manager.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SharpSetup.Tests
{
    /// <summary>
    /// A web server of the test's own on 127.0.0.1: serves Files by name, else 404.
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Keys are request paths without the leading slash, e.g. "dotnet40full.exe" for a GET of
        /// /dotnet40full.exe; the serving thread reads this dictionary without a lock.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        /// <summary>
        /// Count of requests received, incremented atomically on the serving thread; tests compare
        /// it before and after a call to tell whether the mirror was contacted.
        /// </summary>
        public int Requests;

        public TestServer()
        {
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // so the HttpListener can claim the same number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // Requests are handled one at a time on a background thread, so a blocked GetContext
            // does not keep the test process alive.
            new Thread(serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        void serve()
        {
            try
            {
                while (true)
                {
                    // Blocks until a request arrives; once Dispose closes the listener this
                    // throws, and the catch below ends the loop.
                    HttpListenerContext context = listener.GetContext();
                    Interlocked.Increment(ref Requests);
                    byte[] body;
                    // The absolute path minus leading slashes is the Files key; a missing key
                    // sends an empty body with status 404.
                    if (Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out body))
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    else
                        context.Response.StatusCode = 404;
                    // Closing the response sends it and frees the connection before the next
                    // GetContext.
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // the listener was closed
            }
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContext throw, which stops the serving
            // thread.
            listener.Close();
        }
    }

    /// <summary>
    /// An archive that the example host prepared from the test's mirror of the stand-in installers.
    /// </summary>
    public sealed class PreparedArchive : IDisposable
    {
        /// <summary>
        /// Each fixture instance gets its own new temporary folder, deleted with all its contents
        /// in Dispose.
        /// </summary>
        public readonly string Folder = TestFiles.NewFolder();
        public readonly TestServer Mirror = new TestServer();

        public PreparedArchive()
        {
            // Both .NET names serve the same bytes; the keys are the file names the archive ends
            // up holding, which the plugin tests compare against these bytes.
            Mirror.Files["dotnet35sp1.exe"] = Mirror.Files["dotnet40full.exe"] = File.ReadAllBytes(TestFiles.Beside("DotNetFxSetup.exe"));
            Mirror.Files["DokanInstall_0.6.0.exe"] = File.ReadAllBytes(TestFiles.Beside("DokanInstall.exe"));
            // Emptying the download cache first forces Prepare to fetch from this mirror; it is
            // emptied again at the end so cached copies do not outlive the fixture.
            clearCache();
            var windows = new WindowsPrerequisite();
            windows.Versions.Add(new VersionSpecification() { Release = WindowsRelease.WindowsXP, ServicePack = 3 });
            prepare(windows, "windows");
            prepare(new DotNetPrerequisite() { VersionRequired = DotNetVersion.DotNet35, ServicePackRequired = 1, VersionToInstall = DotNetVersionFull.DotNet35Sp1 }, "dotnet35");
            prepare(new DotNetPrerequisite() { VersionRequired = DotNetVersion.DotNet40Full, VersionToInstall = DotNetVersionFull.DotNet40Full }, "dotnet40");
            prepare(new DokanPrerequisite.DokanPrerequisite(), "dokan");
            clearCache();
        }

        /// <summary>
        /// Program.Configure binds the prerequisite to the given name, the archive folder and the
        /// mirror URL; after Prepare the folder holds, per the plugin tests, the installers, a
        /// name.sspf file and plugin assemblies.
        /// </summary>
        void prepare(PrerequisiteBase prerequisite, string name)
        {
            Program.Configure(prerequisite, name, Folder, Mirror.Url);
            prerequisite.Prepare();
        }

        void clearCache()
        {
            // Deletes by mirror key; File.Delete does nothing when the file is absent, so a
            // missing cache entry is fine.
            foreach (string name in Mirror.Files.Keys)
                File.Delete(TestFiles.Cache(name));
        }

        /// <summary>
        /// Registers the archive's prerequisites for Install mode as the example host does, and
        /// returns the one that matches.
        /// </summary>
        public T Load<T>(Func<T, bool> match) where T : PrerequisiteBase
        {
            // The manager is a shared singleton, so its list is cleared before Program.Load adds
            // this archive's prerequisites again; Single then throws unless exactly one
            // prerequisite of type T matches.
            PrerequisiteManager.Instance.Prerequisites.Clear();
            Program.Load(Folder);
            return PrerequisiteManager.Instance.Prerequisites.OfType<T>().Single(match);
        }

        public void Dispose()
        {
            // Stops the mirror before deleting the archive folder recursively.
            Mirror.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Paths, in-memory configurations and machine-state helpers used by both test classes.
    /// </summary>
    public static class TestFiles
    {
        public const string Namespace = "http://sharpsetup.eu/schemas/prerequisite/2011";
        const string ndp = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        public static string NewFolder()
        {
            // A GUID in N format keeps each folder name unique under the temp path.
            string folder = Path.Combine(Path.GetTempPath(), "sharpsetup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Beside(string name)
        {
            // Resolves against the folder of the test assembly, where the helper executables are
            // expected.
            return Path.Combine(Path.GetDirectoryName(typeof(TestFiles).Assembly.Location), name);
        }

        public static string Cache(string name)
        {
            // Path of a cached download under LocalApplicationData, using the same name as the
            // mirror key.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SharpSetup", "PrerequisiteCache", name);
        }

        /// <summary>
        /// A configuration whose document holds the given elements.
        /// </summary>
        public static PrerequisiteConfiguration Configuration(PrerequisiteBase prerequisite, string elements, PrerequisiteRunMode mode, string archive = null)
        {
            var doc = new XmlDocument();
            // The elements are wrapped in a prerequisite root in the schema namespace, so inner
            // elements such as translation inherit it; malformed elements make LoadXml throw.
            doc.LoadXml("<prerequisite xmlns=\"" + Namespace + "\">" + elements + "</prerequisite>");
            // The archive directory stays null unless one is given.
            return new PrerequisiteConfiguration(prerequisite, "test", doc, mode, new RuntimeContext() { ArchiveDirectory = archive });
        }

        public static void SetNdp(string version, string name, int value)
        {
            // Writes a DWORD under HKLM, e.g. SetNdp("v3.5", "SP", 1) sets SP under the NDP\v3.5
            // key, creating the key if it is missing; this needs write access to HKLM.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ndp + version, name, value);
        }

        public static readonly string Dokanctl = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Dokan\DokanLibrary\dokanctl.exe");

        /// <summary>
        /// The paths of dokanctl.exe: as written, and with '\' as folder separators (see the stand-in).
        /// </summary>
        public static string[] DokanctlPaths()
        {
            // Where the separator is '\' both entries are the same path; elsewhere the second
            // converts it, and callers act on both.
            return new[] { Dokanctl, Dokanctl.Replace('\\', Path.DirectorySeparatorChar) };
        }

        public static void RemoveDokan()
        {
            foreach (string path in DokanctlPaths())
                if (File.Exists(path))
                    File.Delete(path);
        }

        public static void ClearNdp()
        {
            // Removes the whole NDP subtree; passing false means no exception when it is already
            // gone.
            Registry.LocalMachine.DeleteSubKeyTree(ndp, false);
        }
    }
}
