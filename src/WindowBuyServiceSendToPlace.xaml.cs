/*
 * Collects the transport details for sending a bought service to its place and hands them to the
 * business layer. Window_Loaded fills the transport combo and defaults the contract date.
 * btnOk_Click checks the fields one by one, builds an EBuyService and passes it with the current
 * user id to BBuyService().sendToPlace. Each message is shown through the parent's message
 * property. The caller must set currentActivityBuyService before OK is pressed, and can read
 * winResult after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using EntityLayer;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowBuyServiceSendToPlace.xaml
    /// </summary>
    public partial class WindowBuyServiceSendToPlace : System.Windows.Window
    {
        private MainWindow winParent;
        /// <summary>
        /// Cancel sets ok to false here, and OK replaces the whole object with the result from the
        /// business layer.
        /// </summary>
        public Result winResult = new Result();
        /// <summary>
        /// Its buyService.id names the record that sendToPlace updates.
        /// </summary>
        public EActivity currentActivityBuyService { get; set; } = new EActivity();

        public WindowBuyServiceSendToPlace(MainWindow parent)
        {
            InitializeComponent();
            this.winParent = parent;
        }
        private void fillCmbTransport()
        {
            List<VolumeList> listVinTypeName = new List<VolumeList>();
            // Adds one entry per enum value: the id is the enum's numeric value and the name comes
            // from Divert.transportDeviceToString.
            foreach (var value in Enum.GetValues(typeof(Definitions.transportDevice)))
            {
                listVinTypeName.Add(new VolumeList()
                {
                    id = (int)value,
                    name = Divert.transportDeviceToString((EntityLayer.Definitions.transportDevice)value)
                });
            }
            // btnOk_Click reads SelectedIndex, not SelectedValue, and maps it back through
            // Divert.indexTotransportDevice, so the items keep the enum's declaration order.
            cmbTransportDevice.ItemsSource = listVinTypeName;
            cmbTransportDevice.DisplayMemberPath = "name";
            cmbTransportDevice.SelectedValuePath = "id";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillCmbTransport();
            // Defaults the contract date to PublicVariable.ToDayDate, parsed as a Persian calendar
            // date.
            this.pdtpContractDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(EntityLayer.PublicVariable.ToDayDate);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in this order; the first failing one posts its message to the parent,
            // focuses that field and returns before anything is saved.
            if (cmbTransportDevice.SelectedIndex == -1)
            {
                winParent.message = "وسیله حمل را مشخص کنید";
                this.cmbTransportDevice.Focus();
                return;
            }
            if (txtTransportDeviceNumber.Text == "")
            {
                winParent.message = "شماره وسیله حمل را مشخص کنید";
                this.txtTransportDeviceNumber.Focus();
                return;
            }
            if (txtDriverName.Text == "")
            {
                winParent.message = "نام راننده را بنویسید";
                this.txtDriverName.Focus();
                return;
            }
            // A phone of "0" counts as missing.
            if (txtDriverTel.Text == "" || txtDriverTel.Text == "0")
            {
                winParent.message = "تلفن راننده را مشخص کنید";
                this.txtDriverTel.Focus();
                return;
            }
            // Commas from digit grouping are removed first, so "0" is rejected however it is
            // shown, while "1,000" becomes "1000" and passes.
            if (txtSendAmount.Text == "" || txtSendAmount.Text.Replace(",", "") == "0")
            {
                winParent.message = "هزینه ارسال را مشخص کنید";
                this.txtSendAmount.Focus();
                return;
            }
            // One of the two radio buttons must be checked, but no control gets focus here.
            if (rbtnCostLocationCompany.IsChecked == false && rbtnCostLocationEmployer.IsChecked == false)
            {
                winParent.message = "هزینه به عهده کدام مورد است";
                return;
            }
            // An empty contract cost becomes 0, and costLocation is true only when the employer
            // option is checked.
            EBuyService eBuyService = new EBuyService() {
                id= currentActivityBuyService.buyService.id,
                transportDevice= Divert.indexTotransportDevice(cmbTransportDevice.SelectedIndex),
                transportDeviceNumber= txtTransportDeviceNumber.Text,
                driverName= txtDriverName.Text,
                driverTel= txtDriverTel.Text,
                sendAmount= Convert.ToInt64(txtSendAmount.Text.Replace(",", "")),
                contractDate= pdtpContractDate.SelectedDate.ToString(),
                costContract= txtCostContract.Text == ""? 0:Convert.ToInt64(txtCostContract.Text.Replace(",", "")),
                noContract= txtContractNo.Text,
                costLocation= rbtnCostLocationEmployer.IsChecked.Value
            };

            // On failure the window stays open with the returned message, so the user can correct
            // the input.
            winResult = new BusinessLogicLayer.BBuyService().sendToPlace(eBuyService, PublicVariable.gUserId);
            winParent.message = winResult.message;
            if (winResult.ok) this.Close();

        }

        private void txtSendAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtSendAmount.Text != "")
            {
                // Replacing Text moves the caret, so it is put back at the end to let typing
                // continue, e.g. "12345" shows as "12,345".
                txtSendAmount.Text = Divert.groupDigits(txtSendAmount.Text);
                txtSendAmount.SelectionStart = txtSendAmount.Text.Length;
            }
        }

        private void txtCostContract_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtCostContract.Text != "")
            {
                txtCostContract.Text = Divert.groupDigits(txtCostContract.Text);
                txtCostContract.SelectionStart = txtCostContract.Text.Length;
            }
        }

        private void txtSendAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed text holding a non-digit.
            e.Handled = new System.Text.RegularExpressions.Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtCostContract_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Uses the same digit-only filter as the send amount box, so typed input leaves only
            // digits and commas for Convert.ToInt64 in btnOk_Click.
            e.Handled = new System.Text.RegularExpressions.Regex("[^0-9]+").IsMatch(e.Text);
        }
    }
}
