/*
 * Describes the shared memory block that Install maps under a unique name and hands to the 4.0
 * installer with /pipe, and imports the two kernel32 calls that create and map it. Install reads
 * the finished flags and progress bytes from this block, and on cancellation writes the abort
 * flags back into it.
 */
using System;
using System.Runtime.InteropServices;

namespace SharpSetup.Prerequisites.Standard
{
    /// <summary>
    /// Explicit offsets fix the byte layout: each 260-character buffer holds UTF-16 and takes 520
    /// bytes, so stepName ends at 536 and eventName ends at 1060. The fixed buffers require the
    /// unsafe modifier.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
    internal unsafe struct IronSpigotMmio
    {
        [FieldOffset(0)]
        public byte downloadFinished;
        [FieldOffset(1)]
        public byte installFinished;
        [FieldOffset(2)]
        public byte downloadAbort;
        [FieldOffset(3)]
        public byte installAbort;
        [FieldOffset(4)]
        public uint hrDownloadFinished;
        [FieldOffset(8)]
        public uint hrInstallFinished;
        [FieldOffset(12)]
        public uint hrInternalError;
        [FieldOffset(16)]
        public fixed char stepName[260];
        /// <summary>
        /// Progress is a byte from 0 to 255, scaled to parts per million by Install.
        /// </summary>
        [FieldOffset(536)]
        public byte downloadProgress;
        [FieldOffset(537)]
        public byte installProgress;
        [FieldOffset(540)]
        public fixed char eventName[260];

        public bool DownloadFinished
        {
            get
            {
                return this.downloadFinished > 0;
            }
        }

        public bool InstallFinished
        {
            get
            {
                return this.installFinished > 0;
            }
        }

        /// <summary>
        /// Any assigned value, true or false, sets the flag byte to 1.
        /// </summary>
        public bool AbortDownload
        {
            set
            {
                this.downloadAbort = 1;
            }
        }

        public bool AbortInstallation
        {
            set
            {
                this.installAbort = 1;
            }
        }

        /// <summary>
        /// Sets both abort bytes; Install must still write the struct back with
        /// Marshal.StructureToPtr for the change to reach the shared view.
        /// </summary>
        public bool Abort
        {
            set
            {
                this.AbortDownload = true;
                this.AbortInstallation = true;
            }
        }
    }

    internal class NativeMethods
    {
        [DllImport("kernel32", CharSet=CharSet.Auto, SetLastError=true)]
        public static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpFileMappingAttributes, FileMapProtection flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, [MarshalAs(UnmanagedType.LPTStr)] string lpName);

        /// <summary>
        /// Install asks only for write access, with offset 0 and a length of one struct.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapAccess dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);
    }
}
