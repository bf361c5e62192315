/*
 * Sets the liquidity, volume and priority scores of a request. On load, the three combo boxes are
 * filled with fixed id and name lists, then the entries matching the values stored in
 * currentRequest.planing are preselected. Saving requires all three choices, sends the selected
 * ids through BRequest.updateSavePriority, and closes the window only on success, leaving the
 * outcome in winResult.
 */
using EntityLayer;
using BusinessLogicLayer;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FenlaTra
{
    public partial class WindowPlaningPriority : Window
    {
        private MainWindow winParent;
        public bool isManager { get; set; }
        public ERequest currentRequest { get; set; } = new ERequest();


        public Result winResult { get; set; } = new Result();

        public WindowPlaningPriority(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        /// <summary>
        /// Each list pairs a stored score (id) with a label, and SelectedValuePath makes
        /// SelectedValue return the id. Volume runs from light 200 to heavy 100, liquidity from
        /// fast 200 to long 100, and priority from low 100 up to very high 400.
        /// </summary>
        private void fillCmbValumeAndPriorityProgram()
        {
            // Volume
            var dt= new List<VolumeList>();
            dt.Add(new VolumeList { id =200 , name = "سبک"});
            dt.Add(new VolumeList { id =150 , name = "متوسط"});
            dt.Add(new VolumeList { id =100 , name = "سنگین"});
            cmbVolume.ItemsSource = dt;
            cmbVolume.SelectedValuePath = "id";
            cmbVolume.DisplayMemberPath = "name";

            // priority
            var dt2 = new List<VolumeList>();
            dt2.Add(new VolumeList { id=100 , name = "کم"});
            dt2.Add(new VolumeList { id=200 , name = "متوسط"});
            dt2.Add(new VolumeList { id=300 , name = "زیاد"});
			dt2.Add(new VolumeList { id =400 , name = "خیلی زیاد"});
			cmbPriorityProgramming.ItemsSource = dt2;
            cmbPriorityProgramming.SelectedValuePath = "id";
            cmbPriorityProgramming.DisplayMemberPath = "name";

            // liquity
            var dt3 = new List<VolumeList>();
            dt3.Add(new VolumeList { id=200 , name = "سریع"});
            dt3.Add(new VolumeList { id=150 , name = "متوسط"});
            dt3.Add(new VolumeList { id=100 , name = "طولانی"});
            cmbLiquidity.ItemsSource = dt3;
            cmbLiquidity.SelectedValuePath = "id";
            cmbLiquidity.DisplayMemberPath = "name";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillCmbValumeAndPriorityProgram();
            // حالت پاسخ به درخواست کاربر
            cmbLiquidity.SelectedItem = null;
            cmbVolume.SelectedItem = null;
            cmbPriorityProgramming.SelectedItem = null;
            if (currentRequest.planing != null)
            {
                // Each stored value is matched against the ids; for example, a stored volume of
                // 150 selects medium, while 0 or 175 matches nothing and leaves the box empty.
                foreach (var cmbitem in cmbLiquidity.Items)
                {
                    VolumeList item = (VolumeList)cmbitem;
                    if (item.id == currentRequest.planing.liquity)
                    {
                        cmbLiquidity.SelectedItem = item;
                        break;
                    }
                }
                foreach (var cmbitem in cmbVolume.Items)
                {
                    VolumeList item = (VolumeList)cmbitem;
                    if (item.id == currentRequest.planing.volume)
                    {
                        cmbVolume.SelectedItem = item;
                        break;
                    }
                }
                foreach (var cmbitem in cmbPriorityProgramming.Items)
                {
                    VolumeList item = (VolumeList)cmbitem;
                    if (item.id == currentRequest.planing.priority)
                    {
                        cmbPriorityProgramming.SelectedItem = item;
                        break;
                    }
                }
            }
            else
            {
                cmbLiquidity.SelectedIndex = -1;
                cmbVolume.SelectedIndex = -1;
                cmbPriorityProgramming.SelectedIndex = -1;
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            Close();
        }

        private void btnSavePriority_Click(object sender, RoutedEventArgs e)
        {
            // A combo box's Text is empty while nothing is selected, so these checks run in order,
            // focus the first box that is missing a choice, and show that box's message on the
            // parent.
            if (cmbLiquidity.Text == "")
            {
                winParent.message = "نقد شوندگی را مشخص کنید";
                cmbLiquidity.Focus();
            }
            else if (cmbVolume.Text == "")
            {
                winParent.message = "حجم درخواست را مشخص کنید";
                cmbVolume.Focus();
            }
            else if (cmbPriorityProgramming.Text == "")
            {
                winParent.message = "مقدار اولویت را مشخص کنید";
                cmbPriorityProgramming.Focus();
            }
            else
            {
                // SelectedValue is the id, so choosing heavy volume sends 100.
                int liquity = Convert.ToInt32(cmbLiquidity.SelectedValue);
                int volume = Convert.ToInt32(cmbVolume.SelectedValue);
                int priority = Convert.ToInt32(cmbPriorityProgramming.SelectedValue);
                winResult = new BRequest().updateSavePriority(liquity, volume, priority, currentRequest.id, PublicVariable.gUserId);
                // On failure the window stays open, and winResult holds the failed result.
                if (winResult.ok)
                {
                    Close();
                }
            }
        }
    }
}
