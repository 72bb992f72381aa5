/*
 * Parses feed XML with LINQ to XML in two steps that the caller runs in order. CheckFeedType names
 * the kind from the root element. ParseFeed then reads the image and the items into a feed that
 * must already be a BaseFeed of that kind. RSS elements carry no namespace, while Atom elements
 * live in the Atom namespace, so every Atom lookup prefixes it.
 */
namespace QDFeedParser.Xml
{
    using System;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Reads RSS 2.0 and Atom 1.0 documents with LINQ to XML.
    /// </summary>
    public class LinqFeedXmlParser : IFeedXmlParser
    {
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";

        public FeedType CheckFeedType(string xml)
        {
            var root = XDocument.Parse(xml).Root;
            // An rss root with a missing or different version attribute fails this test and, not
            // being Atom, reaches the throw below.
            if (root.Name == "rss" && (string)root.Attribute("version") == "2.0")
                return FeedType.Rss20;
            if (root.Name == Atom + "feed")
                return FeedType.Atom10;
            throw new FormatException("Neither an RSS 2.0 nor an Atom 1.0 feed: <" + root.Name + ">");
        }

        public void ParseFeed(IFeed feed, string feedxml)
        {
            var root = XDocument.Parse(feedxml).Root;
            // Any IFeed not derived from BaseFeed makes this cast throw InvalidCastException.
            var target = (BaseFeed)feed;
            if (feed.FeedType == FeedType.Rss20)
            {
                var channel = root.Element("channel");
                // The ?. operator lets a channel without <image> leave the image URI null instead
                // of throwing.
                target.FeedImageUri = (string)channel.Element("image")?.Element("url");
                foreach (var item in channel.Elements("item"))
                    feed.Items.Add(new BaseFeedItem
                    {
                        Title = (string)item.Element("title"),
                        Link = (string)item.Element("link"),
                        MediaLink = (string)item.Element("enclosure")?.Attribute("url")
                    });
            }
            else
            {
                // A logo is preferred, an icon is the fallback, and the image URI is null when
                // neither is present.
                target.FeedImageUri = (string)root.Element(Atom + "logo") ?? (string)root.Element(Atom + "icon");
                foreach (var entry in root.Elements(Atom + "entry"))
                    feed.Items.Add(new BaseFeedItem
                    {
                        Title = (string)entry.Element(Atom + "title"),
                        Link = AtomLink(entry, "alternate"),
                        MediaLink = AtomLink(entry, "enclosure")
                    });
            }
        }

        // A link without rel is the alternate one.
        static string AtomLink(XElement entry, string rel)
        {
            // Returns the href of the first matching link, or null if none matches; for links
            // href="a" (no rel) and rel="enclosure" href="b", "alternate" gives "a" and
            // "enclosure" gives "b".
            return entry.Elements(Atom + "link")
                .Where(link => ((string)link.Attribute("rel") ?? "alternate") == rel)
                .Select(link => (string)link.Attribute("href"))
                .FirstOrDefault();
        }
    }
}
