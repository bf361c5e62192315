// Stand-in for the PersianCalendarWPF date picker control (not served): a text box that shows
// SelectedDate and raises SelectedDateChanged whenever the date is set.
using System.Windows;
using System.Windows.Controls;

namespace PersianCalendarWPF
{
    public class PersianDatePicker : TextBox
    {
        public static readonly RoutedEvent SelectedDateChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedDateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PersianDatePicker));

        private PersianDate selectedDate = PersianDate.Today;

        public PersianDatePicker()
        {
            Text = selectedDate.ToString();
            LostFocus += (s, e) => { try { SelectedDate = PersianDate.Parse(Text); } catch { Text = selectedDate.ToString(); } };
        }

        public event RoutedEventHandler SelectedDateChanged
        {
            add { AddHandler(SelectedDateChangedEvent, value); }
            remove { RemoveHandler(SelectedDateChangedEvent, value); }
        }

        public PersianDate SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value;
                Text = value.ToString();
                RaiseEvent(new RoutedEventArgs(SelectedDateChangedEvent, this));
            }
        }
    }
}
