namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The state of the pinning API.
    /// </summary>
    public enum PinAvailability : int
    {
        /// <summary>Pinning is unavailable. Pinning a file/directory/application will always be refused, and unpinning is pointless.</summary>
        Inactive = 0,
        /// <summary>Pinning is available.</summary>
        Active = 1,
    }
}
