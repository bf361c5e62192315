/*
 * Lists daily attendance records for a date range, optionally narrowed to one person, and lets the
 * user generate a day's records and edit one record's hours. showDailyOperation rereads
 * listDailyOperation from BDailyOperation and fills the grid and the total labels. It runs on load
 * and whenever either date or the person selection changes. Editing takes two clicks on btnEdit,
 * whose Tag holds the mode: the first click copies the selected row into the text boxes and keeps
 * its id, and the second validates with isValidate and sends the update. Every change in those
 * boxes reruns isValidate, so failing fields turn red while the user types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using EntityLayer;
using PersianCalendarWPF;
using BusinessLogicLayer;
using System.Text.RegularExpressions;

namespace FenlaTra
{
    public partial class WindowDefineDailyOperation : Window
    {
        /// <summary>
        /// Parent window; the result message of each business call is handed to its message member.
        /// </summary>
        MainWindow winParent;
        /// <summary>
        /// Rows currently behind the grid, after the person filter. getCurrentDailyOperation looks
        /// selected rows up here, so it must stay in step with the grid's ItemsSource.
        /// </summary>
        List<EDailyOperation> listDailyOperation = new List<EDailyOperation>();
        /// <summary>
        /// Id of the row loaded by the first edit click, which the save click sends. It only means
        /// something while btnEdit.Tag is 1.
        /// </summary>
        int currentDailyOperationId = 0;

        public WindowDefineDailyOperation(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        private void showDailyOperation()
        {
            // The pickers' dates are passed as strings. Each call does a fresh read, so the person
            // filter below always starts from the whole range.
            listDailyOperation = new BDailyOperation().readDailyOperation(pdtpFrom.SelectedDate.ToString(), pdtpUntil.SelectedDate.ToString());
            List<EDailyOperation> tempEmployer = new List<EDailyOperation>();

            // Index 0 is the all-people entry that showPersonel puts first, so only a later index
            // filters, matching on the combo's selected id.
            if (cmbPersonelProposal.SelectedIndex > 0)
            {
                tempEmployer = listDailyOperation.Where(i => i.personel.id == Convert.ToInt32(cmbPersonelProposal.SelectedValue)).ToList();
                listDailyOperation = tempEmployer;
            }

            if (listDailyOperation != null && listDailyOperation.Count > 0)
            {
                // The grid rows are anonymous objects, and the column indexes below follow the
                // property order written here; adding or moving a property shifts every header.
                // Present is derived rather than stored: with 8 required, 1 absent, 2 vacation and
                // 3 overtime it shows 8 - 1 - 2 + 3 = 8. The consumed column shows the stored
                // present value.
                dgvDailyOperation.ItemsSource = listDailyOperation.Select(j => new { id = j.id, name = j.personel.name + " " + j.personel.family, date = j.date, defult = j.defult, present = (j.defult - j.absent - j.vacation + j.overtime), vacation = j.vacation, disposal = j.disposal, absent = j.absent, overtime = j.overtime, consumed = j.present });
                dgvDailyOperation.Columns[0].Visibility = Visibility.Hidden;
                dgvDailyOperation.Columns[1].Header = "نام و نام خانوادگی";
                dgvDailyOperation.Columns[2].Header = "تاریخ";
                dgvDailyOperation.Columns[3].Header = "موظف";
                dgvDailyOperation.Columns[4].Header = "حضور";
                dgvDailyOperation.Columns[5].Header = "مرخصی";
                dgvDailyOperation.Columns[6].Header = "دراختیار";
                dgvDailyOperation.Columns[7].Header = "غیبت";
                dgvDailyOperation.Columns[8].Header = "اضافه کار";
                dgvDailyOperation.Columns[9].Header = "مصرف شده";

                // Columns 3 to 9 are the seven numeric columns; the name and date columns keep
                // their own width.
                for (int i = 3; i <= 9; i++)
                    dgvDailyOperation.Columns[i].Width = 90;

                int defult = listDailyOperation.Sum(s => s.defult);
                int absent = listDailyOperation.Sum(s => s.absent);
                int vacation = listDailyOperation.Sum(s => s.vacation);
                int overTime = listDailyOperation.Sum(s => s.overtime);
                int disposal = listDailyOperation.Sum(s => s.disposal);
                int consumed = listDailyOperation.Sum(s => s.present);
                // Present is worked out from the totals with the same formula as the per-row
                // column. Because the formula only adds and subtracts, this equals the sum of that
                // column.
                int present = defult - absent - vacation + overTime;
                lblSumAbsent.Text = absent.ToString();
                lblSumDefult.Text = defult.ToString();
                lblSumDisposal.Text = disposal.ToString();
                lblSumOverTime.Text = overTime.ToString();
                lblSumPresent.Text = present.ToString();
                lblSumVacation.Text = vacation.ToString();
                lblSumConsumed.Text = consumed.ToString();
            }
            else
            {
                // A range or person with no rows empties the grid and the sums.
                dgvDailyOperation.ItemsSource = null;
                foreach (var sum in new[] { lblSumAbsent, lblSumDefult, lblSumDisposal, lblSumOverTime, lblSumPresent, lblSumVacation, lblSumConsumed })
                    sum.Text = "0";
            }
        }

        /// <summary>
        /// Checks one day's entry against its required hours and turns the label of each failing
        /// field red. The colours are reset first so that only the current failures stay red. Empty
        /// or unreadable boxes count as zero.
        /// </summary>
        private bool isValidate(bool isSave)
        {
            lblDisposal.Foreground = Brushes.Black;
            lblOverTime.Foreground = Brushes.Black;
            lblVacation.Foreground = Brushes.Black;
            lblAbsent.Foreground = Brushes.Black;

            // A number too large for an int also fails to parse, so a twelve-digit entry reads as
            // zero here.
            int.TryParse(txtDefult.Text, out int defult);
            int.TryParse(txtVacation.Text, out int vacation);
            int.TryParse(txtOverTime.Text, out int overTime);
            int.TryParse(txtDisposal.Text, out int disposal);
            int.TryParse(txtAbsent.Text, out int absent);

            bool isOk = true;

            // No rule returns early; each one only marks its label and clears isOk, so every
            // failing field is coloured in one pass.
            if (absent > defult)
            {
                isOk = false;
                lblAbsent.Foreground = Brushes.Red;
            }
            // Disposal may also cover overtime: with 8 required and 2 overtime, up to 10 passes.
            if (disposal > defult + overTime)
            {
                isOk = false;
                lblDisposal.Foreground = Brushes.Red;
            }
            // Required hours plus overtime may not go above 18, so with 8 required the overtime
            // limit is 10. With more than 18 required hours this check fails even when overtime is
            // 0.
            if (overTime > (18 - defult))
            {
                isOk = false;
                lblOverTime.Foreground = Brushes.Red;
            }
            if (vacation > defult)
            {
                isOk = false;
                lblVacation.Foreground = Brushes.Red;
            }

            // Whether isSave is true or false, this fails when absent + disposal + vacation
            // exceeds required hours, and only the nonzero ones among them turn red. With 8
            // required and 3 each of absent, disposal and vacation, every single rule above
            // passes, but 9 > 8 fails here.
            if (!(!isSave || (absent + disposal + vacation <= defult)) || (!isSave && (absent + disposal + vacation > defult)))
            {
                isOk = false;
                if (absent > 0) lblAbsent.Foreground = Brushes.Red;
                if (disposal > 0) lblDisposal.Foreground = Brushes.Red;
                if (vacation > 0) lblVacation.Foreground = Brushes.Red;
            }

            return isOk;
        }

        private void showPersonel()
        {
            List<EPersonel> listPersonel = new List<EPersonel>();
            listPersonel = new BPersonel().readAll(true);
            // The placeholder with id 0 comes first, so index 0 and value 0 both stand for no
            // person filter.
            listPersonel.Insert(0, new EPersonel() { id = 0, name = "همه افراد" });
            cmbPersonelProposal.ItemsSource = null;

            if (listPersonel != null)
            {
                // Copies are built with the full name in name so DisplayMemberPath can show it;
                // family is left unset on these copies.
                cmbPersonelProposal.ItemsSource = listPersonel.Select(i => new EPersonel() { id = i.id, name = i.name + " " + i.family }).ToList();
                cmbPersonelProposal.SelectedValuePath = "id";
                cmbPersonelProposal.DisplayMemberPath = "name";
                cmbPersonelProposal.Text = "";
                // Selecting index 0 can raise SelectionChanged, which reloads the grid without a
                // filter.
                cmbPersonelProposal.SelectedIndex = 0;
                cmbPersonelProposal.SelectedItem = cmbPersonelProposal.Items[0];
                cmbPersonelProposal.SelectedValue = 0;
            }
        }

        private EDailyOperation getCurrentDailyOperation()
        {
            if (listDailyOperation == null || listDailyOperation.Count == 0)
                return null;
            if (dgvDailyOperation.SelectedIndex == -1)
                return null;

            var itemSelected = dgvDailyOperation.SelectedItem;
            // The grid holds anonymous objects, so the id is read by reflection and the real
            // entity is looked up in listDailyOperation.
            int currentId = (int)itemSelected.GetType().GetProperty("id").GetValue(itemSelected, null);

            var item = listDailyOperation.Where(i => i.id == currentId).ToList();
            // Zero matches and several matches both return null, so callers treat an ambiguous
            // selection like no selection.
            if (item.Count != 1)
                return null;

            return item.Single();
        }

        //Form
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting the pickers may raise their date-changed handlers, which reload. The
            // explicit call below makes sure the grid is filled either way.
            pdtpFrom.SelectedDate = PersianDate.Parse(PublicVariable.ToDayDate);
            pdtpUntil.SelectedDate = PersianDate.Parse(PublicVariable.ToDayDate);
            showDailyOperation();
            showPersonel();
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Result result = new Result();
            // Records are created only for the until date, not for the whole range. The message
            // goes to the parent whether or not the call succeeded, but the grid reloads only on
            // success.
            result = new BDailyOperation().createDailyOperation(pdtpUntil.SelectedDate.ToString());
            winParent.message = result.message;

            if (result.ok)
            {
                showDailyOperation();
            }
        }
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Tag 1 means a row is loaded and this click saves; any other value means this click
            // loads the selected row.
            if (Convert.ToInt32(btnEdit.Tag) == 1)
            {
                EDailyOperation currentDailyOperation = getCurrentDailyOperation();

                // A save still needs a grid selection, although the id sent comes from the load
                // step. With nothing selected the click does nothing and the button stays in save
                // mode.
                if (currentDailyOperation == null)
                    return;

                // On failure the boxes keep their values and the mode stays save, so the user can
                // correct the entry and click again.
                if (!isValidate(true))
                    return;

                // The update carries only the id and the four editable values. Required hours are
                // not sent, and the id is that of the row loaded for editing.
                EDailyOperation dailyOperation = new EDailyOperation();
                int.TryParse(txtAbsent.Text, out int absent);
                int.TryParse(txtVacation.Text, out int vacation);
                int.TryParse(txtOverTime.Text, out int overTime);
                int.TryParse(txtDisposal.Text, out int disposal);

                dailyOperation.id = currentDailyOperationId;
                dailyOperation.vacation = vacation;
                dailyOperation.overtime = overTime;
                dailyOperation.disposal = disposal;
                dailyOperation.absent = absent;

                Result result = new Result();
                result = new BDailyOperation().updateDailyOperation(dailyOperation);
                winParent.message = result.message;

                if (result.ok)
                {
                    showDailyOperation();
                }

                // The form is reset whether or not the update succeeded. Clearing each box raises
                // TextChanged, and once all boxes are empty isValidate leaves every label black.
                txtDefult.Text = "";
                txtDisposal.Text = "";
                txtOverTime.Text = "";
                txtVacation.Text = "";
                txtAbsent.Text = "";
                btnEdit.Tag = 0;
                btnEdit.Content = "ویرایش";
            }
            else
            {
                EDailyOperation currentDailyOperation = getCurrentDailyOperation();

                if (currentDailyOperation == null)
                    return;

                // Kept so the save click updates this row even if the grid selection moves in
                // between.
                currentDailyOperationId = currentDailyOperation.id;

                txtDefult.Text = currentDailyOperation.defult.ToString();
                txtDisposal.Text = currentDailyOperation.disposal.ToString();
                txtOverTime.Text = currentDailyOperation.overtime.ToString();
                txtVacation.Text = currentDailyOperation.vacation.ToString();
                txtAbsent.Text = currentDailyOperation.absent.ToString();
                btnEdit.Tag = 1;
                btnEdit.Content = "ذخیره";
            }
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void cmbPersonelProposal_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            showDailyOperation();
        }
        private void pdtpFrom_SelectedDateChanged(object sender, RoutedEventArgs e)
        {
            showDailyOperation();
        }
        private void pdtpUntil_SelectedDateChanged(object sender, RoutedEventArgs e)
        {
            showDailyOperation();
        }
        private void txtDefult_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Runs with isSave false and ignores the result; the call only recolours the labels.
            // The other four boxes do the same.
            isValidate(false);
        }
        private void txtVacation_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            isValidate(false);
        }
        private void txtDisposal_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            isValidate(false);
        }
        private void txtAbsent_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            isValidate(false);
        }
        private void txtOverTime_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            isValidate(false);
        }
        private void txtDefult_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text that contains any non-digit. The same filter is attached to all
            // five boxes.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        private void txtVacation_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        private void txtDisposal_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        private void txtAbsent_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        private void txtOverTime_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

    }
}
