namespace SharedRadioLibrary
{
    /// <summary>
    /// The class that Xamarin generates from Resources/, written by hand since that build does not
    /// run here; each id names one file in Resources/mipmap-mdpi.
    /// </summary>
    public partial class Resource
    {
        public partial class Mipmap
        {
            public const int am_icon = 2130903040;
            public const int or_icon = 2130903041;
            public const int tg_icon = 2130903042;
            public const int wg_icon = 2130903043;
        }
    }
}
