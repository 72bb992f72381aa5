/*
 * Builds an empty feed of either kind for a URI; HttpFeedFactory picks which one after the parser
 * checks the document's type.
 */
namespace QDFeedParser
{
    public class FeedInstanceProvider : IFeedInstanceProvider
    {
        public Rss20Feed CreateRss20Feed(string feeduri)
        {
            return new Rss20Feed(feeduri);
        }

        public Atom10Feed CreateAtom10Feed(string feeduri)
        {
            return new Atom10Feed(feeduri);
        }
    }
}
