using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// Provides access to the pinning service API through its native methods. A failing call is
    /// logged, and the getters then return null.
    /// </summary>
    public class PinningServiceApi : IPinningServiceApi
    {
        // The number of applications first asked for; the buffer grows when the service answers MoreData.
        const UInt32 InitialApplicationCapacity = 8;

        // The longest path GetFinalPathNameByHandleW can return, in characters.
        const Int32 MaxPathLength = 32767;

        private readonly ILogger logger;

        private EventHandler<FilePinnedEventArgs> filePinned;

        // Keeps the callback handed to the service alive while it is registered.
        private GCHandle pinEventCallbackHandle;

        /// <summary>
        /// A constructor method; failures are dropped by the DummyLogger.
        /// </summary>
        public PinningServiceApi() : this(new DummyLogger())
        { }

        /// <summary>
        /// A constructor method.
        /// </summary>
        /// <param name="logger">The logger that receives the failures.</param>
        public PinningServiceApi(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Is triggered when a pinning operation started by the manager is completed. The first
        /// handler registers the listener with the service, and the last one removed unregisters it.
        /// </summary>
        public event EventHandler<FilePinnedEventArgs> FilePinnedEvent
        {
            add
            {
                if (filePinned == null)
                {
                    var callback = new NativeServiceApi.PinEventCallback(OnPinEvent);
                    if (!Succeeded(NativeServiceApi.CalnotorRegisterListener(callback), nameof(NativeServiceApi.CalnotorRegisterListener)))
                        return;
                    pinEventCallbackHandle = GCHandle.Alloc(callback);
                }
                filePinned += value;
            }
            remove
            {
                filePinned -= value;
                if (filePinned == null && pinEventCallbackHandle.IsAllocated)
                {
                    var callback = (NativeServiceApi.PinEventCallback)pinEventCallbackHandle.Target;
                    Succeeded(NativeServiceApi.CalnotorUnregisterListener(callback), nameof(NativeServiceApi.CalnotorUnregisterListener));
                    pinEventCallbackHandle.Free();
                }
            }
        }

        public void PinFilesDirectories(IEnumerable<string> paths)
        {
            CallWithPaths(NativeServiceApi.CalnotorHardPinFilesDirectories, paths);
        }

        public void PinApplication(string applicationName)
        {
            Succeeded(NativeServiceApi.CalnotorPinApplication(applicationName), nameof(NativeServiceApi.CalnotorPinApplication));
        }

        public void UnpinFilesDirectories(IEnumerable<PinFile> items)
        {
            UnpinFilesDirectories(items.Where(item => item.State == PinState.Pinned).Select(item => item.Path));
        }

        public void UnpinFilesDirectories(IEnumerable<string> paths)
        {
            CallWithPaths(NativeServiceApi.CalnotorHardUnPinFilesDirectories, paths);
        }

        public void UnpinApplication(string applicationName)
        {
            Succeeded(NativeServiceApi.CalnotorUnPinApplication(applicationName), nameof(NativeServiceApi.CalnotorUnPinApplication));
        }

        public PinInfo GetPinningInfo()
        {
            var info = new NativePinningInfo();
            if (!Succeeded(NativeServiceApi.CalnotorGetPinningStatus(ref info), nameof(NativeServiceApi.CalnotorGetPinningStatus)))
                return null;
            return new PinInfo { Availability = (PinAvailability)info.pinningStatus, VolumeName = info.calnotorVolumeName };
        }

        public List<PinFile> GetFilesDirectoriesStatus(IEnumerable<string> files)
        {
            return CallWithPaths(NativeServiceApi.CalnotorGetPinStatusFilesDirectories, files);
        }

        public IPinnedFilesCollection GetPinnedFilesDirectories()
        {
            PinInfo info = GetPinningInfo();
            if (info == null)
                return null;
            var list = new NativePinnedFileDirInfoList
            {
                Size = (UInt32)Marshal.SizeOf<NativePinnedFileDirInfoList>(),
                FirstFileId = 0,
                listOfPinnedFileDirInfo = new NativePinnedFileDirInfo[50],
            };
            var files = new List<PinFile>();
            var pathBuffer = new StringBuilder(MaxPathLength);
            // The volume is the hint by which OpenFileById finds each file id.
            IntPtr volume = NativeKernel32.CreateFileW(info.VolumeName + Path.DirectorySeparatorChar, 0, NativeKernel32.FileShareReadWrite, IntPtr.Zero,
                NativeKernel32.OpenExisting, NativeKernel32.FileFlagBackupSemantics, IntPtr.Zero);
            try
            {
                NativeCalnotorRetCode ret;
                do
                {
                    // On MoreData the service has set FirstFileId to the next id to ask for.
                    ret = NativeServiceApi.CalnotorGetPinnedFilesDirectories(ref list);
                    if (ret != NativeCalnotorRetCode.MoreData && !Succeeded(ret, nameof(NativeServiceApi.CalnotorGetPinnedFilesDirectories)))
                        return null;
                    files.AddRange(list.listOfPinnedFileDirInfo.Where(entry => entry.FileId != 0).Select(entry => ToPinFile(entry, volume, pathBuffer)));
                } while (ret == NativeCalnotorRetCode.MoreData);
            }
            finally
            {
                NativeKernel32.CloseHandle(volume);
            }
            return new PinnedFilesCollection(files);
        }

        public List<PinApplication> GetPinnedApplications()
        {
            Int32 size = Marshal.SizeOf<NativePinnedApp>();
            var apps = new List<PinApplication>();
            var list = new NativeDataList { N = InitialApplicationCapacity };
            NativeCalnotorRetCode ret;
            do
            {
                // After MoreData, N holds the number of pinned applications: ask again with room for them all.
                list.Data = Marshal.AllocHGlobal(size * (Int32)list.N);
                try
                {
                    ret = NativeServiceApi.CalnotorGetPinnedApplications(ref list);
                    for (Int32 i = 0; ret == NativeCalnotorRetCode.Success && i < list.N; i++)
                    {
                        var app = Marshal.PtrToStructure<NativePinnedApp>(list.Data + i * size);
                        apps.Add(new PinApplication { DisplayName = app.DisplayName, ApplicationExe = app.ApplicationExe });
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(list.Data);
                }
            } while (ret == NativeCalnotorRetCode.MoreData);
            return Succeeded(ret, nameof(NativeServiceApi.CalnotorGetPinnedApplications)) ? apps : null;
        }

        public void ResetFileCache()
        {
            Succeeded(NativeServiceApi.CalnotorResetFileCache(), nameof(NativeServiceApi.CalnotorResetFileCache));
        }

        public void TriggerMigration()
        {
            Succeeded(NativeServiceApi.CalnotorTriggerMigration(), nameof(NativeServiceApi.CalnotorTriggerMigration));
        }

        public FileCacheStatus GetFileCacheStatus()
        {
            var status = new NativeFileCacheStatus();
            if (!Succeeded(NativeServiceApi.CalnotorGetFileCacheStatus(ref status), nameof(NativeServiceApi.CalnotorGetFileCacheStatus)))
                return null;
            return new FileCacheStatus(status);
        }

        public bool IsServiceRunning()
        {
            return Succeeded(NativeServiceApi.CalnotorIsServiceRunning(), nameof(NativeServiceApi.CalnotorIsServiceRunning));
        }

        /// <summary>
        /// Converts a native return code to the PinError of the same name; the numbers of the two differ.
        /// </summary>
        private static PinError ToPinError(NativeCalnotorRetCode code)
        {
            switch (code)
            {
                case NativeCalnotorRetCode.WrongAccessRights:
                    return PinError.AccessDenied;
                case NativeCalnotorRetCode.NoSpaceInCache:
                    return PinError.FileCacheAlmostFull;
                case NativeCalnotorRetCode.TmpFileCreationError:
                    return PinError.InternalError;
                default:
                    return Enum.Parse<PinError>(code.ToString());
            }
        }

        /// <summary>
        /// Logs a call that did not succeed.
        /// </summary>
        /// <returns>True when the call succeeded.</returns>
        private bool Succeeded(NativeCalnotorRetCode ret, string call)
        {
            if (ret != NativeCalnotorRetCode.Success)
                logger.Error(call + " failed: " + ToPinError(ret));
            return ret == NativeCalnotorRetCode.Success;
        }

        /// <summary>
        /// Hands the paths to a native list call as NativeFilePinStatus entries, and reads back what
        /// the service wrote for each entry. Entries that failed are logged.
        /// </summary>
        /// <returns>One PinFile per path, in order; null when the call failed as a whole.</returns>
        private List<PinFile> CallWithPaths(Func<NativeDataList, NativeCalnotorRetCode> call, IEnumerable<string> paths)
        {
            string[] pathArray = paths.ToArray();
            Int32 size = Marshal.SizeOf<NativeFilePinStatus>();
            var list = new NativeDataList { N = (UInt32)pathArray.Length, Data = Marshal.AllocHGlobal(size * pathArray.Length) };
            try
            {
                for (Int32 i = 0; i < pathArray.Length; i++)
                    Marshal.StructureToPtr(new NativeFilePinStatus { Path = pathArray[i] }, list.Data + i * size, false);
                NativeCalnotorRetCode ret = call(list);
                var files = new List<PinFile>();
                for (Int32 i = 0; i < pathArray.Length; i++)
                {
                    var status = Marshal.PtrToStructure<NativeFilePinStatus>(list.Data + i * size);
                    files.Add(new PinFile
                    {
                        Path = pathArray[i],
                        State = (PinState)status.CachingState,
                        DataLocation = (PinDataLocation)status.LocationState,
                        ResultCode = ToPinError(status.PathError),
                    });
                    if (status.PathError != NativeCalnotorRetCode.Success)
                        logger.Error(call.Method.Name + " failed for " + pathArray[i] + ": " + ToPinError(status.PathError));
                }
                return Succeeded(ret, call.Method.Name) || ret == NativeCalnotorRetCode.IndividualFileError ? files : null;
            }
            finally
            {
                for (Int32 i = 0; i < pathArray.Length; i++)
                    Marshal.DestroyStructure<NativeFilePinStatus>(list.Data + i * size);
                Marshal.FreeHGlobal(list.Data);
            }
        }

        /// <summary>
        /// Raises the FilePinnedEvent; called by the service when a pin operation is completed.
        /// </summary>
        private void OnPinEvent(UInt64 lastPinOperationId, NativeCalnotorRetCode result)
        {
            filePinned?.Invoke(this, new FilePinnedEventArgs(lastPinOperationId, ToPinError(result)));
        }

        /// <summary>
        /// Makes the PinFile of a pinned file id, with the path that the id resolves to on the volume.
        /// </summary>
        /// <param name="pathBuffer">The buffer that GetFinalPathNameByHandleW writes the path into.</param>
        private static PinFile ToPinFile(NativePinnedFileDirInfo entry, IntPtr volume, StringBuilder pathBuffer)
        {
            var descriptor = new FileIdDescriptor
            {
                dwSize = (UInt32)Marshal.SizeOf<FileIdDescriptor>(),
                type = FileIdType.FileIdType,
                fileId = (Int64)entry.FileId,
            };
            string path = null;
            IntPtr file = NativeKernel32.OpenFileById(volume, ref descriptor, 0, NativeKernel32.FileShareReadWrite, IntPtr.Zero, NativeKernel32.FileFlagBackupSemantics);
            if (file != NativeKernel32.InvalidHandleValue)
            {
                if (NativeKernel32.GetFinalPathNameByHandleW(file, pathBuffer, (UInt32)pathBuffer.Capacity, 0) != 0)
                    path = pathBuffer.ToString();
                NativeKernel32.CloseHandle(file);
            }
            return new PinFile
            {
                Path = path,
                FileId = entry.FileId,
                State = PinState.Pinned,
                DataLocation = entry.ClustersOnFast == 0 ? PinDataLocation.Uncached
                    : entry.ClustersOnSlow == 0 ? PinDataLocation.Cached : PinDataLocation.PartiallyCached,
                ResultCode = path == null ? PinError.FileNotFound : PinError.Success,
            };
        }
    }
}
