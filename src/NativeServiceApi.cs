using System;
using System.Runtime.InteropServices;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The native methods of the service API.
    /// </summary>
    internal static class NativeServiceApi
    {
        /// <summary>
        /// Pointer to delegate that can be called by our native api for cache status changed events.
        /// </summary>
        /// <param name="lastPinOperationId">The id of the last pin operation that was completed successfully.</param>
        /// <param name="result">The code returned by the pin operation.</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void PinEventCallback(UInt64 lastPinOperationId, NativeCalnotorRetCode result);

        /// <summary>
        /// Fetches the pinning status indicating if pinning is active are not.
        /// </summary>
        /// <param name="info">Must point to a valid allocated buffer of at least NativePinningInfo size, where the service can write its information. Required.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorGetPinningStatus(ref NativePinningInfo info);

        /// <summary>
        /// Pins a list of data sets.
        /// </summary>
        /// <param name="list">Must point to a data set containing a list of the file and directory strings id LISTS, i.e. a pointer to the data set. Required.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorHardPinFilesDirectories(NativeDataList list);

        /// <summary>
        /// Unpins a list of files and directories.
        /// </summary>
        /// <param name="list">Must point to a data set containing a list of the file and directory strings in LISTS, i.e. a pointer to the data set. Required.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorHardUnPinFilesDirectories(NativeDataList list);

        /// <summary>
        /// Fetches detailed information on the current file cache.
        /// </summary>
        /// <param name="fileCacheStatus">Must point to a valid allocated buffer of at least NativeFileCacheStatus size, where the service can write its information. Required.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorGetFileCacheStatus(ref NativeFileCacheStatus fileCacheStatus);

        /// <summary>
        /// Fetches pinning status of a list of files and/or directories. Status is returned in lists of FileDir, each with individual return codes. Files are pinned or unpinned as a batch per directory and to avoid this, the entire batch is indicated as failed if there is one error in pinning a sub-order or the entire batch.
        /// Note! This method might update the local file cache used internally and might hence be relatively expensive.
        /// </summary>
        /// <param name="list">A pointer to a data set containing a list of the file and directory strings to get the statuses on.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorGetPinStatusFilesDirectories(NativeDataList list);

        /// <summary>
        /// Performs a refresh of the underlying file cache in the driver/OS.
        /// This is an expensive operation, performed asynchronously.
        /// </summary>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorGetFileCacheStatusRefresh();

        /// <summary>Resets the file cache, by removing all contents. NOTE: This did not work in Alpha (I/O will work, pin will be accepted, but pin is not acutally executed on driver side yet).
        /// </summary>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern NativeCalnotorRetCode CalnotorResetFileCache();

        /// <summary>Schedule migration; copies/deletes files in the cache according to their rank.</summary>
        /// <param name="time">Time in minutes to do the migration; set to zero means immediately.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern NativeCalnotorRetCode CalnotorScheduleMigration(Int32 time);

        /// <summary>Triggers migration; copies/deletes files in the cache according to their rank.</summary>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern NativeCalnotorRetCode CalnotorTriggerMigration();

        /// <summary>Gets the version of the Server API.</summary>
        /// <param name="nativePinningApiVersion">A reference to a NativePinningApiVersion, where the service can write its information. Required.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern NativeCalnotorRetCode CalnotorGetPinningApiVersion(ref NativePinningApiVersion nativePinningApiVersion);

        /// <summary>
        /// CalnotorPinApplication
        /// Pin the specified application so that its entire process image is kept in the cache.
        /// NOTE: This did not work in Alpha (I/O will work, pin will be accepted, but pin is not acutally executed on driver side yet)
        /// </summary>
        /// <param name="lpApplicationName">Name of the application ONLx.exe for example. Never a full path. Case sensitive. </param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern NativeCalnotorRetCode CalnotorPinApplication([MarshalAs(UnmanagedType.LPWStr)] string lpApplicationName);

        /// <summary>
        /// CalnotorUnPinApplication
        /// Unpins All pinned files and directories for Application. 
        /// NOTE: This did not work in Alpha (I/O will work, pin will be accepted, but pin is not actually executed on driver side yet)
        /// </summary>
        /// <param name="lpApplicationName">Name of the application ONLx.exe for example. Never a full path. Case sensitive. </param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern NativeCalnotorRetCode CalnotorUnPinApplication([MarshalAs(UnmanagedType.LPWStr)] string lpApplicationName);

        /// <summary>
        /// CalnotorGetPinnedApplications
        /// Gets a list of Pinned Applications.
        /// NOTE: This did not work in Alpha (I/O will work, pin will be accepted, but pin is not actually executed on driver side yet)
        /// </summary>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        internal static extern NativeCalnotorRetCode CalnotorGetPinnedApplications(ref NativeDataList appList);


        /// <summary>
        /// CalnotorGetPinnedFilesDirectories
        /// Gets a list of files pinned by the user.
        /// </summary>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorGetPinnedFilesDirectories(ref NativePinnedFileDirInfoList pinnedFiledIdList);

        /// <summary>Checks if OSAS service is running.  </summary>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorIsServiceRunning();

        /// <summary>Registers an event handler that is invoked when the cache status is changed. Can be used to update the UI state, for example.</summary>
        /// <param name="pinEventCallback">The pin event callback. Required.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorRegisterListener(PinEventCallback pinEventCallback);

        /// <summary>
        /// Unregisters the cache status event handler.
        /// </summary>
        /// <param name="pinEventCallback">The pin event callback. Required.</param>
        [DllImport("iaStorAfsServiceApi.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern NativeCalnotorRetCode CalnotorUnregisterListener(PinEventCallback pinEventCallback);
    }
}
