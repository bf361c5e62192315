/*
 * Shows a window for listing, adding, editing and bulk-importing contracts, each tied to an
 * employer. On load it fills the grid, resets the form and fills the employer combo, in that
 * order. Row selection, combo matching and the form all use the anonymous objects built from the
 * cached lists. btnEdit.Tag works as a mode flag: 0 means new entry and 1 means editing. In edit
 * mode btnAdd_Click sends currentEditContractId through the same addContract call used for new
 * contracts. Text boxes for amounts and urgency days filter typed characters, and saving checks
 * the fields again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows.Controls;
using EntityLayer;
using BusinessLogicLayer;
using Microsoft.Win32;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowDefineContract.xaml
    /// </summary>
    public partial class WindowDefineContract : Window
    {
        /// <summary>
        /// Id of the contract loaded into the form; it is set in btnEdit_Click and only copied into
        /// the saved contract while btnEdit.Tag is 1.
        /// </summary>
        int currentEditContractId;
        /// <summary>
        /// Owning window; error and status text goes to its message property.
        /// </summary>
        MainWindow winParent;
        List<EEmployer> listEmployer = new List<EEmployer>();
        /// <summary>
        /// Cache of the last BContract().readAll() result; getCurrentContract maps the selected
        /// grid row back to an entity through it.
        /// </summary>
        List<EContract> listContact = new List<EContract>();

        public WindowDefineContract(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        private void showContract()
        {
            // The list is refreshed each time the grid is shown, so rows added, edited or imported
            // appear right away.
            listContact = new BContract().readAll();
            if (listContact == null)
            {
                dgvContract.ItemsSource = null;
            }
            else
            {
                // The grid is bound to anonymous objects, so its column indexes follow the order
                // of the properties below, with id at 0. Reordering the projection breaks the
                // header assignments. Urgency joins the four day counts with spaces, so 3, 5, 7
                // and 10 show as "3 5 7 10".
                dgvContract.ItemsSource = listContact.Select(i => new
                {
                    i.id,
                    CompanyName = i.employer.companyName,
                    i.code,
                    i.title,
                    i.startDate,
                    i.endtDate,
                    i.preNumber,
                    i.amount,
                    Urgency = i.dayUrgencyN + " " + i.dayUrgencyU + " " + i.dayUrgencyH + " " + i.dayUrgencyE

                }).ToList();
                // Column 0 is the id; it stays bound for row lookup but is hidden.
                dgvContract.Columns[0].Visibility = System.Windows.Visibility.Hidden;
                dgvContract.Columns[1].Header = "کارفرما";
                dgvContract.Columns[2].Header = "شماره قرارداد";
                dgvContract.Columns[3].Header = "عنوان قرارداد";
                dgvContract.Columns[4].Header = "تاریخ شروع";
                dgvContract.Columns[5].Header = "تاریخ پایان";
                dgvContract.Columns[6].Header = "پیش کد";
                dgvContract.Columns[7].Header = "مبلغ قرارداد";
                dgvContract.Columns[8].Header = "زمان فوریت ها";
            }
        }

        private void fillEmployer()
        {
            listEmployer = new BEmployer().readAll();
            // Each item exposes id, which is used as SelectedValue, and a display name formed as
            // company name followed by address1 in parentheses. FillContract finds items again by
            // reading this id property.
            cmbEmployer.ItemsSource = (listEmployer == null ? null : listEmployer.Select(i => new
            {
                id = i.id,
                fullName = i.companyName + "(" + i.address1 + ")"
            }).ToList());
            cmbEmployer.SelectedValuePath = "id";
            cmbEmployer.DisplayMemberPath = "fullName";
        }

        private EContract getCurrentContract()
        {
            // Returns null if no employers are loaded, if no row is selected, or if the selected
            // id does not match exactly one cached contract.
            if (listEmployer == null || listEmployer.Count == 0) return null;
            if (dgvContract.SelectedIndex == -1) return null;
            var value = dgvContract.SelectedItem;
            // The selected item is an anonymous type, so its id is read by reflection.
            int currentId = (int)value.GetType().GetProperty("id").GetValue(value, null);
            var result = listContact.Where(i => i.id == currentId).ToList();
            if (result.Count() != 1) return null;
            return result.Single();
        }

        private void FillContract(EContract contract)
        {
            // Clearing the selection first means the combo stays empty when no employer item has
            // the contract's employer id. This depends on fillEmployer having already filled the
            // combo.
            cmbEmployer.SelectedIndex = -1;
            foreach (object item in cmbEmployer.Items)
            {
                if ((int)item.GetType().GetProperty("id").GetValue(item, null) == contract.employer.id)
                {
                    cmbEmployer.SelectedItem = item;
                    break;
                }
            }
            txtCode.Text = contract.code;
            txtTitle.Text = contract.title;
            txtAmount.Text = contract.amount;
            txtUrgencyN.Text = contract.dayUrgencyN.ToString();
            txtUrgencyU.Text = contract.dayUrgencyU.ToString();
            txtUrgencyH.Text = contract.dayUrgencyH.ToString();
            txtUrgencyE.Text = contract.dayUrgencyE.ToString();
            txtPreNumber.Text = contract.preNumber;
            // Dates are stored as the string form of a PersianDate, as written in btnAdd_Click,
            // and are parsed back here.
            pdtpStartDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(contract.startDate);
            pdtpEndDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(contract.endtDate);
            // 0, 1 and 2 map to the hide, optional and mandatory radios. Any other value leaves
            // the radios as they were.
            switch (contract.costCenter)
            {
                case 0: rdbCostCenterHide.IsChecked = true; break;
                case 1: rdbCostCenterOptimal.IsChecked = true; break;
                case 2: rdbCostCenterMandatory.IsChecked = true; break;
            }
            switch (contract.licenseCode)
            {
                case 0: rdbLicenseCodeHide.IsChecked = true; break;
                case 1: rdbLicenseCodeOptimal.IsChecked = true; break;
                case 2: rdbLicenseCodeMandatory.IsChecked = true; break;
            }
            // Switches the window into edit mode, so the edit button now cancels and the next save
            // carries currentEditContractId.
            btnEdit.Content = "لغو ویرایش";
            btnEdit.Tag = 1;
        }

        private void clearContract()
        {
            cmbEmployer.SelectedItem = null;
            cmbEmployer.SelectedIndex = -1;
            txtCode.Text = "";
            txtTitle.Text = "";
            txtAmount.Text = "";
            txtUrgencyN.Text = "";
            txtUrgencyU.Text = "";
            txtUrgencyH.Text = "";
            txtUrgencyE.Text = "";
            txtPreNumber.Text = "";
            // Both date pickers reset to today's date taken from PublicVariable.ToDayDate.
            pdtpStartDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(PublicVariable.ToDayDate);
            pdtpEndDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(PublicVariable.ToDayDate);
            rdbCostCenterHide.IsChecked=true;
            rdbCostCenterOptimal.IsChecked = false ;
            rdbCostCenterMandatory.IsChecked = false;
            rdbLicenseCodeHide.IsChecked = true;
            rdbLicenseCodeOptimal.IsChecked =false ;
            rdbLicenseCodeMandatory.IsChecked = false;
            // Tag 0 returns the window to new-entry mode, so the next save has no id.
            btnEdit.Content = "ویرایش ";
            btnEdit.Tag = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showContract();
            // clearContract runs before fillEmployer, so the combo reset happens before it has
            // items. getCurrentContract needs listEmployer, which is set only by fillEmployer.
            clearContract();
            fillEmployer();
        }

        private void btnImportFromExcel_Click(object sender, RoutedEventArgs e)
        {
            List<EContract> listContracts = new List<EContract>();
            SaveFileDialog sf = new SaveFileDialog();
            OpenFileDialog of = new OpenFileDialog();
            // Yes saves a blank template, No imports a filled workbook, and Cancel does nothing.
            MessageBoxResult mes = MessageBox.Show("آیا نیاز به فایل اکسل خام دارید؟", "", MessageBoxButton.YesNoCancel);
            if (mes == MessageBoxResult.Yes)
            {
                sf.FileName = "contract.xlsx";
                sf.Filter = "Excel File (*.xlsx) |  *.xlsx";
                if (sf.ShowDialog() == true)
                {
                    string fileName = sf.FileName;
                    // Any existing file at the chosen path is removed before the template bytes
                    // from Reports\contract.xlsx under the application folder are written there.
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    byte[] imageData = new Fileing().imageToStream(AppDomain.CurrentDomain.BaseDirectory + "\\Reports\\contract.xlsx");
                    FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                    fs.Write(imageData, 0, imageData.Length);
                    fs.Close();
                }
            }
            else if (mes == MessageBoxResult.No)
            {
                of.Filter = "Excel File (*.xlsx) |  *.xlsx";
                if (of.ShowDialog() == true)
                {
                    string filename = of.FileName;
                    // A null list is treated as no rows; otherwise the bulk create's message is
                    // shown and the grid is reloaded.
                    listContracts = new BExcelFile().loadContractFromExcel(filename);
                    if (listContracts != null)
                    {
                        Result result = new BExcelFile().createMultiConteract(listContracts);
                        winParent.message = result.message;
                        showContract();
                    }
                    else
                        winParent.message = "هیچ ردیفی اضافه نشد";
                }
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            bool check = true;
            // Fields are checked in a fixed order. The first failing field gets focus and nothing
            // is saved, and no message is shown.
            if (cmbEmployer.SelectedIndex < 0)
            {
                check = false; cmbEmployer.Focus();
            }
            else
            {

                int employerId = Convert.ToInt32(cmbEmployer.SelectedValue);
                if (txtCode.Text == "")
                {
                    check = false; txtCode.Focus();
                }
                else if (txtTitle.Text == "")
                {
                    check = false; txtTitle.Focus();
                }
                else if (txtAmount.Text == "")
                {
                    check = false; txtAmount.Focus();
                }
                else if (txtPreNumber.Text == "")
                {
                    check = false; txtPreNumber.Focus();
                }
                else if (!byte.TryParse(txtUrgencyN.Text, out _))
                {
                    check = false; txtUrgencyN.Focus();
                }
                else if (!byte.TryParse(txtUrgencyU.Text, out _))
                {
                    check = false; txtUrgencyU.Focus();
                }
                else if (!byte.TryParse(txtUrgencyH.Text, out _))
                {
                    check = false; txtUrgencyH.Focus();
                }
                else if (!byte.TryParse(txtUrgencyE.Text, out _))
                {
                    check = false; txtUrgencyE.Focus();
                }
                else if (check == true)
                {
                    EContract contract = new EContract();
                    contract.code = txtCode.Text;
                    contract.title = txtTitle.Text;
                    // Thousands separators are removed, so "1,500,000" is stored as "1500000".
                    contract.amount = txtAmount.Text.Replace(",", "");
                    contract.startDate = pdtpStartDate.SelectedDate.ToString();
                    contract.endtDate = pdtpEndDate.SelectedDate.ToString();
                    contract.preNumber = txtPreNumber.Text;
                    // Each urgency value fits a byte (0 to 255); the checks above stop anything else.
                    contract.dayUrgencyN = Convert.ToByte(txtUrgencyN.Text);
                    contract.dayUrgencyU = Convert.ToByte(txtUrgencyU.Text);
                    contract.dayUrgencyH = Convert.ToByte(txtUrgencyH.Text);
                    contract.dayUrgencyE = Convert.ToByte(txtUrgencyE.Text);
                    // Any case that is neither hide nor optional is saved as 2 (mandatory); the
                    // license code uses the same mapping.
                    if (rdbCostCenterHide.IsChecked == true) contract.costCenter = 0;
                    else if (rdbCostCenterOptimal.IsChecked == true) contract.costCenter = 1;
                    else contract.costCenter = 2;
                    if (rdbLicenseCodeHide.IsChecked == true) contract.licenseCode = 0;
                    else if (rdbLicenseCodeOptimal.IsChecked == true) contract.licenseCode = 1;
                    else contract.licenseCode = 2;
                    Result result = new Result();
                    // In edit mode the contract keeps the id taken from the selected row; in
                    // new-entry mode id is left at its default.
                    if (Convert.ToInt32(btnEdit.Tag) == 1)
                        contract.id = currentEditContractId;
                    result = new BContract().addContract(contract, employerId);
                    // On success the grid reloads and the form returns to new-entry mode. On
                    // failure the form keeps its values so the user can correct them.
                    if (result.ok)
                    {
                        showContract();
                        clearContract();
                    }
                    else
                        winParent.message = result.message;
                }
            }
        }
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Tag 0 loads the selected row into the form. Tag 1 cancels editing by clearing the
            // form, which also sets Tag back to 0.
            if (Convert.ToInt32(btnEdit.Tag) == 0)
            {
                EContract contract = getCurrentContract();
                if (contract == null)
                {
                    winParent.message = "برای ویرایش، یک ردیف از لیست قرارداد ها را انتخاب کنید";
                    return;
                }
                currentEditContractId = contract.id;
                FillContract(contract);
            }
            else
            {
                clearContract();
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void txtAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled rejects the input. Any typed text that contains a
            // character outside 0–9 is refused, so "7" passes but "-" or "." does not. The four
            // urgency boxes below use the same rule.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtUrgencyN_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtUrgencyU_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtUrgencyH_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtUrgencyE_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
    }
}
