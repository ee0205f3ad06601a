using System;
using System.Runtime.InteropServices;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Status information on the file cache.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct NativeFileCacheStatus
    {
        /// <summary>Total Size of file cache in Bytes.</summary>
        public UInt64 FileCacheSize;

        /// <summary>Currently used space of file cache in Bytes.</summary>
        public UInt64 UsedSpace;

        /// <summary>The number of files currently cached.</summary>
        public UInt64 NrCachedFiles;

        /// <summary>The number of files pinned by the user.</summary>
        public UInt64 NrUserPinnedFiles;

        /// <summary>The number of cached files that were pinned by the user.</summary>
        public UInt64 NrUserCachedFiles;

        /// <summary>The size in Bytes of the files currently cached that were pinned by the user.</summary>
        public UInt64 SizeUserCachedFiles;

        /// <summary>The size in Bytes of the files currently not cached that were pinned by the user.</summary>
        public UInt64 SizeUserUnCachedFiles;

        /// <summary>The number of files pinned by any application.</summary>
        public UInt64 NrAppPinnedFiles;

        /// <summary>The number of cached files that were pinned by any application.</summary>
        public UInt64 NrAppCachedFiles;

        /// <summary>The size in Bytes of the files currently cached that were pinned by any application.</summary>
        public UInt64 SizeAppCachedFiles;

        /// <summary>The size in Bytes of the files currently not cached that were pinned by any application.</summary>
        public UInt64 SizeAppUnCachedFiles;

        /// <summary>The number of files that are cached but not pinned by any user or application.</summary>
        public UInt64 NrAutoCachedFiles;

        /// <summary>The size in Bytes of all files that are cached but not pinned by any user or application.</summary>
        public UInt64 SizeAutoCacheFiles;

        /// <summary>The size in Bytes of used space in the file cache that is used internally by the driver(overhead).</summary>
        public UInt64 SizeSystemCacheFiles;
    }
}
