/*
 * Lets a user set the store status of one material from cmbStatus, with an optional amount typed
 * in txtAmount. The caller sets currentMaterialId, and for the third status also
 * listInGroupMaterial, before showing the window. On save the selected index picks the
 * MaterialStatus passed to BMaterial.updateIsMaterial. The result message goes to the parent
 * window, and the window closes only when the update reports ok.
 */
using BusinessLogicLayer;
using EntityLayer;
using EntityLayer.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using PersianCalendarWPF;
using System.Windows.Input;


namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowStoreMaterialSetStatus.xaml
    /// </summary>
    public partial class WindowStoreMaterialSetStatus : Window
    {
        public int currentMaterialId { get; set; }

        MainWindow winParent;
        /// <summary>
        /// Starts as a fresh Result so a caller reading it after Exit sees ok set to false.
        /// </summary>
        public Result winResult { get; set; } = new Result();
        /// <summary>
        /// For index 2 this must hold exactly one entry whose id equals currentMaterialId, or
        /// Single throws.
        /// </summary>
        public List<EMaterial> listInGroupMaterial { get; set; } = new List<EMaterial>();
        public WindowStoreMaterialSetStatus(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        void fillCmbStatus()
        {
            List<VolumeList> items = new List<VolumeList>();
            items.Add(new VolumeList() { id = 0, name = "در انبار موجود است" });
            items.Add(new VolumeList() { id = 1, name = "حواله صادر شود" });
            items.Add(new VolumeList() { id = 2, name = "لغو شود" });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillCmbStatus();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Group commas are stripped before parsing, so "1,250" becomes 1250, and an empty box
            // means 0.
            long materialAmount = (txtAmount.Text == "" ? 0 : Convert.ToInt64(txtAmount.Text.Replace(",", "")));

            // Index 0 maps to MaterialStatus.store, 1 to exportingorder and 2 to stay; with no
            // selection (-1) no branch runs and nothing is saved.
            if (cmbStatus.SelectedIndex == 0)
            {
                var nsql = new BusinessLogicLayer.BMaterial();
                winResult = nsql.updateIsMaterial(currentMaterialId, materialAmount,  MaterialStatus.store, PublicVariable.gUserId);
                winParent.message = winResult.message;
                // On failure the window stays open with the message shown, so the user can retry.
                if (winResult.ok)
                    Close();
            }
            else if (cmbStatus.SelectedIndex == 1)
            {
                var nsql = new BMaterial();
                winResult = nsql.updateIsMaterial(currentMaterialId, materialAmount, MaterialStatus.exportingorder, PublicVariable.gUserId);
                winParent.message = winResult.message;
                if (winResult.ok)
                    Close();
            }
            else if (cmbStatus.SelectedIndex == 2)
            {

                // Status stay is saved only for material flagged employerSupply; for any other
                // material the click does nothing and the window stays open.
                if(listInGroupMaterial.Where(i => i.id == currentMaterialId).Single().employerSupply==true) //تامین از سمت کارفرما
                {
                    var nsql = new BMaterial();
                    winResult = nsql.updateIsMaterial(currentMaterialId, materialAmount, MaterialStatus.stay, PublicVariable.gUserId);
                    winParent.message = winResult.message;
                    if (winResult.ok)
                        Close();
                }
            }

        }



        private void txtAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any typed text holding a non-digit is rejected.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty box is left as is so it can be cleared. Replacing Text moves the caret, so
            // it is put back at the end to let typing continue.
            if (txtAmount.Text != "")
            {
                txtAmount.Text = Divert.groupDigits(txtAmount.Text);
                txtAmount.SelectionStart = txtAmount.Text.Length;
            }
        }
    }
}
