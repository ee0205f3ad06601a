using System;
using System.Collections.Generic;


namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Defines a class that provides access to the pinning service API.
    /// </summary>
    public interface IPinningServiceApi
    {
        /// <summary>
        /// Is triggered when a pinning operation started by the manager is completed. Is raised if at least one path completed in this operation.
        /// </summary>
        event EventHandler<FilePinnedEventArgs> FilePinnedEvent;

        /// <summary>
        /// Pins the specified list of files or directories.
        /// </summary>
        /// <param name="paths">The paths of the files and/or directories to pin. Can contain multiple file and/or directory paths.</param>
        void PinFilesDirectories(IEnumerable<string> paths);

        /// <summary>
        /// Pin the specified application so that its entire process image is kept in the cache.
        /// 
        /// NOTE: This did not work in Alpha (I/O will work, pin will be accepted, but pin is not acutally executed on driver side yet).
        /// </summary>
        /// <param name="applicationName">The name of the application in the form "<name_of_exe_file>.exe". Only the name, not the full path. Case sensitive.</param>
        void PinApplication(string applicationName);

        /// <summary>
        /// Unpins the specified list of files or directories.
        /// </summary>
        /// <param name="items">The collection of items returned by GetPinnedFilesDirectories. Can contain multiple pin file instances and a file path is only considered if the state is pinned.</param>
        void UnpinFilesDirectories(IEnumerable<PinFile> items);

        /// <summary>
        /// Unpins the specified list of files or directories.
        /// </summary>
        /// <param name="paths">The paths of the files and/or directories to unpin. Can contain multiple file and/or directory paths.</param>
        void UnpinFilesDirectories(IEnumerable<string> paths);

        /// <summary>
        /// Unpins all pinned files and directories for the specified application.
        /// 
        /// NOTE: This did not work in Alpha (I/O will work, pin will be accepted, but pin is not acutally executed on driver side yet).
        /// </summary>
        /// <param name="applicationName">The name of the application in the form "<name_of_exe_file>.exe". Only the name, not the full path. Case sensitive.</param>
        void UnpinApplication(string applicationName);

        /// <summary>
        /// Gets the pinning info.
        /// </summary>
        /// <returns>The pinning info.</returns>
        PinInfo GetPinningInfo();

        /// <summary>
        /// Gets the pin status of a specified list of files and/or directories. The result is returned in the same order.
        /// </summary>
        /// <param name="files">The list of files and/or directories to obtain the pin status for. Can contain multiple file and/or directory paths.</param>
        /// <returns>
        /// The pin statuses of the specified files and/or directories. 
        /// ResultCodes are set individually per entry in the list.
        /// Entries are added to the list in the order the underlying OS returns them.
        /// There is no guarantee that status of persistence and data location for a specific file use the same underlying OS method of reporting.
        /// </returns>
        List<PinFile> GetFilesDirectoriesStatus(IEnumerable<string> files);

        /// <summary>
        /// Gets a list of files pinned by the user.
        /// </summary>
        /// <returns>A pinned files directories. Returns null on error.</returns>
        IPinnedFilesCollection GetPinnedFilesDirectories();

        /// <summary>
        /// Gets a list of applications pinned by the user.
        /// </summary>
        /// <returns>A list of applications that are pinned by the user.</returns>
        List<PinApplication> GetPinnedApplications();

        /// <summary>Resets the whole file cache, by removing all contents. NOTE: This did not work in Alpha (I/O will work, pin will be accepted, but pin is not acutally executed on driver side yet)</summary>
        void ResetFileCache();

        /// <summary>Trigger migration; copies/deletes files in the cache according to their rank.</summary>
        void TriggerMigration();

        /// <summary>Returns Information about the file Cache: size, used space, etc.</summary>
        FileCacheStatus GetFileCacheStatus();

        /// <summary>Check if the Calnotor Storage Acceleration Service is running, and return result (true/false)</summary>
        bool IsServiceRunning();
    }
}
