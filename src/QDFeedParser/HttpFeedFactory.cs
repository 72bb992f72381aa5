/*
 * Downloads the feed text and asks the parser which kind it is. It then builds that kind of feed,
 * keyed by the absolute URI, and has the parser fill it. The XML is therefore parsed twice: once
 * for the type and once for the contents.
 */
namespace QDFeedParser
{
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;
    using QDFeedParser.Xml;

    /// <summary>
    /// Fetches the feed's text over HTTP, then builds and fills the feed of its kind.
    /// </summary>
    public class HttpFeedFactory : IFeedFactory
    {
        /// <summary>
        /// One client is shared by every factory instance and every call.
        /// </summary>
        static readonly HttpClient client = new HttpClient();

        readonly IFeedInstanceProvider instanceProvider = new FeedInstanceProvider();
        readonly IFeedXmlParser parser = new LinqFeedXmlParser();

        public async Task<IFeed> CreateFeed(Uri feeduri)
        {
            var feedxml = await client.GetStringAsync(feeduri);
            IFeed feed;
            // CheckFeedType either returns one of the two kinds or throws, so the else branch only
            // ever receives Atom feeds.
            if (parser.CheckFeedType(feedxml) == FeedType.Rss20)
                feed = instanceProvider.CreateRss20Feed(feeduri.AbsoluteUri);
            else
                feed = instanceProvider.CreateAtom10Feed(feeduri.AbsoluteUri);
            parser.ParseFeed(feed, feedxml);
            return feed;
        }
    }
}
