/*
 * Keeps downloaded media and small text files in one folder named after the app under the
 * documents directory. The constructor creates that folder, so the other methods can assume it
 * exists. CreateDownloadTask streams a URL into a file whose name is built from a fixed prefix,
 * the item id and the URL's extension, and it reports progress, cancellation and errors through an
 * IProgress callback instead of throwing. CancelDownload only sets a shared flag, which the
 * running download's read loop checks between chunks. GetDownloadedItems reverses the naming
 * scheme and parses each id back out of a prefixed file name to rebuild MediaItem records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RadioApp.Forms.Portable;

namespace AndroidSharedRadioLibrary {
    public class FileDownloader : IFileDownloader {

        private string documentsPath;
        private string localDir;
        private string appName;
        /// <summary>
        /// Set by CancelDownload and cleared at the start of each CreateDownloadTask; being a
        /// single field, it applies to whichever download is looping at the time.
        /// </summary>
        private bool canceled;

        /// <summary>
        /// CreateDownloadTask writes this prefix and GetDownloadedItems matches and strips it, so
        /// both depend on the same value.
        /// </summary>
        string filePrefix = "fid_";

        /// <summary>
        /// Resolves the storage folder once; every path the other methods build is relative to
        /// localDir.
        /// </summary>
        public FileDownloader() {

            appName = AppInfo.AppName;
            documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            localDir = System.IO.Path.Combine(documentsPath, appName);

            if (!Directory.Exists(localDir))
            {
                Directory.CreateDirectory(localDir);
            }            
        }
      
        /// <summary>
        /// Returns the chosen local path whether or not the download finished, so callers learn the
        /// outcome only from the reports: one with the path and byte counts per chunk, one for a
        /// cancel, or one carrying the exception.
        /// </summary>
        public async Task<string> CreateDownloadTask(string urlToDownload, string fileId,IProgress<DownloadBytesProgress> progessReporter) {

            // Cleared here so a cancel aimed at an earlier download doesn't stop this one on its
            // first pass.
            this.canceled = false;
            int receivedBytes = 0;
            string localFilename = null;
            // True from file creation until the end of the stream is read; if it is still true
            // after the try block, the file on disk is incomplete and is deleted below.
            var partial = false;
            try {
                int totalBytes = 0;

                // Path.GetExtension keeps its dot, so fileId "42" with a URL ending in "show.mp3"
                // gives "fid_42_.mp3".
                localFilename = Path.Combine(localDir, string.Format(filePrefix + "{0}_{1}", fileId, Path.GetExtension(urlToDownload)));
                using var client = new WebClient();
                using (Stream stream = await client.OpenReadTaskAsync(urlToDownload)) {
                    using (var outStream = System.IO.File.Create(localFilename)) {
                        partial = true;
                        byte[] buffer = new byte[4096];
                        // Without a Content-Length the total stays 0.
                        int.TryParse(client.ResponseHeaders[HttpResponseHeader.ContentLength], out totalBytes);
                        // Cancellation is checked before each 4096-byte read, so a cancel takes
                        // effect only after the current read completes; it doesn't interrupt
                        // connecting.
                        while (true) {
                            if (this.canceled) {
                                var ev = new DownloadBytesProgress(true);
                                progessReporter.Report(ev);
                                break;
                            }
                            int bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length);
                            outStream.Write(buffer, 0, bytesRead);
                            // A zero-byte read marks the end of the stream, and the preceding
                            // zero-length write added nothing; clearing partial keeps the finished
                            // file from being deleted.
                            if (bytesRead == 0) {
                                partial = false;
                                await Task.Yield();
                                break;
                            }
                            receivedBytes = receivedBytes + bytesRead;
                            if (progessReporter != null) {
                                var ev = new DownloadBytesProgress(localFilename, receivedBytes, totalBytes);
                                progessReporter.Report(ev);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Any failure, including connecting or creating the file, is reported rather than
                // rethrown.
                if (progessReporter != null) {
                    var ev = new DownloadBytesProgress(ex);
                    progessReporter.Report(ev);
                }
            }
            // The path is returned even after a cancel or an error, once the partial file there
            // is deleted.
            if (partial) {
                System.IO.File.Delete(localFilename);
            }
            return localFilename;
        }

        /// <summary>
        /// Has no effect until CreateDownloadTask's loop next checks the flag, and a call made
        /// before a download starts is cleared when it begins.
        /// </summary>
        public void CancelDownload() {
            this.canceled = true;
        }

        /// <summary>
        /// Accepts a full path under localDir or a bare name, which is joined to localDir; any
        /// exception, such as one from a null name, is reported and gives false.
        /// </summary>
        public bool FileExists(string fileName) {
            try {
                if (!fileName.StartsWith(localDir)) {
                    fileName = Path.Combine(localDir, fileName);
                }
                return System.IO.File.Exists(fileName);
            } catch (Exception e) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(e);
                return false;
            }
        }

        /// <summary>
        /// Sums the byte lengths of all files under localDir, subfolders included. GetFiles returns
        /// full paths, so Path.Combine leaves each entry unchanged. After an error, the total
        /// counted so far is returned.
        /// </summary>
        public float SpaceUsed() {

            float size = 0;
            try {
                string[] fileEntries = Directory.GetFiles(localDir, "*", SearchOption.AllDirectories);
                foreach (string entry in fileEntries) {
                    size = size + new FileInfo(Path.Combine(localDir, entry)).Length;
                }
            } catch (Exception ex) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex);
            }
            return size;
        }

        /// <summary>
        /// Overwrites any existing file of that name; failures are reported, not thrown.
        /// </summary>
        public void SaveToFile(string content, string file_name) {
            try {

                System.IO.File.WriteAllText(Path.Combine(localDir, file_name), content);
            } catch (Exception e) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(e);
            }
        }

        /// <summary>
        /// Returns null when the file is missing or reading fails.
        /// </summary>
        public string ReadFromFile(string file_name) {

            string content = null;
            try {
                var filePath = Path.Combine(localDir, file_name);
                if (System.IO.File.Exists(filePath)) {
                    content = System.IO.File.ReadAllText(filePath);
                }
            } catch (Exception e) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(e);
            }
            return content;
        }

        /// <summary>
        /// File.Delete doesn't throw for a missing file, so true means no exception was raised, not
        /// that something was removed.
        /// </summary>
        public bool DeleteFile(string file_name) {

            try {
                if (!file_name.StartsWith(localDir)) {
                    file_name = Path.Combine(localDir, file_name);
                }
                System.IO.File.Delete(file_name);
                return true;
            } catch (Exception e) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(e);
            }
            return false;
        }

        /// <summary>
        /// Removes files at any depth but leaves folders in place; it stops at the first failure,
        /// so some files may already be gone when it returns false.
        /// </summary>
        public bool DeleteAllFiles() {

            try {
                string[] fileEntries = Directory.GetFiles(localDir, "*", SearchOption.AllDirectories);
                foreach (string entry in fileEntries)
                {
                    System.IO.File.Delete(Path.Combine(localDir, entry));
                }
                return true;
            } catch (Exception ex) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex);
            }
            return false;
        }

        /// <summary>
        /// Each prefixed file whose id parses as an int is returned as a successful download; files
        /// with an unparsable id, or no dot in the name, are skipped.
        /// </summary>
        public MediaItem[] GetDownloadedItems() {

            var list = new List<MediaItem>();
            try {
                string[] fileEntries = Directory.GetFiles(localDir, filePrefix + "*.*", SearchOption.AllDirectories);
                foreach (string entry in fileEntries) {

                    // For "fid_42_.mp3", the split gives "fid_42_" and "mp3".
                    var tokens = Path.GetFileName(entry).Split('.');
                    var fileName = Path.Combine(localDir, entry);
                    if (tokens != null && tokens.Length > 1) {
                        var firstPart = tokens[0];
                        // The group captures what follows the prefix, "42_", and removing
                        // underscores leaves "42".
                        var valuestr = new Regex(string.Format(".*{0}(.*)", filePrefix), RegexOptions.IgnoreCase | RegexOptions.Compiled).Match(firstPart).Groups[1].Value.Replace("_", "");
                        var value = -1;
                        if (int.TryParse(valuestr, out value)) {
                            list.Add(new MediaItem() {
                                ID = value,
                                DownloadedUrlPath = fileName,
                                DownloadStatus = DownloadStatusEnum.Success
                            });
                        }
                    } 
                }
            } catch (Exception ex) {
                RadioApp.Forms.Portable.RadioApp.GenericService.ReportException(ex);
            }
            return list.ToArray();
        }
    }
}
