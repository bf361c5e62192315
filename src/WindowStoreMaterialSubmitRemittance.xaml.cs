/*
 * Lets staff propose a remittance for one material and lets a manager confirm or refuse it, in the
 * same window. The caller sets currentMaterialId and isManager before showing it. Window_Loaded
 * fills the payment-method and supply-place lists and disables the controls of the role not in
 * use. btnSave_Click checks that role's inputs and calls BMaterial.submitRemittance or
 * confirmRemittance. It then passes the result message to the parent window and closes only on
 * success.
 */
using BusinessLogicLayer;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowStoreMaterialSubmitRemittance.xaml
    /// </summary>
    public partial class WindowStoreMaterialSubmitRemittance : Window
    {

        /// <summary>
        /// Read in Window_Loaded and btnSave_Click, so it must be set before the window loads.
        /// </summary>
        public bool isManager = false;
        public int currentMaterialId { get; set; }
        MainWindow winParent;

        public Result winResult = new Result();
        /// <summary>
        /// Filled from BRequest.readSupplyPlace on load; its id values are what
        /// cmbDonePlace.SelectedValue yields on save.
        /// </summary>
        List<ESupplyPlace> listSupplyPlace = new List<ESupplyPlace>();
        public WindowStoreMaterialSubmitRemittance(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        /// <summary>
        /// Ids 0 to 3 serve as SelectedValue, but save sends the display name of the chosen item
        /// rather than its id.
        /// </summary>
        void fillCmbPaymentMethode()
        {
            List<VolumeList> items = new List<VolumeList>();
            items.Add(new VolumeList() { id = 0, name = "نقدی" });
            items.Add(new VolumeList() { id = 1, name = "مدت دار" });
            items.Add(new VolumeList() { id = 2, name = "پیش پرداخت" });
            items.Add(new VolumeList() { id = 3, name = "تلفیقی" });
            cmbPaymentMethode.ItemsSource = items;
            cmbPaymentMethode.SelectedValuePath = "id";
            cmbPaymentMethode.DisplayMemberPath = "name";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillCmbPaymentMethode();
            listSupplyPlace = new BRequest().readSupplyPlace();
            cmbDonePlace.ItemsSource = listSupplyPlace;
            cmbDonePlace.SelectedValuePath = "id";
            cmbDonePlace.DisplayMemberPath = "name";
            // The manager gets the staff fields locked and only the confirmation panel enabled;
            // staff get the reverse.
            if (isManager)
            {
                lblTitle.Content = "تایید حواله متریال";
                cmbDonePlace.IsEnabled = false;
                txtForecastAmount.IsEnabled = false;
                cmbPaymentMethode.IsEnabled = false;
            }
            else
            {
                stlManager.IsEnabled = false;
            }
        }

        /// <summary>
        /// Staff submit the supply place, forecast amount and payment method; the manager
        /// confirms, or refuses with a reason from the explanation dialog.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (isManager)
            {
                // With neither radio button checked no decision exists, so nothing is sent.
                if (rbtnConfirmRemittanceYes.IsChecked != true && rbtnConfirmRemittanceNo.IsChecked != true)
                {
                    winParent.message = "تایید یا عدم تایید را مشخص کنید";
                    return;
                }
                // A confirmation needs no reason, so an empty explanation is passed.
                if (rbtnConfirmRemittanceYes.IsChecked == true) winResult = new BMaterial().confirmRemittance(currentMaterialId, true, "", PublicVariable.gUserId);
                else
                {
                    // A refusal needs a reason: the dialog's text is passed to confirmRemittance,
                    // and closing the dialog without _resultOk aborts the save.
                    WindowMessageBox win = new WindowMessageBox();
                    win._title = "توضیح عدم تایید حواله";
                    win._lable = "توضیحات";
                    win.ShowDialog();
                    if (!win._resultOk)
                    {
                        winParent.message = "توضیح عدم تایید حواله الزامی است";
                        return;
                    }
                    winResult = new BMaterial().confirmRemittance(currentMaterialId, false, win._inputText, PublicVariable.gUserId);
                }
            }
            else
            {
                if (cmbDonePlace.SelectedIndex == -1)
                {
                    winParent.message = "محل تامین را انتخاب کنید";
                    return;
                }
                // A blank box, or one reading 0 once commas are removed, is rejected.
                if (txtForecastAmount.Text == "" || txtForecastAmount.Text.Replace(",", "") == "0")
                {
                    winParent.message = "مبلغ پیش بینی را ثبت کنید";
                    return;
                }
                if (cmbPaymentMethode.SelectedIndex == -1)
                {
                    winParent.message = "نحوه پرداخت را انتخاب کنید";
                    return;
                }
                // The amount is parsed after its group commas are stripped, e.g. "3,500,000" to
                // 3500000. The payment method is sent as its text name.
                winResult = new BMaterial().submitRemittance(currentMaterialId, Convert.ToInt32(cmbDonePlace.SelectedValue), Convert.ToInt64(txtForecastAmount.Text.Replace(",", "")), ((VolumeList)cmbPaymentMethode.SelectedItem).name, PublicVariable.gUserId);
            }
            // Both roles end here: the message always reaches the parent, and a failed call leaves
            // the window open for another try.
            winParent.message = winResult.message;
            if (winResult.ok) Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Marks the result as not ok so the caller can tell a cancel from a save.
            winResult.ok = false;
            Close();
        }

        private void txtForecastAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The caret is moved to the end because replacing Text moves it.
            if (txtForecastAmount.Text != "")
            {
                txtForecastAmount.Text = Divert.groupDigits(txtForecastAmount.Text);
                txtForecastAmount.SelectionStart = txtForecastAmount.Text.Length;
            }
        }

        private void txtForecastAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Digits only.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
    }
}
