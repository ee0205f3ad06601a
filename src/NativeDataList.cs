using System;
using System.Runtime.InteropServices;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// A dynamically allocated list (array).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    internal struct NativeDataList
    {
        /// <summary>Number of entries in the list</summary>
        public UInt32 N;

        /// <summary>Pointer to the array caonting the data.</summary>
        public IntPtr Data;
    }
}
