using System;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The pin status of a single file or directory.
    /// </summary>
    public class PinFile
    {
        /// <summary>
        /// The path of the file or directory; null when its file id no longer resolves to a path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// The id of the file or directory on its volume; set for the entries of GetPinnedFilesDirectories.
        /// </summary>
        public UInt64 FileId { get; set; }

        /// <summary>
        /// The pinning state of the file or directory.
        /// </summary>
        public PinState State { get; set; }

        /// <summary>
        /// The location of the data of the file or directory.
        /// </summary>
        public PinDataLocation DataLocation { get; set; }

        /// <summary>
        /// The result of the query or operation for this file or directory.
        /// </summary>
        public PinError ResultCode { get; set; }
    }
}
