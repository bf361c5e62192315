/*
 * Records hours of work done on one workshop activity of a request, checked against the man-hours
 * charged for today. The opener must set currentRequestId and currentActivityId before the window
 * loads, because Window_Loaded reads both: it loads the request, the activity's recorded actions
 * with their hour total, the personnel list and the request's activities grid. btnAdd_Click
 * validates the form and refuses any entry larger than today's remaining hours. It then builds an
 * EActionWorkshop and sends it to BWorkshop.addActionWorkshop. A successful final report closes
 * the window; any other successful entry refreshes the action list and clears the form.
 */
using BusinessLogicLayer;
using EntityLayer;
using PersianCalendarWPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using activityType = EntityLayer.Definitions.activityType;

namespace FenlaTra
{
    public partial class WindowRunWorkshopHuorlySet : Window
    {
        #region toolbars && Variables
        /// <summary>
        /// Passed to BRequest.readById in Window_Loaded, so it must be set before the window is
        /// shown.
        /// </summary>
        public int currentRequestId { get; set; }
        /// <summary>
        /// Selects which actions are listed and becomes the id of every new action, tying the
        /// action to this activity.
        /// </summary>
        public int currentActivityId { get; set; }
        /// <summary>
        /// Sent as the job id of each new action; nothing in this window changes it from 0.
        /// </summary>
        private int currentJobId = 0;
        private int currentmaxHourlyForecastdone = 0;
        /// <summary>
        /// All status and validation text goes to the main window's message property rather than to
        /// dialogs.
        /// </summary>
        private MainWindow winParent;
        /// <summary>
        /// Starts non-null but is replaced on load by readById, whose result may be null;
        /// showActivitys handles both cases.
        /// </summary>
        private ERequest currentRequest = new ERequest();
        private EWorkShop workshopActivity = new EWorkShop();
        List<EJob> listJob = new List<EJob>();
        #endregion
        /// <summary>
        /// Opened with the main window so status text can be shown through its message property.
        /// </summary>
        public WindowRunWorkshopHuorlySet(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }
        private void showWorkshop()
        {
        }
        private void showActions()
        {
            List<EActionWorkshop> listAction = new List<EActionWorkshop>();
            listAction = new BActivity().readActionWorkshop(currentActivityId);
            dgvAction.ItemsSource = listAction;
            // The label shows the total hourlyDone of the listed actions, e.g. actions of 3 and 4
            // hours show 7; btnAdd_Click calls this again after each non-final save.
            lblSumHourly.Content = listAction.Sum(s => s.hourlyDone);
        }
        private void fillActivityWorkshop()
        {
            List<EPersonel> listPer = new List<EPersonel>();
            listPer = new BPersonel().readAll(true);
            // The source is cleared first, so a null personnel result leaves an empty box rather
            // than a stale list.
            cmbExecuterDone.ItemsSource = null;

            if (listPer != null)
            {
                // Each person is shown by full name, and SelectedValuePath makes SelectedValue the
                // person's id, which btnAdd_Click reads as the executor.
                cmbExecuterDone.ItemsSource = listPer.Select(i => new { id = i.id, name = i.name + " " + i.family }).ToList();
                cmbExecuterDone.SelectedValuePath = "id";
                cmbExecuterDone.DisplayMemberPath = "name";
                cmbExecuterDone.Text = "";
                // Starting with no selection makes the executor check in btnAdd_Click fail until a
                // person is picked.
                cmbExecuterDone.SelectedIndex = -1;
            }
        }
        private void showActivitys()
        {
            if (currentRequest == null)
                dgvActivity.ItemsSource = null;
            else
            {
                // Each activity becomes one row whose type, description and unit texts depend on
                // activityType. A workshop row's unit shows the forecast hours and, in
                // parentheses, the sum of its action hours, so a forecast of 10 with actions of 3
                // and 4 shows 10 then (7). An empty prerequisite list shows one of two labels
                // according to prerequisiteSet; otherwise the names are joined one per line,
                // skipping null entries.
                dgvActivity.ItemsSource = currentRequest.activity.Select(i => new
                {
                    i.id,
                    status = Divert.activityStatusToString(i.status),
                    activityType = i.activityType == activityType.service ? "برون سپاری" : i.activityType == activityType.materialANDpart ? "متریال و قطعه" : i.activityType == activityType.materialConsuming ? "متریال مصرفی" : i.activityType == activityType.workshop ? i.workshop.jobAction.name : "",
                    statment = i.activityType == activityType.service ? i.buyService.technicalDescription + " (" + i.buyService.requiredDate + ")" : i.activityType == activityType.materialANDpart ? i.requireDate : i.activityType == activityType.materialConsuming ? i.requireDate : i.activityType == activityType.workshop ? i.workshop.activityStatment + " (" + i.workshop.toolDescription + ")" : "",
                    unit = i.activityType == activityType.service ? i.buyService.exitPermitNumber + " " + i.buyService.unit : i.activityType == activityType.materialANDpart ? i.material.Count() + " مورد" : i.activityType == activityType.materialConsuming ? i.material.Count() + " مورد" : i.activityType == activityType.workshop ? i.workshop.hourlyForecast + " نفرساعت (" + i.workshop.action.Sum(s => s.hourlyDone) + ")" : "-",
                    prerequisite = i.prerequisite.Count() == 0 ? i.prerequisiteSet ? "ندارد" : "?!" : string.Join("\n", i.prerequisite.Where(j => j != null).Select(s => s.activityType == activityType.workshop ? s.workshop.jobAction.name : s.activityType == activityType.service ? "برون سپاری" : s.activityType == activityType.materialANDpart ? "متریال و قطعه" : "ندارد").ToList())
                });
                // Headers are renamed only when there is at least one activity; indices 0 to 5
                // assume the columns follow the order of the projected properties.
                if (currentRequest.activity.Count > 0)
                {
                    dgvActivity.Columns[0].Header = "id";
                    dgvActivity.Columns[1].Header = "وضعیت";
                    dgvActivity.Columns[2].Header = "فعالیت";
                    dgvActivity.Columns[3].Header = "توضیحات";
                    dgvActivity.Columns[4].Header = "تعداد";
                    dgvActivity.Columns[5].Header = "پیش نیاز";
                }
            }
        }
        #region Click
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            pdtpDoneDate.SelectedDate = PersianDate.Parse(PublicVariable.ToDayDate);
            // The request must be read before showActivitys, which builds the grid from it.
            currentRequest = new BRequest().readById(currentRequestId);
            showWorkshop();
            showActions();
            fillActivityWorkshop();
            showActivitys();
        }
        /// <summary>
        /// Checks run in order and stop at the first empty field; the hours text is only converted
        /// after it is known to be a number.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (txtDescription.Text == "")
                winParent.message = "شرح فعالیت را بنویسید";

            else if (!int.TryParse(txtHourlyDone.Text, out _))
                winParent.message = "مقدار نفرساعت را مشخص کنید";

            else if (cmbExecuterDone.SelectedIndex == -1)
                winParent.message = "فرد مجری را انتخاب کنید";

            else
            {
                bool finalReport;
                // The check always uses today's figures, whatever date is picked. Surplus is
                // today's charged hours minus hours already recorded today: with 40 charged and 35
                // recorded, 5 remain. An entry of 6 gives -1 and is refused, while an entry of 5
                // gives 0 and is accepted.
                var hourly = new BDailyOperation().readDayHourly(PublicVariable.ToDayDate);
                var sumactionInDate = new BWorkshop().readSumActionInDate(PublicVariable.ToDayDate);
                var Surplus = (hourly - sumactionInDate);

                if ((Surplus - Convert.ToInt32(txtHourlyDone.Text)) < 0)
                    winParent.message = "باقیمانده نفرساعت شارژ شده امروز کافی نیست";

                else
                {
                    //ذخیـــــــره گزینش شده
                    EActionWorkshop action = new EActionWorkshop();

                    action.id = currentActivityId;
                    action.doneDate = pdtpDoneDate.SelectedDate.ToString();
                    action.jobActionDone = new EJob();
                    action.jobActionDone.id = currentJobId;
                    action.executorDone = new EPersonel();
                    action.executorDone.id = Convert.ToInt32(cmbExecuterDone.SelectedValue);
                    action.descriptionDone = txtDescription.Text;
                    action.hourlyDone = Convert.ToInt32(txtHourlyDone.Text);

                    // A null IsChecked counts as not final.
                    if (rbtnStatusFinal.IsChecked.GetValueOrDefault() == true)
                        finalReport = true;
                    else
                        finalReport = false;

                    Result res = new Result();
                    res = new BWorkshop().addActionWorkshop(action, finalReport, PublicVariable.gUserId);
                    winParent.message = res.message;

                    // A failed save keeps the form as typed, whether final or not, so it can be
                    // corrected and resubmitted.
                    if (rbtnStatusFinal.IsChecked.GetValueOrDefault() == true)
                    {
                        if (res.ok == true)
                        {
                            Close();
                        }
                    }
                    else
                    {
                        if (res.ok == true)
                        {
                            showActions();
                            // After a successful non-final entry the date returns to today and the
                            // fields are cleared, ready for the next entry.
                            pdtpDoneDate.SelectedDate = PersianDate.Parse(PublicVariable.ToDayDate);
                            txtDescription.Text = "";
                            txtHourlyDone.Text = "";
                            cmbExecuterDone.SelectedIndex = -1;
                            showWorkshop();
                        }
                    }
                }
            }
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
