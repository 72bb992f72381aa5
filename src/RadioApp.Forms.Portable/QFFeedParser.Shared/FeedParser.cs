using System;
using System.Linq;
using System.Threading.Tasks;
using QDFeedParser;
using RadioApp.Forms.Portable;
using RadioWebApp.Models;

namespace QFFeedParser.Shared {
    public static class FeedParser {
        /// <summary>
        /// One MediaItem per item of the feed, in its order; the feed's image, else the root's.
        /// </summary>
        public static async Task<MediaItem[]> ParseItems(Uri url, MediaItem root, FeedSource feed) {
            var parsed = await new HttpFeedFactory().CreateFeed(url);
            return parsed.Items.Select(item => new MediaItem() {
                Title = item.Title,
                Url = item.MediaLink ?? item.Link,
                ImageUrl = parsed.FeedImageUri ?? root.ImageUrl,
                SubTitle = root.Title,
                Artist = feed.Name
            }).ToArray();
        }
    }
}
