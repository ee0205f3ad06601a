namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The state of the directory reported back by interconnect.
    /// </summary>
    internal enum NativeDirectoryPinStatus : int
    {
        /// <summary>
        /// Zero means pinning succeeded, so a default or zeroed value reads as Pinned rather than
        /// in progress.
        /// </summary>
        Pinned = 0,     // pinning succeeded
        Caching = 1,    // pinning is in progress
    }

}
