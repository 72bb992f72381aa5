/*
 * Checks the generic service's ParseRSS on feeds served by LoopbackServer: an RSS 2.0 channel and
 * an Atom feed map to MediaItems, and an HTML page fails with FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RadioApp.Forms.Portable;
using RadioWebApp.Models;
using Xunit;
using App = RadioApp.Forms.Portable.RadioApp;

namespace Tests
{
    public class FeedTests : AppTest
    {
        /// <summary>
        /// Item One has an enclosure and item Two has only a link, which shows which of them
        /// becomes Url; the channel image is the one every item should take.
        /// </summary>
        const string Rss = @"<rss version=""2.0""><channel><title>Radio</title><image><url>http://img/rss.png</url></image>
<item><title>One</title><link>http://site/1</link><enclosure url=""http://media/1.mp3"" type=""audio/mpeg""/></item>
<item><title>Two</title><link>http://site/2</link></item></channel></rss>";
        /// <summary>
        /// The feed has no image, so the entry must fall back to the root item's ImageUrl; its
        /// enclosure is a link with rel enclosure.
        /// </summary>
        const string Atom = @"<feed xmlns=""http://www.w3.org/2005/Atom""><title>Radio</title>
<entry><title>First</title><link href=""http://site/a""/><link rel=""enclosure"" href=""http://media/a.mp3""/></entry></feed>";

        static LoopbackServer Serve(string path, string text) =>
            new LoopbackServer(new Dictionary<string, byte[]> { [path] = Encoding.UTF8.GetBytes(text) });

        [Fact]
        public async Task ParseRSSReadsRss20AndAtomFeeds()
        {
            var root = new MediaItem { Title = "Sermons", ImageUrl = "http://img/root.png" };
            var feed = new FeedSource { Name = "Wengel" };
            using var rss = Serve("/rss", Rss);
            using var atom = Serve("/atom", Atom);

            var items = await App.GenericService.ParseRSS(new Uri(rss.Url("/rss")), root, feed);
            Assert.Equal(new[] { "One", "Two" }, items.Select(i => i.Title));
            // The enclosure URL wins where there is one; Two has none, so its page link is used.
            Assert.Equal(new[] { "http://media/1.mp3", "http://site/2" }, items.Select(i => i.Url));
            // Each item takes the channel image, the root's Title as SubTitle and the feed's Name
            // as Artist.
            Assert.All(items, i => Assert.Equal(("http://img/rss.png", "Sermons", "Wengel"), (i.ImageUrl, i.SubTitle, i.Artist)));

            var entry = Assert.Single(await App.GenericService.ParseRSS(new Uri(atom.Url("/atom")), root, feed));
            Assert.Equal(("First", "http://media/a.mp3", "http://img/root.png"), (entry.Title, entry.Url, entry.ImageUrl));
        }

        [Fact]
        public async Task ADocumentThatIsNoFeedThrows()
        {
            using var page = Serve("/page", "<html><body/></html>");
            // The page's root element is neither rss nor feed, so parsing is expected to throw
            // rather than return an empty list.
            await Assert.ThrowsAsync<FormatException>(() => App.GenericService.ParseRSS(new Uri(page.Url("/page")), new MediaItem(), new FeedSource()));
        }
    }
}
