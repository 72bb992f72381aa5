namespace QDFeedParser
{
    using System;
    using System.Threading.Tasks;
  

    /// <summary>
    /// An asynchronus method to create an an IFeed from a supplied Uri. 
    /// </summary>
    public interface IFeedFactory
    {
        /// <summary>
        /// Returns a task, so callers await it before reading the feed.
        /// </summary>
        Task<IFeed> CreateFeed(Uri feeduri);
    }
}
