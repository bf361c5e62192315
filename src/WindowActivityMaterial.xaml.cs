/*
 * Lets the user build the material list of a request: a form of controls describes one material,
 * and a grid shows the list. Rows live in four public lists: stored rows not yet changed
 * (oldMaterials), stored rows changed here (editOldMaterials), rows added here (newMaterials, with
 * negative ids) and stored rows removed here (deleteOldMaterials). Each add, edit or delete moves
 * a row between these lists and then rebuilds the grid from the first three. The edit button's tag
 * holds the mode: 0 means adding, and 1 means editing the row whose id is in
 * currentEditMaterialId. Save and delete are refused while the tag is 1, and save sets
 * winResult.ok to true only when some change list is not empty.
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
    public partial class WindowActivityMaterial : Window
    {
        /// <summary>
        /// Parent window, used to show status messages through its message property and passed as
        /// parent to each child dialog.
        /// </summary>
        MainWindow winParent;
        /// <summary>
        /// Consumer item chosen for the form; it is copied into the material on add and cleared
        /// with the form.
        /// </summary>
        EConsumerItem currentConsumerSelected;
        /// <summary>
        /// Id of the row being edited while the edit button's tag is 1; it is set back to 0 when
        /// editing is cancelled.
        /// </summary>
        int currentEditMaterialId;
        /// <summary>
        /// Document attached to the material in the form, held here until add stores it on the
        /// material.
        /// </summary>
        EAtachFile currentPicture;

        public bool isEditWindow { get; set; } = false;
        public Result winResult { get; set; } = new Result();
        public ERequest currentRequest { get; set; } = new ERequest();
        /// <summary>
        /// Stored rows still unchanged; showMaterials skips this list when it is null.
        /// </summary>
        public List<EMaterial> oldMaterials { get; set; } = new List<EMaterial>();
        public List<EMaterial> newMaterials { get; set; } = new List<EMaterial>();
        /// <summary>
        /// Stored rows changed in this window; they keep their stored ids.
        /// </summary>
        public List<EMaterial> editOldMaterials { get; set; } = new List<EMaterial>();
        /// <summary>
        /// Stored rows removed in this window. A new row that is removed is dropped instead of
        /// being listed here.
        /// </summary>
        public List<EMaterial> deleteOldMaterials { get; set; } = new List<EMaterial>();
        /// <summary>
        /// Cache of supply places, read on load and again after the supply place dialog; it is
        /// filtered by category for the place combo box and searched by id on add.
        /// </summary>
        List<ESupplyPlace> listSupplyPlace = new List<ESupplyPlace>();
        public WindowActivityMaterial(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }
        #region Method
        /// <summary>
        /// Replaces the cached list with a fresh read of every supply place.
        /// </summary>
        void readSupplyPlace()
        {
            listSupplyPlace = new BRequest().readSupplyPlace();
        }
        /// <summary>
        /// Only categories whose type flag is false are offered. A null read leaves the combo box
        /// as it was, and the selection is cleared so that no category is picked.
        /// </summary>
        void fillSupplyPlaceCategory()
        {
            List<ESupplyCategory> list = new List<ESupplyCategory>();
            list = new BSupplyPlace().readAllCategory();
            if (list == null)
                return;
            cmbMaterialCategory.ItemsSource = list.Where(i => i.type == false).ToList();
            cmbMaterialCategory.SelectedValuePath = "id";
            cmbMaterialCategory.DisplayMemberPath = "name";
            cmbMaterialCategory.SelectedIndex = -1;
            cmbMaterialCategory.Text = "";
        }
        /// <summary>
        /// Shows the places whose category collection holds the given id. Callers read that id from
        /// the category combo box, and when nothing is selected it is 0, because Convert.ToInt32
        /// turns a null SelectedValue into 0.
        /// </summary>
        void fillSupplyPlaceMaterial(int category)
        {
            if (listSupplyPlace == null) return;
            cmbSupplyPlaceMaterial.ItemsSource = listSupplyPlace.Where(i => i.category.Any(j => j.id == category)).ToList();
            cmbSupplyPlaceMaterial.SelectedValuePath = "id";
            cmbSupplyPlaceMaterial.DisplayMemberPath = "name";
            cmbSupplyPlaceMaterial.Text = "";
            cmbSupplyPlaceMaterial.SelectedIndex = -1;
        }
        /// <summary>
        /// Loads a material into the form for editing. Each combo box is set to its own item with
        /// the same id, since the material carries separate category and place objects. The place
        /// list is refilled from the chosen category before the place is matched, so a place is
        /// shown only if it belongs to that category.
        /// </summary>
        void showMaterial(EMaterial material)
        {
            currentPicture = material.picture;
            // The caption counts attached documents, which here is only ever 1 or 0.
            if (material.picture != null) btnFileMaterial.Content = "مستندات (1)"; else btnFileMaterial.Content = "مستندات (0)";
            currentConsumerSelected = material.consumerItem;
            txtConsumerItemName.Text = material.consumerItem == null ? "" : material.consumerItem.specification;
            txtTechnicalDescriptionMaterial.Text = material.technicalDescription;
            txtNumberMaterial.Text = material.number.ToString();
            // The unit is selected only if its string equals one of the fixed unit names set in
            // Window_Loaded.
            cmbUnitMaterial.SelectedItem = material.unit;
            cbxContractSuply.IsChecked = material.employerSupply;

            if(material.supplyPlaceCategory != null)
            {
                foreach(ESupplyCategory item in cmbMaterialCategory.Items)
                {
                    if(item.id == material.supplyPlaceCategory.id)
                    {
                        cmbMaterialCategory.SelectedItem = item;
                        break;
                    }
                }
            }
            // If no category was matched, SelectedValue is null and this yields 0.
            int id = Convert.ToInt32(cmbMaterialCategory.SelectedValue);
            fillSupplyPlaceMaterial(id);

            if(material.supplyPlace != null)
            {
                foreach (ESupplyPlace item in cmbSupplyPlaceMaterial.Items)
                {
                    if (item.id == material.supplyPlace.id)
                    {
                        cmbSupplyPlaceMaterial.SelectedItem = item;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Resets the form for a fresh material, with a count of 1. Clearing the category selection
        /// fires its SelectionChanged handler, which refills the place list, so the place
        /// ItemsSource is set to null after that to leave the list empty.
        /// </summary>
        void clearMaterial()
        {
            txtConsumerItemName.Text = "";
            currentConsumerSelected = null;
            txtNumberMaterial.Text = "1";
            cmbUnitMaterial.SelectedIndex = -1;
            cmbUnitMaterial.SelectedItem = null;
            cbxContractSuply.IsChecked = false;
            txtTechnicalDescriptionMaterial.Text = "";
            cmbMaterialCategory.Text = "";
            cmbMaterialCategory.SelectedIndex = -1;
            cmbSupplyPlaceMaterial.ItemsSource = null;
            cmbSupplyPlaceMaterial.Text = "";
            cmbSupplyPlaceMaterial.SelectedIndex = -1;
            btnFileMaterial.Content = "مستندات (0)";
            currentPicture = null;
        }

        /// <summary>
        /// Rebuilds the grid from stored, edited and new rows, in that order, numbering the rows
        /// from 1. Each row is an anonymous object whose first property is the material id, which
        /// getCurrentMaterial reads back by reflection; that column is hidden but must stay. The
        /// column indexes follow the property order: id, row number, description, count, place
        /// name.
        /// </summary>
        void showMaterials()
        {
            List<EMaterial> list = new List<EMaterial>();
            if (oldMaterials != null)
                list.AddRange(oldMaterials);
            list.AddRange(editOldMaterials);
            list.AddRange(newMaterials);
            int counter = 1;
            // The counter advances as ToList walks the rows, so three rows are numbered 1, 2 and 3
            // in list order.
            dgvMaterial.ItemsSource = list.Select(i => new
            {
                id = i.id,
                satr = counter++,
                technicalDescription = (i.consumerItem == null?null:i.consumerItem.specification + ":\n") + i.technicalDescription,
                number = i.number,
                supplyPlaceString = i.supplyPlace == null ? null : i.supplyPlace.name
            }).ToList();
            dgvMaterial.Columns[0].Visibility = Visibility.Hidden;
            dgvMaterial.Columns[1].Header = "ردیف";
            dgvMaterial.Columns[2].Header = "شرح فنی";
            dgvMaterial.Columns[3].Header = "تعداد";
            dgvMaterial.Columns[4].Header = "محل پیشنهادی";
        }
        /// <summary>
        /// Finds the material behind the selected grid row by its id. It searches stored, edited
        /// and new rows in that order and returns null when no row is selected or no list holds
        /// exactly one match.
        /// </summary>
        EMaterial getCurrentMaterial()
        {
            int currentItemId;
            if (dgvMaterial.SelectedIndex == -1)
                return null;
            else
            {
                object raw = dgvMaterial.SelectedItem;
                currentItemId = (int)raw.GetType().GetProperty("id").GetValue(raw, null);
                List<EMaterial> list = oldMaterials.Where(i => i.id == currentItemId).ToList();
                if (list.Count == 1)
                    return list.Single();
                else
                {
                    List<EMaterial> list2 = editOldMaterials.Where(i => i.id == currentItemId).ToList();
                    if (list2.Count == 1)
                        return list2.Single();
                    else
                    {
                        List<EMaterial> list3 = newMaterials.Where(i => i.id == currentItemId).ToList();
                        if (list3.Count == 1)
                            return list3.Single();
                        else
                            return null;
                    }
                }
            }
        }
        #endregion
        #region Click
        /// <summary>
        /// Supply places are read first so that category changes on clearMaterial can filter them.
        /// The unit names are set once here.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            readSupplyPlace();
            fillSupplyPlaceCategory();
            // The default need-by date is three days after today, set once. Setting it also
            // refills txtDaysNeed through the date handler.
            pdtpRequireDateMaterial.SelectedDate = PersianDate.Parse(PublicVariable.ToDayDate).AddDays(3);
            clearMaterial();
            showMaterials();
            List<string> unit = new List<string>();
            unit.Add("عدد");
            unit.Add("متر");
            unit.Add("کیلو");
            unit.Add("ست");
            unit.Add("شاخه");
            unit.Add("بسته");
            unit.Add("شیت");
            unit.Add("لیتر");
            unit.Add("سایر");
            cmbUnitMaterial.ItemsSource = unit;

        }

        /// <summary>
        /// Closes with winResult.ok false, so no change is reported.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            Close();
        }

        /// <summary>
        /// Refuses to save while a row is being edited, and shows a message when no list holds a
        /// change. Otherwise it sets ok to true and closes, leaving the four lists for the opener
        /// to read.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToInt32(btnEditMaterial.Tag) == 1)
            {
                winParent.message = "قبل از ذخیره عمل ویرایش را تکمیل کنید";
                return;
            }
            else
            {
                if (newMaterials.Count() > 0 || editOldMaterials.Count() > 0 || deleteOldMaterials.Count() > 0)
                {
                    winResult.ok = true;
                    Close();
                }
                else
                    winParent.message = "هیچ تغییری داده نشده است";
            }
        }

        private void txtDaysNeed_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty or unreadable text counts as 0 days. Values above 365 are clipped to 365 and
            // written back to the box.
            long.TryParse(txtDaysNeed.Text, out long days);
            if (days > 365)
            {
                days = 365;
                txtDaysNeed.Text = "365";
            }
            // The cast to int cannot overflow, since days is at most 365 here.
            pdtpRequireDateMaterial.SelectedDate = PersianDate.Parse(PublicVariable.ToDayDate).AddDays((int)days);
        }

        /// <summary>
        /// Writes the day difference between the chosen date and today into the day box. That in
        /// turn fires txtDaysNeed_TextChanged, which sets the date again from the count.
        /// </summary>
        private void pdtpRequireDateMaterial_SelectedDateChanged(object sender, RoutedEventArgs e)
        {
            txtDaysNeed.Text = Divert.differentDate(pdtpRequireDateMaterial.SelectedDate.ToString(), PublicVariable.ToDayDate).ToString();
        }

        /// <summary>
        /// Choosing a category refills the place list with that category's places and clears the
        /// place choice.
        /// </summary>
        private void cmbMaterialCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int categoryId = Convert.ToInt32(cmbMaterialCategory.SelectedValue);
            fillSupplyPlaceMaterial(categoryId);
        }

        /// <summary>
        /// Opens the file dialog, passing the current document, if any, as an existing file. A
        /// document is taken only when the dialog returns exactly one new file, and it is then put
        /// in the RightLeter group. Otherwise the current document stays as it was.
        /// </summary>
        private void btnFileMaterial_Click(object sender, RoutedEventArgs e)
        {
            WindowFileUpDown win = new WindowFileUpDown(winParent);
            if(currentPicture != null)
            {
                win.listOldFile.Add(currentPicture);
                win.pageTypeLoad = 1;
            }
            else
                win.pageTypeLoad = 1;
            win.ShowDialog();
            if (win.listNewFile.Count() == 1)
            {
                currentPicture = win.listNewFile.Single();
                currentPicture.fileGroup = Definitions.fileGroup.RightLeter;
                btnFileMaterial.Content = "مستندات (1)";
            }

        }

        /// <summary>
        /// After the supply place dialog closes, places and categories are read again, which also
        /// clears the chosen category.
        /// </summary>
        private void btnSupplyPlace_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineSupplyPlace win = new WindowDefineSupplyPlace(winParent);
            win.ShowDialog();
            readSupplyPlace();
            fillSupplyPlaceCategory();
        }

        /// <summary>
        /// Adds the form as a new material or, in edit mode, stores it over the row being edited. A
        /// description, a whole-number count and a category are required, checked in that order,
        /// and the first field that fails gets focus.
        /// </summary>
        private void btnAddMaterial_Click(object sender, RoutedEventArgs e)
        {
            if (txtTechnicalDescriptionMaterial.Text == "")
            {
                winParent.message = "شرح فنی را مشخص کنید";
                txtTechnicalDescriptionMaterial.Focus();
                return;
            }
            if (!int.TryParse(txtNumberMaterial.Text, out _))
            {
                winParent.message = "تعدا لازم را بنویسید";
                txtNumberMaterial.Focus();
                return;
            }
            if (cmbMaterialCategory.SelectedIndex == -1)
            {
                winParent.message = "رسته را مشخص کنید";
                cmbMaterialCategory.Focus();
                return;
            }
            EMaterial material = new EMaterial();
            material.consumerItem = currentConsumerSelected;
            material.technicalDescription = txtTechnicalDescriptionMaterial.Text;
            material.number = Convert.ToInt32(txtNumberMaterial.Text);
            material.unit = cmbUnitMaterial.Text;
            // The employer supply flag is only ever set to true here; when unchecked it keeps the
            // value a new EMaterial starts with.
            if (cbxContractSuply.IsChecked == true) material.employerSupply = true;
            material.supplyPlaceCategory = new ESupplyCategory();
            material.supplyPlaceCategory.id = Convert.ToInt32(cmbMaterialCategory.SelectedValue);
            if (cmbSupplyPlaceMaterial.SelectedIndex != -1)
            {
                int supplyPlceId = Convert.ToInt32(cmbSupplyPlaceMaterial.SelectedValue);
                // The chosen place id has to match exactly one cached place, because Single throws
                // otherwise.
                List<ESupplyPlace> temp = listSupplyPlace.Where(i => i.id == supplyPlceId).ToList();
                material.supplyPlace = temp.Single();
            }
            if (currentPicture != null)
            {
                material.picture = currentPicture;
                // The document passes to this material and is cleared from the form, so it is not
                // attached to the next one.
                currentPicture = null;
            }
            if (Convert.ToInt32(btnEditMaterial.Tag) == 0)//حالت ثبت
            {
                // A new row gets a negative id one below the lowest new id (-1 for the first), so
                // it stays apart from stored rows and from the other new rows after a deletion,
                // and the grid finds it by id.
                material.id = newMaterials.Count == 0 ? -1 : newMaterials.Min(i => i.id) - 1;
                newMaterials.Add(material);
            }
            else if (Convert.ToInt32(btnEditMaterial.Tag) == 1)//حالت ویرایش
            {
                // A stored row edited for the first time is replaced by the new object under the
                // same id, and it moves from oldMaterials to editOldMaterials.
                IEnumerable<EMaterial> list = oldMaterials.Where(i => i.id == currentEditMaterialId).ToList();
                if (list.Count() == 1)
                {
                    material.id = currentEditMaterialId;
                    editOldMaterials.Add(material);
                    oldMaterials.Remove(list.Single());

                }
                else
                {
                    // A row that was already edited, or that is new, is changed in place field by
                    // field, so it keeps its list and its id. Single throws if no new row has that
                    // id either.
                    list = editOldMaterials.Where(i => i.id == currentEditMaterialId);
                    EMaterial temp;
                    if (list.Count() == 1)
                    {
                        temp = list.Single();
                    }
                    else
                    {
                        list = newMaterials.Where(i => i.id == currentEditMaterialId);
                        temp = list.Single();
                    }
                    temp.consumerItem = material.consumerItem;
                    temp.technicalDescription = material.technicalDescription;
                    temp.number = material.number;
                    temp.unit = material.unit;
                    temp.supplyPlaceCategory = material.supplyPlaceCategory;
                    temp.supplyPlace = material.supplyPlace;
                    temp.employerSupply = material.employerSupply;
                    temp.picture = material.picture;
                }
                // Returns to add mode once the edit is stored.
                btnEditMaterial.Tag = 0;
                btnEditMaterial.Content = "ویرایش";
            }
            showMaterials();
            clearMaterial();
        }

        /// <summary>
        /// Toggles edit mode. With the tag at 0 and a row selected, the row's id is remembered, its
        /// values are loaded into the form and the button offers cancel. With the tag at 1, the
        /// edit is dropped, the id is reset to 0 and the form is cleared; the row in the lists
        /// stays unchanged.
        /// </summary>
        private void btnEditMaterial_Click(object sender, RoutedEventArgs e)
        {
            if(Convert.ToInt32(btnEditMaterial.Tag)==0)
            {
                EMaterial material = getCurrentMaterial();
                if (material == null)
                {
                    return;
                }

                currentEditMaterialId = material.id;
                btnEditMaterial.Content = "لغو ویرایش";
                btnEditMaterial.Tag = 1;
                showMaterial(material);
            }
            else
            {
                currentEditMaterialId = 0;
                btnEditMaterial.Content = "ویرایش";
                btnEditMaterial.Tag = 0;
                clearMaterial();
            }
        }

        /// <summary>
        /// Rejects typed text holding any non-digit, so only digits reach the box. An empty box
        /// still fails the count check on add.
        /// </summary>
        private void txtNumberMaterial_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        /// <summary>
        /// The same digit-only rule applies to the day count, so no minus sign can be typed and the
        /// day offset is not negative.
        /// </summary>
        private void txtDaysNeed_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }


        /// <summary>
        /// Takes the item chosen in the consumer item dialog only when that dialog reports ok.
        /// </summary>
        private void btnAddMaterialNAme_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineConsumerItem wddt = new WindowDefineConsumerItem(winParent);
            wddt.ShowDialog();
            if(wddt.winResult.ok)
            {
                txtConsumerItemName.Text = wddt.consumerItemSelected.specification;
                currentConsumerSelected = wddt.consumerItemSelected;
            }
        }

        /// <summary>
        /// Deletes the selected row, only in add mode. A stored row, whether unchanged or edited,
        /// moves to deleteOldMaterials in its current form. A new row is simply dropped, since it
        /// was never stored.
        /// </summary>
        private void btnDeleteMaterial_Click(object sender, RoutedEventArgs e)
        {
            if (Convert.ToInt32(btnEditMaterial.Tag) == 0)
            {
                EMaterial material = getCurrentMaterial();
                if (material == null)
                {
                    return;
                }
                currentEditMaterialId = material.id;
                IEnumerable<EMaterial> list = oldMaterials.Where(i => i.id == currentEditMaterialId);
                if (list.Count() == 1)
                {
                    deleteOldMaterials.Add(list.Single());
                    oldMaterials.Remove(list.Single());
                }
                else
                {
                    list = editOldMaterials.Where(i => i.id == currentEditMaterialId);
                    if (list.Count() == 1)
                    {
                        deleteOldMaterials.Add(list.Single());
                        editOldMaterials.Remove(list.Single());
                    }
                    else
                    {
                        list = newMaterials.Where(i => i.id == currentEditMaterialId);
                        newMaterials.Remove(list.Single());
                    }
                }
                showMaterials();
            }
            else
            {
                winParent.message = "ابتدا عملیات ویرایش را کامل کنید";
            }
        }

        private void btnDelMaterialNAme_Click(object sender, RoutedEventArgs e)
        {
            // Removing the consumer item only works in edit mode, on the row under edit, which has
            // to be the row picked in the grid.
            if (Convert.ToInt32(btnEditMaterial.Tag) == 1)//حالت ویرایش
            {
                // Clearing the item in the form alone would leave the listed row unchanged until
                // the next add, so the listed material is changed below as well.
                EMaterial material = getCurrentMaterial();
                if (material == null || material.id != currentEditMaterialId)
                {
                    return;
                }
                currentEditMaterialId = material.id;
                txtConsumerItemName.Text = "";
                currentConsumerSelected = null;
                // The item is cleared on the listed material itself. A stored row then moves to
                // editOldMaterials so the change is returned on save; a new row stays new.
                material.consumerItem = null;
                IEnumerable<EMaterial> list = oldMaterials.Where(i => i.id == currentEditMaterialId);
                if (list.Count() == 1)
                {
                    editOldMaterials.Add(list.Single());
                    oldMaterials.Remove(list.Single());
                }
                showMaterials();
            }
            else
            {
                winParent.message = "ابتدا عملیات ویرایش را کامل کنید";
            }
        }
        #endregion
    }



}
