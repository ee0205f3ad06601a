using System.Runtime.InteropServices;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// A specific application pinned by the user.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
    internal struct NativePinnedApp
    {
        /// <summary>Display name of the application</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string DisplayName;

        /// <summary>Executable chosen on command line (in addition to the Display name)</summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 257)]
        public string ApplicationExe;
    }
}
