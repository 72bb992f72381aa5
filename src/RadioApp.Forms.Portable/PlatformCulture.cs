namespace RadioApp.Forms.Portable {
    /// <summary>
    /// A culture name split at its first dash: "gsw-CH" has the language code "gsw".
    /// </summary>
    public class PlatformCulture {
        public PlatformCulture(string platformCultureString) {
            LanguageCode = platformCultureString.Split('-')[0];
        }

        public string LanguageCode { get; private set; }
    }
}
