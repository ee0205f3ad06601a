namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The pinning info: whether pinning is available and the volume the cache serves.
    /// </summary>
    public class PinInfo
    {
        /// <summary>
        /// The state of the pinning API.
        /// </summary>
        public PinAvailability Availability { get; set; }

        /// <summary>
        /// The volume we store our cached media objects on, e.g. "D:" for Drive D:.
        /// </summary>
        public string VolumeName { get; set; }
    }
}
