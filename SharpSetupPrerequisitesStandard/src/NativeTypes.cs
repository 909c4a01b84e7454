/*
 * Declares the options used by the .NET prerequisite: versions to check for, installer packages to
 * run, and restart behaviour. It also declares the Win32 flag values passed when creating and
 * mapping shared memory. The Description texts appear in property editors through the type
 * converters, and getRequiredName reads them to build display names.
 */
using System;
using System.ComponentModel;

namespace SharpSetup.Prerequisites.Standard
{
    public enum DotNetVersion
    {
        [Description(".NET Framework 2.0")]
        DotNet20,
        [Description(".NET Framework 3.0")]
        DotNet30,
        [Description(".NET Framework 3.5")]
        DotNet35,
        [Description(".NET Framework 4.0 Full Profile")]
        DotNet40Full,
        [Description(".NET Framework 4.0 Client Profile")]
        DotNet40Client
    }

    /// <summary>
    /// Each member has a matching id, URL and product name added in setupUrls; a member without
    /// them would make getId throw.
    /// </summary>
    public enum DotNetVersionFull
    {
        [Description(".NET Framework 2.0 SP2 (32-bit)")]
        DotNet20Sp2_x86,
        [Description(".NET Framework 2.0 SP2 (64-bit)")]
        DotNet20Sp2_x64,
        [Description(".NET Framework 3.5 SP1")]
        DotNet35Sp1,
        [Description(".NET Framework 4.0 Full Profile")]
        DotNet40Full,
        [Description(".NET Framework 4.0 Client Profile")]
        DotNet40Client
    }

    public enum RebootPolicy
    {
        [Description("Never")]
        Never,
        [Description("If requested")]
        IfRequested
    }

    /// <summary>
    /// Flag values for the desired access argument of MapViewOfFile.
    /// </summary>
    [Flags]
    enum FileMapAccess : uint
    {
        FileMapCopy = 0x0001,
        FileMapWrite = 0x0002,
        FileMapRead = 0x0004,
        FileMapAllAccess = 0x001f,
        FileMapExecute = 0x0020,
    }
    
    /// <summary>
    /// Page protection and section flags for CreateFileMapping; Install uses PageReadWrite.
    /// </summary>
    [Flags]
    enum FileMapProtection : uint
    {
        PageReadonly = 0x02,
        PageReadWrite = 0x04,
        PageWriteCopy = 0x08,
        PageExecuteRead = 0x20,
        PageExecuteReadWrite = 0x40,
        SectionCommit = 0x8000000,
        SectionImage = 0x1000000,
        SectionNoCache = 0x10000000,
        SectionReserve = 0x4000000,
    }
}
