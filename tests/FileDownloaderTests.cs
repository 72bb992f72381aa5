/*
 * Checks FileDownloader against the app folder from AppTest and a LoopbackServer. A download is
 * saved under a name built from its id and reports its progress through IProgress. It can be
 * cancelled from inside a report, and a failure is reported as an error instead of thrown. Saving,
 * reading, deleting and measuring files, and listing downloads, all work on that same folder,
 * which the tests clear first because they share it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AndroidSharedRadioLibrary;
using RadioApp.Forms.Portable;
using Xunit;

namespace Tests
{
    public class FileDownloaderTests : AppTest
    {
        /// <summary>
        /// Records each report and then runs OnReport inside the downloader's own call, so a test
        /// can act in the middle of a download.
        /// </summary>
        class Reports : IProgress<DownloadBytesProgress>
        {
            public readonly List<DownloadBytesProgress> All = new List<DownloadBytesProgress>();
            public Action OnReport = () => { };

            public void Report(DownloadBytesProgress value)
            {
                All.Add(value);
                OnReport();
            }
        }

        /// <summary>
        /// 10000 bytes whose values run 0 to 255 over and over, since the cast keeps only the low
        /// byte; this is long enough to need more than one read.
        /// </summary>
        static readonly byte[] Body = Enumerable.Range(0, 10000).Select(i => (byte)i).ToArray();

        [Fact]
        public async Task DownloadSavesTheBodyAndReportsEachRead()
        {
            using var server = new LoopbackServer(new Dictionary<string, byte[]> { ["/show.mp3"] = Body });
            var reports = new Reports();
            var path = await new FileDownloader().CreateDownloadTask(server.Url("/show.mp3"), "42", reports);

            // The file name is fid_, then the id, then _.mp3, inside AppFolder: id 42 gives
            // fid_42_.mp3.
            Assert.Equal(Path.Combine(AppFolder, "fid_42_.mp3"), path);
            Assert.Equal(Body, File.ReadAllBytes(path));
            // More than one report shows that progress came per read; each report carries the
            // final path and the full length, and the last one shows all 10000 bytes received.
            Assert.True(reports.All.Count > 1);
            Assert.All(reports.All, r => Assert.Equal((path, Body.Length), (r.FileName, r.TotalBytes)));
            Assert.Equal(Body.Length, reports.All.Last().BytesReceived);
        }

        [Fact]
        public async Task CancelEndsTheDownloadAfterTheCurrentRead()
        {
            using var server = new LoopbackServer(new Dictionary<string, byte[]> { ["/show.mp3"] = Body });
            var downloader = new FileDownloader();
            var reports = new Reports();
            // Cancelling from the first report: the read in flight finishes, one more report
            // marked cancelled follows, and then no more come.
            reports.OnReport = downloader.CancelDownload;
            await downloader.CreateDownloadTask(server.Url("/show.mp3"), "7", reports);

            Assert.Equal(2, reports.All.Count);
            Assert.Equal((false, true), (reports.All[0].IsCanceled, reports.All[1].IsCanceled));
            // A cancelled download is not listed as downloaded item 7.
            Assert.DoesNotContain(downloader.GetDownloadedItems(), i => i.ID == 7);
        }

        [Fact]
        public async Task AFailedDownloadReportsItsError()
        {
            // There are no bodies, so every path gives a 404; the await still completes, and the
            // WebException arrives in the single report.
            using var server = new LoopbackServer(new Dictionary<string, byte[]>());
            var reports = new Reports();
            await new FileDownloader().CreateDownloadTask(server.Url("/missing.mp3"), "1", reports);
            Assert.IsType<WebException>(Assert.Single(reports.All).Error);
        }

        [Fact]
        public void AppFilesAreSavedReadFoundDeletedAndMeasured()
        {
            var files = new FileDownloader();
            // Clears files that other tests left in the shared folder, so the size counted below
            // comes only from this test.
            files.DeleteAllFiles();
            files.SaveToFile("hello", "a.txt");
            Directory.CreateDirectory(Path.Combine(AppFolder, "sub"));
            File.WriteAllText(Path.Combine(AppFolder, "sub", "b.txt"), "abc");

            Assert.Equal("hello", files.ReadFromFile("a.txt"));
            Assert.Null(files.ReadFromFile("none.txt"));
            // FileExists takes either a name inside AppFolder or a full path.
            Assert.True(files.FileExists("a.txt") && files.FileExists(Path.Combine(AppFolder, "sub", "b.txt")));
            // 5 bytes of hello plus 3 of abc in the subfolder gives 8, so files in subfolders are
            // counted.
            Assert.Equal(8, files.SpaceUsed());
            Assert.True(files.DeleteFile("a.txt"));
            Assert.False(files.FileExists("a.txt"));
            Assert.True(files.DeleteAllFiles());
            // Files in subfolders are deleted too, but the folders themselves stay.
            Assert.Empty(Directory.GetFiles(AppFolder, "*", SearchOption.AllDirectories));
            Assert.True(Directory.Exists(Path.Combine(AppFolder, "sub")));
        }

        [Fact]
        public void DownloadedItemsAreListedWithTheirIds()
        {
            var files = new FileDownloader();
            files.DeleteAllFiles();
            files.SaveToFile("x", "fid_42_.mp3");
            // abc is not a number, so that file is left out and only id 42 is listed.
            files.SaveToFile("x", "fid_abc_.mp3");

            var item = Assert.Single(files.GetDownloadedItems());
            Assert.Equal(42, item.ID);
            Assert.Equal(Path.Combine(AppFolder, "fid_42_.mp3"), item.DownloadedUrlPath);
            Assert.Equal(DownloadStatusEnum.Success, item.DownloadStatus);
        }
    }
}
