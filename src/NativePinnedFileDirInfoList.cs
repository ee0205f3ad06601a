using System;
using System.Runtime.InteropServices;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// struct that holds a list of pinned files
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    internal struct NativePinnedFileDirInfoList
    {
        /// <summary>The total size of the structure in bytes.</summary>
        public UInt32 Size;

        /// <summary>The first entry server API has in the file cache filtered by size.</summary>
        public UInt64 FirstFileId;

        /// <summary>The array of file Ids which are pinned in the cache.</summary>
        [MarshalAs(UnmanagedType.ByValArray, ArraySubType = UnmanagedType.Struct, SizeConst = 50)]
        public NativePinnedFileDirInfo[] listOfPinnedFileDirInfo;
    }
}
