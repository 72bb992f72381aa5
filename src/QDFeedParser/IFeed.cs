namespace QDFeedParser
{
    using System.Collections.Generic;

    /// <summary>
    /// Values start at 1, so a default of 0 matches neither feed kind.
    /// </summary>
    public enum FeedType : int
    {
        Rss20 = 1,
        Atom10 = 2
    }

    /// <summary>
    /// This interface defines members that are shared between a Rss20Feed and an Atom10Feed.
    /// </summary>
    public interface IFeed
    {
        // The type of feed.
        FeedType FeedType { get; }

        // items in the feed.
        List<BaseFeedItem> Items { get; }

        string FeedImageUri { get; }
    }
}
