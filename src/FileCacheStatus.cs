using System;
using System.Runtime.InteropServices;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Status information on the file cache.
    /// </summary>
    public class FileCacheStatus
    {
        // one MiB
        const UInt64 Megabyte = 1024 * 1024;

        /// <summary>
        /// Total Size of file cache in Megabytes (MiB).
        /// </summary>
        public UInt64 FileCacheSizeMB { get; set; }

        /// <summary>
        /// Currently used space of file cache in Megabytes (MiB).
        /// </summary>
        public UInt64 UsedSpaceMB { get; set; }

        /// <summary>
        /// The number of files currently cached.
        /// </summary>
        /// 
        public UInt64 NrCachedFiles { get; set; }

        /// <summary>
        /// The number of files pinned by the user.
        /// </summary>
        public UInt64 NrUserPinnedFiles { get; set; }

        /// <summary>
        /// The number of cached files that were pinned by the user.
        /// </summary>
        public UInt64 NrUserCachedFiles { get; set; }

        /// <summary>
        /// The size in Megabytes (MiB) of the files currently cached that were pinned by the user.
        /// </summary>
        public UInt64 SizeUserCachedFilesMB { get; set; }

        /// <summary>
        /// The size in Megabytes (MiB) of the files currently not cached that were pinned by the user.
        /// </summary>
        public UInt64 SizeUserUnCachedFilesMB { get; set; }

        /// <summary>
        /// The number of files pinned by any application.
        /// </summary>
        public UInt64 NrAppPinnedFiles { get; set; }

        /// <summary>
        /// The number of cached files that were pinned by any application.
        /// </summary>
        public UInt64 NrAppCachedFiles { get; set; }

        /// <summary>
        /// The size in Megabytes (MiB) of the files currently cached that were pinned by any application.
        /// </summary>
        public UInt64 SizeAppCachedFilesMB { get; set; }

        /// <summary>
        /// The size in Megabytes (MiB) of the files currently not cached that were pinned by any application.
        /// </summary>
        public UInt64 SizeAppUnCachedFilesMB { get; set; }

        /// <summary>
        /// The number of files that are cached but not pinned by any user or application.
        /// </summary>
        public UInt64 NrAutoCachedFiles { get; set; }

        /// <summary>
        /// The size in Megabytes (MiB) of all files that are cached but not pinned by any user or application.
        /// </summary>
        public UInt64 SizeAutoCacheFilesMB { get; set; }

        /// <summary>
        /// The size in Megabytes (MiB)of used space in the file cache that is used internally by the driver(overhead).
        /// </summary>
        public UInt64 SizeSystemCachedFilesMB { get; set; }


        /// <summary>
        /// A constructor method.
        /// </summary>
        public FileCacheStatus()
        { }

        /// <summary>
        /// A constructor method.
        /// </summary>
        /// <param name="nativeStatus">An instance of NativeFileCacheStatus containing the unmanaged FileCacheStatus information.</param>
        internal FileCacheStatus(NativeFileCacheStatus nativeStatus)
        {
            // Native sizes are in bytes, and integer division by 1 MiB truncates. For example,
            // 3,145,727 bytes becomes 2 MiB, and anything under 1,048,576 bytes reports as 0.
            FileCacheSizeMB = nativeStatus.FileCacheSize / Megabyte;
            UsedSpaceMB = nativeStatus.UsedSpace / Megabyte;
            // Counts are copied unchanged; only the byte sizes are scaled to MiB.
            NrCachedFiles = nativeStatus.NrCachedFiles;
            NrUserPinnedFiles = nativeStatus.NrUserPinnedFiles;
            NrUserCachedFiles = nativeStatus.NrUserCachedFiles;
            // Each size is truncated on its own, so adding several MiB fields can come out up to
            // just under 1 MiB per field below the converted byte total.
            SizeUserCachedFilesMB = nativeStatus.SizeUserCachedFiles / Megabyte;
            SizeUserUnCachedFilesMB = nativeStatus.SizeUserUnCachedFiles / Megabyte;
            NrAppPinnedFiles = nativeStatus.NrAppPinnedFiles;
            NrAppCachedFiles = nativeStatus.NrAppCachedFiles;
            SizeAppCachedFilesMB = nativeStatus.SizeAppCachedFiles / Megabyte;
            SizeAppUnCachedFilesMB = nativeStatus.SizeAppUnCachedFiles / Megabyte;
            NrAutoCachedFiles = nativeStatus.NrAutoCachedFiles;
            SizeAutoCacheFilesMB = nativeStatus.SizeAutoCacheFiles / Megabyte;
            SizeSystemCachedFilesMB = nativeStatus.SizeSystemCacheFiles / Megabyte;
        }

    }


    // The types of Microsoft file IDs that may be passed to the service API FileID and PinFile.FileId.
    // (Defined by FILE_ID_DESCRIPTOR_TYPE in the header file FileInformation.h of Windows)
    internal enum FileIdType
    {
        /// <summary>
        /// These values are written into FileIdDescriptor.type at offset 4 and must stay equal to
        /// the Windows FILE_ID_DESCRIPTOR_TYPE constants, so do not renumber them.
        /// </summary>
        FileIdType = 0x00,
        ObjectIdType = 0x01,
        ExtendedFileIdType = 0x02,
    }

    /// <summary>
    /// A structure defining a Windows file ID which is used when directly accessing the file system (as opposed to a full file path).
    /// (To avoid defining a native struct in the wrapper, the FILE_ID_DESCRIPTOR typedef is used.)
    /// </summary>
    /// <remarks>
    /// To uniquely identify a file within the filesystem (as opposed to a filename), 
    /// Windows has two distinct mechanisms. Files are identified based on either:
    /// 
    /// 1) a unique 64 bit “file ID” 
    /// 
    ///   A ulong (System.UInt64) is the appropriate file ID.
    /// 
    /// or
    /// 
    /// 2) a 128 bit “object ID”
    /// 
    ///   This is a hexadecimal string of upper case letters and digits of length 32.
    /// 
    /// Both of these items are typically visible in the filesystem using the built-in fsutil tool. 
    /// FileId identifes a File object in the System
    /// </remarks>
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    internal struct FileIdDescriptor
    {
        // dwSize contains the size of the structure in bytes.
        [FieldOffset(0)]
        public UInt32 dwSize;
        // The type of ID being passed to the service API.
        [FieldOffset(4)]
        public FileIdType type;
        // Unique file ID as generated by the Host NTFS File System and assigned to files and directories.
        [FieldOffset(8)]
        public Int64 fileId;      // this needs to be UInt64, but marshaling would not work
    }
}
