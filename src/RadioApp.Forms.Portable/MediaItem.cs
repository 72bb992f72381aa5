/*
 * Defines the media record that the app downloads and plays, stored with SQLite under ID as
 * primary key, and the report a download sends. A report takes one of three shapes (cancel, byte
 * counts or error), and the fields of the other shapes keep their defaults.
 */
using System;
using SQLite;

namespace RadioApp.Forms.Portable {
    public enum DownloadStatusEnum {
        None,
        Success
    }

    public class MediaItem {
        [PrimaryKey]
        public int ID { get; set; }
        public string Url { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Artist { get; set; }
        public string ImageUrl { get; set; }
        public string DownloadedUrlPath { get; set; }
        /// <summary>
        /// A new item starts at None, the enum's zero value.
        /// </summary>
        public DownloadStatusEnum DownloadStatus { get; set; }
    }

    /// <summary>
    /// One report of a download: its progress, its cancel or its error.
    /// </summary>
    public class DownloadBytesProgress {
        public DownloadBytesProgress(bool isCanceled) {
            IsCanceled = isCanceled;
        }

        /// <summary>
        /// This shape leaves IsCanceled false and Error null, so PrintProgress prints the byte
        /// counts.
        /// </summary>
        public DownloadBytesProgress(string fileName, int bytesReceived, int totalBytes) {
            FileName = fileName;
            BytesReceived = bytesReceived;
            TotalBytes = totalBytes;
        }

        public DownloadBytesProgress(Exception error) {
            Error = error;
        }

        public bool IsCanceled { get; private set; }
        public string FileName { get; private set; }
        public int BytesReceived { get; private set; }
        public int TotalBytes { get; private set; }
        public Exception Error { get; private set; }
    }
}
