/*
 * Lists personnel in a grid and opens the dialogs that add, edit, deactivate, assign jobs to, or
 * set access for the selected person. listPersonel caches the rows from BPersonel, the grid shows
 * a projection of that cache with id as the hidden selected value, and getCurrentPersonId maps the
 * grid selection back to a cached EPersonel. After an add, an edit or a successful deactivation
 * the cache is re-read and the grid rebuilt; the job and access dialogs return without a refresh.
 * The parent MainWindow is held only to pass on to those two dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BusinessLogicLayer;
using EntityLayer;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowManagePersonel.xaml
    /// </summary>
    public partial class WindowManagePersonel : Window
    {
        private MainWindow winParent;
        private List<EPersonel> listPersonel = new List<EPersonel>();
        public WindowManagePersonel(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        private void readPersonel()
        {
            // Replaces the whole cache; the grid keeps its old rows until showPersonel runs.
            listPersonel = new BPersonel().readAll(false);
        }

        private void showPersonel()
        {
            // Headers below are set by column position, so they depend on the order of properties
            // in this projection: id must stay first and hidden, and adding or reordering a
            // property shifts every header after it. The name column joins a title chosen by
            // gender, the first name, the family name and the personal code in parentheses.
            dgvPersonel.ItemsSource = listPersonel.Select(i => new {
                i.id,
                name = (i.gender == true ? "آقای " : "خانم ") + i.name + " " + i.family + " (" + i.personalCode + ")",
                i.father,
                i.meliCode,
                i.burth,
                i.place,
                i.address,
                i.tel,
                i.mobile,
                i.LastDegreeEducation,
                i.salary,
                i.group,
                i.employmentDate
            }).ToList();
            // Setting the value path to id lets getCurrentPersonId read the selected row's id as
            // an int from SelectedValue.
            dgvPersonel.SelectedValuePath = "id";
            dgvPersonel.Columns[0].Visibility = System.Windows.Visibility.Hidden;
            dgvPersonel.Columns[1].Header = "نام و نام خانوادگی (کدپرسنلی)";
            dgvPersonel.Columns[2].Header = "نام پدر";
            dgvPersonel.Columns[3].Header = "کد ملی";
            dgvPersonel.Columns[4].Header = "تاریخ تولد";
            dgvPersonel.Columns[5].Header = "محل تولد";
            dgvPersonel.Columns[6].Header = "آدرس";
            dgvPersonel.Columns[7].Header = "تلفن";
            dgvPersonel.Columns[8].Header = "موبایل";
            dgvPersonel.Columns[9].Header = "مدرک تحصیلی";
            dgvPersonel.Columns[10].Header = "حقوق";
            dgvPersonel.Columns[11].Header = "گروه";
            dgvPersonel.Columns[12].Header = "تاریخ استخدام";
        }


        /// <summary>
        /// Returns the cached person for the selected row, not just an id, or null when the cache
        /// is empty, nothing is selected, the id is 0 or the id does not match exactly one cached
        /// person.
        /// </summary>
        private EPersonel getCurrentPersonId()
        {
            if (listPersonel == null || listPersonel.Count == 0) return null;
            if (dgvPersonel.SelectedIndex == -1) return null;
            // The cast holds because the projected id is an int, and the check above rules out an
            // empty selection.
            int currentId = (int) dgvPersonel.SelectedValue;
            if (currentId == 0) return null;
            List<EPersonel> currentPerson = listPersonel.Where(i => i.id == currentId).ToList();
            if (currentPerson.Count == 1)
                return currentPerson.Single();
            else return null;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            readPersonel();
            showPersonel();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnAddNewPerson_Click(object sender, RoutedEventArgs e)
        {
            WindowManagePersonelAddEdit winaddNewPerson = new WindowManagePersonelAddEdit();
            winaddNewPerson.isEditWindow = false;
            winaddNewPerson.ShowDialog();
            // The grid is reloaded only when the dialog reports success, so a cancelled add leaves
            // it as it is.
            if (winaddNewPerson.winResult.ok) {
                readPersonel();
                showPersonel();
            }
        }

        private void btnEditCurrentPerson_Click(object sender, RoutedEventArgs e)
        {
            EPersonel currentPerson = getCurrentPersonId();
            if (currentPerson == null) return;
            // The edit dialog gets the cached EPersonel for the selected id, and isEditWindow
            // tells it to edit rather than create.
            List<EPersonel> cuP = listPersonel.Where(i => i.id == currentPerson.id).ToList();
            if (cuP.Count != 1) return;

            WindowManagePersonelAddEdit winaddNewPerson = new WindowManagePersonelAddEdit();
            winaddNewPerson.isEditWindow = true;
            winaddNewPerson.person = cuP.Single();

            winaddNewPerson.ShowDialog();
            if (winaddNewPerson.winResult.ok) {
                readPersonel();
                showPersonel();
            }
        }

        private void btnDeactivCurrentPerson_Click(object sender, RoutedEventArgs e)
        {

            EPersonel currentPerson = getCurrentPersonId();
            if (currentPerson == null) return;
            if (MessageBox.Show("آیا از غیرفعال کردن " + currentPerson.name + " " + currentPerson.family + "اطمینان دارید؟"
                , "غیرفعال کردن کاربر", MessageBoxButton.YesNo) == MessageBoxResult.Yes) {
                // A deactivated person leaves the grid, which lists active people only.
                Result rs = new BPersonel().active(currentPerson.id, false);
                // On failure the message from the business layer is shown and the grid is left
                // unchanged.
                if (!rs.ok) {
                    MessageBox.Show(rs.message);
                }
                else {
                    readPersonel();
                    showPersonel();
                }
            }

        }

        private void btnSetPersonJobs_Click(object sender, RoutedEventArgs e)
        {
            EPersonel currentPerson = getCurrentPersonId();
            if (currentPerson == null) return;

            // The dialog gets the parent window and the selected person; no reload follows, so the
            // grid keeps its current rows after job assignment.
            WindowManagePersonelJobAssignment winJobPreson = new WindowManagePersonelJobAssignment(winParent);
            winJobPreson.currentPerson = currentPerson;
            winJobPreson.ShowDialog();



        }

        private void btnSetPersonAccess_Click(object sender, RoutedEventArgs e)
        {
            EPersonel currentPerson = getCurrentPersonId();
            if (currentPerson == null) return;
            // Like the job dialog, the access dialog gets the parent window and the selected
            // person, and the grid is not refreshed afterwards.
            WindowManagePersonelAccount winAccessPreson = new WindowManagePersonelAccount(winParent);
            winAccessPreson.currentPerson = currentPerson;
            winAccessPreson.ShowDialog();
        }
    }
}
