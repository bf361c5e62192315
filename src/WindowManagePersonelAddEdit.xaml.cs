/*
 * Adds a new personnel record or edits an existing one, depending on isEditWindow, which the
 * caller sets along with person before the window loads. Window_Loaded copies person into the form
 * when editing. btnSavePerson_Click checks every field, writes the valid values back into that
 * same person object, and calls the business layer's create or update. The outcome is kept in
 * winResult for the caller to read after the window closes, and the PreviewTextInput handlers
 * limit the numeric boxes to digits.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PersianCalendarWPF;
using EntityLayer;
using BusinessLogicLayer;
using System.Windows.Interop;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowManagePersonelAddEdit.xaml
    /// </summary>
    public partial class WindowManagePersonelAddEdit : Window
    {
        /// <summary>
        /// نگهداری کردن پرسنل فعلی
        /// مریبوط به ترفند انتقال شی بین پنجره ها
        /// اطلاعات پرسنل که در صفحه ی قبلی کلیک شده
        /// </summary>
        public EPersonel person { get; set; } = new EPersonel();

        /// <summary>
        /// نگهداری کردن نتیجه پیغام های مختلف درخواست دهنده
        /// مربوط به ترفند انتقال شی دبین پنجره ها
        /// </summary>
        public Result winResult{ get; set; } = new Result();       

        /// <summary>
        /// پرسنل ادیت می شود یا اضافه می شود
        /// </summary>
        public bool isEditWindow { get; set; }
        public WindowManagePersonelAddEdit()
        {
            InitializeComponent();
        }

        #region event
        /// <summary>
        /// In add mode nothing is copied, so the form starts with its XAML defaults.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (isEditWindow)
            {
                txtName.Text = person.name;
                txtFamily.Text = person.family;
                txtFatherName.Text = person.father;
                if (person.gender)
                    rbtnMan.IsChecked = true;
                else rbtnWoman.IsChecked = true;
                // Dates are kept as strings; empty ones are skipped because they cannot be parsed,
                // leaving the picker unset.
                if (!string.IsNullOrEmpty(person.burth))
                    pdtBurthDate.SelectedDate = PersianDate.Parse(person.burth);
                if (!string.IsNullOrEmpty(person.employmentDate))
                    pdtEmploymentDate.SelectedDate = PersianDate.Parse(person.employmentDate);
                txtPlace.Text = person.place;
                txtGroup.Text = person.group;
                txtLastDegreeEducation.Text = person.LastDegreeEducation;
                // Numbers are shown through ToString, so a stored 0 appears as the text 0 and
                // passes the numeric checks again on save.
                txtMeliCode.Text = person.meliCode.ToString();
                txtTel.Text = person.tel.ToString();
                txtMobile.Text = person.mobile.ToString();
                txtPersonalCode.Text = person.personalCode.ToString();
                txtSalary.Text = person.salary.ToString();
                txtAddress.Text = person.address;


            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs every check before deciding instead of stopping at the first failure, focusing each
        /// failing name box in turn so the last one checked keeps focus; with name and father name
        /// both empty, focus ends in the father name box. Fields that pass are written into person
        /// even when others fail, so person can hold part of the edits after a failed save.
        /// </summary>
        private void btnSavePerson_Click(object sender, RoutedEventArgs e)
        {
            bool isOk = true;


            if(txtName.Text != "")
                person.name = txtName.Text;
            else
            {
                isOk = false;
                txtName.Focus();
            }

            if (txtFamily.Text != "")
                person.family = txtFamily.Text;
            else
            {
                isOk = false;
                txtFamily.Focus();
            }

            if (txtFatherName.Text != "")
                person.father = txtFatherName.Text;
            else
            {
                isOk = false;
                txtFatherName.Focus();
            }

            // Only an explicit woman choice gives false; the man choice, or neither, gives true.
            if (rbtnWoman.IsChecked == true)            
                person.gender = false;            
            else
                person.gender = true;
            
            // The picked dates are stored in string form, which Window_Loaded later reads back
            // with PersianDate.Parse.
            person.burth = pdtBurthDate.SelectedDate.ToString();
            person.employmentDate = pdtEmploymentDate.SelectedDate.ToString();

            // Place, group and education are optional and stored as empty strings when left blank.
            if (txtPlace.Text != "")
                person.place = txtPlace.Text;
            else
            {
                person.place = "";
            }

            if (txtGroup.Text != "")
                person.group = txtGroup.Text;
            else
            {
                person.group = "";
            }

            if (txtLastDegreeEducation.Text != "")
                person.LastDegreeEducation = txtLastDegreeEducation.Text;
            else
            {
                person.LastDegreeEducation = "";
            }

            // The input filters let only digit characters be typed into this box, but pasted
            // text is not filtered, so a box that does not parse counts as missing.
            if (long.TryParse(txtMeliCode.Text, out long meliCode))
                person.meliCode = meliCode;
            else
            {
                isOk = false;
            }

            if (long.TryParse(txtTel.Text, out long tel))
                person.tel = tel;
            else
            {
                isOk = false;
            }

            if (long.TryParse(txtMobile.Text, out long mobile))
                person.mobile = mobile;
            else
            {
                isOk = false;
            }

            // Personal code is optional: blank stores 0, but non-blank text must fit an int, so
            // 2000000000 passes while 3000000000 fails.
            if (txtPersonalCode.Text != "")
            {
                if (int.TryParse(txtPersonalCode.Text, out int personalCode)) person.personalCode = personalCode; else isOk = false;
            }
            else
            {
                person.personalCode = 0;
            }

            // Salary is required and must fit a long; a blank box fails TryParse and takes focus.
            if (long.TryParse(txtSalary.Text, out long salary))
                person.salary = salary;
            else
            {
                isOk = false;
                txtSalary.Focus();
            }

            if (txtAddress.Text != "")
                person.address = txtAddress.Text;
            else
            {
                isOk = false;
            }

            // The business layer is reached only when every check passed; any exception is caught,
            // a general error is shown and the window stays open.
            if (isOk)
            {
                try
                {
                    BPersonel b = new BPersonel();

                    // Edit updates by the id already carried in person, while add creates a new
                    // record; the window closes only on success, so the caller can read winResult.
                    if (isEditWindow)
                        winResult = b.update(person, person.id);
                    else winResult = b.create(person);

                    if (!winResult.ok)
                        MessageBox.Show(winResult.message);
                    else
                        Close();
                }
                catch
                {
                    MessageBox.Show("متاسفانه سیستم با خطا مواجه شد.");

                }
            }
            else
            {
                MessageBox.Show(" پر کردن فیلدهای مشخص شده الزامی است ");
            }
        }

        /// <summary>
        /// Setting Handled discards the typed text when it contains any character outside the ASCII
        /// digits 0 to 9: "12" goes through, while "1a" or Persian digits are dropped whole.
        /// </summary>
        private void txtMeliCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtTel_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtMobile_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtPersonalCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtSalary_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        #endregion
    }
}
