namespace QDFeedParser
{
    // factory method to return instances of Rss20Feed or Atom10Feed
    public interface IFeedInstanceProvider
    {
        /// <summary>
        /// Both methods take the address as a string, unlike IFeedFactory's Uri.
        /// </summary>
        Rss20Feed CreateRss20Feed(string feeduri);
        Atom10Feed CreateAtom10Feed(string feeduri);
    }
}
