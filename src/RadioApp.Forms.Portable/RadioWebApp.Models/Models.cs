namespace RadioWebApp.Models {
    public class Application {
        public int ID { get; set; }
    }

    /// <summary>
    /// A feed that the app reads; its name is the artist of the feed's items.
    /// </summary>
    public class FeedSource {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
