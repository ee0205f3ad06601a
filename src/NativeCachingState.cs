namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The caching state control of the file cached subsystem (user! i.e. NOT driver set states. The driver set states are only internal and will not be returned/used.)
    /// </summary>
    internal enum NativeCachingState
    {
        /// <summary>
        /// Zero means pinned, so a default or zeroed value reads as Pinned rather than Normal.
        /// </summary>
        Pinned = 0,
        Normal = 1
    }
}
