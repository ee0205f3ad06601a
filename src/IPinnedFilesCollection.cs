using System.Collections.Generic;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Represents a collection of pin files.
    /// </summary>
    public interface IPinnedFilesCollection : IEnumerable<PinFile>
    {
        /// <summary>
        /// The estimated number of pinned files. This is not exact in case of multithreading usage.
        /// </summary>
        int EstimatedCount { get; }
    }
}
