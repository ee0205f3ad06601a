namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The location of the data as reported by the operating system.
    /// </summary>
    public enum PinDataLocation : int
    {
        /// <summary>
        /// The data are located on the low speed, slow storage disk (e.g. HDD).
        /// </summary>
        Uncached = 0,

        /// <summary>
        /// The data are located at the fast storage, but with only a subset of the data. This happens if the file is partially pinned.
        /// </summary>
        PartiallyCached = 1,

        /// <summary>
        /// The data is located entirely on the fast storage (e.g. Calnotor).
        /// </summary>
        Cached = 2,
    }
}
