/*
 * Lets the user set a new status for currentRequest and saves it through BRequest. The outcome is
 * kept in winResult and the message is posted on the parent window. Window_Loaded lists one
 * display string per status value, and btnSave_Click maps the chosen index back to a status.
 */
using BusinessLogicLayer;
using EntityLayer;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowManageRequestStatusChange.xaml
    /// </summary>
    public partial class WindowManageRequestStatusChange : Window
    {
        public Result winResult { get; set; } = new Result();
        public ERequest currentRequest { get; set; } = new ERequest();

        MainWindow winParent;
        public WindowManageRequestStatusChange(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var item in Enum.GetValues(typeof(Definitions.statusRequest)))
            {
                cmbRequestStatus.Items.Add(Divert.statusRequestToString((Definitions.statusRequest)item));
                
                // Preselects the entry whose status equals the request's current status.
                if ((Definitions.statusRequest)item == currentRequest.status) cmbRequestStatus.SelectedValue = Divert.statusRequestToString((Definitions.statusRequest)item);
                

            }
            cmbRequestStatus.SelectedItem = currentRequest.status;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (cmbRequestStatus.SelectedIndex == -1)
            {
                return;
            }
          

            // The index is cast straight to the enum, so it picks the right status only while the
            // enum values run 0, 1, 2 and so on, in the order Enum.GetValues used to fill the
            // combo.
            Definitions.statusRequest NewStatus = (Definitions.statusRequest)cmbRequestStatus.SelectedIndex;
            winResult = new BRequest().updateRequestEditStatus(currentRequest.id, NewStatus, PublicVariable.gUserId);
            winParent.message = winResult.message;
            // Closes whatever the update returned; callers read winResult.ok, which btnExit_Click
            // sets to false when the user leaves without saving.
            Close();
        }
    }
}
