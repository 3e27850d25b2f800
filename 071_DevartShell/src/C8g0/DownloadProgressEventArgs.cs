/*
 * Event data that carries a snapshot of download progress: the total size, the bytes received so
 * far, and a percentage. The constructor sets all three values, the private setters keep them from
 * changing afterwards, and none of the values is checked against the others.
 */
namespace C8g0
{
    using System;

    internal class DownloadProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Nullable, so a handler must allow for the case where no total is supplied.
        /// </summary>
        private long? totalBytes;
        private long currentBytes;
        /// <summary>
        /// Stored exactly as passed, so nothing keeps it within 0 to 100.
        /// </summary>
        private int progressPercentage;

        public DownloadProgressEventArgs(long? totalBytes, long currentBytes, int progressPercentage)
        {
            this.TotalBytes = totalBytes;
            this.CurrentBytes = currentBytes;
            this.ProgressPercentage = progressPercentage;
        }

        public long? TotalBytes
        {
            get
            {
                return this.totalBytes;
            }
            private set
            {
                this.totalBytes = value;
            }
        }

        public long CurrentBytes
        {
            get
            {
                return this.currentBytes;
            }
            private set
            {
                this.currentBytes = value;
            }
        }

        public int ProgressPercentage
        {
            get
            {
                return this.progressPercentage;
            }
            private set
            {
                this.progressPercentage = value;
            }
        }
    }
}
