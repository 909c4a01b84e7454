// Stand-in for the Dokan 0.6.0 installer (DokanInstall_0.6.0.exe) and for the dokanctl.exe that it
// installs. With /S it installs itself as dokanctl.exe where the Dokan prerequisite looks for it,
// unless SHARPSETUP_STUB_EXITCODE asks it to fail with another code than 0; with /v it tells its
// version on standard error, as dokanctl does.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DokanInstall
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (Array.IndexOf(args, "/v") >= 0)
            {
                Console.Error.WriteLine("Dokan version : 600");
                return 0;
            }

            string code = Environment.GetEnvironmentVariable("SHARPSETUP_STUB_EXITCODE");
            if (!string.IsNullOrEmpty(code) && code != "0")
                return int.Parse(code);

            string target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Dokan\DokanLibrary\dokanctl.exe");
            // Mono finds a program with '\' as a folder separator, then runs it by the name as
            // written, which must be executable: both paths get a copy. On Windows they are one.
            string found = target.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(found));
            File.Copy(Assembly.GetEntryAssembly().Location, found, true);
            File.Copy(Assembly.GetEntryAssembly().Location, target, true);
            if (found != target)
                chmod(target, 0x1ed); // rwxr-xr-x
            return 0;
        }

        [DllImport("libc")]
        static extern int chmod(string path, uint mode);
    }
}
