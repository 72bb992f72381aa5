/*
 * Contract for the platform services that shared code reaches through RadioApp.GenericService:
 * feed parsing into MediaItems, network checks, analytics and crash reports, sharing, ads,
 * ratings, the SQLite connection and locale handling.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using RadioWebApp.Models;

namespace RadioApp.Forms.Portable {
    public interface IGenericService {
        string GetCurrentAppVersion();
        void InitializeGA();
        bool IsNetworkAvailable();
        void OpenRatingPage();
        Task<MediaItem[]> ParseRSS(Uri url, MediaItem root, FeedSource feed);
        void ReportException(string ex, bool fatal = false);
        void ReportException(Exception ex, bool fatal = false);
        void ReportPageLoadGA(string pagenName);
        Task ShareLink(string url, string message = null, string title = null);
        void ShowInterstialAd();
        Task<SQLite.SQLiteAsyncConnection> GetConnection();
        void SetLocale(CultureInfo ci);
        CultureInfo GetCurrentCultureInfo();
    }
}
