/*
 * A WPF window for listing, adding and editing supply places and for managing the supply
 * categories they belong to, all through BSupplyPlace. On load it reads the categories, fills the
 * grid of places and then fills the checkbox list of categories. supplyCategoryIds holds the ids
 * of the checked categories and is shared by the checkboxes, the add/edit save and the category
 * rename button. btnEdit.Tag switches the form between add mode (0) and edit mode (1), and
 * currentSupplyId carries the id of the place being edited. Each outcome is reported by setting
 * winParent.message.
 */
using BusinessLogicLayer;
using EntityLayer;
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
    /// Interaction logic for WindowDefineSupplyPlace.xaml
    /// </summary>
    public partial class WindowDefineSupplyPlace : Window
    {
        /// <summary>
        /// Parent window that receives status and validation messages through its message property.
        /// </summary>
        private MainWindow winParent;
        private Result winResult = new Result();
        private List<ESupplyCategory> listCategory = new List<ESupplyCategory>();
        /// <summary>
        /// Ids of the categories currently checked. fillCategoryList reads it to set check marks,
        /// and save sends it with the place.
        /// </summary>
        private List<int> supplyCategoryIds = new List<int>();
        private List<ESupplyPlace> listSupplyPlace = new List<ESupplyPlace>();
        /// <summary>
        /// Id of the place loaded for editing. It is 0 outside edit mode and is copied into the
        /// entity only when btnEdit.Tag is 1.
        /// </summary>
        private int currentSupplyId = 0;
        public WindowDefineSupplyPlace(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }
        /// <summary>
        /// Replaces the cached categories only, so fillCategoryList must run afterwards for the
        /// list box to show them.
        /// </summary>
        private void readCategory()
        {
            listCategory = new BSupplyPlace().readAllCategory();
        }
        /// <summary>
        /// Grid rows are anonymous objects, so the id is read by reflection from their "id"
        /// property and then matched against listSupplyPlace. The result is null when nothing is
        /// selected or when the id matches zero or several places.
        /// </summary>
        private ESupplyPlace getCurrentSupplyPlace()
        {
            if (dgvSuppluPlace.SelectedIndex == -1)
                return null;
            var CurrentItem = dgvSuppluPlace.SelectedItem;
            int currentItemId = (int)CurrentItem.GetType().GetProperty("id").GetValue(CurrentItem, null);
            var List = listSupplyPlace.Where(i => i.id == currentItemId).ToList();
            if (List.Count == 1)
                return List.Single();
            else return null;
        }
        /// <summary>
        /// Row type bound to the category list box, with isChecked precomputed from
        /// supplyCategoryIds.
        /// </summary>
        public class CustomItem
        {
            public int id { get; set; }
            public string name { get; set; }
            public bool isChecked { get; set; }
            public string foreground { get; set; }
        }
        /// <summary>
        /// Rebuilds the list box source so the check marks follow supplyCategoryIds. Call it after
        /// that list or listCategory changes.
        /// </summary>
        private void fillCategoryList()
        {
            lbxSupplyCategory.ItemsSource = listCategory.Select(i => new CustomItem
            {
                id = i.id,
                name = i.name + " (" + (i.type ? "برون سپاری" : "متریال" )+ ")",
                isChecked = supplyCategoryIds.Any(a => a == i.id),
            });
        }
        private void fillSupplyPlaceList()
        {
            // Re-reads every place from the business layer, so the grid and getCurrentSupplyPlace
            // see the stored state after a save.
            listSupplyPlace = new BSupplyPlace().readAllSupplyPlace();
            // The lambda captures counter and post-increments it per row, and ToList evaluates the
            // query once, so rows are numbered 0, 1, 2 and so on.
            int counter = 0;
            dgvSuppluPlace.ItemsSource = listSupplyPlace.Select(i =>
                new
                {
                    id = i.id,
                    counter = counter++,
                    name = i.name,
                    address = i.address,
                    category = string.Join("\n", i.category.Select(j => j.name)),
                    tel = string.Join(" ",i.tel != "" ? i.tel : null , i.fax != "" ? (i.tel == "" ? null : "\n") + i.fax : null , i.mobile != "" ? ((i.fax == "" && i.tel == "") ? null : "\n") + i.mobile : null),
                    economicCode=i.economicCode,
                    operatorName=i.operatorName,
                    quality = i.quality,
                    doNumber = i.doNumber,
                    finalNumber = i.finalNumber,
                }).ToList();
            // The headers rely on the grid having one column per anonymous property in declaration
            // order, so reordering or adding a property shifts every header. Column 0 is the id.
            dgvSuppluPlace.Columns[0].Visibility = Visibility.Hidden;
            dgvSuppluPlace.Columns[1].Header = "ردیف";
            dgvSuppluPlace.Columns[2].Header = "عنوان محل";
            dgvSuppluPlace.Columns[3].Header = "آدرس";
            dgvSuppluPlace.Columns[4].Header = "رسته ها";
            dgvSuppluPlace.Columns[5].Header = "شماره تماس";
            dgvSuppluPlace.Columns[6].Header = "کد اقتصادی";
            dgvSuppluPlace.Columns[7].Header = "متصدی";
            dgvSuppluPlace.Columns[8].Header = "کیفیت";
            dgvSuppluPlace.Columns[9].Header = "در حال انجام";
            dgvSuppluPlace.Columns[10].Header = "انجام شده";
            
        }
        /// <summary>
        /// Copies the place into the text boxes, replaces the checked ids with the place's own
        /// categories and then redraws the category list.
        /// </summary>
        private void fillEditSupplyPlace(ESupplyPlace currentSupplyPlace)
        {
            txtName.Text = currentSupplyPlace.name;
            txtAddress.Text = currentSupplyPlace.address;
            txtTel.Text = currentSupplyPlace.tel;
            txtFax.Text = currentSupplyPlace.fax;
            txtMobile.Text = currentSupplyPlace.mobile;
            txtEconomicCode.Text = currentSupplyPlace.economicCode;
            txtOperatorName.Text = currentSupplyPlace.operatorName; 
            supplyCategoryIds.Clear();
            supplyCategoryIds.AddRange(currentSupplyPlace.category.Select(i=>i.id));
            fillCategoryList();
        }
        /// <summary>
        /// Returns the form to add mode. It does not redraw the category list, so callers follow it
        /// with fillCategoryList.
        /// </summary>
        private void clearEditSupplyPlace()
        {
            txtName.Text = "";
            txtAddress.Text = "";
            txtTel.Text = "";
            txtFax.Text = "";
            txtMobile.Text = "";
            txtEconomicCode.Text = "";
            txtOperatorName.Text = "";
            btnEdit.Content = "ویرایش";
            btnEdit.Tag = 0;
            currentSupplyId = 0;
            supplyCategoryIds.Clear();
        }

        /// <summary>
        /// Categories are read before fillCategoryList so that it has data to show.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            readCategory();
            fillSupplyPlaceList();
            fillCategoryList();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The name is the only required field. Every other field is saved as typed, empty or
            // not.
            if (txtName.Text == "")
            {
                 winParent.message = "نام محل را بنویسید";
                return;
            }
            ESupplyPlace newSupplyPlace = new ESupplyPlace();
            newSupplyPlace.name = txtName.Text;
            newSupplyPlace.address = txtAddress.Text;
            newSupplyPlace.tel = txtTel.Text;
            newSupplyPlace.fax = txtFax.Text;
            newSupplyPlace.mobile = txtMobile.Text;
            newSupplyPlace.economicCode = txtEconomicCode.Text;
            newSupplyPlace.operatorName = txtOperatorName.Text;
            Result result = new Result();
            // Convert.ToInt32 turns a null Tag into 0, so an unset Tag counts as add mode.
            if (Convert.ToInt32(btnEdit.Tag) == 1)
            {
                newSupplyPlace.id = currentSupplyId;
                result = new BSupplyPlace().editSupplyPlace(newSupplyPlace, supplyCategoryIds);
            }
            else  result = new BSupplyPlace().addSupplyPlace(newSupplyPlace, supplyCategoryIds);
            winParent.message = result.message;
            if (result.ok)
            {
                // The form is cleared before the category list is redrawn, so the checks appear
                // empty for the next entry.
                clearEditSupplyPlace();
                fillCategoryList();
                fillSupplyPlaceList();
            }
        }

        /// <summary>
        /// The checkbox Tag holds the category id. A null IsChecked (indeterminate) leaves the set
        /// unchanged.
        /// </summary>
        private void chbxStatus_Click(object sender, RoutedEventArgs e)
        {
            CheckBox currentCheckBox = (CheckBox)sender;
            if (currentCheckBox.IsChecked == true)
            {
                supplyCategoryIds.Add((int)currentCheckBox.Tag);
            }
            else if (currentCheckBox.IsChecked == false)
            {
                supplyCategoryIds.Remove((int)currentCheckBox.Tag);
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The same button toggles between two states. In add mode it loads the selected row,
            // and in edit mode it cancels.
            if (Convert.ToInt32(btnEdit.Tag) == 0)
            {
                // Without a grid source or a valid selection, the click does nothing and the form
                // stays in add mode.
                if (dgvSuppluPlace.ItemsSource == null) return;
                ESupplyPlace currentSupplyPlace = getCurrentSupplyPlace();
                if (currentSupplyPlace == null) return;
                currentSupplyId = currentSupplyPlace.id;
                fillEditSupplyPlace(currentSupplyPlace);
                btnEdit.Content = "لغو ویرایش";
                btnEdit.Tag = 1;
            }
            else
            {
                clearEditSupplyPlace();
                fillCategoryList();
            }
        }

        private void txtTel_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any non-digit. Marking the event handled drops that typed input,
            // so only digits reach the box. The same check appears in the fax, mobile and economic
            // code handlers below.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtFax_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtMobile_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtEconomicCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        /// <summary>
        /// Adds a category with type false. On success it re-reads the categories from the store so
        /// the new one appears with its id.
        /// </summary>
        private void btnAddEditCategoryMaterial_Click(object sender, RoutedEventArgs e)
        {
            WindowMessageBox winInput = new WindowMessageBox();
            winInput._title = "افزودن رسته متریال و قطعه";
            winInput._lable = "عنوان رسته";
            winInput.ShowDialog();
            if (winInput._resultOk)
            {
                Result result = new Result();
                ESupplyCategory newSupplyCategory = new ESupplyCategory();
                newSupplyCategory.name = winInput._inputText;
                newSupplyCategory.type = false;
                result = new BSupplyPlace().addCategory(newSupplyCategory);
                winParent.message = result.message;
                if (result.ok)
                {
                    readCategory();
                    fillCategoryList();
                }
            }
        }

        /// <summary>
        /// Same flow as the material button, but it saves the category with type true.
        /// </summary>
        private void btnAddEditCategoryBuyService_Click(object sender, RoutedEventArgs e)
        {
            WindowMessageBox winInput = new WindowMessageBox();
            winInput._title = "افزودن رسته برون سپاری";
            winInput._lable = "عنوان رسته";
            winInput.ShowDialog();
            if (winInput._resultOk)
            {
                Result result = new Result();
                ESupplyCategory newSupplyCategory = new ESupplyCategory();
                newSupplyCategory.name = winInput._inputText;
                newSupplyCategory.type = true;
                result = new BSupplyPlace().addCategory(newSupplyCategory);
                winParent.message = result.message;
                if (result.ok)
                {
                    readCategory();
                    fillCategoryList();
                }
            }
        }

        /// <summary>
        /// The checked categories double as the selection for renaming, so exactly one must be
        /// checked.
        /// </summary>
        private void btnAddEditCategoryEdit_Click(object sender, RoutedEventArgs e)
        {
            if (supplyCategoryIds.Count == 0)
            {
                winParent.message = "یکی از رسته ها را انتخاب کنید";
            }
            else if (supplyCategoryIds.Count > 1)
            {
                winParent.message = "فقط یکی از رسته ها را انتخاب کنید";
            }
            else
            {
                int categoryId = supplyCategoryIds[0];
                // Single expects the checked id to appear exactly once in listCategory.
                ESupplyCategory category = listCategory.Where(i => i.id == categoryId).Single();
                WindowMessageBox winInput = new WindowMessageBox();
                winInput._title = "ویرایش رسته";
                winInput._lable = "عنوان رسته";
                winInput._inputText = category.name;
                winInput.ShowDialog();
                if (winInput._resultOk)
                {
                    Result result = new Result();
                    // The cached category object is renamed in place, so fillCategoryList shows
                    // the new name without re-reading.
                    category.name = winInput._inputText;
                    result = new BSupplyPlace().editCategory(category);
                    winParent.message = result.message;
                    if (result.ok) fillCategoryList();
                }

            }
        }
    }
}
