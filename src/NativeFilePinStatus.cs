using System.Runtime.InteropServices;


namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Pinning Status for a single file and/or directory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    internal struct NativeFilePinStatus
    {
        /// <summary>Error code from native call for the query</summary>
        public NativeCalnotorRetCode PathError;

        /// <summary>The path to the file or directory listed on the NTFS file system of the host OS. This is used for the response</summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Path;

        /// <summary>
        /// The pinning state of the files and/or directories.<br/>
        /// So far, we only report states "pinned" or "unpinned", (not support a "pinning" state as response.)<br/>
        /// Pinning state "pinning" does, however, occur to indicate that pinning is in process.
        /// </summary>
        public NativeCachingState CachingState;

        /// <summary>The underlying data location state of the files and/or directories.</summary>
        public NativeLocationState LocationState;
    }
}
