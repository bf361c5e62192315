/*
 * Records receipt of a material from a place: transport amount, final amount, who bears the cost,
 * the receiving user and a description. On save these are placed on an EMaterial whose id comes
 * from currentMaterialId, which the opener sets, and the material is sent to
 * BMaterial.reciveFromPlace. The two amount boxes accept only typed digits and regroup their text
 * with separators after each change; save strips the separators again before converting. winResult
 * carries the outcome back to the opener, and Cancel marks it as not ok.
 */
using BusinessLogicLayer;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenlaTra
{
    public partial class WindowStoreMaterialReciveFromPlace : Window
    {
        public int currentMaterialId { get; set; }
        private MainWindow winParent;
        public Result winResult = new Result();
        public WindowStoreMaterialReciveFromPlace(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }
        private void fillcmbTransferee()
        {
            List<EUser> listTransferee = new List<EUser>();
            listTransferee = new BUser().readAll();
            // Receivers are users, named through their personnel record, and SelectedValue yields
            // the user id.
            cmbTransferee.ItemsSource = listTransferee.Select(i => new { id = i.id, fullName = i.personel.name + " " + i.personel.family }).ToList();
            cmbTransferee.SelectedValuePath = "id";
            cmbTransferee.DisplayMemberPath = "fullName";
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillcmbTransferee();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Lets the opener tell a cancelled window from a successful save.
            this.winResult.ok = false;
            this.Close();
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // One of the two cost options must be chosen before anything is saved.
            if (rbtnCostLocationCompany.IsChecked.GetValueOrDefault() == false && rbtnCostLocationEmployer.IsChecked.GetValueOrDefault() == false)
            {
                winParent.message = "هزینه به عهده کدام مورد است";
            }
            else
            {
                EMaterial material = new EMaterial();

                material.id = currentMaterialId;
                // Thousands separators added while typing are stripped before conversion; an empty
                // box counts as 0.
                material.transportAmount = (txtTransportAmount.Text == "" ? 0 : Convert.ToInt64(txtTransportAmount.Text.Replace(",", "")));
                material.totalAmount = (txtFinalUnitAmount.Text == "" ? 0 : Convert.ToInt64(txtFinalUnitAmount.Text.Replace(",", "")));
                // True means the employer bears the cost; false means the company does.
                material.costLocation = rbtnCostLocationEmployer.IsChecked.GetValueOrDefault() == true;
                material.transferee = new EUser();
                // With no user chosen SelectedValue is null, and Convert.ToInt32 turns that into
                // 0.
                material.transferee.id = Convert.ToInt32(cmbTransferee.SelectedValue);
                // The description entry stores the current user's id alongside the typed text.
                material.description.Add(new EDescriptionParaph() { id = PublicVariable.gUserId, text = txtDescription.Text });

                winResult = new BMaterial().reciveFromPlace(material);
                winParent.message = winResult.message;
                // Only a successful save closes the window; otherwise the message is shown and the
                // form stays filled.
                if (winResult.ok) this.Close();
            }
        }
        private void txtTransportAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtTransportAmount.Text != "")
            {
                // Replacing the text moves the caret, so it is put back at the end to let typing
                // continue after the last digit.
                txtTransportAmount.Text = Divert.groupDigits(txtTransportAmount.Text);
                txtTransportAmount.SelectionStart = txtTransportAmount.Text.Length;
            }
        }
        /// <summary>
        /// Rejects any typed character that is not a digit; pasted text is not checked here.
        /// </summary>
        private void txtTransportAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any non-digit character, and marking the event handled drops
            // that input.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        private void txtFinalUnitAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same digit-only rule as the transport amount box.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        private void txtFinalUnitAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtFinalUnitAmount.Text != "")
            {
                // Separators added here are removed again in btnSave_Click before Convert.ToInt64.
                txtFinalUnitAmount.Text = Divert.groupDigits(txtFinalUnitAmount.Text);
                txtFinalUnitAmount.SelectionStart = txtFinalUnitAmount.Text.Length;
            }
        }
    }
}
