// Stand-in for AuditApp's app-store rating prompt: it shows nothing and keeps the activity it
// prompted on.
namespace AuditApp.Android
{
    public class AndroidPlaystoreAudit
    {
        public static AndroidPlaystoreAudit Instance { get; } = new AndroidPlaystoreAudit();

        public global::Android.App.Activity PromptedOn { get; private set; }

        public void ShowPrompt(global::Android.App.Activity activity) => PromptedOn = activity;
    }
}
