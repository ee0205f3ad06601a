using System.Runtime.InteropServices;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Pinning Status for a single file and directory.<br/>
    /// The necessary information to pin a file or directory.<br/>
    /// The (possibly empty) list of applications that pinned this FileDir entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct NativeFileDir
    {
        /// <summary>Error code if the file is not pinned for any reason.</summary>
        public NativeCalnotorRetCode fileError;

        /// <summary>The application executable name that pinned this File_t.</summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string ApplicationExe;
    }

}
