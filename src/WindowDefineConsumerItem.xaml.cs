/*
 * A window that shows consumer-item categories as a tree and the items of the chosen category in a
 * grid. It adds and edits both through BusinessLogicLayer.BConsumerItem, bulk-imports items from
 * an Excel workbook, and lets the caller pick one item. Window_Loaded fills two cached lists, and
 * the tree and grid are drawn from them. Each tree node's Tag holds its category id, which drives
 * the grid filter. The Tag of btnEdit and btnEditCategory is 0 in normal mode and 1 in edit mode,
 * with the id being edited held in a field. Each write's outcome goes to winResult, and its text
 * goes to the parent's message member.
 */
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowDefineConsumerItem.xaml
    /// </summary>
    public partial class WindowDefineConsumerItem : Window
    {
        /// <summary>
        /// Every validation and status text is written to this parent's message member.
        /// </summary>
        private MainWindow winParent;
        /// <summary>
        /// Read by the caller after the window closes. It is true only after btnSelectConsumer
        /// picks an item and false after btnExit, but each add, edit or import call also overwrites
        /// it.
        /// </summary>
        public Result winResult = new Result();
        /// <summary>
        /// Set by btnSelectConsumer_Click; it can become null if the grid selection maps to no
        /// cached item.
        /// </summary>
        public EConsumerItem consumerItemSelected = new EConsumerItem();

        /// <summary>
        /// Both caches are reloaded after each successful write. Grid filtering and row-to-entity
        /// lookups use these lists, not the controls.
        /// </summary>
        private List<EConsumerItemCategory> listConsumerItemCategory = new List<EConsumerItemCategory>();
        private List<EConsumerItem> listConsumerItem = new List<EConsumerItem>();

        /// <summary>
        /// Meaningful only while btnEditCategory.Tag is 1. It holds the id captured when edit mode
        /// was entered.
        /// </summary>
        int currentEditConsumerCategoryId;
        /// <summary>
        /// Meaningful only while btnEdit.Tag is 1. It is reset to 0 by clearConsumerItem.
        /// </summary>
        int currentEditConsumerItemId;

        public WindowDefineConsumerItem(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        private void readConsumerCategory()
        {
            listConsumerItemCategory = new BusinessLogicLayer.BConsumerItem().readConsumerCategoryAll();
        }

        /// <summary>
        /// Depth-first recursion through childeCategory, so nesting in the tree mirrors the entity
        /// hierarchy. Each node's Tag gets the category id that getCurrentCategoryId reads back.
        /// </summary>
        private void addNodeCategory(TreeViewItem tNode, EConsumerItemCategory itemCategory)
        {
            TreeViewItem tNodeCategory = new TreeViewItem();
            tNodeCategory.Tag = itemCategory.id;
            tNodeCategory.Header = itemCategory.name;
            tNode.Items.Add(tNodeCategory);

            foreach(EConsumerItemCategory i in itemCategory.childeCategory)
            {
                addNodeCategory(tNodeCategory, i);
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from the cached list. Only categories with a null parent hang
        /// directly under the root, and their descendants come from addNodeCategory.
        /// </summary>
        private void showConsumerCategory()
        {
            tvConsumerItemCategory.Items.Clear();
            if (listConsumerItemCategory == null)
                return;

            TreeViewItem tNode = new TreeViewItem();
            // The root is not a category. Selecting it makes getCurrentCategoryId return -1, which
            // matches no item in the grid and is passed as the parent id if a category is added
            // while the root is selected.
            tNode.Tag = -1;
            tNode.Header = "اقلام مصرفی";
            tvConsumerItemCategory.Items.Add(tNode);

            foreach (EConsumerItemCategory i in listConsumerItemCategory.Where(i => i.parent == null).ToList())
            {
                addNodeCategory(tNode, i);
            }

            // Expands every level so all categories are visible after each rebuild.
            tNode.ExpandSubtree();
        }

        private void readConsumer()
        {
            listConsumerItem = new BusinessLogicLayer.BConsumerItem().readConsumerAll();
        }

        /// <summary>
        /// A categoryId of 0 means nothing is selected and is replaced by the id of the first
        /// category in list order. For example, with categories [7, 9] a call with 0 shows the
        /// items of 7.
        /// </summary>
        private void showConsumer(int categoryId)
        {
            if (listConsumerItem == null)
            {
                dgvConsumerItem.ItemsSource = null;
                return;
            }
            if (categoryId == 0 && listConsumerItemCategory != null && listConsumerItemCategory.Count != 0)
                categoryId = listConsumerItemCategory[0].id;
            // Items are matched by the id of their category object, so only direct members show,
            // not items of subcategories.
            List<EConsumerItem> lstConsumerItem = listConsumerItem.Where(i => i.category.id == categoryId).ToList();
            if(lstConsumerItem == null || lstConsumerItem.Count == 0)
            {
                dgvConsumerItem.ItemsSource = null;
                return;
            }
            // The projection's property order fixes the column indexes used below: 0 is id, 1
            // specification, 2 demensions, 3 price, 4 buyDate, 5 factorNumber. The id column is
            // hidden but kept so getCurrentConsumerItem can read it from the selected row.
            dgvConsumerItem.ItemsSource = lstConsumerItem.Select(i => new { id = i.id, specification = i.specification, demensions = i.demensions, price = i.price, buyDate = i.buyDate, factorNumber = i.factorNumber });
            dgvConsumerItem.DisplayMemberPath = "id";
            dgvConsumerItem.SelectedValuePath = "specification";
            dgvConsumerItem.Columns[0].Visibility = System.Windows.Visibility.Hidden;
            dgvConsumerItem.Columns[1].Header = "شرح قطعه";
            dgvConsumerItem.Columns[2].Header = "ابعاد";
            dgvConsumerItem.Columns[3].Header = "قیمت";
            dgvConsumerItem.Columns[4].Header = "تاریخ خرید";
            dgvConsumerItem.Columns[5].Header = "شماره فاکتور";

        }

        /// <summary>
        /// Returns 0 when no categories are loaded or no node is selected, -1 for the root, and
        /// otherwise the category id stored in the node's Tag.
        /// </summary>
        private int getCurrentCategoryId()
        {
            var objSelect = tvConsumerItemCategory.SelectedValue;
            if (listConsumerItemCategory == null || listConsumerItemCategory.Count == 0)
                return 0;
            if (tvConsumerItemCategory.SelectedItem == null)
                return 0;
            var tempTag = tvConsumerItemCategory.SelectedItem;
            // Tag is read by reflection and cast to int; it only ever holds an int set in
            // showConsumerCategory or addNodeCategory.
            int categoryId = (int)tempTag.GetType().GetProperty("Tag").GetValue(tempTag, null);

            return categoryId;
        }

        /// <summary>
        /// Maps the selected grid row, an anonymous projection, back to the cached entity through
        /// its id. It returns null when nothing is selected or when the id does not match exactly
        /// one cached item.
        /// </summary>
        private EConsumerItem getCurrentConsumerItem()
        {
            if (listConsumerItem == null || listConsumerItem.Count == 0)
                return null;
            if (dgvConsumerItem.SelectedItem == null)
                return null;

            var temp = dgvConsumerItem.SelectedItem;
            int currentId = (int)temp.GetType().GetProperty("id").GetValue(temp, null);

            List<EConsumerItem> li = listConsumerItem.Where(i => i.id == currentId).ToList();

            if (li.Count != 1)
                return null;

            return li.Single();
        }

        /// <summary>
        /// Shows the items of the category with this name, but only when a tree node is selected
        /// and exactly one category has that name. It does not change the tree selection.
        /// </summary>
        private void setCurrentCategoryByName(string name)
        {
            if (listConsumerItemCategory == null || listConsumerItemCategory.Count == 0)
                return;
            if (tvConsumerItemCategory.SelectedItem == null)
                return;

            var selectedItem = tvConsumerItemCategory.FindName(name);
            List<EConsumerItemCategory> li = listConsumerItemCategory.Where(i => i.name == name).ToList();
            if(li.Count == 1)
            {
                showConsumer(li.Single().id);
            }
        }

        /// <summary>
        /// Leaves item edit mode and empties the form. The buy date resets to the value parsed from
        /// PublicVariable.ToDayDate.
        /// </summary>
        private void clearConsumerItem()
        {
            btnEdit.Tag = 0;
            btnEdit.Content = "ویرایش";
            currentEditConsumerItemId = 0;

            txtSpecification.Text = "";
            txtDemensions.Text = "";
            txtPrice.Text = "";
            txtFactorNumber.Text = "";
            pdtpBuyDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(EntityLayer.PublicVariable.ToDayDate);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Categories must be loaded before showConsumer(0), because its fallback takes the
            // first category's id from that list.
            readConsumerCategory();
            showConsumerCategory();
            readConsumer();
            showConsumer(0);
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            this.Close();
        }

        /// <summary>
        /// An empty title is rejected. In edit mode the stored id is renamed; otherwise a new
        /// category is added under the selected node, which is 0 with no selection and -1 for the
        /// root. On success edit mode is cleared and the tree is rebuilt.
        /// </summary>
        private void btnAddCategory_Click(object sender, RoutedEventArgs e)
        {
            if(txtCategory.Text == "")
            {
                winParent.message = "عنوان دسته بندی را بنویسید";
                txtCategory.Focus();
                return;
            }

            //ویرایش
            if (Convert.ToInt32(btnEditCategory.Tag) == 1)
                winResult = new BusinessLogicLayer.BConsumerItem().editConsumerCategory(txtCategory.Text, currentEditConsumerCategoryId);
            else
                winResult = new BusinessLogicLayer.BConsumerItem().addConsumerCategory(txtCategory.Text, this.getCurrentCategoryId());
            winParent.message = winResult.message;
            if (winResult.ok)
            {
                txtCategory.Text = "";
                btnEditCategory.Tag = 0;
                btnEditCategory.Content = "ویرایش";
                readConsumerCategory();
                showConsumerCategory();
            }
        }

        /// <summary>
        /// Toggles category edit mode. In normal mode it loads the selected category's name and
        /// remembers its id; in edit mode it cancels and clears the text box.
        /// </summary>
        private void btnEditCategory_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToInt32(btnEditCategory.Tag) == 0)
            {
                //اگر در حالت عادی هستیم
                int currentId = getCurrentCategoryId();
                // Only 0 (no selection) is reported. The root's -1 passes this check but matches
                // no category, so the mode stays unchanged.
                if (currentId == 0)
                {
                    winParent.message = "برای ویرایش ابتدا یکی از دسته بندی ها را انتخاب کنید";
                    return;
                }
                List<EConsumerItemCategory> li = listConsumerItemCategory.Where(i => i.id == currentId).ToList();
                if (li.Count == 1)
                {
                    txtCategory.Text = li.Single().name;
                    currentEditConsumerCategoryId = currentId;
                    btnEditCategory.Content = "لغو ویرایش";
                    btnEditCategory.Tag = 1;
                }
            }
            else
            {
                btnEditCategory.Tag = 0;
                btnEditCategory.Content = "ویرایش";
                currentEditConsumerCategoryId = 0;
                txtCategory.Text = "";
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, each reporting its own message. The
        /// category must not be 0, text fields must be non-empty, the price must parse as long and
        /// the invoice number as int.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            int categoryId = getCurrentCategoryId();
            if (categoryId == 0)
            {
                winParent.message = "  یکی از دسته بندی ها را انتخاب کنید"; 
                return;
            }
            if (txtSpecification.Text == "")
            {
                winParent.message = "مشخصات قطعه را بنویسید";
                return;
            }
            if (txtDemensions.Text == "")
            {
                winParent.message = "ابعاد قطعه را بنویسید";
                return;
            }
            if (!long.TryParse(txtPrice.Text, out _))
            {
                winParent.message = "قیمت قطعه را بنویسید";
                return;
            }
            if (!int.TryParse(txtFactorNumber.Text, out _))
            {
                winParent.message = "شماره فاکتور قطعه را بنویسید";
                return;
            }

            EConsumerItem consumerItem = new EConsumerItem();
            consumerItem.category = new EConsumerItemCategory();
            consumerItem.category.id = categoryId;
            consumerItem.specification = txtSpecification.Text;
            consumerItem.demensions = txtDemensions.Text;
            // The checks above let only numbers in the Int64 range for price and the Int32 range
            // for the invoice number reach these conversions.
            consumerItem.price = Convert.ToInt64(txtPrice.Text);
            consumerItem.factorNumber = Convert.ToInt32(txtFactorNumber.Text);
            // The date is stored as the string form of the picker's value; btnEdit_Click parses it
            // back with PersianDate.Parse.
            consumerItem.buyDate = pdtpBuyDate.SelectedDate.ToString();


            //ثبت
            if (Convert.ToInt32(btnEdit.Tag) == 0)
            {
                // In normal mode a new item is created.
                winResult = new BusinessLogicLayer.BConsumerItem().addConsumerItem(consumerItem);
            }
            //ویرایش
            else
            {
                // The id comes from the item chosen when edit mode began, not the current grid
                // row. The category comes from the current tree selection, so an edit can move the
                // item to another category.
                consumerItem.id = currentEditConsumerItemId;
                winResult = new BusinessLogicLayer.BConsumerItem().editConsumerItem(consumerItem);
            }
            winParent.message = winResult.message;
            if (winResult.ok)
            {
                // Clearing first ends edit mode, so the next click adds instead of editing.
                clearConsumerItem();
                readConsumer();
                // The category built from the form carries only an id, so the grid is refreshed by
                // that id.
                showConsumer(consumerItem.category.id);
            }
        }

        /// <summary>
        /// Toggles item edit mode. Entering it needs a grid row that maps to a cached item,
        /// otherwise nothing happens; leaving it clears the form.
        /// </summary>
        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToInt32(btnEdit.Tag) == 0)
            {
                //اگر در حالت عادی هستیم
                EConsumerItem consumerItem = getCurrentConsumerItem();
                if (consumerItem == null)
                {
                    return;
                }
                btnEdit.Tag = 1;
                btnEdit.Content = "لغو ویرایش";
                currentEditConsumerItemId = consumerItem.id;

                txtSpecification.Text = consumerItem.specification;
                txtDemensions.Text = consumerItem.demensions;
                txtPrice.Text = consumerItem.price.ToString();
                txtFactorNumber.Text = consumerItem.factorNumber.ToString();
                pdtpBuyDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(consumerItem.buyDate);
            }
            else
            {
                clearConsumerItem();
            }
        }

        /// <summary>
        /// The window closes only when the selected row maps to an item; otherwise it stays open
        /// and consumerItemSelected is null.
        /// </summary>
        private void btnSelectConsumer_Click(object sender, RoutedEventArgs e)
        {
            consumerItemSelected = getCurrentConsumerItem();
            if (consumerItemSelected != null)
            {
                winResult.ok = true;
                this.Close();
            }
        }

        /// <summary>
        /// Yes saves a blank template workbook to a chosen path. No imports items from a chosen
        /// workbook. Cancel, or closing either file dialog, does nothing.
        /// </summary>
        private void btnImportFromExcel_Click(object sender, RoutedEventArgs e)
        {
            List<EConsumerItem> xc = new List<EConsumerItem>();
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlgSave = new Microsoft.Win32.SaveFileDialog();
            Microsoft.Win32.OpenFileDialog dlgOpen = new Microsoft.Win32.OpenFileDialog();
            MessageBoxResult answer = MessageBox.Show("آیا نیاز به فایل اکسل خام دارید؟", "", MessageBoxButton.YesNoCancel);
            if (answer == MessageBoxResult.Yes)
            {
                dlgSave.FileName = "ConsumerItem.xlsx"; // Default file name
                dlgSave.Filter = "Excel File (*.xlsx) |  *.xlsx";

                // Show save file dialog box
                Nullable<bool> result = dlgSave.ShowDialog();

                // Process save file dialog box results
                if (result == true)
                {
                    string filePath = dlgSave.FileName;
                    if (System.IO.File.Exists(filePath))
                        System.IO.File.Delete(filePath);
                    // The template's bytes are read from the Reports folder under the application
                    // base directory and written over the chosen path, which was deleted first if
                    // it existed.
                    byte[] imgConsumerItem = new Fileing().imageToStream(AppDomain.CurrentDomain.BaseDirectory + "\\Reports\\ConsumerItem.xlsx");
                    System.IO.FileStream fs1 = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    fs1.Write(imgConsumerItem, 0, imgConsumerItem.Length);
                    fs1.Close();
                }
            }
            else if (answer == MessageBoxResult.No)
            {
                dlgOpen.Filter = "Excel File (*.xlsx) |  *.xlsx";
                
                // Show open file dialog box
                Nullable<bool> result = dlgOpen.ShowDialog();
                if (result == true)
                {
                    string filePath = dlgOpen.FileName;
                    xc = new BusinessLogicLayer.BExcelFile().loadConsumerItemFromExcel(filePath);
                    // A null result from the loader skips creation and the report entirely.
                    if (xc != null)
                    {
                        // All loaded rows are created in one call with the current user's id. The
                        // returned message is shown as the batch report whether or not the call
                        // succeeded.
                        winResult = new BusinessLogicLayer.BExcelFile().createMultiConsumerItem(xc, PublicVariable.gUserId);
                        WindowMessageBox dlg = new WindowMessageBox();
                        dlg._isOutput = true;
                        dlg._title = "گزارش ذخیره دسته ای اقلام مصرفی";
                        dlg._lable = "";
                        dlg._inputText = winResult.message;
                        dlg.ShowDialog();
                        if (winResult.ok)
                        {
                            readConsumer();
                            // After a successful import the grid shows the first category, not the
                            // one selected in the tree.
                            showConsumer(0);
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Each tree selection change refreshes the grid. With no selection the id is 0, so the
        /// first category is shown.
        /// </summary>
        private void tvConsumerItemCategory_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            int categoryId = getCurrentCategoryId();
            showConsumer(categoryId);
        }
    }
}
