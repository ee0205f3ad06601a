namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The state of the pinning for the file or directory.
    /// </summary>
    public enum PinState : int
    {
        /// <summary>Appliation has sucessfully ordered file pinned</summary>
        Pinned = 0,

        /// <summary>Application wishes file cahced, but is not yet pinned</summary>
        Unpinned = 1
    }
}
