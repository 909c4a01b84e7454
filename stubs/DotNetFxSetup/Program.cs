// Stand-in for the .NET Framework redistributables (dotnet20sp2_x86.exe, dotnet20sp2_x64.exe,
// dotnet35sp1.exe, dotnet40full.exe, dotnet40client.exe): one program that tells from its own file
// name which version it installs, and records it in the registry values that the framework's
// setup leaves. Given /pipe NAME, it reports its progress through the shared block NAME and stops
// with 1602 when an abort flag is set there. SHARPSETUP_STUB_EXITCODE, when set, is the exit code
// (3010: installed, restart required; any other but 0: nothing installed).
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;

namespace DotNetFxSetup
{
    static class Program
    {
        const string Ndp = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\";

        // Offsets in the shared block, as laid out by the 4.0 bootstrapper's host.
        const int DownloadFinished = 0, InstallFinished = 1, DownloadAbort = 2, InstallAbort = 3;
        const int DownloadProgress = 536, InstallProgress = 537;

        static int Main(string[] args)
        {
            string package = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            int pipe = Array.IndexOf(args, "/pipe");
            string code = Environment.GetEnvironmentVariable("SHARPSETUP_STUB_EXITCODE");
            int exitCode = string.IsNullOrEmpty(code) ? 0 : int.Parse(code);

            using (var block = pipe >= 0 ? new FileStream("/dev/shm/" + args[pipe + 1], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite) : null)
            {
                // Download, then install, each in ten steps of the 0 to 255 scale.
                foreach (int field in new[] { DownloadProgress, InstallProgress })
                {
                    for (int step = 1; step <= 10; step++)
                    {
                        if (block != null)
                        {
                            if (read(block, DownloadAbort) != 0 || read(block, InstallAbort) != 0)
                                return 1602;
                            write(block, field, step * 255 / 10);
                        }
                        Thread.Sleep(100);
                    }
                    if (block != null)
                        write(block, field == DownloadProgress ? DownloadFinished : InstallFinished, 1);
                }
                // The host polls the block; a finished setup takes a moment to close.
                Thread.Sleep(300);
            }

            if (exitCode == 0 || exitCode == 3010)
                record(package);
            return exitCode;
        }

        static void record(string package)
        {
            if (package.StartsWith("dotnet20sp2") || package == "dotnet35sp1")
                install(@"v2.0.50727", "SP", 2);
            if (package == "dotnet35sp1")
            {
                install(@"v3.0", "SP", 2);
                Registry.SetValue(Ndp + @"v3.0\Setup", "InstallSuccess", 1);
                install(@"v3.5", "SP", 1);
            }
            if (package.StartsWith("dotnet40"))
                install(@"v4\Client", "Servicing", 0);
            if (package == "dotnet40full")
                install(@"v4\Full", "Servicing", 0);
        }

        static void install(string version, string servicePackName, int servicePack)
        {
            Registry.SetValue(Ndp + version, "Install", 1);
            Registry.SetValue(Ndp + version, servicePackName, servicePack);
        }

        static int read(FileStream block, int offset)
        {
            block.Position = offset;
            return block.ReadByte();
        }

        static void write(FileStream block, int offset, int value)
        {
            block.Position = offset;
            block.WriteByte((byte)value);
            block.Flush();
        }
    }
}
