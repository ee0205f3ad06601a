/*
 * Each test drives the pinning service through an API from the factory, working in a fresh
 * directory the constructor makes on the volume that GetPinningInfo names. Tests pin and unpin
 * files, directories and applications, trigger migration and reset the cache, then check states,
 * data locations, cache sizes, events and logged text. Service state carries over between tests,
 * so tests that count cache contents first clear what earlier tests left. Tests that check log
 * text build their own PinningServiceApi on RecordingLogger, since only that instance writes into
 * logger.Messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The stand-in of the service keeps one state for the whole test process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intel.Calnotor.Pinning.Tests
{
    public class PinningServiceApiTests
    {
        const long Megabyte = 1024 * 1024;

        private readonly IPinningServiceApi api = PinningServiceApiFactory.Instance.GetPinningApi();
        private readonly RecordingLogger logger = new RecordingLogger();
        private readonly string directory;

        public PinningServiceApiTests()
        {
            // GetPinningInfo returns null when the service call fails, so this constructor needs a
            // running service; the Guid keeps each test's files apart from every other run's.
            directory = Path.Combine(api.GetPinningInfo().VolumeName, "calnotor-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(directory);
        }

        [Fact]
        public void PinsAndUnpinsFilesAndDirectories()
        {
            // The directory itself is pinned alongside a file inside it, so both kinds of path are
            // covered.
            string[] paths = { NewFile(), directory };
            api.PinFilesDirectories(paths);
            // Comparing tuples checks state and result in one assertion and shows both on failure.
            Assert.All(api.GetFilesDirectoriesStatus(paths), status => Assert.Equal((PinState.Pinned, PinError.Success), (status.State, status.ResultCode)));
            api.UnpinFilesDirectories(paths);
            Assert.All(api.GetFilesDirectoriesStatus(paths), status => Assert.Equal((PinState.Unpinned, PinError.Success), (status.State, status.ResultCode)));
        }

        [Fact]
        public void MissingPathBesideAGoodOneIsLoggedAndTheGoodOneIsPinned()
        {
            var loggedApi = new PinningServiceApi(logger);
            string good = NewFile(), missing = Path.Combine(directory, "missing");
            loggedApi.PinFilesDirectories(new[] { good, missing });
            // The order is reversed from the pin call: CallWithPaths returns one PinFile per path
            // in the order given, taking Path from the input rather than the service.
            List<PinFile> statuses = loggedApi.GetFilesDirectoriesStatus(new[] { missing, good });
            Assert.Equal(new[] { missing, good }, statuses.Select(status => status.Path));
            Assert.Equal((PinState.Unpinned, PinError.FileNotFound), (statuses[0].State, statuses[0].ResultCode));
            Assert.Equal((PinState.Pinned, PinError.Success), (statuses[1].State, statuses[1].ResultCode));
            // CallWithPaths builds this text from the delegate's method name, the path and
            // ToPinError; Contains is used because the status query also logs the missing path.
            Assert.Contains("CalnotorHardPinFilesDirectories failed for " + missing + ": FileNotFound", logger.Messages);
        }

        [Fact]
        public void PathOffTheVolumeIsNotFound()
        {
            // The core library's location serves as a path that lies off the pinning volume.
            string offVolume = typeof(object).Assembly.Location;
            api.PinFilesDirectories(new[] { offVolume });
            Assert.Equal(PinError.FileNotFound, Status(offVolume).ResultCode);
        }

        [Fact]
        public void MigrationCachesPinnedFilesAndResetEmptiesTheCache()
        {
            string file = NewFile();
            api.PinFilesDirectories(new[] { file });
            // Pinning alone leaves the data uncached until TriggerMigration moves it;
            // ResetFileCache then empties the cache but keeps the pin.
            Assert.Equal(PinDataLocation.Uncached, Status(file).DataLocation);
            api.TriggerMigration();
            Assert.Equal(PinDataLocation.Cached, Status(file).DataLocation);
            api.ResetFileCache();
            Assert.Equal((PinState.Pinned, PinDataLocation.Uncached), (Status(file).State, Status(file).DataLocation));
        }

        [Fact]
        public void CacheStatusIsInTruncatedMebibytes()
        {
            // Leaves pinned only the files that no longer resolve, which the tests keep empty.
            api.UnpinFilesDirectories(api.GetPinnedFilesDirectories());
            api.ResetFileCache();
            // 3 MiB minus one byte is 3,145,727 bytes, which separates truncating from rounding
            // up.
            api.PinFilesDirectories(new[] { NewFile(3 * Megabyte - 1) });
            api.TriggerMigration();
            FileCacheStatus status = api.GetFileCacheStatus();
            Assert.Equal(16UL * 1024, status.FileCacheSizeMB);
            // One file is expected only because the unpin and reset above cleared what earlier
            // tests cached.
            Assert.Equal(1UL, status.NrUserCachedFiles);
            // 3,145,727 bytes truncate to 2 MiB of file size, while used space counts whole
            // clusters.
            Assert.Equal(2UL, status.SizeUserCachedFilesMB);
            // 768 clusters of 4 KiB
            Assert.Equal(3UL, status.UsedSpaceMB);
        }

        [Fact]
        public void PinsMoreApplicationsThanTheFirstBufferHoldsAndUnpinsOne()
        {
            // Ten names exceed InitialApplicationCapacity of 8, so GetPinnedApplications gets
            // MoreData and asks again with room for all; the Guid keeps names unique across runs.
            string[] names = Enumerable.Range(0, 10).Select(i => "app" + Guid.NewGuid().ToString("N") + ".exe").ToArray();
            foreach (string name in names)
                api.PinApplication(name);
            List<PinApplication> apps = api.GetPinnedApplications();
            // The service is expected to report the display name as the executable name without
            // ".exe".
            Assert.All(names, name => Assert.Contains(apps, app => app.ApplicationExe == name && app.DisplayName == name.Replace(".exe", "")));
            api.UnpinApplication(names[0]);
            Assert.DoesNotContain(api.GetPinnedApplications(), app => app.ApplicationExe == names[0]);
        }

        [Fact]
        public void ApplicationErrorsReachTheLoggerByName()
        {
            var loggedApi = new PinningServiceApi(logger);
            loggedApi.UnpinApplication("unknown" + Guid.NewGuid().ToString("N") + ".exe");
            loggedApi.PinApplication("");
            // Succeeded logs the call name, " failed: " and the PinError name; comparing the whole
            // list also shows that nothing else was logged.
            Assert.Equal(new[] { "CalnotorUnPinApplication failed: AppNotFound", "CalnotorPinApplication failed: InvalidParameter" }, logger.Messages);
        }

        [Fact]
        public void ServiceRunsWithPinningActiveOnAnExistingVolume()
        {
            PinInfo info = api.GetPinningInfo();
            Assert.True(api.IsServiceRunning());
            Assert.Equal(PinAvailability.Active, info.Availability);
            Assert.True(Directory.Exists(info.VolumeName));
        }

        [Fact]
        public void PinRaisesFilePinnedEventWhileSubscribed()
        {
            var events = new List<FilePinnedEventArgs>();
            EventHandler<FilePinnedEventArgs> handler = (sender, e) => events.Add(e);
            string missing = Path.Combine(directory, "missing");
            // The first handler registers the listener with the service, and removing the last one
            // unregisters it, so the pin after removal raises nothing.
            api.FilePinnedEvent += handler;
            api.PinFilesDirectories(new[] { NewFile() });
            api.PinFilesDirectories(new[] { NewFile(), missing });
            // A call whose every path is missing is expected to raise no event, which leaves two
            // events in all.
            api.PinFilesDirectories(new[] { missing });
            api.FilePinnedEvent -= handler;
            api.PinFilesDirectories(new[] { NewFile() });
            Assert.Equal(2, events.Count);
            Assert.Equal(PinError.Success, events[0].Result);
            // The mixed call reports IndividualFileError under the next operation id.
            Assert.Equal((events[0].LastPinOperationId + 1, PinError.IndividualFileError), (events[1].LastPinOperationId, events[1].Result));
        }

        [Fact]
        public void SetUpFactoryReplacesTheFactoryUntilNull()
        {
            var factory = new DerivedFactory();
            // The finally block restores the default factory, because Instance is shared by every
            // test.
            PinningServiceApiFactory.SetUpFactory(factory);
            try
            {
                Assert.Same(factory.Api, PinningServiceApiFactory.Instance.GetPinningApi());
            }
            finally
            {
                PinningServiceApiFactory.SetUpFactory(null);
            }
            // Passing null makes Instance fall back to a factory that builds PinningServiceApi.
            Assert.IsType<PinningServiceApi>(PinningServiceApiFactory.Instance.GetPinningApi());
        }

        [Fact]
        public void ListsEveryPinnedFileOnceWithItsPathAndLocation()
        {
            // Sixty files exceed the 50 entries GetPinnedFilesDirectories asks for at once, so
            // listing them needs a MoreData round.
            string[] files = Enumerable.Range(0, 60).Select(i => NewFile()).ToArray();
            api.PinFilesDirectories(files);
            Assert.All(Listed(files), file => Assert.Equal(PinDataLocation.Uncached, file.DataLocation));
            api.TriggerMigration();
            // The appended bytes are written after migration, so the file has clusters on both
            // fast and slow storage, which ToPinFile reports as PartiallyCached.
            File.AppendAllText(files[0], new string('x', 5000));
            List<PinFile> listed = Listed(files);
            Assert.Equal(PinDataLocation.PartiallyCached, listed.Single(file => file.Path == files[0]).DataLocation);
            Assert.All(listed.Where(file => file.Path != files[0]), file => Assert.Equal(PinDataLocation.Cached, file.DataLocation));
        }

        [Fact]
        public void UnpinsTheListedItemsThatArePinned()
        {
            string[] files = { NewFile(), NewFile() };
            api.PinFilesDirectories(files);
            // Ordering by path fixes which item is second; marking it Unpinned locally makes the
            // overload skip it, so it stays pinned on the service.
            List<PinFile> items = api.GetPinnedFilesDirectories().Where(item => files.Contains(item.Path)).OrderBy(item => item.Path).ToList();
            items[1].State = PinState.Unpinned;
            api.UnpinFilesDirectories(items);
            Assert.Equal(new[] { PinState.Unpinned, PinState.Pinned }, api.GetFilesDirectoriesStatus(items.Select(item => item.Path)).Select(status => status.State));
        }

        [Fact]
        public void FileIdThatNoLongerResolvesIsNotFound()
        {
            // Empty, so that it adds nothing to the sizes that CacheStatusIsInTruncatedMebibytes reads.
            string file = NewFile(0);
            api.PinFilesDirectories(new[] { file });
            // The file id is read while the path still resolves, then used to find the same entry
            // once the file is gone.
            UInt64 fileId = api.GetPinnedFilesDirectories().Single(item => item.Path == file).FileId;
            File.Delete(file);
            PinFile entry = api.GetPinnedFilesDirectories().Single(item => item.FileId == fileId);
            // ToPinFile marks every listed entry Pinned, and gives a null path with FileNotFound
            // when the id no longer opens.
            Assert.Equal((null, PinState.Pinned, PinError.FileNotFound), (entry.Path, entry.State, entry.ResultCode));
        }

        /// <summary>
        /// Creates a file of the given length in the test directory, one byte by default, under a
        /// Guid name.
        /// </summary>
        private string NewFile(long size = 1)
        {
            string path = Path.Combine(directory, Guid.NewGuid() + ".dat");
            using (FileStream stream = File.Create(path))
                stream.SetLength(size);
            return path;
        }

        /// <summary>
        /// Queries a single path and fails unless exactly one status comes back.
        /// </summary>
        private PinFile Status(string path) => api.GetFilesDirectoriesStatus(new[] { path }).Single();

        // The listed entries of the files, each listed once, pinned and with its own id.
        private List<PinFile> Listed(string[] files)
        {
            IPinnedFilesCollection all = api.GetPinnedFilesDirectories();
            List<PinFile> listed = all.Where(item => files.Contains(item.Path)).ToList();
            // EstimatedCount is the list's count, so it must match the number of enumerated
            // entries.
            Assert.Equal(all.Count(), all.EstimatedCount);
            Assert.Equal(files.OrderBy(file => file), listed.Select(item => item.Path).OrderBy(path => path));
            // Distinct ids show each file is listed once, even across MoreData rounds.
            Assert.Equal(files.Length, listed.Select(item => item.FileId).Distinct().Count());
            Assert.All(listed, item => Assert.Equal((PinState.Pinned, PinError.Success), (item.State, item.ResultCode)));
            return listed;
        }

        private class DerivedFactory : PinningServiceApiFactory
        {
            /// <summary>
            /// A fixed instance lets the test check that Instance returns exactly this factory's
            /// API.
            /// </summary>
            public readonly IPinningServiceApi Api = new PinningServiceApi();

            public override IPinningServiceApi GetPinningApi() => Api;
        }

        private class RecordingLogger : ILogger
        {
            /// <summary>
            /// Every overload records only the message text, dropping level and exception.
            /// </summary>
            public readonly List<string> Messages = new List<string>();

            public void LogMessage(LogLevel level, string message) => Messages.Add(message);
            public void LogMessage(LogLevel level, string message, Exception exception) => Messages.Add(message);
            public void Fatal(string message) => Messages.Add(message);
            public void Fatal(string message, string exception) => Messages.Add(message);
            public void Error(string message) => Messages.Add(message);
            public void Error(string message, string exception) => Messages.Add(message);
            public void Warning(string message) => Messages.Add(message);
            public void Warning(string message, string exception) => Messages.Add(message);
            public void Info(string message) => Messages.Add(message);
            public void Info(string message, string exception) => Messages.Add(message);
            public void Verbose(string message) => Messages.Add(message);
            public void Verbose(string message, string exception) => Messages.Add(message);
            public void Debug(string message) => Messages.Add(message);
            public void Debug(string message, string exception) => Messages.Add(message);
        }
    }
}
