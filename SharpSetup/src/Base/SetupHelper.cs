/*
 * Tells whether the operating system is 64-bit and reads this library's file version from its
 * assembly attribute.
 */
using System;
using System.Reflection;

namespace SharpSetup.Base
{
    public static class SetupHelper
    {
        public static bool Is64BitOperatingSystem()
        {
            // Asks about the operating system, not the process, so a 32-bit process on 64-bit
            // Windows still gets true.
            return Environment.Is64BitOperatingSystem;
        }
    }

    static class InternalHelper
    {
        /// <summary>
        /// This assembly's file version.
        /// </summary>
        public static Version getFileVersion()
        {
            var attr = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(typeof(InternalHelper).Assembly, typeof(AssemblyFileVersionAttribute));
            return new Version(attr.Version);
        }
    }
}
