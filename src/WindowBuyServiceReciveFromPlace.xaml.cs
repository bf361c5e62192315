/*
 * Records that a buy service was received from its supply place: the user enters the final amount,
 * picks a receiving user and adds a description. On load the receiver list is filled from BUser.
 * OK validates the input and builds an EBuyService that carries only the id and final amount. It
 * passes that to BBuyService.reciveFromPlace with the current user id and closes only on an ok
 * result; otherwise the returned message is shown through the parent. currentActivityBuyService
 * must hold a buyService before OK is pressed.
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
    /// Interaction logic for WindowBuyServiceReciveFromPlace.xaml
    /// </summary>
    public partial class WindowBuyServiceReciveFromPlace : Window
    {
        private MainWindow winParent;
        public EntityLayer.Result winResult = new Result();

        public EntityLayer.EActivity currentActivityBuyService { get; set; } = new EActivity();


        public WindowBuyServiceReciveFromPlace(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }


        private void fillcmbTransferee()
        {
            List <EUser> lst = new List<EUser>();
            lst = new BUser().readAll();
            // Each user becomes an id and a full name joined by a space, so SelectedValue later
            // yields the user id.
            cmbTransferee.ItemsSource = lst.Select(i => new { id = i.id, fullName = i.personel.name + " " + i.personel.family }).ToList();
            cmbTransferee.SelectedValuePath = "id";
            cmbTransferee.DisplayMemberPath = "fullName";
        }




        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillcmbTransferee();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Commas from digit grouping are removed before the zero check, so "0" is refused as
            // well as an empty box.
            if (txtFinalAmount.Text == "" || txtFinalAmount.Text.Replace(",", "") == "0")
            {
                winParent.message = "مبلغ نهایی را مشخص کنید";
            }
            else if (cmbTransferee.SelectedIndex == -1)
            {
                winParent.message = "تحویل گیرنده را مشخص کنید";
            }
            else
            {
                // Only id and finalAmount are set; for example, "1,500" loses its comma and
                // becomes 1500.
                EBuyService BuyService = new EBuyService();
                BuyService.id = currentActivityBuyService.buyService.id;
                BuyService.finalAmount = Convert.ToInt64(txtFinalAmount.Text.Replace(",", ""));

                // SelectedValue is the user id because SelectedValuePath was set to id when the
                // combo was filled.
                int transfereeID = Convert.ToInt32(cmbTransferee.SelectedValue);
                winResult = new BBuyService().reciveFromPlace(BuyService, txtDescription.Text, transfereeID, PublicVariable.gUserId);
                winParent.message = winResult.message;
                if (winResult.ok) Close();
            }
        }


        private void txtFinalAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void txtFinalAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtFinalAmount.Text != "")
            {
                // After the text is regrouped the caret is put at the end, so typing continues
                // after the last digit.
                txtFinalAmount.Text = Divert.groupDigits(txtFinalAmount.Text);
                txtFinalAmount.SelectionStart = txtFinalAmount.Text.Length;
            }
        }
    }
}
