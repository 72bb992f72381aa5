/*
 * Holds what both feed kinds share: a URI fixed at construction, an item list created empty for
 * the parser to fill, and an image URI. The two subclasses differ only in the FeedType they
 * report, which the parser reads to choose between RSS and Atom rules.
 */
namespace QDFeedParser
{
    using System.Collections.Generic;

    /// <summary>
    /// What Rss20Feed and Atom10Feed share; the parser fills the items and the image.
    /// </summary>
    public abstract class BaseFeed : IFeed
    {
        protected BaseFeed(string feeduri)
        {
            FeedUri = feeduri;
        }

        public string FeedUri { get; private set; }

        public abstract FeedType FeedType { get; }

        public List<BaseFeedItem> Items { get; } = new List<BaseFeedItem>();

        public string FeedImageUri { get; set; }
    }

    public class Rss20Feed : BaseFeed
    {
        public Rss20Feed(string feeduri) : base(feeduri) { }

        public override FeedType FeedType => FeedType.Rss20;
    }

    public class Atom10Feed : BaseFeed
    {
        public Atom10Feed(string feeduri) : base(feeduri) { }

        public override FeedType FeedType => FeedType.Atom10;
    }
}
