/*
 * Lets the user set how many working hours each calendar day has, over a date range, and shows the
 * stored days in a grid. Window_Loaded and every successful save call readCalendar and then
 * showCalendar, so listCalendar (sorted by date) and the grid rows built from it stay in step.
 * btnEdit.Tag is the mode flag that both btnAdd_Click and btnEdit_Click read: 0 adds a range with
 * one hour box per weekday, and any other value edits currentCalendar using only the Saturday box.
 * getCurrentCalendar depends on showCalendar putting an id property on each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EntityLayer;
using System.Windows.Controls;
using BusinessLogicLayer;
using System.Windows.Input;
using System.Text.RegularExpressions;
using PersianCalendarWPF;

namespace FenlaTra
{
    public partial class WindowDefineWorkingCalendar : Window
    {
        private MainWindow winParent;

        /// <summary>
        /// Holds the days in date order, as loaded by readCalendar; grid rows are built from it and
        /// looked up in it again by id.
        /// </summary>
        private List<ECalendar> listCalendar = new List<ECalendar>();
        /// <summary>
        /// Set by btnEdit_Click when edit mode starts and cleared when it is cancelled, so it is
        /// non-null whenever Tag is not 0.
        /// </summary>
        private ECalendar currentCalendar;


        public WindowDefineWorkingCalendar(MainWindow parent)
        {
            InitializeComponent();

            winParent = parent;
        }

        void readCalendar()
        {
            // Replaces the whole list on each call, so local changes are dropped in favour of what
            // BDailyOperation returns.
            listCalendar = new BDailyOperation().readCalendar().OrderBy(i => i.date).ToList();
        }

        string getDayName(string date)
        {
            string rValue = "";
            // Converts the stored date with Divert.shamsiToMilady and picks the name from that
            // DateTime's DayOfWeek.
            DateTime shamsi = Divert.shamsiToMilady(date);
            // All seven DayOfWeek values have a case, so the empty default comes back only if the
            // conversion yields no valid day.
            switch (shamsi.DayOfWeek)
            {
                case DayOfWeek.Saturday:
                    rValue = "شنبه";
                    break;
                case DayOfWeek.Sunday:
                    rValue = "یکشنبه";
                    break;
                case DayOfWeek.Monday:
                    rValue = "دوشنبه";
                    break;
                case DayOfWeek.Tuesday:
                    rValue = "سه شنبه";
                    break;
                case DayOfWeek.Wednesday:
                    rValue = "چهارشنبه";
                    break;
                case DayOfWeek.Thursday:
                    rValue = "پنجشنبه";
                    break;
                case DayOfWeek.Friday:
                    rValue = "جمعه";
                    break;
            }
            return rValue;
        }

        void showCalendar()
        {
            // With an empty or null list the grid is left untouched rather than cleared.
            if (listCalendar != null && listCalendar.Count > 0)
            {
                dgvCalendar.ItemsSource = null;
                // The rows are anonymous objects, so getCurrentCalendar has to read id through
                // reflection; renaming id here breaks that lookup.
                dgvCalendar.ItemsSource = listCalendar.Select(i => new
                {
                    id = i.id,
                    dayName = getDayName(i.date),
                    date = i.date,
                    time = i.time
                }).ToList();
                // Column 0 is id, which is kept in the row for lookups but hidden from the user.
                dgvCalendar.Columns[0].Visibility = System.Windows.Visibility.Hidden;
            }
        }

        ECalendar getCurrentCalendar()
        {
            int currentId;

            // Returns null when there is no data, no selected row, or the id matches no entry or
            // more than one.
            if (listCalendar == null || listCalendar.Count == 0) return null;
            if (dgvCalendar.SelectedIndex == -1) return null;

            object rValue = dgvCalendar.SelectedItem;
            // Reads the hidden id from the anonymous row object because the grid holds
            // projections, not ECalendar instances.
            currentId = (int)rValue.GetType().GetProperty("id").GetValue(rValue, null);
            var getValue = listCalendar.Where(i => i.id == currentId).ToList();
            if (getValue.Count != 1) return null;

            return getValue.Single();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            readCalendar();
            showCalendar();

        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Every hour box that is read has to hold a byte (0 to 255) before any day is saved;
            // edit mode reads only the Saturday box.
            var hourBoxes = Convert.ToInt32(btnEdit.Tag) == 0 ? new[] { txtSaturday, txtSunday, txtMonday, txtTuesday, txtWednesday, txtThursday, txtFriday } : new[] { txtSaturday };
            if (hourBoxes.Any(i => !byte.TryParse(i.Text, out _)))
            {
                winParent.message = "ساعت کاری روزها را بررسی کنید";
                return;
            }
            // Add mode: every date from the From picker through the Until picker is saved, using
            // each date's own weekday box for its hours.
            if (Convert.ToInt32(btnEdit.Tag) == 0)
            {
                PersianDate itemDate = pdtpDateSetFrom.SelectedDate;
                // do-while: the From date is always saved once, even when Until is earlier. For
                // example, From Saturday and Until Monday give three saves: Saturday, Sunday and
                // Monday.
                do
                {
                    // The check above leaves only byte values in the boxes.
                    byte hours = 0;
                    switch (itemDate.DayOfWeek)
                    {
                        case DayOfWeek.Saturday:
                            hours = Convert.ToByte(txtSaturday.Text);
                            break;
                        case DayOfWeek.Sunday:
                            hours = Convert.ToByte(txtSunday.Text);
                            break;
                        case DayOfWeek.Monday:
                            hours = Convert.ToByte(txtMonday.Text);
                            break;
                        case DayOfWeek.Tuesday:
                            hours = Convert.ToByte(txtTuesday.Text);
                            break;
                        case DayOfWeek.Wednesday:
                            hours = Convert.ToByte(txtWednesday.Text);
                            break;
                        case DayOfWeek.Thursday:
                            hours = Convert.ToByte(txtThursday.Text);
                            break;
                        case DayOfWeek.Friday:
                            hours = Convert.ToByte(txtFriday.Text);
                            break;
                    }

                    ECalendar availability = new ECalendar();
                    availability.date = itemDate.ToString();
                    availability.time = hours;

                    Result ok = new Result();
                    ok = new BDailyOperation().calendarDaySet(availability);
                    // Each successful day reloads and redraws the whole grid, so the data is
                    // fetched once per day in the range.
                    if (ok.ok)
                    {
                        readCalendar();
                        showCalendar();
                    }
                    else
                    {
                        // When a save fails, the user is shown the message and the date and is
                        // asked whether to go on; any answer but Yes ends the loop, and earlier
                        // saves stay stored.
                        MessageBoxResult repit = MessageBox.Show(ok.message + "\n " + itemDate.ToString() + "\n آیا ادامه می دهید؟", "ثبت تکراری", MessageBoxButton.YesNo);
                        if (repit != MessageBoxResult.Yes) break;
                    }
                    itemDate = itemDate.AddDays(1);
                    DateTime myDate = pdtpDateSetUntil.SelectedDate.ToDateTime();
                    // The loop goes on while the next date is on or before Until, so Until itself
                    // is included.
                    Boolean f = DateTime.Compare(itemDate.ToDateTime(), myDate) <= 0 ? true : false;
                    if (!f) break;
                } while (true);
            }
            else
            {
                // Edit mode: the new hours come from the Saturday box, whatever weekday
                // currentCalendar falls on.
                byte byteValue = Convert.ToByte(txtSaturday.Text);
                currentCalendar.date = currentCalendar.date;
                currentCalendar.time = byteValue;
                Result ok = new BDailyOperation().calendarDaySet(currentCalendar);
                if (ok.ok)
                {
                    // On success the cached entry is patched in place rather than reloaded, and
                    // the window returns to add mode with the Saturday box reset to 8. On failure
                    // nothing changes and edit mode stays active.
                    ECalendar item = listCalendar.Where(i => i.id == currentCalendar.id).Single();
                    item.time = currentCalendar.time;
                    showCalendar();
                    btnEdit.Tag = 0;
                    btnEdit.Content = "ویرایش";
                    txtSaturday.Text = "8";
                }
            }
        }

        private void dgvCalendar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each mouse down on the grid moves both pickers to the day after the last stored
            // date, so the next range starts where the calendar ends.
            var shiftDate = new BDailyOperation().readLastDate();
            pdtpDateSetFrom.SelectedDate = PersianDate.Parse(shiftDate).AddDays(1);
            pdtpDateSetUntil.SelectedDate = this.pdtpDateSetFrom.SelectedDate;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Tag 0 enters edit mode for the selected day; any other value cancels edit mode and
            // resets the Saturday box.
            if (Convert.ToInt32(btnEdit.Tag) == 0)
            {
                currentCalendar = getCurrentCalendar();
                if (currentCalendar == null) return;
                // The date strings themselves are compared, so days on or before
                // PublicVariable.ToDayDate in string order quietly refuse editing.
                if (currentCalendar.date.CompareTo(PublicVariable.ToDayDate) <= 0) return;
                winParent.message = "مقدار ساعت کاری جدید را در روز شنبه وارد کنید";
                txtSaturday.Text = currentCalendar.time.ToString();
                btnEdit.Tag = 1;
                btnEdit.Content = "لغو ویرایش";
            }
            else
            {
                currentCalendar = null;
                btnEdit.Tag = 0;
                btnEdit.Content = "ویرایش";
                txtSaturday.Text = "8";
            }
        }

        private void txtSaturday_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed text that contains a non-digit. Digits can still be over 255 or
            // left empty, so btnAdd_Click checks the byte range again; the six handlers below do
            // the same for their boxes.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtSunday_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtMonday_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtTuesday_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtWednesday_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtThursday_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtFriday_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
    }
}
