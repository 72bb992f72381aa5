/*
 * Contract for downloads and app files: CreateDownloadTask fetches a URL under a file id and
 * reports through the progress callback, and GetDownloadedItems returns finished downloads as
 * MediaItems.
 */
using System;
using System.Threading.Tasks;

namespace RadioApp.Forms.Portable {
    public interface IFileDownloader {
        Task<string> CreateDownloadTask(string urlToDownload, string fileId, IProgress<DownloadBytesProgress> progessReporter);
        void CancelDownload();
        bool FileExists(string fileName);
        float SpaceUsed();
        void SaveToFile(string content, string file_name);
        string ReadFromFile(string file_name);
        bool DeleteFile(string file_name);
        bool DeleteAllFiles();
        MediaItem[] GetDownloadedItems();
    }
}
