namespace QDFeedParser.Xml
{
    // This interface defines the responsibilites of a Feed parser.
    public interface IFeedXmlParser
    {
        /// <summary>
        /// Returns nothing, so results can only land in the passed feed.
        /// </summary>
        void ParseFeed(IFeed feed, string feedxml);

        FeedType CheckFeedType(string xml);
    }
}
