/*
 * Stand-in of the native pinning service (iaStorAfsServiceApi.dll) with its cache device, and of
 * the four kernel32.dll calls that resolve a file id to its path. Neither exists on these
 * machines, so this file does their work in memory for the life of the process, laid out as the
 * wrapper's Native*.cs files declare. Its volume is /tmp; a file id is the file's inode number;
 * the cache holds 16 GiB in 4 KiB clusters. stubs/Stubs.targets builds it with gcc and places it
 * next to the assembly under both DLL names.
 */
#define _GNU_SOURCE
#include <ftw.h>
#include <iconv.h>
#include <limits.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

/* NativeCalnotorRetCode */
enum { Success = 0x00, FileNotFound = 0x04, AppNotFound = 0x06, FileCacheFull = 0x09,
       FileCacheAlmostFull = 0x0A, MoreData = 0x0C, InvalidParameter = 0x0E, IndividualFileError = 0x11 };
/* NativeCachingState and NativeLocationState */
enum { Pinned = 0, Normal = 1 };
enum { Uncached = 0, PartiallyCached = 1, Cached = 2 };

#define VOLUME "/tmp"
#define CLUSTER_SIZE 4096ULL
#define CACHE_SIZE (16ULL << 30)
#define PAGE_SIZE 50
#define INVALID_HANDLE_VALUE ((void *)-1)

typedef uint16_t wchar16; /* .NET marshals LPWStr and ByValTStr as UTF-16 */
typedef struct { uint32_t N; void *Data; } DataList;
typedef struct { int32_t PathError; wchar16 *Path; int32_t CachingState; int32_t LocationState; } FilePinStatus;
typedef struct {
    uint64_t FileCacheSize, UsedSpace, NrCachedFiles, NrUserPinnedFiles, NrUserCachedFiles, SizeUserCachedFiles,
        SizeUserUnCachedFiles, NrAppPinnedFiles, NrAppCachedFiles, SizeAppCachedFiles, SizeAppUnCachedFiles,
        NrAutoCachedFiles, SizeAutoCacheFiles, SizeSystemCacheFiles;
} FileCacheStatus;
typedef struct { int32_t PinningStatus; wchar16 VolumeName[8]; } PinningInfo;
typedef struct { wchar16 DisplayName[129]; wchar16 ApplicationExe[257]; } PinnedApp;
typedef struct { uint64_t FileId, ClustersOnSlow, ClustersOnFast; } PinnedFileDirInfo;
typedef struct { uint32_t Size; uint64_t FirstFileId; PinnedFileDirInfo List[PAGE_SIZE]; } PinnedFileDirInfoList;
typedef struct { uint32_t dwSize; int32_t Type; union { int64_t FileId; uint8_t ObjectId[16]; }; } FileIdDescriptor;
typedef void (*PinEventCallback)(uint64_t lastPinOperationId, int32_t result);

/* A file or directory the cache knows: pinned, held on the fast device (Fast clusters), or both. */
typedef struct { ino_t Ino; char Path[PATH_MAX]; uint64_t Size, Fast; int Pinned; } Entry;
/* A handle of the kernel32 calls: the resolved path it was opened on. */
typedef struct { char Path[PATH_MAX]; } Handle;

static Entry *entries;
static size_t entryCount;
static PinnedApp *apps;
static size_t appCount;
static PinEventCallback *listeners;
static size_t listenerCount;
static uint64_t lastPinOperationId;

/* Converts a NUL-terminated string between UTF-8 and UTF-16LE; returns the bytes written, or -1. */
static long Convert(const char *to, const char *from, const void *in, size_t inBytes, void *out, size_t outBytes)
{
    iconv_t cd = iconv_open(to, from);
    char *src = (char *)in, *dst = out;
    size_t left = outBytes, result = iconv(cd, &src, &inBytes, &dst, &left);
    iconv_close(cd);
    return result == (size_t)-1 ? -1 : (long)(outBytes - left);
}

static size_t Length16(const wchar16 *text)
{
    size_t n = 0;
    while (text[n]) n++;
    return n;
}

/* Converts a UTF-16 path to UTF-8; 0 when there is none or it does not convert. */
static int ToUtf8(const wchar16 *path, char *utf8, size_t size)
{
    return path && Convert("UTF-8", "UTF-16LE", path, (Length16(path) + 1) * 2, utf8, size) > 0;
}

static uint64_t Clusters(uint64_t bytes) { return (bytes + CLUSTER_SIZE - 1) / CLUSTER_SIZE; }

/* Resolves a UTF-16 path that exists on the volume; 0 for any other. */
static int OnVolume(const wchar16 *path, char *real, struct stat *st)
{
    char utf8[PATH_MAX * 3];
    struct stat volume;
    return ToUtf8(path, utf8, sizeof utf8) && realpath(utf8, real) && strncmp(real, VOLUME "/", strlen(VOLUME "/")) == 0
        && stat(real, st) == 0 && stat(VOLUME, &volume) == 0 && st->st_dev == volume.st_dev;
}

static Entry *Find(ino_t ino)
{
    for (size_t i = 0; i < entryCount; i++)
        if (entries[i].Ino == ino) return &entries[i];
    return NULL;
}

static void Remove(Entry *entry) { *entry = entries[--entryCount]; }

/* The entry's clusters still on the slow disk: those of its present size that are not cached. */
static uint64_t ClustersOnSlow(const Entry *entry)
{
    struct stat st;
    uint64_t all = Clusters(stat(entry->Path, &st) == 0 ? (uint64_t)st.st_size : entry->Size);
    return all > entry->Fast ? all - entry->Fast : 0;
}

static int32_t Location(const Entry *entry)
{
    return !entry || entry->Fast == 0 ? Uncached : ClustersOnSlow(entry) ? PartiallyCached : Cached;
}

static int32_t PinPath(FilePinStatus *item, const char *real, const struct stat *st)
{
    Entry *entry = Find(st->st_ino);
    uint64_t pinnedSize = 0, size = st->st_size;
    if (entry && entry->Pinned) return Success;
    for (size_t i = 0; i < entryCount; i++)
        if (entries[i].Pinned) pinnedSize += entries[i].Size;
    if (size > CACHE_SIZE) return FileCacheFull;
    if (pinnedSize + size > CACHE_SIZE) return FileCacheAlmostFull;
    if (!entry) {
        entries = realloc(entries, (entryCount + 1) * sizeof *entries);
        entry = memset(&entries[entryCount++], 0, sizeof *entry);
        entry->Ino = st->st_ino;
    }
    strcpy(entry->Path, real);
    entry->Size = size;
    entry->Pinned = 1;
    return Success;
}

static int32_t UnpinPath(FilePinStatus *item, const char *real, const struct stat *st)
{
    Entry *entry = Find(st->st_ino);
    if (entry) {
        entry->Pinned = 0;
        if (!entry->Fast) Remove(entry);
    }
    return Success;
}

static int32_t StatusOfPath(FilePinStatus *item, const char *real, const struct stat *st)
{
    Entry *entry = Find(st->st_ino);
    item->CachingState = entry && entry->Pinned ? Pinned : Normal;
    item->LocationState = Location(entry);
    return Success;
}

/* Runs an action on each path of the list and writes its PathError; counts into *done (from 0) the paths it did. */
static int32_t ForEachPath(DataList list, int32_t (*action)(FilePinStatus *, const char *, const struct stat *), uint32_t *done)
{
    FilePinStatus *items = list.Data;
    if (list.N == 0 || !items) return InvalidParameter;
    for (uint32_t i = 0; i < list.N; i++) {
        char real[PATH_MAX];
        struct stat st;
        items[i].PathError = OnVolume(items[i].Path, real, &st) ? action(&items[i], real, &st) : FileNotFound;
        *done += items[i].PathError == Success;
    }
    return *done == list.N ? Success : IndividualFileError;
}

int32_t CalnotorHardPinFilesDirectories(DataList list)
{
    uint32_t pinned = 0;
    int32_t result = ForEachPath(list, PinPath, &pinned);
    if (pinned) {
        lastPinOperationId++;
        for (size_t i = 0; i < listenerCount; i++) listeners[i](lastPinOperationId, result);
    }
    return result;
}

int32_t CalnotorHardUnPinFilesDirectories(DataList list)
{
    uint32_t unpinned = 0;
    return ForEachPath(list, UnpinPath, &unpinned);
}

int32_t CalnotorGetPinStatusFilesDirectories(DataList list)
{
    FilePinStatus *items = list.Data;
    uint32_t found = 0;
    for (uint32_t i = 0; i < list.N; i++) {
        items[i].CachingState = Normal;
        items[i].LocationState = Uncached;
    }
    return ForEachPath(list, StatusOfPath, &found);
}

static int ByFileId(const void *a, const void *b)
{
    ino_t x = ((const Entry *)a)->Ino, y = ((const Entry *)b)->Ino;
    return (x > y) - (x < y);
}

int32_t CalnotorGetPinnedFilesDirectories(PinnedFileDirInfoList *list)
{
    uint32_t n = 0;
    if (!list || list->Size != sizeof *list) return InvalidParameter;
    qsort(entries, entryCount, sizeof *entries, ByFileId);
    memset(list->List, 0, sizeof list->List);
    for (size_t i = 0; i < entryCount; i++) {
        if (!entries[i].Pinned || entries[i].Ino < list->FirstFileId) continue;
        if (n == PAGE_SIZE) {
            list->FirstFileId = entries[i].Ino;
            return MoreData;
        }
        list->List[n++] = (PinnedFileDirInfo){ entries[i].Ino, ClustersOnSlow(&entries[i]), entries[i].Fast };
    }
    return Success;
}

int32_t CalnotorGetFileCacheStatus(FileCacheStatus *status)
{
    memset(status, 0, sizeof *status);
    status->FileCacheSize = CACHE_SIZE;
    for (size_t i = 0; i < entryCount; i++) {
        const Entry *entry = &entries[i];
        int cached = entry->Fast > 0;
        status->UsedSpace += entry->Fast * CLUSTER_SIZE;
        status->NrCachedFiles += cached;
        if (entry->Pinned) {
            status->NrUserPinnedFiles++;
            status->NrUserCachedFiles += cached;
            *(cached ? &status->SizeUserCachedFiles : &status->SizeUserUnCachedFiles) += entry->Size;
        } else if (cached) {
            status->NrAutoCachedFiles++;
            status->SizeAutoCacheFiles += entry->Size;
        }
    }
    return Success;
}

/* Copies every pinned entry into the cache and deletes those no longer pinned. */
int32_t CalnotorTriggerMigration(void)
{
    for (size_t i = entryCount; i-- > 0;) {
        struct stat st;
        if (!entries[i].Pinned) {
            Remove(&entries[i]);
            continue;
        }
        if (stat(entries[i].Path, &st) == 0) entries[i].Size = st.st_size;
        entries[i].Fast = Clusters(entries[i].Size);
    }
    return Success;
}

/* Empties the cache; the pins stay. */
int32_t CalnotorResetFileCache(void)
{
    for (size_t i = entryCount; i-- > 0;) {
        entries[i].Fast = 0;
        if (!entries[i].Pinned) Remove(&entries[i]);
    }
    return Success;
}

int32_t CalnotorIsServiceRunning(void) { return Success; }

int32_t CalnotorGetPinningStatus(PinningInfo *info)
{
    memset(info, 0, sizeof *info);
    info->PinningStatus = 1; /* PinningActive */
    Convert("UTF-16LE", "UTF-8", VOLUME, sizeof VOLUME, info->VolumeName, sizeof info->VolumeName);
    return Success;
}

static PinnedApp *FindApp(const wchar16 *name)
{
    size_t n = Length16(name);
    for (size_t i = 0; i < appCount && n <= 256; i++)
        if (memcmp(apps[i].ApplicationExe, name, (n + 1) * 2) == 0) return &apps[i];
    return NULL;
}

/* Takes the name of an exe file, not a path; its display name is that name less ".exe". */
int32_t CalnotorPinApplication(const wchar16 *name)
{
    size_t n = name ? Length16(name) : 0, display;
    PinnedApp *app;
    if (n == 0 || n > 256) return InvalidParameter;
    for (size_t i = 0; i < n; i++)
        if (name[i] == '/' || name[i] == '\\' || name[i] == ':') return InvalidParameter;
    if (FindApp(name)) return Success;
    apps = realloc(apps, (appCount + 1) * sizeof *apps);
    app = memset(&apps[appCount++], 0, sizeof *app);
    memcpy(app->ApplicationExe, name, n * 2);
    display = n > 4 && memcmp(name + n - 4, u".exe", 8) == 0 ? n - 4 : n;
    memcpy(app->DisplayName, name, (display < 128 ? display : 128) * 2);
    return Success;
}

int32_t CalnotorUnPinApplication(const wchar16 *name)
{
    PinnedApp *app = name ? FindApp(name) : NULL;
    if (!app) return AppNotFound;
    *app = apps[--appCount];
    return Success;
}

/* Writes at most N apps into Data and sets N to their count: MoreData when they did not fit. */
int32_t CalnotorGetPinnedApplications(DataList *list)
{
    uint32_t capacity = list->N;
    if (appCount) memcpy(list->Data, apps, (appCount < capacity ? appCount : capacity) * sizeof *apps);
    list->N = appCount;
    return appCount > capacity ? MoreData : Success;
}

int32_t CalnotorRegisterListener(PinEventCallback callback)
{
    if (!callback) return InvalidParameter;
    listeners = realloc(listeners, (listenerCount + 1) * sizeof *listeners);
    listeners[listenerCount++] = callback;
    return Success;
}

int32_t CalnotorUnregisterListener(PinEventCallback callback)
{
    for (size_t i = 0; i < listenerCount; i++)
        if (listeners[i] == callback) {
            listeners[i] = listeners[--listenerCount];
            return Success;
        }
    return InvalidParameter;
}

/* kernel32.dll */

static void *OpenHandle(const char *path)
{
    Handle *handle;
    char real[PATH_MAX];
    if (!realpath(path, real)) return INVALID_HANDLE_VALUE;
    handle = malloc(sizeof *handle);
    strcpy(handle->Path, real);
    return handle;
}

void *CreateFileW(const wchar16 *name, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                  uint32_t flags, void *template)
{
    char utf8[PATH_MAX * 3];
    return ToUtf8(name, utf8, sizeof utf8) ? OpenHandle(utf8) : INVALID_HANDLE_VALUE;
}

static ino_t wantedFileId;
static char foundPath[PATH_MAX];

static int MatchFileId(const char *path, const struct stat *st, int type, struct FTW *ftw)
{
    if (type == FTW_NS || st->st_ino != wantedFileId) return 0;
    strcpy(foundPath, path);
    return 1;
}

/* Finds the file with that inode under the hint directory, on the same filesystem. */
void *OpenFileById(Handle *hint, const FileIdDescriptor *id, uint32_t access, uint32_t share, void *security,
                   uint32_t flags)
{
    if (!hint || hint == INVALID_HANDLE_VALUE || id->dwSize != sizeof *id || id->Type != 0) return INVALID_HANDLE_VALUE;
    wantedFileId = (ino_t)id->FileId;
    return nftw(hint->Path, MatchFileId, 32, FTW_PHYS | FTW_MOUNT) == 1 ? OpenHandle(foundPath) : INVALID_HANDLE_VALUE;
}

/* Returns the length written without the terminator, or the size needed when the buffer is too small. */
uint32_t GetFinalPathNameByHandleW(Handle *file, wchar16 *buffer, uint32_t size, uint32_t flags)
{
    wchar16 path[PATH_MAX];
    long bytes;
    if (!file || file == INVALID_HANDLE_VALUE) return 0;
    bytes = Convert("UTF-16LE", "UTF-8", file->Path, strlen(file->Path) + 1, path, sizeof path);
    if (bytes <= 0) return 0;
    if ((uint32_t)bytes / 2 > size) return bytes / 2;
    memcpy(buffer, path, bytes);
    return bytes / 2 - 1;
}

int32_t CloseHandle(Handle *handle)
{
    if (!handle || handle == INVALID_HANDLE_VALUE) return 0;
    free(handle);
    return 1;
}
