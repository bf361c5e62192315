/*
 * Dialog for entering or editing one purchase item or service request, held in currentBuyService.
 * Window_Loaded fills the category, unit and supply place lists. When isEditWindow is set, it also
 * copies the stored values into the controls. Choosing a category narrows the supply place list to
 * places linked to that category, and the days-needed box and the date picker update each other.
 * Save validates the inputs, writes them back into currentBuyService and sets winResult.ok to true
 * before closing, while Exit closes with ok false and leaves currentBuyService untouched.
 */
using BusinessLogicLayer;
using EntityLayer;
using PersianCalendarWPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowActivityBuyService.xaml
    /// </summary>
    public partial class WindowActivityBuyService : Window
    {
        public EBuyService currentBuyService { get; set; } = new EBuyService();
        public Result winResult { get; set; } = new Result();
        /// <summary>
        /// Holds every supply place from the last reload; fillSupplyPlaceBuyService filters this
        /// list for each category instead of reading the places again.
        /// </summary>
        List<ESupplyPlace> listSupplyPlace = new List<ESupplyPlace>();
        #region Read/Fill/Assign
        /// <summary>
        /// Picture chosen in this dialog; it reaches currentBuyService only on Save, so a picture
        /// picked before Exit is dropped.
        /// </summary>
        EAtachFile currentPicture;
        public bool isEditWindow { get; set; } = false;
        public bool isManager { get; set; }
        MainWindow winParent;
        public WindowActivityBuyService(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }
        private void readFillSupplyPlaceAndCategory()
        {
            // fill combobox for category
            cmbBuyServiceCategory.ItemsSource = new BSupplyPlace().readAllCategory().Where(i => i.type == true).ToList();
            cmbBuyServiceCategory.SelectedValuePath = "id";
            cmbBuyServiceCategory.DisplayMemberPath = "name";
            // Clearing the index and text leaves no category chosen, so after a reload from
            // btnSupplyPlace_Click the user picks the category again.
            cmbBuyServiceCategory.SelectedIndex = -1;
            cmbBuyServiceCategory.Text = "";
            // read supply place
            listSupplyPlace = new BRequest().readSupplyPlace();
        }
        /// <summary>
        /// Filters the cached places by category id: with category 3, only places whose category
        /// list holds an entry with id 3 are offered. The place selection is cleared each time.
        /// </summary>
        private void fillSupplyPlaceBuyService(int category)
        {
            // If readSupplyPlace gave null, the place list is left as it was.
            if (listSupplyPlace == null)
                return;
            cmbSupplyPlaceBuyService.ItemsSource = listSupplyPlace.Where(i => i.category.Any(j => j.id == category)).ToList();
            cmbSupplyPlaceBuyService.SelectedValuePath = "id";
            cmbSupplyPlaceBuyService.DisplayMemberPath = "name";
            cmbSupplyPlaceBuyService.Text = "";
            cmbSupplyPlaceBuyService.SelectedIndex = -1;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            readFillSupplyPlaceAndCategory();
            // read pre define value buyservice Unit
            var listUnit = new List<string>();
            // Fixed unit choices; Save stores the combo's Text, not an index into this list.
            listUnit.Add("عدد");
            listUnit.Add("متر");
            listUnit.Add("کیلو");
            listUnit.Add("ست");
            listUnit.Add("شاخه");
            listUnit.Add("بسته");
            listUnit.Add("شیت");
            listUnit.Add("لیتر");
            listUnit.Add("سایر");
            cmbUnitBuyService.ItemsSource = listUnit;
            if (isEditWindow)
            {
                txtTechnicalDescriptionBuyService.Text = currentBuyService.technicalDescription;
                txtNumberBuyService.Text = currentBuyService.no.ToString();
                cmbUnitBuyService.Text = currentBuyService.unit;
                // Save writes the picker back, so the stored need-by date is shown first.
                if (currentBuyService.requiredDate != null)
                    pdtpRequireDateBuyService.SelectedDate = PersianDate.Parse(currentBuyService.requiredDate);
                // The category is found by matching ids against the loaded items, and the place
                // list is filled for it before the place loop below runs, because that loop
                // searches those items.
                cmbBuyServiceCategory.SelectedIndex = -1;
                foreach (ESupplyCategory item in cmbBuyServiceCategory.Items)
                {
                    if (item.id == currentBuyService.supplyPlaceCategory.id)
                    {
                        cmbBuyServiceCategory.SelectedItem = item;
                        fillSupplyPlaceBuyService(item.id);
                        break;
                    }
                }
                foreach (ESupplyPlace item in cmbSupplyPlaceBuyService.Items)
                {
                    // supplyPlace is read with ?. so a stored entry without a place simply leaves
                    // none selected; the category above has no such guard, so edit mode expects
                    // one to be set.
                    if (item.id == currentBuyService.supplyPlace?.id)
                    {
                        cmbSupplyPlaceBuyService.SelectedItem = item;
                        break;
                    }
                }
                currentPicture = currentBuyService.picture;
                if (currentBuyService.picture!=null)
                    lblFilePicture.Content = "عکس از قطعه (1)";
                else lblFilePicture.Content = "عکس از قطعه (0)";
            }
            else
            {
                // A new entry only shows a description the caller may have preset in
                // currentBuyService; the other fields start empty.
                txtTechnicalDescriptionBuyService.Text = currentBuyService.technicalDescription;
            }
        }

        #endregion
        #region Event Forms
        /// <summary>
        /// Exit
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Callers tell Exit from Save by winResult.ok.
            winResult.ok = false;
            this.Close();
        }

        private void txtDaysNeed_TextChanged(object sender, TextChangedEventArgs e)
        {
            long.TryParse(txtDaysNeed.Text, out long days);
            // Caps the count at one year: typing 400 resets the box to 365 and the date to today
            // plus 365 days.
            if (days > 365)
            {
                days = 365;
                txtDaysNeed.Text = "365";
            }
            // An empty or unreadable box counts as 0 days, so clearing the text sets the required date to today.
            pdtpRequireDateBuyService.SelectedDate = PersianDate.Parse(PublicVariable.ToDayDate).AddDays((int)days);
        }

        private void pdtpCommitmentDate_SelectedDateChanged(object sender, RoutedEventArgs e)
        {
            // Works in the opposite direction to txtDaysNeed_TextChanged: the picked date and
            // today go to Divert.differentDate, and its result is shown in the days box.
            txtDaysNeed.Text = Divert.differentDate(pdtpRequireDateBuyService.SelectedDate.ToString(), PublicVariable.ToDayDate).ToString();
        }

        private void cmbBuyServiceCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Convert.ToInt32 turns a null SelectedValue into 0, so clearing the category filters
            // the places by id 0.
            int temp = Convert.ToInt32(cmbBuyServiceCategory.SelectedValue);
            fillSupplyPlaceBuyService(temp);
        }
        /// <summary>
        /// Save and Close
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (txtTechnicalDescriptionBuyService.Text == "")
            {
                winParent.message = "شرح فنی را مشخص کنید";
                txtTechnicalDescriptionBuyService.Focus();
                return;
            }
            if (!int.TryParse(txtNumberBuyService.Text, out _))
            {
                winParent.message = "تعداد لازم را بنویسید";
                txtNumberBuyService.Focus();
                return;
            }
            // Unlike the checks above, this one sets no message and only moves focus.
            if (cmbBuyServiceCategory.SelectedIndex == -1)
            {
                cmbBuyServiceCategory.Focus();
                return;
            }
            currentBuyService.technicalDescription = txtTechnicalDescriptionBuyService.Text;
            // Reaching this line needs a number, because of the check above, so the fallback
            // to 1 is never taken here. The PreviewTextInput filter lets only digits be typed.
            currentBuyService.no = txtNumberBuyService.Text == "" ? 1 : Convert.ToInt32(txtNumberBuyService.Text);
            currentBuyService.unit = cmbUnitBuyService.Text;
            currentBuyService.requiredDate = pdtpRequireDateBuyService.SelectedDate.ToString();
            // The applicant is always the logged-in user, also when an existing entry is edited.
            currentBuyService.aplicant = new EUser();
            currentBuyService.aplicant.id = PublicVariable.gUserId;
            // A fresh object carrying only the id replaces any loaded category, so its other
            // fields are not kept.
            currentBuyService.supplyPlaceCategory = new ESupplyCategory();
            currentBuyService.supplyPlaceCategory.id = Convert.ToInt32(cmbBuyServiceCategory.SelectedValue);
            // With no place chosen, supplyPlace keeps its earlier value instead of being set to
            // null.
            if (cmbSupplyPlaceBuyService.SelectedIndex != -1)
            {
                currentBuyService.supplyPlace = new ESupplyPlace();
                currentBuyService.supplyPlace.id = Convert.ToInt32(cmbSupplyPlaceBuyService.SelectedValue);
            }
            currentBuyService.picture = currentPicture;
            winResult.ok = true;
            this.Close();
        }

        private void btnFileBuyService_Click(object sender, RoutedEventArgs e)
        {
            var winUpDown = new WindowFileUpDown(winParent);
            // Both branches use page type 1; the only difference is that an existing picture is
            // passed in as an old file.
            if (currentPicture != null)
            {
                winUpDown.listOldFile.Add(currentPicture);
                winUpDown.pageTypeLoad = 1;
            }
            else
                //Not exist User any File
                winUpDown.pageTypeLoad = 1;
            winUpDown.ShowDialog();
            // Only exactly one new file replaces the picture; none or several leave currentPicture
            // and the label as they were.
            if (winUpDown.listNewFile.Count() == 1)
            {
                // Just for One Photo
                currentPicture = winUpDown.listNewFile.Single();
                currentPicture.fileGroup = Definitions.fileGroup.Picture;
                lblFilePicture.Content = "عکس از قطعه (1)";
                return;
            }
        }
        private void txtNumberBuyService_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any non-digit character, so such typed input is marked handled
            // and dropped.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);

        }
        private void btnSupplyPlace_Click(object sender, RoutedEventArgs e)
        {
            var winDefSupply = new WindowDefineSupplyPlace(winParent);
            winDefSupply.ShowDialog();
            // Reloads both lists so that places defined in that dialog appear; this also clears
            // the category selection.
            readFillSupplyPlaceAndCategory();
        }
        #endregion

        private void txtDaysNeed_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same digits-only filter as the count box.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
    }
}
