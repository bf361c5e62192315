/*
 * Assigns a preparer user to a request. On load it asks BUser for every preparer and binds them to
 * the combo box as id and full-name pairs. Saving requires a choice, then calls
 * BRequest.updateSavePlaning with the request id, the chosen user id and the current user id. It
 * shows the returned message on the parent and closes on success.
 */
using EntityLayer;
using BusinessLogicLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FenlaTra
{
    public partial class WindowPlaningReference : Window
    {
        private MainWindow winParent;
        public bool isManager { get; set; }
        public ERequest currentRequest { get; set; } = new ERequest();

        public Result winResult { get; set; } = new Result();

        public WindowPlaningReference(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (cmbPreprationUser.SelectedIndex == -1)
            {
                // ItemsSource stays null only when readAllPrepration returned null, which gives
                // the "no preparer defined" message. An empty list still sets ItemsSource and
                // gives the "please choose one" message instead.
                if (cmbPreprationUser.ItemsSource == null)
                    winParent.message = "هیچ کاربری به عنوان آماده ساز تعریف نشده است";
                else
                    winParent.message = "لطفا یک آماده ساز را انتخاب کنید";
            }
            else
            {
                winResult = new BRequest().updateSavePlaning(currentRequest.id, Convert.ToInt32(cmbPreprationUser.SelectedValue), PublicVariable.gUserId);
                winParent.message = winResult.message;
                if (winResult.ok)
                    Close();

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<EUser> lstUser = new List<EUser>();
            lstUser = new BUser().readAllPrepration();
            if (lstUser != null)
            {
                // Projects each user to an anonymous object whose fullName joins name and family
                // with a space, so name "A" and family "B" show as "A B"; SelectedValue then
                // yields the user id.
                cmbPreprationUser.ItemsSource = lstUser.Select(i => new { id = i.id, fullName = i.personel.name + " " + i.personel.family }).ToList();
                cmbPreprationUser.SelectedValuePath = "id";
                cmbPreprationUser.DisplayMemberPath = "fullName";
            }
        }
    }
}
