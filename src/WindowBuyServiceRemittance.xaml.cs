/*
 * Handles a buy service's outsourcing remittance in two roles. A staff user picks where the work
 * is done from supply places filtered to the buy service's category, enters the agreed forecast
 * amount and a payment method, and submits them. A manager sees those values locked and only
 * confirms or rejects, and must give an explanation when rejecting. Window_Loaded reads the supply
 * places and fills both combo boxes before selecting stored values, since selection needs the
 * items in place. Both paths store the BBuyService result, show its message through the parent and
 * close only when it is ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EntityLayer;
using BusinessLogicLayer;


namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowBuyServiceRemittance.xaml
    /// </summary>
    public partial class WindowBuyServiceRemittance : Window
    {
        /// <summary>
        /// All supply places read on load; the combo shows only a filtered projection of them.
        /// </summary>
        List<ESupplyPlace> listSupplyPlace = new List<ESupplyPlace>();
        private MainWindow winParent;
        public EntityLayer.Result winResult = new Result();
        public bool isManager;

        public EntityLayer.EActivity currentActivityBuyService { get; set; } = new EActivity();


        public WindowBuyServiceRemittance(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }


        /// <summary>
        /// The items are cleared first, so a null list leaves the combo empty. A place is kept when
        /// any of its categories has the given id; with category 0, used when the buy service has
        /// none, only places listing a category with id 0 appear. Each kept place is copied into a
        /// new ESupplyPlace that holds just the id and a display name made of the name, the tel in
        /// brackets and the address.
        /// </summary>
        private void fillSupplyPlaceBuyService(int category)
        {
            cmbDonePlace.ItemsSource = null;
            if (listSupplyPlace == null) return;
            cmbDonePlace.ItemsSource = listSupplyPlace.Where(i => i.category.Any(j => j.id == category)).Select(x => new ESupplyPlace()
            {
                id = x.id,
                name = x.name + " (" + x.tel + ") -" + x.address,
            }).ToList();
            cmbDonePlace.SelectedValuePath = "id";
            cmbDonePlace.DisplayMemberPath = "name";
        }

        private void fillCmbPaymentMethode()
        {
            // Fixed methods with ids 0 to 3. The save stores the chosen name, not the id, and
            // manager mode matches on that name.
            List<VolumeList> lst = new List<VolumeList>();
            lst.Add(new VolumeList() { id = 0, name = "نقدی" });
            lst.Add(new VolumeList() { id = 1, name = "مدت دار" });
            lst.Add(new VolumeList() { id = 2, name = "پیش پرداخت" });
            lst.Add(new VolumeList() { id = 3, name = "تلفیقی" });
            cmbPaymentMethode.ItemsSource = lst;
            cmbPaymentMethode.SelectedValuePath = "id";
            cmbPaymentMethode.DisplayMemberPath = "name";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            listSupplyPlace = new BRequest().readSupplyPlace();
            // The category id falls back to 0 when the buy service has no supply place category.
            int catID = currentActivityBuyService.buyService.supplyPlaceCategory == null ? 0 : currentActivityBuyService.buyService.supplyPlaceCategory.id;
            fillSupplyPlaceBuyService(catID);
            fillCmbPaymentMethode();

            if (currentActivityBuyService.buyService.donePlace != null)
            {
                // Selects the item whose id equals the stored done place; if none matches, the
                // combo stays unselected.
                foreach (ESupplyPlace item in cmbDonePlace.Items) if (item.id == currentActivityBuyService.buyService.donePlace.id) { cmbDonePlace.SelectedItem = item; break; }
            }
            // Setting the text raises TextChanged, which groups the digits.
            txtForecastAmount.Text = currentActivityBuyService.buyService.forecastAmount.ToString();
            pdtpCommitmentDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(PublicVariable.ToDayDate);

            if (isManager)
            {
                // The done place stays as matched by id above; the payment method is matched by
                // its stored name.
                txtForecastAmount.Text = currentActivityBuyService.buyService.forecastAmount.ToString();
                // FirstOrDefault gives null when no name matches, which leaves no method selected.
                cmbPaymentMethode.SelectedItem = cmbPaymentMethode.Items.Cast<VolumeList>().FirstOrDefault(i => i.name == currentActivityBuyService.buyService.paymentMethod);
                // Shows the stored remittance date, or today when none is stored.
                pdtpCommitmentDate.SelectedDate = currentActivityBuyService.buyService.issueRemittanceDate == null ? PersianCalendarWPF.PersianDate.Parse(PublicVariable.ToDayDate) : PersianCalendarWPF.PersianDate.Parse(currentActivityBuyService.buyService.issueRemittanceDate);
                lblTitle.Content = "تایید حواله برون سپاری";
                cmbDonePlace.IsEnabled = false;
                txtForecastAmount.IsEnabled = false;
                cmbPaymentMethode.IsEnabled = false;
                pdtpCommitmentDate.IsEnabled = false;
            }
            else
            {
                // Staff cannot use the manager's confirmation controls.
                this.stlManager.IsEnabled = false;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (isManager)
            {
                // A manager must pick yes or no before anything is sent.
                if (rbtnConfirmRemittanceYes.IsChecked == false && rbtnConfirmRemittanceNo.IsChecked == false)
                {
                    winParent.message = "تایید یا عدم تایید را مشخص کنید";
                    return;
                }

                // Confirming sends an empty explanation.
                if (rbtnConfirmRemittanceYes.IsChecked == true) winResult = new BBuyService().confirmRemittance(currentActivityBuyService.buyService.id, true, "", PublicVariable.gUserId);
                else
                {
                    //--باز کردن پنجره توضیح عدم تایید حواله
                    WindowMessageBox win = new WindowMessageBox();
                    win._title = "توضیح عدم تایید حواله";
                    win._lable = "توضیحات";
                    win.ShowDialog();
                    // The rejection is sent only when the message box returns ok, with its text as
                    // the explanation; closing it any other way stops the save.
                    if (win._resultOk) winResult = new BBuyService().confirmRemittance(currentActivityBuyService.buyService.id, false, win._inputText, PublicVariable.gUserId);
                    else
                    {
                        winParent.message = "توضیح عدم تایید حواله الزامی است";
                        return;
                    }

                }
            }
            else
            {                
                // Checks run in the order place, amount, payment method, and each stops at its
                // failure with its own message.
                if (cmbDonePlace.SelectedIndex == -1)
                {
                    winParent.message = "محل انجام را انتخاب کنید";
                    return;
                }
                // The box is refused when it is empty or reads "0" once commas are removed.
                if (txtForecastAmount.Text == "" || txtForecastAmount.Text.Replace(",", "") == "0")
                {
                    winParent.message = "مبلغ توافق شده را ثبت کنید";
                    return;
                }
                if (cmbPaymentMethode.SelectedIndex == -1)
                {
                    winParent.message = "نحوه پرداخت را انتخاب کنید";
                    return;
                }


                // SelectedValue is the place id because SelectedValuePath was set to id when the
                // combo was filled.
                int _donePlaceId = Convert.ToInt32(cmbDonePlace.SelectedValue);
                string _paymentMethod = cmbPaymentMethode.SelectedIndex == -1 ? "" : ((VolumeList)cmbPaymentMethode.SelectedItem).name;
                // Parsed as long, so amounts above int range are accepted.
                long _forecastAmount = Convert.ToInt64(txtForecastAmount.Text.Replace(",", ""));

                winResult = new BBuyService().submitRemittance(currentActivityBuyService.buyService.id, _donePlaceId, _forecastAmount, _paymentMethod, PublicVariable.gUserId);
            }

            // Both roles reach this point; a failed result keeps the window open.
            winParent.message = winResult.message;
            if (winResult.ok) Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            Close();
        }






        private void txtForecastAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtForecastAmount.Text != "")
            {
                // Regrouping and then moving the caret to the end keeps typing after the last
                // digit.
                txtForecastAmount.Text = Divert.groupDigits(txtForecastAmount.Text);
                txtForecastAmount.SelectionStart = txtForecastAmount.Text.Length;
            }
        }

        private void txtForecastAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Drops typed text containing any non-digit, so the amount parses as long once the
            // commas are removed.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
