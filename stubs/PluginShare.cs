// Stand-in for Plugin.Share on Android: Share starts an ActionSend intent on the Android context;
// no share sheet is shown.
using System.Threading.Tasks;
using Android.Content;
using Plugin.Share.Abstractions;

namespace Plugin.Share.Abstractions
{
    public class ShareMessage
    {
        public string Text { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
    }

    public class ShareOptions
    {
        public string ChooserTitle { get; set; }
    }
}

namespace Plugin.Share
{
    public class CrossShare
    {
        public static CrossShare Current { get; } = new CrossShare();

        /// <summary>
        /// The options are ignored here; the real plugin wraps the intent in a chooser titled
        /// ChooserTitle.
        /// </summary>
        public Task<bool> Share(ShareMessage message, ShareOptions options = null)
        {
            var intent = new Intent(Intent.ActionSend).SetType("text/plain")
                .PutExtra(Intent.ExtraText, string.Join("\n", message.Text, message.Url).Trim())
                .PutExtra(Intent.ExtraSubject, message.Title);
            Xamarin.Forms.Forms.Context.StartActivity(intent);
            return Task.FromResult(true);
        }
    }
}
