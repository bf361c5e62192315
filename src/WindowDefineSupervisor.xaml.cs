/*
 * Lets the user pick an employer and add or edit its supervisors. fillEmployer loads all
 * employers, each with its supervisors, from BusinessLogicLayer.BEmployer into the combo box, and
 * choosing one makes showSupervisor fill the grid from that cached list. btnAdd saves through
 * BEmployer, then reloads employers, redraws the grid and clears the form. btnAdd.Tag and
 * btnEdit.Tag both mark edit mode; btnEdit_Click sets them together and clearSupervisor resets
 * them together.
 */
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
    /// Interaction logic for WindowDefineSupervisor.xaml
    /// </summary>
    public partial class WindowDefineSupervisor : Window
    {
        #region Global
        /// <summary>
        /// Owner window whose message property shows validation and save errors.
        /// </summary>
        MainWindow winParent;
        /// <summary>
        /// Employers from the last fillEmployer call, each carrying its supervisors.
        /// </summary>
        List<EntityLayer.EEmployer> listEmployer = new List<EntityLayer.EEmployer>();
        /// <summary>
        /// Supervisors of the employer shown in the grid; getCurrentSupervisor searches here.
        /// </summary>
        List<EntityLayer.ESupervisor> listSupervisor = new List<EntityLayer.ESupervisor>();
        /// <summary>
        /// Id of the supervisor being edited, 0 when not editing.
        /// </summary>
        int currentEditSupervisorId;
        #endregion

        #region Windows
        public WindowDefineSupervisor(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        #endregion

        #region Metod

        /// <summary>
        /// Binds anonymous items of id and company name with address1 in parentheses;
        /// SelectedValuePath makes SelectedValue yield the employer id.
        /// </summary>
        private void fillEmployer()
        {
            listEmployer = new BusinessLogicLayer.BEmployer().readAll();
            cmbEmployer.ItemsSource = (listEmployer == null ? null :
                             listEmployer.Select(i => new { id = i.id, fullName = i.companyName + "(" + i.address1 +")" }).ToList());
            cmbEmployer.SelectedValuePath = "id";
            cmbEmployer.DisplayMemberPath = "fullName";
        }

        /// <summary>
        /// Returns the supervisor of the selected grid row, read through the row's anonymous id
        /// property, or null when no employer is loaded, no row is selected or the id does not
        /// match exactly one supervisor.
        /// </summary>
        private EntityLayer.ESupervisor getCurrentSupervisor()
        {
            int currentId;

            if (listEmployer == null || listEmployer.Count == 0) return null;
            if (dgvSupervisor.SelectedIndex == -1) return null;
            var rowView = dgvSupervisor.SelectedItem;
            currentId = (int)rowView.GetType().GetProperty("id").GetValue(rowView, null);
            var list = listSupervisor.Where(i => i.id == currentId).ToList();
            if (list.Count != 1) return null;
            return list.Single();

        }


        /// <summary>
        /// Finds the employer with Single, which throws unless exactly one employer has that id,
        /// and lists its supervisors as id, full name and mobile; the id column is hidden but stays
        /// readable by getCurrentSupervisor.
        /// </summary>
        private void showSupervisor(int employerId)
        {
            listSupervisor = listEmployer.Where(i => i.id == employerId).Single().supervisors;
            if (listEmployer == null && listEmployer.Count == 0)
            {
                dgvSupervisor.ItemsSource = null;
            }
            else
            {
                dgvSupervisor.ItemsSource = listSupervisor.Select(i => new { id = i.id, fullName = i.name + " " + i.family, mobile = i.mobile }).ToList();
                dgvSupervisor.Columns[0].Visibility = System.Windows.Visibility.Hidden;
                dgvSupervisor.Columns[1].Header = "نام و نام خانوادگی";
                dgvSupervisor.Columns[2].Header = "موبایل";
            }
        }

        /// <summary>
        /// Empties the form and turns edit mode off on both buttons, so the next add creates.
        /// </summary>
        private void clearSupervisor()
        {
            txtSupervisorName.Text = "";
            txtSupervisorFamily.Text = "";
            txtSupervisorMobile.Text = "";
            currentEditSupervisorId = 0;
            btnAdd.Tag = 0;
            btnEdit.Content = "ویرایش";
            btnEdit.Tag = 0;
        }






        #endregion

        #region Event_Control

            private void Window_Loaded(object sender, RoutedEventArgs e)
            {
                fillEmployer();
            }

            private void btnExit_Click(object sender, RoutedEventArgs e)
            {
                Close();
            }

            /// <summary>
            /// Checks employer, name, family and mobile in that order, focusing the first empty
            /// box, and saves only when all are filled.
            /// </summary>
            private void btnAdd_Click(object sender, RoutedEventArgs e)
            {
                bool ok = true;
                if (cmbEmployer.SelectedIndex < 0)
                {
                    winParent.message = "یک کارفرما را از لیست کارفرما ها انتخاب کنید";
                }
                else if (txtSupervisorName.Text == "")
                {
                    ok = false;
                    txtSupervisorName.Focus();
                }
                else if(txtSupervisorFamily.Text=="")
                {
                    ok = false;
                    txtSupervisorFamily.Focus();
                }
                else if(txtSupervisorMobile.Text == "")
                {
                    ok = false;
                    txtSupervisorMobile.Focus();
                }
                else if (ok)
                {
                    int employerId = Convert.ToInt32(cmbEmployer.SelectedValue);
                    EntityLayer.ESupervisor supervisorItem = new EntityLayer.ESupervisor();
                    supervisorItem.name = txtSupervisorName.Text;
                    supervisorItem.family = txtSupervisorFamily.Text;
                    supervisorItem.mobile = txtSupervisorMobile.Text;
                    EntityLayer.Result res = new EntityLayer.Result();
                    // btnEdit_Click sets this Tag to 1 together with currentEditSupervisorId,
                    // which picks the record to update.
                    if(Convert.ToInt32(btnAdd.Tag)==1) // Edit mode is on
                    {
                        supervisorItem.id = currentEditSupervisorId;
                        res = new BusinessLogicLayer.BEmployer().editSupervisor(supervisorItem, employerId);
                    }
                    else
                    {
                        res = new BusinessLogicLayer.BEmployer().addSupervisor(supervisorItem, employerId);
                    }
                    // On failure the form stays filled for correction.
                    if(!res.ok) winParent.message = res.message;
                    else
                    {
                        // Employers are reloaded so the cached supervisor lists include the
                        // change, then the saved employer's grid is redrawn.
                        fillEmployer();
                        showSupervisor(employerId);
                        clearSupervisor();
                        
                    }

                }
            }

            /// <summary>
            /// Toggles edit mode: when off, loads the selected supervisor into the form and stores
            /// its id; when on, clearSupervisor cancels the edit.
            /// </summary>
            private void btnEdit_Click(object sender, RoutedEventArgs e)
            {
                if (Convert.ToInt32(btnEdit.Tag) == 0)
                {
                    EntityLayer.ESupervisor itemSupervisor=new EntityLayer.ESupervisor();
                    itemSupervisor = getCurrentSupervisor();
                    if (itemSupervisor == null)
                    {
                        winParent.message = "یک  ردیف از لیست ناظران را انتخاب کنید";
                    }else
                    {
                        txtSupervisorName.Text = itemSupervisor.name;
                        txtSupervisorFamily.Text = itemSupervisor.family;
                        txtSupervisorMobile.Text = itemSupervisor.mobile;
                        currentEditSupervisorId = itemSupervisor.id;
                        btnAdd.Tag = 1;
                        btnEdit.Content = "حذف ویرایش";
                        btnEdit.Tag = 1;
                    }

                }else
                {
                    clearSupervisor();
                }
            }

            private void cmbEmployer_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                // SelectedValue is null when the selection is cleared, as when fillEmployer refills
                // the list; the grid is then left for the caller to refresh.
                int employerId = Convert.ToInt32(cmbEmployer.SelectedValue);
                if (cmbEmployer.SelectedIndex != -1)
                    showSupervisor(employerId);
            }


            private void txtSupervisorMobile_PreviewTextInput(object sender, TextCompositionEventArgs e)
            {
                // Rejects any typed text that contains a non-digit character.
                e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
            }




        #endregion


      
    }
}
