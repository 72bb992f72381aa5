namespace QDFeedParser
{
    /// <summary>
    /// One item of a feed: its title, its page and the media it links to.
    /// </summary>
    public class BaseFeedItem
    {
        public string Title { get; set; }

        public string Link { get; set; }

        // RSS <enclosure url>, Atom <link rel="enclosure" href>.
        public string MediaLink { get; set; }
    }
}
