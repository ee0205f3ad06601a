using System;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The data of the FilePinnedEvent, raised when a pin operation is completed.
    /// </summary>
    public class FilePinnedEventArgs : EventArgs
    {
        /// <summary>
        /// A constructor method.
        /// </summary>
        /// <param name="lastPinOperationId">The id of the last pin operation that was completed.</param>
        /// <param name="result">The code returned by the pin operation.</param>
        public FilePinnedEventArgs(UInt64 lastPinOperationId, PinError result)
        {
            LastPinOperationId = lastPinOperationId;
            Result = result;
        }

        /// <summary>
        /// The id of the last pin operation that was completed.
        /// </summary>
        public UInt64 LastPinOperationId { get; }

        /// <summary>
        /// The code returned by the pin operation.
        /// </summary>
        public PinError Result { get; }
    }
}
