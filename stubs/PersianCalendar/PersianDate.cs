// Stand-in for the PersianCalendar date library (not served): only the language setting that the
// program's start calls.
namespace PersianCalendar
{
    public class PersianDate
    {
        public static class Configuration
        {
            public enum Language { Farsi, English }

            public static class AppConfig
            {
                public static Language CurrentLanguage { get; private set; } = Language.Farsi;

                public static void SetLanguage(Language language) { CurrentLanguage = language; }
            }
        }
    }
}
