using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The native methods of kernel32 that resolve a file id to its path.
    /// </summary>
    internal static class NativeKernel32
    {
        /// <summary>FILE_SHARE_READ | FILE_SHARE_WRITE</summary>
        internal const UInt32 FileShareReadWrite = 0x03;

        /// <summary>OPEN_EXISTING</summary>
        internal const UInt32 OpenExisting = 3;

        /// <summary>FILE_FLAG_BACKUP_SEMANTICS, needed to open a directory.</summary>
        internal const UInt32 FileFlagBackupSemantics = 0x02000000;

        /// <summary>INVALID_HANDLE_VALUE, returned when a file cannot be opened.</summary>
        internal static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        /// <summary>Opens a file or directory by its path.</summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr CreateFileW(string lpFileName, UInt32 dwDesiredAccess, UInt32 dwShareMode, IntPtr lpSecurityAttributes, UInt32 dwCreationDisposition, UInt32 dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>Opens the file or directory that the file id names on the volume of the hint handle.</summary>
        [DllImport("kernel32.dll")]
        internal static extern IntPtr OpenFileById(IntPtr hVolumeHint, ref FileIdDescriptor lpFileId, UInt32 dwDesiredAccess, UInt32 dwShareMode, IntPtr lpSecurityAttributes, UInt32 dwFlagsAndAttributes);

        /// <summary>Writes the final path of the open file; returns its length, or 0 on error.</summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern UInt32 GetFinalPathNameByHandleW(IntPtr hFile, StringBuilder lpszFilePath, UInt32 cchFilePath, UInt32 dwFlags);

        /// <summary>Closes an open handle.</summary>
        [DllImport("kernel32.dll")]
        internal static extern bool CloseHandle(IntPtr hObject);
    }
}
