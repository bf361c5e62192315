/*
 * Dialog that fills in or edits currentWorkshop: a job category, a job under it, an optional
 * proposed person, hours, tools and a statement. All jobs are read once into listJob. The first
 * combo lists jobs with determinLevel 0 and type set, and picking one refills the job combo with
 * determinLevel 1 jobs whose level equals its id, and the person combo from
 * BPersonel.readByProficiency. When isEditWindow is set, loading preselects these from
 * currentWorkshop. Save writes the inputs back into currentWorkshop and sets winResult.ok to true,
 * Exit sets it to false, and the caller reads both after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BusinessLogicLayer;
using EntityLayer;
using System.Text.RegularExpressions;
using Label = System.Windows.Controls.Label;

namespace FenlaTra
{
    public partial class WindowActivityWorkshop : Window
    {
        /// <summary>
        /// Parent window, used to post validation messages and passed on to the job definition
        /// dialog.
        /// </summary>
        private MainWindow winParent;


        public bool isEditWindow { get; set; } = false;
        public Result winResult { get; set; } = new Result();
        public ERequest currentRequest { get; set; } = new ERequest();


        public EWorkShop currentWorkshop { get; set; } = new EWorkShop();
        private EAtachFile currentPicture;
        /// <summary>
        /// Cache of all jobs, filled by fillProficiency; fillActivity only filters it, so it stays
        /// empty until fillProficiency has run.
        /// </summary>
        private List<EJob> listJob = new List<EJob>();

        public WindowActivityWorkshop(MainWindow parent)
        {
            InitializeComponent();
            this.winParent = parent;
        }

        /// <summary>
        /// parentLevel is the id of the chosen category; for example, category id 5 lists the jobs
        /// with determinLevel 1 and level 5.
        /// </summary>
        private void fillActivity(int parentLevel)
        {
            cmbActivity.ItemsSource = listJob.Where(i => i.determinLevel == 1 && i.level == parentLevel).ToList();
            cmbActivity.SelectedValuePath = "id";
            cmbActivity.DisplayMemberPath = "name";
            cmbActivity.Text = "";

            List<EPersonel> personelList = new List<EPersonel>();
            personelList = new BPersonel().readByProficiency(parentLevel);
            // Cleared first, so a null result leaves the person list empty instead of still
            // showing the previous category's people.
            cmbPersonelProposal.ItemsSource = null;
            if (personelList != null)
            {
                // Projects each person into a new EPersonel holding only id and name plus space
                // plus family, so the combo shows the full name.
                cmbPersonelProposal.ItemsSource = personelList.Select(i => new EPersonel() { id = i.id, name = (i.name + " " + i.family) }).ToList();
                cmbPersonelProposal.SelectedValuePath = "id";
                cmbPersonelProposal.DisplayMemberPath = "name";
                cmbPersonelProposal.Text = "";
            }

        }

        private void fillProficiency()
        {
            listJob = new BJob().read();

            cmbProficiency.ItemsSource = listJob.Where(i => i.determinLevel == 0 && i.type).ToList();
            cmbProficiency.SelectedValuePath = "id";
            cmbProficiency.DisplayMemberPath = "name";
            cmbProficiency.Text = "";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillProficiency();

            if (isEditWindow)
            {
                cmbProficiency.SelectedIndex = -1;
                // Edit mode needs currentWorkshop.jobAction to be set; its level is matched
                // against the category ids.
                foreach (EJob item in cmbProficiency.Items)
                {
                    if (item.id == currentWorkshop.jobAction.level)
                    {
                        // Setting SelectedItem raises cmbProficiency_SelectionChanged, which
                        // already fills the job and person combos; if no category matches, the
                        // index stays at -1.
                        cmbProficiency.SelectedItem = item;
                        break;
                    }

                }
                int parentLevel = Convert.ToInt32(cmbProficiency.SelectedValue);

                // Refilling from the stored level makes the job list match the saved job even when
                // no category matched. The job selection has to come after this call because
                // fillActivity replaces ItemsSource.
                fillActivity(currentWorkshop.jobAction.level);
                cmbActivity.SelectedIndex = -1;
                foreach (EJob item in cmbActivity.Items)
                {
                    if (item.id == currentWorkshop.jobAction.id)
                    {
                        cmbActivity.SelectedItem = item;
                        break;
                    }

                }

                cmbPersonelProposal.SelectedIndex = -1;

                // Without a saved executor no person is preselected.
                if (currentWorkshop.executor != null)
                {
                    foreach (EPersonel item in cmbPersonelProposal.Items)
                    {
                        if (item.id == currentWorkshop.executor.id)
                        {
                            cmbPersonelProposal.SelectedItem = item;
                            break;
                        }

                    }
                }
                txtHourlyForecast.Text = currentWorkshop.hourlyForecast.ToString();
                txtToolDescription.Text = currentWorkshop.toolDescription;
                txtActivityStatment.Text = currentWorkshop.activityStatment;

            }

        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Marks the dialog as cancelled and leaves currentWorkshop unchanged.
            winResult.ok = false;
            Close();

        }

        private void cmbProficiency_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no selection SelectedValue is null, which Convert.ToInt32 turns into 0.
            int parentLevel = Convert.ToInt32(cmbProficiency.SelectedValue);
            this.fillActivity(parentLevel);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order and stop at the first failure; a missing category only moves
            // focus and posts no message.
            if (cmbProficiency.SelectedIndex == -1)
                cmbProficiency.Focus();
            else if (!int.TryParse(txtHourlyForecast.Text, out _))
            {
                winParent.message = "نفر ساعت را مشخص کنید";
                txtHourlyForecast.Focus();
            }
            else if (txtActivityStatment.Text == "")
            {
                winParent.message = "توضیح فعالیت را مشخص کنید";
                txtActivityStatment.Focus();
            }
            else
            {
                // A new EJob replaces the old one and carries only the id, not level or name.
                currentWorkshop.jobAction = new EJob();
                // With no job chosen, SelectedValue is null and Convert.ToInt32 gives 0.
                currentWorkshop.jobAction.id = Convert.ToInt32(cmbActivity.SelectedValue);
                // If no person is chosen, any executor already on currentWorkshop is kept.
                if (cmbPersonelProposal.SelectedIndex != -1)
                {
                    currentWorkshop.executor = new EPersonel();
                    currentWorkshop.executor.id = Convert.ToInt32(cmbPersonelProposal.SelectedValue);
                }
                // The check above lets only a number that fits an int reach this conversion.
                currentWorkshop.hourlyForecast = Convert.ToInt32(txtHourlyForecast.Text);
                currentWorkshop.toolDescription = txtToolDescription.Text;
                currentWorkshop.activityStatment = txtActivityStatment.Text;
                // ok is set before Close, so it is already in place when the window closes.
                winResult.ok = true;
                Close();
            }


        }

        private void txtHourlyForecast_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Rejects typed text that contains any character other than 0-9, so minus signs and
            // decimal points cannot be typed.
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }

        private void btnDefineJob_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineJob wd = new WindowDefineJob(winParent);
            wd.ShowDialog();
            // Rereads all jobs, so jobs added in the dialog show up in the category list and in
            // later fillActivity calls.
            fillProficiency();
        } 
    } 
}
