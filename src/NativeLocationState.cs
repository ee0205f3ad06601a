namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The state of the file or directory as reported back by Windows.
    /// </summary>
    internal enum NativeLocationState : int
    {
        /// <summary>
        /// Numbered 0 to 2 like PinDataLocation, so a cast between the two keeps the same meaning.
        /// </summary>
        Uncached = 0,
        PartiallyCached = 1,
        Cached = 2,
    }
}
