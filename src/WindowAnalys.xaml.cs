/*
 * Lets a user record the analysis amount for a request and lets a manager confirm or reject it. On
 * load the window fills dates and amounts from the request's planing data. It then locks fields,
 * first by the stored analysis status and then by role; both steps only disable, so their effects
 * add up. Saving picks the status and amount by role and sends them through BRequest, together
 * with the files attached in this session. It shows the returned message on the parent and closes
 * only when the result is ok. The caller must set currentRequest and isManager before the window
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EntityLayer;
using BusinessLogicLayer;


namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowAnalys.xaml
    /// </summary>
    public partial class WindowAnalys : Window
    {
        /// <summary>
        /// Files attached during this session. The list is replaced by the dialog's list after a
        /// successful upload and is sent on save.
        /// </summary>
        private List<EAtachFile> listFile = new List<EAtachFile>();
        private MainWindow winParent;

        public EntityLayer.ERequest currentRequest { get; set; } = new ERequest();
        public bool isManager { get; set; }
        /// <summary>
        /// Replaced by the business-layer result on save; the exit button marks it not ok.
        /// </summary>
        public EntityLayer.Result winResult { get; set; } = new EntityLayer.Result();


        public WindowAnalys(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Today's date is the default and is replaced below only by a date the request already
            // holds.
            lblSubmitAnalysDate.Content = PublicVariable.ToDayDate;
            lblConfirmAnalysDate.Content = PublicVariable.ToDayDate;

            if (currentRequest != null && currentRequest.planing != null)
            {
                if (currentRequest.planing.submitAnalysDate != null) lblSubmitAnalysDate.Content = currentRequest.planing.submitAnalysDate;
                txtSubmitAnalysAmount.Text = currentRequest.planing.submitAnalisAmount.ToString();

                if (currentRequest.planing.confirmAnalysDate != null) lblConfirmAnalysDate.Content = currentRequest.planing.confirmAnalysDate;
                txtConfirmAnalysAmount.Text = currentRequest.planing.confirmAnalysAmount.ToString();

                // At load the label counts only the request's saved files in the analysis group.
                lblFileAnalys.Content = "مستندات (" + currentRequest.relativeFiles.Where(i => i.fileGroup == Definitions.fileGroup.analysePath).Count() + ")";

                // Status 1 locks the submit amount, 2 locks both amounts and 3 locks only the
                // confirm amount. Any other value locks nothing here.
                switch (currentRequest.planing.statusAnalys)
                {
                    case 1: //وضعیت ارسال
                        txtSubmitAnalysAmount.IsEnabled = false;
                        break;
                    case 2: //وضعیت تایید
                        txtSubmitAnalysAmount.IsEnabled = false;
                        txtConfirmAnalysAmount.IsEnabled = false;
                        break;
                    case 3: //وضعیت رد                    
                        txtConfirmAnalysAmount.IsEnabled = false;
                        break;
                }
            }
            // This runs after the status switch and only disables. For example, a non-manager on a
            // status 1 request ends with both amount boxes and both radio buttons disabled.
            if (isManager)
            {
                txtSubmitAnalysAmount.IsEnabled = false;
            }
            else
            {
                txtConfirmAnalysAmount.IsEnabled = false;
                rbtnOkConfirmAnalys.IsEnabled = false;
                rbtnNotConfirmAnalys.IsEnabled = false;
            }            
        }




        /// <summary>
        /// Staff submit their amount (status 1); the manager confirms (2) or rejects (3) with the
        /// confirm amount. The files attached in this session are saved with it.
        /// </summary>
        private void btnSaveAnalys_Click(object sender, RoutedEventArgs e)
        {
            // Staff save with status 1 and the submit amount; a manager's choice overrides both.
            int statusAnalys = 1;
            string amount = txtSubmitAnalysAmount.Text;
            if (isManager)
            {
                // If neither radio button is checked (false or null), the save stops before
                // anything is sent.
                if (rbtnOkConfirmAnalys.IsChecked != true && rbtnNotConfirmAnalys.IsChecked != true)
                {
                    winParent.message = "تایید یا عدم تایید را مشخص کنید";
                    return;
                }
                statusAnalys = rbtnOkConfirmAnalys.IsChecked == true ? 2 : 3;
                amount = txtConfirmAnalysAmount.Text;
            }
            // Only an empty box is rejected. These amounts are not digit-grouped, so the text is
            // converted to long as it stands, with no comma removal.
            if (amount == "")
            {
                winParent.message = "مبلغ آنالیز را مشخص کنید";
                return;
            }
            // The current user id from PublicVariable goes along with the request id. On failure
            // the window stays open so the user can correct the input and retry.
            winResult = new BRequest().updateAnalys(statusAnalys, Convert.ToInt64(amount), listFile, currentRequest.id, PublicVariable.gUserId);
            winParent.message = winResult.message;
            if (winResult.ok) Close();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Marks the result not ok so cancelling is told apart from a successful save.
            winResult.ok = false;
            Close();
        }



        private void btnFileAnalys_Click(object sender, RoutedEventArgs e)
        {
            // Opens the upload dialog for the analysis file group, showing the request's saved
            // analysis files alongside this session's list.
            WindowFileUpDown win = new WindowFileUpDown(winParent);
            win.fileGroup = Definitions.fileGroup.analysePath;
            win.listOldFile = currentRequest.relativeFiles.Where(i => i.fileGroup == Definitions.fileGroup.analysePath).ToList();
            win.listNewFile = listFile;
            win.ShowDialog();
            if (win.winResult.ok)
            {
                // The dialog adds to the passed list itself, so its list is taken as it is.
                listFile = win.listNewFile;
                // After an upload the label counts this session's files; for example, two newly
                // attached files show (2).
                lblFileAnalys.Content = "مستندات (" + listFile.Count() + ")";
            }
        }

        private void txtSubmitAnalysAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any typed text containing a non-digit: "12" passes, while "1a" and "-" are
            // marked handled and dropped.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void txtConfirmAnalysAmount_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
