using System.Collections;
using System.Collections.Generic;

namespace Intel.Calnotor.Pinning
{
    /// <summary>
    /// The collection of pin files returned by GetPinnedFilesDirectories.
    /// </summary>
    internal class PinnedFilesCollection : IPinnedFilesCollection
    {
        private readonly List<PinFile> files;

        /// <summary>
        /// A constructor method.
        /// </summary>
        /// <param name="files">The pinned files.</param>
        internal PinnedFilesCollection(List<PinFile> files)
        {
            this.files = files;
        }

        /// <summary>
        /// The number of pinned files in this collection.
        /// </summary>
        public int EstimatedCount => files.Count;

        public IEnumerator<PinFile> GetEnumerator() => files.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
