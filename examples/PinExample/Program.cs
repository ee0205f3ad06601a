using System;
using Intel.Calnotor.Pinning;

// Pins the files and directories named on the command line, shows what the service reports of
// them, and unpins them. They must lie on the volume that GetPinningInfo names.
if (args.Length == 0)
{
    Console.WriteLine("usage: PinExample PATH...");
    return;
}
IPinningServiceApi api = PinningServiceApiFactory.Instance.GetPinningApi();
Console.WriteLine($"Pinning volume: {api.GetPinningInfo().VolumeName}");
api.FilePinnedEvent += (sender, e) => Console.WriteLine($"Pin operation {e.LastPinOperationId} completed: {e.Result}");
api.PinFilesDirectories(args);
foreach (PinFile file in api.GetFilesDirectoriesStatus(args))
    Console.WriteLine($"Status of {file.Path}: {file.ResultCode}, {file.State}, {file.DataLocation}");
api.TriggerMigration();
foreach (PinFile file in api.GetPinnedFilesDirectories())
    Console.WriteLine($"Pinned file {file.FileId} at {file.Path}: {file.DataLocation}");
FileCacheStatus cache = api.GetFileCacheStatus();
Console.WriteLine($"File cache: {cache.UsedSpaceMB} of {cache.FileCacheSizeMB} MiB used, {cache.NrCachedFiles} files cached");
api.UnpinFilesDirectories(args);
