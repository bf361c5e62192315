/*
 * Records a suspension reason for either a request or an activity, chosen by isActivity. The
 * caller sets that flag together with currentRequest or currentActivity. Window_Loaded lists
 * eleven reasons as radio buttons tagged with codes 1 to 11. Save sends the checked code to the
 * matching business class's updateSuspension, shows the result on the parent window and closes on
 * success.
 */
using BusinessLogicLayer;
using EntityLayer;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowSuspension.xaml
    /// </summary>
    public partial class WindowSuspension : Window
    {
        public bool isActivity { get; set; }
        MainWindow winParent;
        public Result winResult { get; set; } = new Result();
        public ERequest currentRequest { get; set; } = new ERequest();
        public EActivity currentActivity { get; set; } = new EActivity();

        public WindowSuspension(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each button's Tag carries its code, so save can read it back without parsing the
            // text.
            for (int ir = 1; ir <= 11; ir++)
            {
                RadioButton x = new RadioButton();
                x.Content = Divert.suspentionToText(ir);
                x.Tag = ir;
                lstSouspention.Items.Add(x);
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Stays 1 when no button is checked, so saving without a choice records the first
            // reason.
            int suspensionId = 1;
            foreach (RadioButton rb in lstSouspention.Items)
            {
                if (rb.IsChecked == true)
                {
                    suspensionId = Convert.ToInt32(rb.Tag);
                    break;
                }
            }
            if (isActivity)
            {
                BActivity nsqlActiviy = new BActivity();
                winResult = nsqlActiviy.updateSuspension(currentActivity.id, PublicVariable.gUserId, suspensionId);
                winParent.message = winResult.message;
            }
            else
            {
                BRequest nsqlRequest = new BRequest();
                winResult = nsqlRequest.updateSuspension(currentRequest.id, PublicVariable.gUserId, suspensionId);
                winParent.message = winResult.message;
            }
            if (winResult.ok)
                Close();
        }

        /// <summary>
        /// Closes without changing winResult, which keeps its initial value unless a save ran
        /// first.
        /// </summary>
        private void btnExit_Click(Object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
