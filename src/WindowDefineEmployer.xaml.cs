/*
 * Maintains the list of employers: it loads them all when the window opens, shows them in a grid,
 * and uses one form both to create an employer and to edit the selected one. btnAdd.Tag chooses
 * between create and edit. btnEdit toggles edit mode: its first click copies the selected employer
 * into the boxes and records currentEditEmployerId, and its second click cancels through
 * clearEmployer. After a successful save the list is read again from BEmployer and the form is
 * cleared, which also ends edit mode.
 */
using BusinessLogicLayer;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace FenlaTra
{
    public partial class WindowDefineEmployer : Window
    {
        MainWindow winParent;
        /// <summary>
        /// Full list as last read from BEmployer. showEmployer renders it, and getCurrentEmployer
        /// looks selections up in it.
        /// </summary>
        List<EEmployer> listEmployer = new List<EEmployer>();
        /// <summary>
        /// Id sent with an edit. It is only valid while btnAdd.Tag is 1, and clearEmployer resets
        /// it to 0.
        /// </summary>
        int currentEditEmployerId = 0;


        public WindowDefineEmployer(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        //General
        private void showEmployer()
        {
            // A null or empty list leaves the grid showing whatever it held before.
            if (listEmployer != null && listEmployer.Count > 0)
            {
                int counter = 1;
                // ToList runs the projection once, so counter numbers the rows 1, 2, 3 in list
                // order; each later enumeration would otherwise keep counting upward. Empty extra
                // addresses become null, which String.Join treats as empty, so the addresses A,
                // empty and C display as A, a line break, then C.
                dgvEmployer.ItemsSource = listEmployer.Select(i => new { id = i.id, row = counter++, company = i.companyName, eco = i.economicCode, address = String.Join("", i.address1, (i.address2 == "" ? null : "\n" + i.address2), (i.address3 == "" ? null : "\n" + i.address3)) }).ToList();
                dgvEmployer.Columns[0].Visibility = Visibility.Hidden;
                dgvEmployer.Columns[1].Header = "ردیف";
                dgvEmployer.Columns[2].Header = "نام کارفرما";
                dgvEmployer.Columns[3].Header = "کد اقتصادی";
                dgvEmployer.Columns[4].Header = "آدرس ها";
            }
        }

        private void clearEmployer()
        {
            txtEmployerCompanyName.Text = "";
            txtEmployerEcomonicCode.Text = "";
            txtEmployerAdress1.Text = "";
            txtEmployerAdress2.Text = "";
            txtEmployerAdress3.Text = "";
            // Resetting both Tags to 0 ends edit mode, so the next add creates a new employer.
            currentEditEmployerId = 0;
            btnAdd.Tag = 0;
            btnEdit.Tag = 0;
            btnEdit.Content = "ویرایش";
        }

        private EEmployer getCurrentEmployer()
        {
            if (listEmployer == null || listEmployer.Count == 0)
                return null;
            if (dgvEmployer.SelectedIndex == -1)
                return null;

            var itemSelected = dgvEmployer.SelectedItem;
            // Grid rows are anonymous objects, so the id is read by reflection and matched back to
            // the entity. Zero or several matches give null.
            int currentId = (int)itemSelected.GetType().GetProperty("id").GetValue(itemSelected, null);

            var item = listEmployer.Where(i => i.id == currentId).ToList();
            if (item.Count != 1)
                return null;

            return item.Single();
        }


        //Form
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            listEmployer = new BEmployer().readAll();
            showEmployer();
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            bool isOk = true;

            // Checking stops at the first empty required field and focuses it. The second and
            // third addresses may be left empty.
            if (txtEmployerCompanyName.Text == "")
            {
                isOk = false;
                txtEmployerCompanyName.Focus();
            }
            else if (txtEmployerEcomonicCode.Text == "")
            {
                isOk = false;
                txtEmployerEcomonicCode.Focus();
            }
            else if (txtEmployerAdress1.Text == "")
            {
                isOk = false;
                txtEmployerAdress1.Focus();
            }

            if (isOk)
            {
                EEmployer employer = new EEmployer();
                employer.companyName = txtEmployerCompanyName.Text;
                employer.economicCode = txtEmployerEcomonicCode.Text;
                employer.address1 = txtEmployerAdress1.Text;
                employer.address2 = txtEmployerAdress2.Text;
                employer.address3 = txtEmployerAdress3.Text;

                Result result = new Result();

                // Only the first edit click sets Tag to 1, so this path updates the employer
                // loaded at that point.
                if (Convert.ToInt32(btnAdd.Tag) == 1)
                {
                    employer.id = currentEditEmployerId;
                    result = new BEmployer().editEmployer(employer);
                }
                else
                {
                    result = new BEmployer().create(employer);
                }

                winParent.message = result.message;

                // On failure the form keeps its values and its mode, so the entry can be corrected
                // and saved again.
                if (result.ok)
                {
                    listEmployer = new BEmployer().readAll();
                    showEmployer();
                    clearEmployer();
                }
            }
        }
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToInt32(btnEdit.Tag) == 0)
            {
                EEmployer currentEmployer = getCurrentEmployer();

                // Without a selected row the user is prompted through the parent's message, and
                // the mode stays unchanged.
                if (currentEmployer == null)
                {
                    winParent.message = "یک ردیف از لیست کارفرما ها را انتخاب کنید";
                    return;
                }

                currentEditEmployerId = currentEmployer.id;
                txtEmployerCompanyName.Text = currentEmployer.companyName;
                txtEmployerEcomonicCode.Text = currentEmployer.economicCode;
                txtEmployerAdress1.Text = currentEmployer.address1;
                txtEmployerAdress2.Text = currentEmployer.address2;
                txtEmployerAdress3.Text = currentEmployer.address3;
                btnAdd.Tag = 1;
                btnEdit.Tag = 1;
                btnEdit.Content = "لغو ویرایش";
            }
            else
            {
                clearEmployer();
            }
        }
        private void txtEmployerEcomonicCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only digits can be typed into the economic code.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

    }
}
