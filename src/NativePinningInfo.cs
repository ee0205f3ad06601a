using System;
using System.Runtime.InteropServices;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Global state of the operating system caching layer.
    /// </summary>
    internal enum NativePinnigStatus : int
    {
        /// <summary>
        /// Numbered 0 and 1 like PinAvailability, so a cast between the two keeps the same meaning.
        /// </summary>
        PinningInactive = 0,
        PinningActive = 1,
    }

    /// <summary>
    /// Version of the Server API.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct NativePinningApiVersion
    {
        /// <summary>Major...</summary>
        public Int32 VersionMajor;
        /// <summary>Minor...</summary>
        public Int32 VersionMinor;
    }

    /// <summary>
    /// Field order and the inline volume-name buffer fix the layout that CalnotorGetPinningStatus
    /// writes into. SizeConst = 8 holds at most 7 characters plus the terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    internal struct NativePinningInfo
    {
        /// <summary>
        /// Global state of the operating system caching layer.
        /// </summary>
        public NativePinnigStatus pinningStatus;

        /// <summary>
        /// The volume we store our cached media objects on, e.g. "D:" for Drive D:.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string calnotorVolumeName;
    }
}
