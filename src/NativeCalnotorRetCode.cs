namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The types of errors occurring in the Intel pinning API (returned by all methods, both at the top level as well as within lists)
    /// </summary>
    internal enum NativeCalnotorRetCode
    {
        /// <summary>no error</summary>
        Success = 0x00,
        /// <summary>Error create request</summary>
        InternalError = 0x01,
        /// <summary>Error parsing the path</summary>
        ParseError = 0x02,
        /// <summary>Character not allowed in this position</summary>
        WrongChar = 0x03,
        /// <summary>the specified file is not found at current storage (Hard Drive/Calnotor)</summary>
        FileNotFound = 0x04,
        /// <summary>the specified directory is not found at current storage Level(Hard Drive/Calnotor)</summary>
        DirectoryNotFound = 0x05,
        /// <summary>No currently pinned application with the specified filename.</summary>
        AppNotFound = 0x06,
        /// <summary>requested operation excceds access rights of the user (usually Admin only access)</summary>
        WrongAccessRights = 0x07,
        /// <summary>general error while creating a temporary file</summary>
        TmpFileCreationError = 0x08,
        /// <summary>the file is larger than the actual size of the File Cache</summary>
        FileCacheFull = 0x09,
        /// <summary>Insufficient space left for file, or directory, to pin</summary>
        FileCacheAlmostFull = 0x0A,
        /// <summary>Application exe does not have enough space to pin a file or directory in the file cache</summary>
        NoSpaceInCache = 0x0B,
        /// <summary>More data to read</summary>
        MoreData = 0x0c,
        /// <summary>Indicates that the file is present but not in cached location state. An operation to pin the file (or the directories it is in) is made when this code is recovered.</summary>
        WrongLocation = 0x0D,
        /// <summary>Invalid Parameter Provided</summary>
        InvalidParameter = 0x0E,
        /// <summary>Service is not initialized</summary>
        NotReady = 0x0f,
        /// <summary>Pinning failed due to lack of rights.</summary>
        AccessDenied = 0x10,
        /// <summary>File and directory of Pinning Request is in list at the service level. Files need to be looped</summary>
        IndividualFileError = 0x11,
    }
}
