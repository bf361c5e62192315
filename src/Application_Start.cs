/*
 * Sets the Persian calendar library's language to Farsi once, when the WPF application object is
 * constructed.
 */
using PersianCalendar;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;

namespace FenlaTra
{
    public partial class App : Application
    {
        public App()
        {
            PersianDate.Configuration.AppConfig.SetLanguage(PersianDate.Configuration.Language.Farsi);
        }
    }
}
