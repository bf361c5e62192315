/*
 * Runs the main window of a WPF workshop request system: after a modal login it loads settings,
 * then for each tab reads data through business-layer classes and shows it in grids. Request tabs
 * follow one path: readRequest loads and sorts listLoadRequest and rebuilds every filter list from
 * it, showRequest filters that list into listRequest and the display rows in listShowRequest, and
 * setSelectRowRequest picks a row. That row drives getCurrentRequest, which re-reads the full
 * request by id, and showActivitys. Filter checkboxes and text boxes change the shared filter
 * lists and re-run showRequest. Action buttons open modal dialogs and, when a dialog's winResult
 * is ok, repeat the read, show and select steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Threading;
using EntityLayer;
using EntityLayer.Definitions;
using BusinessLogicLayer;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows.Data;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds the Result of the last business call made by a handler; handlers overwrite it and
        /// read its message and ok flag right away.
        /// </summary>
        public Result winResult { get; set; } = new Result();
        /// <summary>
        /// Stays false until Window_Loaded has finished its first load after a successful login.
        /// TabControl_SelectionChanged returns at once while it is false, so tab selection events
        /// raised before login cannot trigger data reads.
        /// </summary>
        bool finalLoad = false;
        /// <summary>
        /// Passed to BRequest.readAll to choose which requests are loaded, and checked in
        /// readRequest, where the Prepare page gets its own ordering.
        /// </summary>
        pageType currentPage = pageType.allOpen;
        /// <summary>
        /// The requests for the current page, sorted by priority, before any filter is applied;
        /// null when readAll returned nothing.
        /// </summary>
        List<ERequestTravel> listLoadRequest = new List<ERequestTravel>();
        /// <summary>
        /// The filtered requests in grid order; setSelectRowRequest uses a request's index here as
        /// its grid row index.
        /// </summary>
        List<ERequestTravel> listRequest = new List<ERequestTravel>();
        /// <summary>
        /// The display rows bound to dgvRequest, built in the same order as listRequest; its
        /// isChecked flags mark the requests a multi-request action applies to.
        /// </summary>
        List<tempRequest> listShowRequest = new List<tempRequest>();
        /// <summary>
        /// The filter lists below hold the values a request may have to stay visible. readRequest
        /// fills the status, employer, supervisor and enter date lists with every value in the
        /// loaded data, so at first nothing is filtered out. The checkbox handlers then add or
        /// remove single values.
        /// </summary>
        List<statusRequest> listFilterStatus = new List<statusRequest>();
        List<processType> listFilterProcessType = new List<processType>();
        List<urgency> listFilterUrgency = new List<urgency>();
        List<EEmployer> listFilterEmployer = new List<EEmployer>();
        List<ESupervisor> listFilterSupervisor = new List<ESupervisor>();
        List<string> listFilterEnterDate = new List<string>();
        /// <summary>
        /// Job records; showActivityRun looks up the name of each job level here to title its group
        /// header rows.
        /// </summary>
        List<EJob> listJob = new List<EJob>();
        /// <summary>
        /// Workshop activities for the run tab, sorted by job level and priority in readRequestRun.
        /// </summary>
        List<EActivity> listWorkShopActivity = new List<EActivity>();
        List<EActivity> listBuyService = new List<EActivity>();
        List<EActivity> listMaterial = new List<EActivity>();
        /// <summary>
        /// Materials of the same activity as the selected material row, set in
        /// dgvMaterial_SelectionChanged and passed to the status dialog.
        /// </summary>
        List<EMaterial> listInGroupMaterial = new List<EMaterial>();

        /// <summary>
        /// Job id of the manager, read from the settings; a user whose job id equals it gets the
        /// management tab and manager-only buttons. It stays 0 when the setting is missing or zero.
        /// </summary>
        int managerId;
        /// <summary>
        /// Seconds since the last message was added; the timer clears the error label when it
        /// reaches 10.
        /// </summary>
        int waitMessage;
        DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Write-only: each assignment appends the text and ". " to txtError, resets the counter
        /// and restarts the one-second timer. Messages set close together therefore pile up in the
        /// label. Example: a message at second 0 and another at second 3 are both shown, and the
        /// label is cleared about 10 seconds after the second one.
        /// </summary>
        public string message
        {
            set
            {
                txtError.Content += value + ". ";
                waitMessage = 0;
                timer_start();
            }
        }
        public MainWindow()
        {
            InitializeComponent();
        }
        private void timer_Tick(object sender, EventArgs e)
        {
            // Runs once a second. On the tenth tick since the last message it stops the timer and
            // empties the label.
            waitMessage = waitMessage + 1;
            if (waitMessage == 10)
            {
                timer.Stop();
                txtError.Content = "";
            }
        }
        private void timer_start()
        {
            // Stopping first resets the running interval. Removing the handler before adding it
            // keeps exactly one handler attached, however often a message is set; without the
            // removal, each message would add another handler and the counter would climb several
            // steps per second.
            timer.Stop();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick -= new EventHandler(timer_Tick);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }
        private void exit()
        {
            // A logout record is written only when login set a positive user id.
            if (PublicVariable.gUserId > 0)
                new BUserLog().updateLogout(PublicVariable.gUserId);
        }
        /// <summary>
        /// Reads the manager job id and fills the process type and urgency filter lists with all
        /// their values, so no request is filtered out on those fields at first.
        /// </summary>
        private void loadSetting()
        {
            // --- مدیر
            Setting currentSetting = new Setting();
            // getSetting may return null; managerId then keeps its default of 0.
            currentSetting = new BSetting().getSetting();
            if (currentSetting != null)
            {
                // A stored manager job id of 0 leaves managerId unchanged.
                if (currentSetting.ManagerJobId != 0)
                    managerId = currentSetting.ManagerJobId;
            }

            // --- نوع پردازش
            listFilterProcessType.Add(processType.EmergentInTheFactory);
            listFilterProcessType.Add(processType.EmergentOutOfFactory);
            listFilterProcessType.Add(processType.Normal);
            // The combo is bound to pairs of the enum value as id and its text, made by the
            // processTypeToString extension, in vron.
            cmbFilterProcessType.ItemsSource = listFilterProcessType.Select(i => new { id = i, vron = i.processTypeToString() }).ToArray();

            // --- فوریت
            listFilterUrgency.Add(urgency.A);
            listFilterUrgency.Add(urgency.B);
            listFilterUrgency.Add(urgency.C);
            listFilterUrgency.Add(urgency.D);
            listFilterUrgency.Add(urgency.Normal);
            cmbFilterUrgency.ItemsSource = listFilterUrgency.Select(i => new { id = i, vron = i.urgencyToString() }).ToArray();
        }
        /// <summary>
        /// Loads the requests of currentPage for the logged-in user, orders them by priority and
        /// rebuilds the status, employer, supervisor and enter date filter lists from the loaded
        /// data. It must run before showRequest, because showRequest filters against these lists.
        /// </summary>
        private void readRequest()
        {
            listLoadRequest = new BRequest().readAll(currentPage, PublicVariable.gUserId);

            // With no data, the filter combos are unbound and the method returns. The filter lists
            // keep their old contents, and showRequest then takes its empty branch because
            // listLoadRequest is null.
            if (listLoadRequest == null)
            {
                cmbFilterStatus.ItemsSource = null;
                cmbFilterProcessType.ItemsSource = null;
                cmbFilterUrgency.ItemsSource = null;
                cmbFilterEmployer.ItemsSource = null;
                cmbFilterSupervisor.ItemsSource = null;
                cmbFilterEnterDate.ItemsSource = null;
                return;
            }

            // On the Prepare page, requests waiting for planning come first and the rest follow,
            // each group sorted from highest to lowest priorityNumber + priorityTiming. Example: A
            // waiting for planning with score 3, B in another status with score 9, C waiting with
            // score 5 gives C, A, B.
            if (currentPage == pageType.Prepare)
            {
                List<ERequestTravel> priority1Request = listLoadRequest.Where(p => p.status == statusRequest.WaitForPlaning).OrderByDescending(o => o.priorityNumber + o.priorityTiming).ToList();
                List<ERequestTravel> priority2Request = listLoadRequest.Where(p => p.status != statusRequest.WaitForPlaning).OrderByDescending(o => o.priorityNumber + o.priorityTiming).ToList();
                listLoadRequest = priority1Request;
                listLoadRequest.AddRange(priority2Request);
            }
            else
                listLoadRequest = listLoadRequest.OrderByDescending(o => o.priorityNumber + o.priorityTiming).ToList();

            // --- اسامی وضعیت فیلتر
            listFilterStatus = listLoadRequest.Select(i => i.status).Distinct().ToList();
            cmbFilterStatus.ItemsSource = listFilterStatus.Distinct().Select(i => new { status = i, vron = i.statusRequestToString() }).ToArray();

            // --- اسامی مالک فیلتر
            listFilterEmployer = listLoadRequest.Select(i => i.contract.employer).Distinct().ToList();
            cmbFilterEmployer.ItemsSource = listFilterEmployer.Select(i => new { id = i.id, vron = i.companyName }).Distinct().ToArray();

            // --- اسامی سرپرست فیلتر
            listFilterSupervisor = listLoadRequest.Select(i => i.supervisor).Distinct().ToList();
            var currentList = listFilterSupervisor.Where(i => i == null).ToList();
            if (currentList.Count == 1)
            {
                listFilterSupervisor.Remove(currentList.Single());
                listFilterSupervisor.Add(new ESupervisor() { id = 0, name = "انتخاب نشده" });
            }
            // The combo text is name and family joined by a space; the placeholder has no family,
            // so its text is just its name and a space.
            cmbFilterSupervisor.ItemsSource = listFilterSupervisor.Select(i => new { id = i.id, vron = i.name + " " + i.family }).ToArray();

            // ---  تاریخ های ثبت فیلتر
            listFilterEnterDate = listLoadRequest.Select(i => i.enterDate).Distinct().ToList();
            listFilterEnterDate.Insert(0, " همه موارد");
            cmbFilterEnterDate.ItemsSource = listFilterEnterDate.Select(i => new { name = i }).OrderBy(i => i.name).ToArray();

        }
        /// <summary>
        /// Loads all jobs and the run-page workshop activities; showActivityRun needs both, the
        /// jobs for group header names.
        /// </summary>
        private void readRequestRun()
        {
            listJob = new BJob().read();
            listWorkShopActivity = new BActivity().readAll(pageType.Run);
            if (listWorkShopActivity != null)
                listWorkShopActivity = listWorkShopActivity.OrderByDescending(i => i.request.priorityNumber + i.request.priorityTiming + i.priority).OrderBy(i => i.workshop.jobAction.level).ToList();

        }
        /// <summary>
        /// Loads every open buy-service activity for the buy-service tab.
        /// </summary>
        private void readBuyService()
        {
            listBuyService = new BBuyService().readBuySerrviceAll(pageType.allOpen);
        }
        /// <summary>
        /// Loads every open material activity for the material tab.
        /// </summary>
        private void readMaterial()
        {
            listMaterial = new BMaterial().readMaterialAll(pageType.allOpen);
        }
        /// <summary>
        /// Filters listLoadRequest into listRequest and builds the display rows. Text filters are
        /// substring matches, and an empty text box matches everything because Contains("") is
        /// true. List filters keep a request only when its value is in the matching filter list.
        /// listSelectedRequests, when given, re-ticks those request ids after a reload; null leaves
        /// every row unticked.
        /// </summary>
        private void showRequest(List<int> listSelectedRequests)
        {
            // With no loaded data or an empty supervisor filter, the grid is cleared and the count
            // label shows zero. An empty supervisor list would reject every request anyway.
            if (listLoadRequest == null || listFilterSupervisor.Count==0)
            {
                listRequest = null;
                dgvRequest.ItemsSource = null;
                lblRequestNumber.Text = " ( 0 ) ";
            }
            else
            {
                //--- جستجو درخواست ها
                listRequest = listLoadRequest.Where(i =>
                  (i.contract.preNumber + i.code.ToString("0000")).Contains(txtFilterRequestCode.Text) &&
                  listFilterStatus.Any(s => s == i.status) &&
                  i.employerCode.Contains(txtFilterEmployerCode.Text) &&
                  i.licenseCode.Contains(txtFilterlicenseCode.Text) &&
                  i.descriptionRequest.Contains(txtFilterRequestDescription.Text) &&
                  listFilterProcessType.Any(p => p == i.processType) &&
                  listFilterUrgency.Any(u => u == i.urgency) &&
                  i.contract.code.Contains(txtFilterContractCode.Text) &&
                  listFilterEmployer.Any(e => e.id == i.contract.employer.id) &&
                  ((i.supervisor == null && listFilterSupervisor.Any(s => s.id == 0)) || (i.supervisor != null && listFilterSupervisor.Any(s => s.id == i.supervisor.id))) &&
                  listFilterEnterDate.Any(e => e == i.enterDate)).ToList();
                
                //--- محاسبه تعداد ستون وضعیت جدول
                int waitForPlaning = listRequest.Where(i => i.status == statusRequest.WaitForPlaning).Count();
                // Status counts for the label above the grid. A zero count adds null to the
                // string, which concatenation drops. Example: 12 rows, 3 waiting for planning and
                // none in the other counted statuses gives " ( 12 )" followed only by the planning
                // part with "(3)".
                int waitForWorkshopSetting = listRequest.Where(i => i.status == statusRequest.WaitForPreparation).Count();
                int inProccessfRun = listRequest.Where(i => i.status == statusRequest.InProccess).Count();
                int onTheSuspention = listRequest.Where(i => i.status == statusRequest.OnTheSuspention).Count();

                //-- نام متن ستون وضعیت
                lblRequestNumber.Text = " ( " + listRequest.Count() + " )" +
                    (waitForPlaning == 0 ? null : " منتظر برنامه ریزی(" + waitForPlaning + ")") + (waitForWorkshopSetting == 0 ? null : " منتظر آماده سازی(" + waitForWorkshopSetting + ")") +
                    (inProccessfRun == 0 ? null : " درحال اجرا(" + inProccessfRun + ")") + (onTheSuspention == 0 ? null : " تعلیق(" + onTheSuspention + ")");

                // The lambda captures counter and ToList runs the projection once in listRequest
                // order, so rows are numbered 1..n in grid order.
                int counter = 1;
                // The shown code is preNumber plus the code padded to four digits, plus "-" and
                // beReturned when that is not zero. Example: preNumber "AB", code 7, beReturned 2
                // gives "AB0007-2"; with beReturned 0 it gives "AB0007".
                // setSelectRowRequestWithCode matches against this text.
                listShowRequest = listRequest.Select(i => new tempRequest
                {
                    id = i.id,
                    row = counter++,
                    code = i.contract.preNumber + i.code.ToString("0000") + (i.beReturned!=0?"-"+i.beReturned : ""),
                    status = i.status.statusRequestToString(),
                    employerCode = i.employerCode,
                    description = i.descriptionRequest,
                    processType = i.processType.processTypeToString(),
                    urgency = i.urgency.urgencyToString(),
                    contractCode = i.contract.code.ToString(),
                    employer = i.contract.employer.companyName,
                    umber = i.number.ToString(),
                    mapnumber = i.mapNumber.ToString(),
                    materialCode = i.materialCode,
                    licenseCode = i.licenseCode,
                    costCenter = i.costCenter.ToString(),
                    enter = i.enterDate,
                    transtree = i.transfereeUser == null ? "" : i.transfereeUser.personel.name + " " + i.transfereeUser.personel.family,
                    priority = i.priorityNumber + i.priorityTiming,
                    Progress = i.Progress,
                    isChecked = listSelectedRequests!=null && listSelectedRequests.Any(s => s == i.id)
                }).ToList();
                // Binding the list raises SelectionChanged when the selection changes, which
                // refreshes the detail panels through showActivitys.
                dgvRequest.ItemsSource = listShowRequest;
            }
        }
        /// <summary>
        /// Returns the ids of ticked rows. When none are ticked it falls back to the one
        /// highlighted row, and it returns an empty list, never null, when neither exists.
        /// </summary>
        private List<int> getSelectedRequests()
        {
            List<int> listSelectedRequest = new List<int>();
            if (listShowRequest != null && listShowRequest.Count() != 0)
                listSelectedRequest = listShowRequest.Where(i => i.isChecked).Select(i => i.id).ToList();
                
            if (listSelectedRequest.Count == 0 && dgvRequest.SelectedIndex != -1)
            {
                var row = (tempRequest)dgvRequest.SelectedItem;
                listSelectedRequest.Add(row.id);
            }
            return listSelectedRequest;
        }
        /// <summary>
        /// Checks that the highlighted row's id is in listRequest exactly once, then reads the
        /// whole request again by id from the business layer. Callers therefore get fresh
        /// activities, files and descriptions, at the cost of one read on every call, and the
        /// returned object is not the one held in listRequest.
        /// </summary>
        private ERequest getCurrentRequest()
        {
            if (listRequest == null || listRequest.Count==0)
                return null;
            if (dgvRequest.SelectedIndex == -1)
                return null;
            var currentTempRequest = (tempRequest)dgvRequest.SelectedItem;
            var currentRequest = listRequest.Where(i => i.id == currentTempRequest.id).ToList();
            // Zero matches or several matches for the id both give null.
            if (currentRequest.Count != 1)
                return null;
            return  new BRequest().readById(currentTempRequest.id);
        }
        /// <summary>
        /// Returns the activity highlighted in dgvActivity from a freshly read copy of the selected
        /// request, or null when a request, its activities or a row selection is missing.
        /// </summary>
        private EActivity getCurrentActivity()
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return null;
            if (currentRequest.activity == null || currentRequest.activity.Count == 0)
                return null;
            if (dgvActivity.SelectedIndex == -1)
                return null;
            var item = dgvActivity.SelectedItem;
            // Grid rows are anonymous types, so the id is read by reflection; the row type must
            // have an int property named id or the cast fails.
            var currentActivityId = (int)item.GetType().GetProperty("id").GetValue(item, null);
            var listCurrentActivity = currentRequest.activity.Where(i => i.id == currentActivityId).ToList();
            if (listCurrentActivity.Count == 1)
                return listCurrentActivity.Single();
            else
                return null;
        }
        /// <summary>
        /// Looks the highlighted run row up in the cached listWorkShopActivity without re-reading
        /// it. Group header rows carry id 0, so selecting a header gives null unless an activity
        /// has id 0.
        /// </summary>
        private EActivity getCurrentRunActivity()
        {
            int currentActivityId;
            if (dgvActivityRun.SelectedItem == null)
                return null;
            else
            {
                var item = dgvActivityRun.SelectedItem;
                currentActivityId = (int)item.GetType().GetProperty("id").GetValue(item, null);
            }
            var listCurrentActivity = listWorkShopActivity.Where(i => i.id == currentActivityId).ToList();
            if (listCurrentActivity.Count == 1)
                return listCurrentActivity.Single();
            else
                return null;
        }
        /// <summary>
        /// Buy-service grid rows carry the buy-service id, not the activity id, so the match is
        /// made on buyService.id and the owning activity is returned.
        /// </summary>
        private EActivity getCurrentBuyService()
        {
            if (dgvBuyService.SelectedItem == null)
                return null;
            var item = dgvBuyService.SelectedItem;
            var itemId = (int)item.GetType().GetProperty("id").GetValue(item, null);
            var currentItem = listBuyService.Where(i => i.buyService.id == itemId).ToList();
            if (currentItem.Count != 1)
                return null;
            return currentItem.Single();
        }
        /// <summary>
        /// Returns -1 when no row is selected; callers reject ids below 1.
        /// </summary>
        private int getCurrentMaterialId()
        {
            var item = dgvMaterial.SelectedItem;
            if (item == null)
                return -1;
            var itemId = (int)item.GetType().GetProperty("id").GetValue(item, null);
            return itemId;
        }
        /// <summary>
        /// Selects a request row after a reload. A negative requestId selects by index, clamped to
        /// the last row. Otherwise the request's position in listRequest is used, since grid rows
        /// follow that list's order. Example: 5 rows, index 7, requestId -1 selects row 4. On an
        /// empty grid the clamp gives -1, which leaves nothing selected.
        /// </summary>
        private void setSelectRowRequest(int index, int requestId)
        {
            if (listRequest == null)
                return;
            if (requestId < 0)
            {
                if (index >= dgvRequest.Items.Count)
                    index = dgvRequest.Items.Count - 1;
                dgvRequest.SelectedIndex = index;
            }
            else
            {
                // The index is valid for the grid only because listShowRequest is built from
                // listRequest in the same order.
                var currentRow = listRequest.FindIndex(i => i.id == requestId);

                if (currentRow >= 0)
                {
                    dgvRequest.SelectedIndex = currentRow;
                }
                else
                {
                    // When the request is no longer in the filtered list, for example after a
                    // status change moves it off this page, the row above its old position is
                    // chosen. An old index of 0 becomes -1 and clears the selection.
                    index = index - 1;
                    if (index >= dgvRequest.Items.Count)
                        index = dgvRequest.Items.Count - 1;
                    dgvRequest.SelectedIndex = index;
                }
            }
            // Focus goes to the grid; the filter text handlers move it back to their text box
            // afterwards.
            dgvRequest.Focus();
        }
        /// <summary>
        /// Selects by the shown code text, which includes any "-beReturned" suffix, or by id when
        /// no code is given; id 0 means neither. The loops do not stop at the first match, so the
        /// last matching row ends up selected.
        /// </summary>
        private void setSelectRowRequestWithCode(string codeRequest, int requestId)
        {
            if (listRequest == null)
                return;
            if (codeRequest != null)
            {
                foreach (tempRequest i in dgvRequest.ItemsSource)
                    if (i.code == codeRequest)
                    {
                        dgvRequest.SelectedItem = i;
                        dgvRequest.ScrollIntoView(i);
                    }
            }
            else if (requestId != 0)
            {
                foreach (tempRequest i in dgvRequest.ItemsSource)
                    if (i.id == requestId)
                    {
                        dgvRequest.SelectedItem = i;
                        dgvRequest.ScrollIntoView(i);
                    }
            }
            dgvRequest.Focus();
        }
        /// <summary>
        /// Runs on every request selection change. It reads the selected request afresh, fills the
        /// description, file and activity grids, and enables the buttons of the open tab according
        /// to the request status. Tabs not named here leave their buttons as they were.
        /// </summary>
        private void showActivitys()
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
            {
                listDescription.ItemsSource = null;
                dgvFiles.ItemsSource = null;
                dgvActivity.ItemsSource = null;
            }
            else
            {
                // Each description line shows its date and text, with the author's full name as
                // the value.
                listDescription.ItemsSource = currentRequest.description.Select(i => new { name=i.date + " -" + i.text, val=i.user.personel.name + " " + i.user.personel.family }).ToList();
                dgvFiles.ItemsSource = currentRequest.relativeFiles == null ? null : currentRequest.relativeFiles.Select(i => new {id=i.id, name = i.fileName, type = i.fileGroup.fileGroupToString(), date=i.uploadDate }).ToList();
                int counter = 1;
                // One row per activity. Its type text, statement and quantity depend on
                // activityType, and height gives each type its own row height. A workshop quantity
                // shows forecast hours and, in parentheses, the sum of hourlyDone; example:
                // forecast 8 with actions of 2 and 3.5 gives 8 with (5.5). With no prerequisites,
                // the column shows one fixed text when prerequisiteSet is true and "?!" when it is
                // false. Null prerequisite entries are skipped.
                dgvActivity.ItemsSource = currentRequest.activity.Select(i => new
                {
                    id = i.id,
                    row = counter++,
                    status = i.status.activityStatusToString(),
                    activityType = i.activityType == activityType.BuyService ? "برون سپاری" :
                    i.activityType == activityType.Meterial ? "متریال و قطعه" :
                    i.activityType == activityType.MeterialConsume ? "متریال مصرفی" :
                    i.activityType == activityType.workShop ? i.workshop.jobAction.name : "",
                    activityStatment = i.activityType == activityType.BuyService ? i.buyService.technicalDescription + " (" + i.buyService.requiredDate + ")" :
                    i.activityType == activityType.Meterial ? i.requireDate + string.Join(", ",i.material.Select(m=>m.supplyPlace?.name)) :
                    i.activityType == activityType.MeterialConsume ? i.requireDate :
                    i.activityType == activityType.workShop ? i.workshop.activityStatment + " (" + i.workshop.toolDescription + ")" : "",
                    numberUnit = i.activityType == activityType.BuyService ? i.buyService.no + " " + i.buyService.unit : 
                    i.activityType == activityType.Meterial ? i.material.Count()+" مورد" :
                    i.activityType == activityType.MeterialConsume ? i.material.Count() + " مورد" :
                    i.activityType == activityType.workShop ? i.workshop.hourlyForecast + " نفرساعت (" + i.workshop.action.Sum(s=>s.hourlyDone) + ")" : "-",
                    preRequisite = i.prerequisite.Count == 0 ? i.prerequisiteSet ? "ندارد" : "?!" : 
                    string.Join("\n", i.prerequisite.Where(j => j != null).Select(s => s.activityType == activityType.workShop ? s.workshop.jobAction.name : s.activityType == activityType.BuyService ? "برون سپاری" : s.activityType == activityType.Meterial ? "متریال و قطعه" : "ندارد").ToList()),
                    height = i.activityType == activityType.BuyService ? 20 : i.activityType == activityType.Meterial ? 35 : i.activityType == activityType.MeterialConsume ? 50 : i.activityType == activityType.workShop ? 55 : 0
                });
                // On the receive tab only a request in status New can be edited;
                // btnReciveEditRequest_Click checks the same status again.
                if (tabRecive.IsSelected)
                {
                    if (currentRequest.status == statusRequest.New)
                    {
                        btnReciveEditRequest.IsEnabled = true;
                    }
                    else
                    {
                        btnReciveEditRequest.IsEnabled = false;
                    }
                }
                else if (tabProgram.IsSelected)
                {
                    // On the program tab btnBuyService has two jobs: Tag 1 with the de-suspension
                    // label for suspended requests, Tag 0 with the buy-service label otherwise.
                    // btnBuyService_Click reads the Tag to decide which job to run.
                    if (currentRequest.status == statusRequest.WaitForPlaning)
                    {
                        btnAnalys.IsEnabled = false;
                        btnEstimate.IsEnabled = false;
                        btnReference.IsEnabled = false;
                        btnBuyService.IsEnabled = false;
                        btnBuyService.Content="برون سپاری";
                        btnBuyService.Tag=0;
                    }
                    else if (currentRequest.status == statusRequest.PriorityPlaning)
                    {
                        // In priority planning, a request with an estimate amount above zero
                        // enables analysis, reference and buy service and disables estimate.
                        // Without an estimate only the estimate button is on, so an estimate must
                        // be entered before the other steps.
                        if (currentRequest.planing.estimateAmount > 0)
                        {
                            btnAnalys.IsEnabled = true;
                            btnEstimate.IsEnabled = false;
                            btnReference.IsEnabled = true;
                            btnBuyService.IsEnabled = true;
                            btnBuyService.Content="برون سپاری";
                            btnBuyService.Tag=0;
                        }
                        else
                        {
                            btnAnalys.IsEnabled = false;
                            btnEstimate.IsEnabled = true;
                            btnReference.IsEnabled = false;
                            btnBuyService.IsEnabled = false;
                            btnBuyService.Content="برون سپاری";
                            btnBuyService.Tag=0;
                        }
                    }
                    else if (currentRequest.status == statusRequest.Reject)
                    {
                        btnAnalys.IsEnabled = false;
                        btnEstimate.IsEnabled = false;
                        btnReference.IsEnabled = false;
                        btnBuyService.IsEnabled = false;
                        btnBuyService.Content="برون سپاری";
                        btnBuyService.Tag=0;
                    }
                    else if (currentRequest.status == statusRequest.OnTheSuspention)
                    {
                        btnAnalys.IsEnabled = false;
                        btnEstimate.IsEnabled = false;
                        btnReference.IsEnabled = false;
                        btnBuyService.IsEnabled = true;
                        btnBuyService.Content = "رفع تعلیق";
                        btnBuyService.Tag = 1;
                    }
                    else 
                    {
                        btnAnalys.IsEnabled = false;
                        btnEstimate.IsEnabled = false;
                        btnReference.IsEnabled = false;
                        btnBuyService.IsEnabled = false;
                        btnBuyService.Content = "برون سپاری";
                        btnBuyService.Tag = 0;
                    }
                }
                else if (tabPropration.IsSelected)
                {
                    // On the preparation tab a locked request cannot get new activities, a
                    // suspended one allows only suspension and de-suspension, and only
                    // ReadyToSendToEmployer enables the final-request button.
                    if (currentRequest.status == statusRequest.Locked)
                    {
                        btnPraprationAddActivityWorkshop.IsEnabled = false;
                        btnPraprationAddActivityMaterial.IsEnabled = false;
                        btnPraprationAddActivityBuyService.IsEnabled = false;
                        btnPraprationEditActivity.IsEnabled = true;
                        btnPraprationPrerequisitActivity.IsEnabled = true;
                        btnPraprationDeSuspentionActivity.IsEnabled = true;
                        btnPraprationSuspension.IsEnabled = true;
                        btnPraparationReferenceRun.IsEnabled = true;
                        btnPraprationFinalRequest.IsEnabled = false;
                    }
                    else if (currentRequest.status == statusRequest.OnTheSuspention)
                    {
                        btnPraprationAddActivityWorkshop.IsEnabled = false;
                        btnPraprationAddActivityMaterial.IsEnabled = false;
                        btnPraprationAddActivityBuyService.IsEnabled = false;
                        btnPraprationEditActivity.IsEnabled = false;
                        btnPraprationPrerequisitActivity.IsEnabled = false;
                        btnPraprationDeSuspentionActivity.IsEnabled = true;
                        btnPraprationSuspension.IsEnabled = true;
                        btnPraparationReferenceRun.IsEnabled = false;
                        btnPraprationFinalRequest.IsEnabled = false;
                    }
                    else if (currentRequest.status == statusRequest.ReadyToSendToEmployer)
                    {
                        btnPraprationAddActivityWorkshop.IsEnabled = true;
                        btnPraprationAddActivityMaterial.IsEnabled = true;
                        btnPraprationAddActivityBuyService.IsEnabled = true;
                        btnPraprationEditActivity.IsEnabled = true;
                        btnPraprationPrerequisitActivity.IsEnabled = true;
                        btnPraprationDeSuspentionActivity.IsEnabled = true;
                        btnPraprationSuspension.IsEnabled = true;
                        btnPraparationReferenceRun.IsEnabled = true;
                        btnPraprationFinalRequest.IsEnabled = true;
                    }
                    else
                    {
                        btnPraprationAddActivityWorkshop.IsEnabled = true;
                        btnPraprationAddActivityMaterial.IsEnabled = true;
                        btnPraprationAddActivityBuyService.IsEnabled = true;
                        btnPraprationEditActivity.IsEnabled = true;
                        btnPraprationPrerequisitActivity.IsEnabled = true;
                        btnPraprationDeSuspentionActivity.IsEnabled = true;
                        btnPraprationSuspension.IsEnabled = true;
                        btnPraparationReferenceRun.IsEnabled = true;
                        btnPraprationFinalRequest.IsEnabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// Builds the run grid by adding rows one by one to Items, inserting a purple header row
        /// each time the job level changes. It depends on readRequestRun sorting by level so that
        /// each level forms one block with one header.
        /// </summary>
        private void showActivityRun()
        {
            dgvActivityRun.Items.Clear();
            if (listWorkShopActivity != null && listWorkShopActivity.Count > 0)
            {
                workshopActivity currentActvity = new workshopActivity();
                int foundJobLevel = 0;
                int row = 0;
                int number = 0;
                int lastJobLevel = 0;
                foreach (var item in listWorkShopActivity)
                {
                    if ((item.workshop.jobAction.level == foundJobLevel) || foundJobLevel == 0)
                    {
                        // Starts a new level group: the header row has id 0 and the job name, and
                        // the row counter restarts so numbering begins at 1 in each group.
                        if (lastJobLevel != item.workshop.jobAction.level)
                        {
                            currentActvity.id = 0;
                            currentActvity.backColor = "MediumPurple";
                            // Single needs exactly one job whose id equals the level and throws
                            // otherwise.
                            currentActvity.activityType = listJob.Where(job => job.id == item.workshop.jobAction.level).Single().name;
                            lastJobLevel = item.workshop.jobAction.level;
                            dgvActivityRun.Items.Add(currentActvity);
                            currentActvity = new workshopActivity();
                            row = 0;
                        }
                        currentActvity.backColor = "White";
                        currentActvity.id = item.id;
                        currentActvity.row = (row + 1).ToString();
                        // Shows the sum in parentheses, then its parts and the workshop priority.
                        // Example: priorityNumber 3, priorityTiming 2, priority 1, workshop
                        // priority 4 gives "(6) 3 2 1 4".
                        currentActvity.priority = "(" + (item.request.priorityNumber+item.request.priorityTiming+item.priority).ToString() + ") " + item.request.priorityNumber.ToString() + " " + item.request.priorityTiming.ToString()+ " " + item.priority.ToString() +" "+ item.workshop.priority.ToString();
                        // Each prerequisite adds one line by type; types other than the three
                        // listed add nothing.
                        if (item.prerequisite.Count > 0)
                        {
                            foreach (EActivity subItem in item.prerequisite)
                            {
                                if (subItem.activityType == activityType.workShop)
                                    currentActvity.preRequisite = currentActvity.preRequisite + subItem.workshop.jobAction.name + " \n";
                                else if (subItem.activityType == activityType.Meterial)
                                    currentActvity.preRequisite += "درخواست متریال \n";
                                else if (subItem.activityType == activityType.BuyService)
                                    currentActvity.preRequisite += "برون سپاری \n";
                            }
                        }
                        else
                            currentActvity.preRequisite = "ندارد";
                        // Same code format as the request grid, so a run row can be matched to its
                        // request by code.
                        currentActvity.requestCode = item.request.contract.preNumber + item.request.code.ToString("0000") + (item.request.beReturned != 0 ? "-" + item.request.beReturned : "");
                        currentActvity.activityType = item.workshop.jobAction.name;
                        currentActvity.activityStatment = item.workshop.activityStatment + " (" + item.workshop.toolDescription + ")";
                        currentActvity.numberUnit = item.workshop.hourlyForecast.ToString();
                        currentActvity.hurlyDone = item.workshop.action.Sum(a => a.hourlyDone).ToString();
                        currentActvity.activityStatus = item.workshop.status.workshopStatusToString();
                        // The row turns pink when Divert.differentDate of the authorized date and
                        // today is 3 or less; this replaces the white set at the start of the row.
                        if (EntityLayer.Divert.differentDate(item.request.authorizedDate, PublicVariable.ToDayDate) <= 3)
                            currentActvity.backColor = "LightPink";
                        else
                            currentActvity.backColor = "White";
                        dgvActivityRun.Items.Add(currentActvity);
                        currentActvity = new workshopActivity();
                        // number counts only activity rows, not headers, and feeds the count
                        // label; row is the number within the current group.
                        number = number + 1;
                        row = row + 1;
                    }
                }
                lblWorkshopActivityNumber.Text = " ("+number+")";
            }
        }
        /// <summary>
        /// Shows every buy service that is not canceled. The counter increments only for rows that
        /// pass the filter, because ToList runs the projection once per kept item. Example: 5
        /// services, 2 canceled, ends with counter 4 and a label count of 3.
        /// </summary>
        private void showBuyServices()
        {
            dgvBuyService.ItemsSource = null;
            if (listBuyService != null && listBuyService.Count > 0)
            {
                var counter = 1;
                dgvBuyService.ItemsSource = listBuyService.Where(i=>i.buyService.status!=BuyServiceStatus.Canceled).Select(i => new
                {
                    id = i.buyService.id,
                    row = counter++,
                    requestCode = i.request.code,
                    description = i.buyService.technicalDescription,
                    threeNo = i.buyService.no + " " + i.buyService.unit,
                    supplyPlace = i.buyService.supplyPlace == null ? "" : i.buyService.supplyPlace.name, // محل تامین
                    requestDate = i.buyService.requiredDate,
                    uploadUser = i.buyService.aplicant.personel.name + " " + i.buyService.aplicant.personel.family,
                    donePlace = i.buyService.donePlace == null ? "" : i.buyService.donePlace.name, //محل انجام
                    issueRemittance = i.buyService.issueRemittanceDate,
                    confirmRemittance = i.buyService.confirmRemittanceDate,
                    contractDate = i.buyService.contractDate,
                    costContract = i.buyService.costContract,
                    noContract = i.buyService.noContract,
                    reciveDate = i.buyService.doneDate,
                    transferee = i.buyService.transferee,
                    deliveryDate = i.buyService.deliveryDate,
                    finalAmount = i.buyService.finalAmount,
                    costLocation = i.buyService.costLocation,
                    status = i.buyService.status.buyServiceStatusToString()
                }).ToList();
                lblBuyServiceNumber.Text = " ( "+ (counter-1)+" )";
            }
        }
        private void showMaterial()
        {
            // Unbinding first empties the grid when nothing is loaded.
            dgvMaterial.ItemsSource = null;
            if (listMaterial != null && listMaterial.Count > 0)
            {
                // Material rows are numbered from 0. The id is the material's own id, which the
                // selection and the material dialogs read.
                var counter = 0;
                // SelectMany gives one flat row per material of every activity.
                dgvMaterial.ItemsSource = listMaterial.SelectMany(i => i.material.Select(j => new
                {
                    id = j.id,
                    row = counter++,
                    requestCode = i.request.code,
                    description = j.technicalDescription,
                    threeNo = j.number + " " + j.unit,
                    requestDate = i.requireDate, // زمان نیاز
                    uploadUser = i.applicant == null ? "" : i.applicant.personel.name + " " + i.applicant.personel.family,
                    supplyPlace = j.supplyPlace == null ? "" : j.supplyPlace.name,
                    issueRemittance = j.issueRemittanceDate,
                    confirmRemittance = j.confirmRemittanceDate,
                    reciveDate = j.supplyDate,
                    finalAmount = j.totalAmount,
                    noContract = j.factorNo,
                    costLocation = j.costLocation?"کارفرما":"شرکت",
                    payStatus = j.payOk?"پرداخت شده":"پرداخت نشده", // تسویه
                    payDate = j.payDate,
                    transferee = j.transferee == null ? "" : j.transferee.personel.name,
                    deliveryDate = j.deliveryDate,
                    status = j.status.materialStatusToString()
                })).ToList();
            }
        }
        private void showFileList(List<EAtachFile> listFile)
        {
            dgvFiles.ItemsSource = listFile;
        }
        /// <summary>
        /// Writes the stored bytes to the temp folder under the file's bare name, with any
        /// directory part removed, replacing a file of the same name there, then passes the path to
        /// Process.Start to open it.
        /// </summary>
        private void openFile(EAtachFile file)
        {
            var fileName = Path.Combine(Path.GetTempPath(), Path.GetFileName(file.fileName));
            FileStream fs = new FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            fs.Write(file.fileData, 0, file.fileData.Length);
            fs.Close();
            Process.Start(fileName);
        }
        /// <summary>
        /// Row type for dgvActivityRun. All display fields are strings, backColor holds a color
        /// name, and id 0 marks a group header row.
        /// </summary>
        class workshopActivity
        {
            public int id { get; set; }
            public string row { get; set;}
            public string priority { get; set; }
            public string activityType { get; set; }
            public string preRequisite { get; set; }
            public string requestCode { get; set; }
            public string activityStatment { get; set; }
            public string numberUnit { get; set; }
            public string hurlyDone { get; set; }
            public string activityStatus { get; set; }
            public string backColor { get; set; }
        }
        /// <summary>
        /// Disables the window while the modal login dialog is open. After a successful login it
        /// loads settings and requests, selects the first row and sets finalLoad, then fills the
        /// user labels and sets tab visibility from the access flags. A failed login closes the
        /// window.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowLogin wL  =new WindowLogin();
            this.IsEnabled = false;
            wL.ShowDialog();
            this.IsEnabled = true;
            if (wL.isLogin)
            {
                loadSetting();
                readRequest();
                showRequest(null);
                setSelectRowRequest(0, -1);

                // From here on tab selection changes reload data.
                finalLoad = true;
                EPersonel currentUserPersonel = new EPersonel();
                currentUserPersonel = new BPersonel().readById(PublicVariable.gPersonelId);
                // The gender flag picks one of two title prefixes before the name and personal
                // code.
                lblUserName.Content = (currentUserPersonel.gender ? "آقای " : "خانم ")
                    + currentUserPersonel.name + " " + currentUserPersonel.family + " (" + currentUserPersonel.personalCode + ")";
                lblCompanyName.Content = PublicVariable.companyName==null?"شرکت": "    " + PublicVariable.companyName;
                Title = "Heavy workshop project management system (VELVEVIO.v2)";

                // A job id of 0 leaves the post label empty instead of reading a job.
                lblPost.Content = PublicVariable.gUserJobId == 0 ? "" : " سمت: " + new BJob().readById(PublicVariable.gUserJobId).name;
                lblEnterTime.Content = " -زمان ورود: " + PublicVariable.ToDayDate + "-" + EntityLayer.Divert.getTimeNow();
                //--- مدیریت تنظیمات دسترسی منوها
                if (PublicVariable.gType == userType.customer || PublicVariable.gType == userType.customerRemittance)
                {


                }
                else
                {
                    // The management tab is shown only when the user's job id equals managerId.
                    // With no manager job set, managerId is 0 and matches a user whose job id is
                    // also 0.
                    if (PublicVariable.gUserJobId == managerId)
                        tabManagment.Visibility = Visibility.Visible;
                    else
                        tabManagment.Visibility = Visibility.Hidden;
                    // Each access flag shows or hides one tab or button. Hidden keeps the
                    // element's layout space; customer user types skip this block and keep the
                    // defaults.
                    if (PublicVariable.gUserAccess.contract == true)
                        btnDefineContract.Visibility = Visibility.Visible;
                    else
                        btnDefineContract.Visibility = Visibility.Hidden;


                    if (PublicVariable.gUserAccess.receiving == true)
                        tabRecive.Visibility = Visibility.Visible;
                    else
                        tabRecive.Visibility = Visibility.Hidden;

                    if (PublicVariable.gUserAccess.programing == true)
                        tabProgram.Visibility = Visibility.Visible;
                    else
                        tabProgram.Visibility = Visibility.Hidden;

                    if (PublicVariable.gUserAccess.buyService == true)
                        tabBuyService.Visibility = Visibility.Visible;
                    else
                        tabBuyService.Visibility = Visibility.Hidden;

                    if (PublicVariable.gUserAccess.material == true)
                        tabMaterial.Visibility = Visibility.Visible;
                    else
                        tabMaterial.Visibility = Visibility.Hidden;

                    if (PublicVariable.gUserAccess.preparation == true)
                        tabPropration.Visibility = Visibility.Visible;
                    else
                        tabPropration.Visibility = Visibility.Hidden;

                    if (PublicVariable.gUserAccess.running == true)
                        tabRunnig.Visibility = Visibility.Visible;
                    else
                        tabRunnig.Visibility = Visibility.Hidden;

                    if (PublicVariable.gUserAccess.cost == true)
                        tabCost.Visibility = Visibility.Visible;
                    else
                        tabCost.Visibility = Visibility.Hidden;
                }

            }
            else
            {
                Close();
            }
        }
        private void mnuContract_Click(object sender, RoutedEventArgs e)
        {
        }
        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Each selection change re-reads the selected request through showActivitys.
        /// </summary>
        private void dgvRequest_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            showActivitys();
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            exit();
        }
        private void dgvActivity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// Prints a label for the selected request: loads the report template from the Reports
        /// folder beside the program, fills its variables, then compiles, renders and shows it with
        /// the Stimulsoft report API.
        /// </summary>
        private void btnPrintLable_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
            {
                return;
            }
            Stimulsoft.Report.StiReport stiReport = new Stimulsoft.Report.StiReport();
            stiReport.Load(AppDomain.CurrentDomain.BaseDirectory + "\\Reports\\RequestLable.mrt");
            stiReport.Dictionary.Variables["requestCode"].Value = currentRequest.contract.preNumber + currentRequest.code.ToString("0000");
            stiReport.Dictionary.Variables["employerCode"].Value = currentRequest.employerCode;
            stiReport.Dictionary.Variables["enterDate"].Value = currentRequest.enterDate;
            stiReport.Dictionary.Variables["description"].Value = currentRequest.descriptionRequest;
            stiReport.Dictionary.Variables["supervisor"].Value = currentRequest.supervisor == null ? "" : currentRequest.supervisor.name + " " + currentRequest.supervisor.family;
            stiReport.Compile();
            stiReport.Render();
            stiReport.Show();
        }
        /// <summary>
        /// Sets the page type, shows the panels that page uses and reloads its data. Request tabs
        /// rebuild the filters and select the first row, which clears ticked rows. The run tab also
        /// refreshes the day hours. Nothing happens before the first load finishes.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!finalLoad)
                return;
            if (tabDefult.IsSelected)
            {
                currentPage = pageType.allOpen;
                panelRequest.Visibility = Visibility.Visible;
                panelHistory.Visibility = Visibility.Visible;
                panelFiles.Visibility = Visibility.Visible;
                panelActivity.Visibility = Visibility.Visible;
                panelRun.Visibility = Visibility.Hidden;
                panelBuyService.Visibility = Visibility.Hidden;
                panelMaterial.Visibility = Visibility.Hidden;
                readRequest();
                showRequest(null);
                setSelectRowRequest(0, -1);
            }
            else if (tabRecive.IsSelected)
            {
                currentPage = pageType.Recieved;
                panelRequest.Visibility = Visibility.Visible;
                panelHistory.Visibility = Visibility.Visible;
                panelFiles.Visibility = Visibility.Visible;
                panelActivity.Visibility = Visibility.Visible;
                panelRun.Visibility = Visibility.Hidden;
                panelBuyService.Visibility = Visibility.Hidden;
                panelMaterial.Visibility = Visibility.Hidden;
                readRequest();
                showRequest(null);
                setSelectRowRequest(0, -1);
            }
            else if (tabProgram.IsSelected)
            {
                currentPage = pageType.Prepare;
                panelRequest.Visibility = Visibility.Visible;
                panelHistory.Visibility = Visibility.Visible;
                panelFiles.Visibility = Visibility.Visible;
                panelActivity.Visibility = Visibility.Visible;
                panelRun.Visibility = Visibility.Hidden;
                panelBuyService.Visibility = Visibility.Hidden;
                panelMaterial.Visibility = Visibility.Hidden;
                readRequest();
                showRequest(null);
                setSelectRowRequest(0, -1);
            }
            else if (tabPropration.IsSelected)
            {
                currentPage = pageType.Propration;
                panelRequest.Visibility = Visibility.Visible;
                panelHistory.Visibility = Visibility.Visible;
                panelFiles.Visibility = Visibility.Visible;
                panelActivity.Visibility = Visibility.Visible;
                panelRun.Visibility = Visibility.Hidden;
                panelBuyService.Visibility = Visibility.Hidden;
                panelMaterial.Visibility = Visibility.Hidden;
                readRequest();
                showRequest(null);
                setSelectRowRequest(0, -1);
            }
            else if (tabRunnig.IsSelected)
            {
                currentPage = pageType.Run;
                panelRequest.Visibility = Visibility.Hidden;
                panelHistory.Visibility = Visibility.Hidden;
                panelFiles.Visibility = Visibility.Hidden;
                panelActivity.Visibility = Visibility.Hidden;
                panelRun.Visibility = Visibility.Visible;
                panelBuyService.Visibility = Visibility.Hidden;
                panelMaterial.Visibility = Visibility.Hidden;
                readRequestRun();
                showActivityRun();
                showDayHourly();
            }
            else if (tabBuyService.IsSelected)
            {
                currentPage = pageType.BuyService;
                panelRequest.Visibility = Visibility.Hidden;
                panelHistory.Visibility = Visibility.Hidden;
                panelFiles.Visibility = Visibility.Hidden;
                panelActivity.Visibility = Visibility.Hidden;
                panelRun.Visibility = Visibility.Hidden;
                panelBuyService.Visibility = Visibility.Visible;
                panelMaterial.Visibility = Visibility.Hidden;
                readBuyService();
                showBuyServices();

            }
            else if (tabMaterial.IsSelected)
            {
                currentPage = pageType.BuyService;
                panelRequest.Visibility = Visibility.Hidden;
                panelHistory.Visibility = Visibility.Hidden;
                panelFiles.Visibility = Visibility.Hidden;
                panelActivity.Visibility = Visibility.Hidden;
                panelRun.Visibility = Visibility.Hidden;
                panelBuyService.Visibility = Visibility.Hidden;
                panelMaterial.Visibility = Visibility.Visible;
                readMaterial();
                showMaterial();
            }
            else if (tabCost.IsSelected)
            {
                currentPage = pageType.cost;
                panelRequest.Visibility = Visibility.Visible;
                panelHistory.Visibility = Visibility.Visible;
                panelFiles.Visibility = Visibility.Visible;
                panelActivity.Visibility = Visibility.Visible;
                panelRun.Visibility = Visibility.Hidden;
                panelBuyService.Visibility = Visibility.Hidden;
                panelMaterial.Visibility = Visibility.Hidden;
                readRequest();
                showRequest(null);
                setSelectRowRequest(0, -1);
            }
        }
        /// <summary>
        /// Shows today's available hours from the daily operation record and the hours still
        /// unassigned, that is total minus the sum of actions recorded today. Example: 40 available
        /// and 28 recorded gives 12.
        /// </summary>
        private void showDayHourly()
        {
            int totalDayHourlyService = new BDailyOperation().readDayHourly(PublicVariable.ToDayDate);
            int totalDayHourlyDeAction = totalDayHourlyService - new BWorkshop().readSumActionInDate(PublicVariable.ToDayDate);
            lblCurrentDayHuorly.Content = totalDayHourlyService.ToString();
            lblCurrentDayHuorlyDeAction.Content = totalDayHourlyDeAction.ToString();
        }
        /// <summary>
        /// Finds the file id of the clicked link. It evaluates the binding of the first selected
        /// cell's column against that row on a temporary element, so the clicked column's binding
        /// must resolve to the file id. The file is then looked up in a freshly read copy of the
        /// request and opened only when the id matches exactly one file.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var cellInfo = dgvFiles.SelectedCells[0];
            DataGridBoundColumn bc = cellInfo.Column as System.Windows.Controls.DataGridBoundColumn;
            if (bc == null) return;
            // The temporary element gets the row as its DataContext, so binding its Tag to the
            // column's binding yields that cell's value.
            FrameworkElement temp = new FrameworkElement() { DataContext = cellInfo.Item };
            BindingOperations.SetBinding(temp, FrameworkElement.TagProperty, bc.Binding);
            int currentId = Convert.ToInt32(temp.Tag);

            var currentRequest = getCurrentRequest();
            if (currentRequest != null)
            {
                var listFile = currentRequest.relativeFiles.Where(i => i.id == currentId).ToList();
                if (listFile.Count == 1)
                    openFile(listFile.Single());
            }


        }
        /// <summary>
        /// Every keystroke re-filters and selects the first row. Focus returns to the text box
        /// because setSelectRowRequest moves it to the grid.
        /// </summary>
        private void txtRequestCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            showRequest(null);
            setSelectRowRequest(0, -1);
            txtFilterRequestCode.Focus();
        }
        /// <summary>
        /// The checkbox Tag holds the status value; ticking adds it to the filter and unticking
        /// removes one entry. A null IsChecked changes nothing. The drop-down stays open so several
        /// values can be toggled in a row.
        /// </summary>
        private void chbxStatus_Click(object sender, RoutedEventArgs e)
        {
            CheckBox currentCheckBox = (CheckBox)sender;
            if (currentCheckBox.IsChecked == true)
                listFilterStatus.Add((statusRequest)currentCheckBox.Tag);
            else if (currentCheckBox.IsChecked == false)
                listFilterStatus.Remove((statusRequest)currentCheckBox.Tag);
            showRequest(null);
            setSelectRowRequest(0, -1);
            cmbFilterStatus.IsDropDownOpen = true;
        }
        private void txtFilterEmployerCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            showRequest(null);
            setSelectRowRequest(0, -1);
            txtFilterEmployerCode.Focus();
        }
        private void txtFilterRequestDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            showRequest(null);
            setSelectRowRequest(0, -1);
            txtFilterRequestDescription.Focus();
        }
        private void chbxFilterProcessType_Click(object sender, RoutedEventArgs e)
        {
            CheckBox currentCheckBox = (CheckBox)sender;
            if (currentCheckBox.IsChecked == true)
                listFilterProcessType.Add((processType)currentCheckBox.Tag);
            else if (currentCheckBox.IsChecked == false)
                listFilterProcessType.Remove((processType)currentCheckBox.Tag);
            showRequest(null);
            setSelectRowRequest(0, -1);
            cmbFilterProcessType.IsDropDownOpen = true;
        }
        private void chbxFilterUrgency_Click(object sender, RoutedEventArgs e)
        {
            CheckBox currentCheckBox = (CheckBox)sender;
            if (currentCheckBox.IsChecked == true)
                listFilterUrgency.Add((urgency)currentCheckBox.Tag);
            else if (currentCheckBox.IsChecked == false)
                listFilterUrgency.Remove((urgency)currentCheckBox.Tag);
            showRequest(null);
            setSelectRowRequest(0, -1);
            cmbFilterUrgency.IsDropDownOpen = true;
        }
        private void txtFilterContractCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            showRequest(null);
            setSelectRowRequest(0, -1);
            txtFilterContractCode.Focus();
        }
        /// <summary>
        /// Adds an employer that carries only an id, which is all showRequest compares. Unticking
        /// removes the entry with that id through Single, which throws if the id is present zero
        /// times or more than once.
        /// </summary>
        private void chbxFilterEmployer_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chbxFilterEmployer = (CheckBox)sender;
            if (chbxFilterEmployer.IsChecked == true)
                listFilterEmployer.Add(new EEmployer { id = (int)chbxFilterEmployer.Tag });
            else if (chbxFilterEmployer.IsChecked == false)
                listFilterEmployer.Remove(listFilterEmployer.Where(fe => fe.id == (int)chbxFilterEmployer.Tag).Single());
            showRequest(null);
            setSelectRowRequest(0, -1);
            cmbFilterEmployer.IsDropDownOpen = true;
        }
        /// <summary>
        /// Works like the employer filter. The placeholder id 0 controls whether requests without a
        /// supervisor are shown.
        /// </summary>
        private void chbxFilterSupervisor_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chbxFilterSupervisor = (CheckBox)sender;
            if (chbxFilterSupervisor.IsChecked == true)
                listFilterSupervisor.Add(new ESupervisor { id = (int)chbxFilterSupervisor.Tag });
            else if (chbxFilterSupervisor.IsChecked == false)
                listFilterSupervisor.Remove(listFilterSupervisor.Where(fe => fe.id == (int)chbxFilterSupervisor.Tag).Single());
            showRequest(null);
            setSelectRowRequest(0, -1);
            cmbFilterSupervisor.IsDropDownOpen = true;
        }
        /// <summary>
        /// The checkbox Content text is used as the enter date value itself.
        /// </summary>
        private void chbxFilterEnterDate_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chbxFilterEnterDate = (CheckBox)sender;
            if (chbxFilterEnterDate.IsChecked == true)
                listFilterEnterDate.Add((string)chbxFilterEnterDate.Content);
            else if (chbxFilterEnterDate.IsChecked == false)
                listFilterEnterDate.Remove((string)chbxFilterEnterDate.Content);
            showRequest(null);
            setSelectRowRequest(0, -1);
            cmbFilterEnterDate.IsDropDownOpen = true;
        }
        private void txtFilterlicenseCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            showRequest(null);
            setSelectRowRequest(0, -1);
            txtFilterlicenseCode.Focus();
        }
        /// <summary>
        /// Opens the manager's status-change dialog for the selected request. After a change it
        /// reloads and reselects by the old row index only, since the request may have left this
        /// page.
        /// </summary>
        private void btnManageTequestStatusChange_Click(object sender, RoutedEventArgs e)
        {
            int lastRowIndex = dgvRequest.SelectedIndex;
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            WindowManageRequestStatusChange windowManageRequestStatusChange = new WindowManageRequestStatusChange(this);
            windowManageRequestStatusChange.currentRequest = currentRequest;
            windowManageRequestStatusChange.ShowDialog();
            if (windowManageRequestStatusChange.winResult.ok)
            {
                readRequest();
                showRequest(null);
                setSelectRowRequest(lastRowIndex, -1);
            }
        }
        /// <summary>
        /// This and the following definition buttons open modal management windows and do not
        /// reload anything afterwards; changes appear on the next tab reload.
        /// </summary>
        private void btnShowPersonel_Click(object sender, RoutedEventArgs e)
        {
            WindowManagePersonel windowmanageuser = new WindowManagePersonel(this);
            windowmanageuser.ShowDialog();
        }
        private void btnDefineWorkingCalendar_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineWorkingCalendar windowDefineWorkingCalendar = new WindowDefineWorkingCalendar(this);
            windowDefineWorkingCalendar.ShowDialog();
        }
        private void btnDefineCompanyName_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineCompanyName windowDefineCompanyName = new WindowDefineCompanyName(this);
            windowDefineCompanyName.ShowDialog();
        }
        private void btnManageDefineEmployer_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineEmployer windowDefineEmployer = new WindowDefineEmployer(this);
            windowDefineEmployer.ShowDialog();
        }
        private void btnManageDefineSupervisor_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineSupervisor windowDefineSupervisor = new WindowDefineSupervisor(this);
            windowDefineSupervisor.ShowDialog();
        }
        private void btnManageDefineContract_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineContract windowDefineContract = new WindowDefineContract(this);
            windowDefineContract.ShowDialog();
        }
        private void btnManageDefineSupplyPlace_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineSupplyPlace windowDefineSupplyPlace = new WindowDefineSupplyPlace(this);
            windowDefineSupplyPlace.ShowDialog();
        }
        private void btnManageDefineConsumerItem_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineConsumerItem windowDefineConsumerItem = new WindowDefineConsumerItem(this);
            windowDefineConsumerItem.ShowDialog();
        }
        private void btnManageDefineShowJobs_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineJob windowDefineJobs= new WindowDefineJob(this);
            windowDefineJobs.ShowDialog();
        }
        private void btnDefineShowJobs_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineJob windowDefineJobs = new WindowDefineJob(this);
            windowDefineJobs.ShowDialog();
        }
        private void btnManageSetting_Click(object sender, RoutedEventArgs e)
        {
            WindowManageSettingSupport windowSetting = new WindowManageSettingSupport(this);
            windowSetting.ShowDialog();
        }
        private void btnManageUpdateApp_Click(object sender, RoutedEventArgs e)
        {
            WindowManageUpdateApp windowUpdateApp = new WindowManageUpdateApp(this);
            windowUpdateApp.ShowDialog();
        }
        /// <summary>
        /// After adding a request, the new row is found by the code the dialog reports, since its
        /// position in the sorted list is not known beforehand.
        /// </summary>
        private void btnAddNewRequest_Click(object sender, RoutedEventArgs e)
        {
            int lastRowIndex = dgvRequest.SelectedIndex;
            WindowAddNewRequest windowAddRequest = new WindowAddNewRequest(this);
            windowAddRequest.ShowDialog();
            if (windowAddRequest.winResult.ok)
            {
                readRequest();
                showRequest(null);
                setSelectRowRequestWithCode(windowAddRequest.lastAddCodeRequest, 0);
            }
        }
        /// <summary>
        /// Yes saves a blank Excel template copied from the Reports folder beside the program. No
        /// imports requests from a chosen workbook and shows the save report. Cancel does nothing.
        /// </summary>
        private void btnAddNewFromExcel_Click(object sender, RoutedEventArgs e)
        {
            List<ERequest> newList = new List<ERequest>();
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            var currentResult = MessageBox.Show("آیا نیاز به فایل اکسل خام دارید؟", "", MessageBoxButton.YesNoCancel);
            if (currentResult == MessageBoxResult.Yes)
            {
                saveFileDialog.FileName = "request.xlsx";
                saveFileDialog.Filter = "Excel File (*.xlsx) |  *.xlsx";
                if (saveFileDialog.ShowDialog() == true)
                {
                    string w = saveFileDialog.FileName;
                    // An existing file at the chosen path is deleted before the template bytes are
                    // written.
                    if (File.Exists(w))
                    {
                        File.Delete(w);
                    }
                    byte[] temp = new EntityLayer.Fileing().imageToStream(AppDomain.CurrentDomain.BaseDirectory + "\\Reports\\request.xlsx");
                    FileStream fs = new FileStream(w, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    fs.Write(temp, 0, temp.Length);
                    fs.Close();
                }
            }
            else if (currentResult == MessageBoxResult.No)
            {
                openFileDialog.Filter = "Excel File (*.xlsx) |  *.xlsx";
                if (openFileDialog.ShowDialog() == true)
                {
                    string fileName = openFileDialog.FileName;
                    // A null result from loading the workbook stops the import. Otherwise all rows
                    // are created in one call, its message is shown in an output-mode message box,
                    // and the list is reloaded only when ok is set.
                    newList = new BExcelFile().loadRequestFromExcel(fileName);
                    if (newList != null)
                    {
                        winResult = new BExcelFile().createMultiRequest(newList, PublicVariable.gUserId);
                        WindowMessageBox windowMessageBox = new WindowMessageBox();
                        windowMessageBox._isOutput = true;
                        windowMessageBox._title = "گزارش ذخیره دسته ای درخواست ها";
                        windowMessageBox._lable = "";
                        windowMessageBox._inputText = winResult.message;
                        windowMessageBox.ShowDialog();
                        if (winResult.ok)
                        {
                            readRequest();
                            showRequest(null);
                            setSelectRowRequest(0, -1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Only a request in status Builded can go to the final receive dialog; other statuses
        /// return without a message.
        /// </summary>
        private void btnFinalRecive_Click(object sender, RoutedEventArgs e)
        {
            ERequest currentRequest = getCurrentRequest();
            if (currentRequest != null)
            {
                int lastRowIndex = dgvRequest.SelectedIndex;
                if (currentRequest.status != statusRequest.Builded)
                    return;
                WindowAddNewRequestFinal windowAddNewRequesFinal = new WindowAddNewRequestFinal(this);
                windowAddNewRequesFinal.currentRequest = currentRequest;
                windowAddNewRequesFinal.ShowDialog();
                if (windowAddNewRequesFinal.winResult.ok)
                {
                    readRequest();
                    showRequest(null);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
        }
        private void btnDefineEmployer_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineEmployer wDefineEmployer = new WindowDefineEmployer(this);
            wDefineEmployer.ShowDialog();
        }
        private void btnDefineSupervisor_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineSupervisor wDefineSupervisor = new WindowDefineSupervisor(this);
            wDefineSupervisor.ShowDialog();
        }
        private void btnDefineContract_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineContract wDefineContract = new WindowDefineContract(this);
            wDefineContract.ShowDialog();
        }
        /// <summary>
        /// Only a request in status New can be edited; after saving, the same request is reselected
        /// by id, or the row above its old position if it left the list.
        /// </summary>
        private void btnReciveEditRequest_Click(object sender, RoutedEventArgs e)
        {
            ERequest currentRequest = getCurrentRequest();
            if (currentRequest != null)
            {
                int lastRowIndex = dgvRequest.SelectedIndex;
                if (currentRequest.status != statusRequest.New)
                    return;
                WindowAddNewRequest windowAddNewRequest = new WindowAddNewRequest(this);
                windowAddNewRequest.currentEditRequest = currentRequest;
                windowAddNewRequest.ShowDialog();
                if (windowAddNewRequest.winResult.ok)
                {
                    readRequest();
                    showRequest(null);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
        }
        /// <summary>
        /// The analysis dialog is told whether the user is the manager, by comparing job ids.
        /// </summary>
        private void btnAnalys_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;
            WindowAnalys windowAnalys = new WindowAnalys(this);
            windowAnalys.isManager = PublicVariable.gUserJobId == managerId;
            windowAnalys.currentRequest = currentRequest;
            windowAnalys.ShowDialog();
            if (windowAnalys.winResult.ok)
            {
                readRequest();
                showRequest(null);
                setSelectRowRequest(lastRowIndex, currentRequest.id);
            }
        }
        private void btnPriority_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;
            WindowPlaningPriority windowPlaningPriority = new WindowPlaningPriority(this);
            windowPlaningPriority.currentRequest = currentRequest;
            windowPlaningPriority.ShowDialog();
            if (windowPlaningPriority.winResult.ok)
            {
                readRequest();
                showRequest(null);
                setSelectRowRequest(lastRowIndex, currentRequest.id);
            }
        }
        private void btnEstimate_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;
            WindowPlaningEstimate windowPlaningEstimate = new WindowPlaningEstimate(this);
            windowPlaningEstimate.currentRequest = currentRequest;
            windowPlaningEstimate.ShowDialog();
            if (windowPlaningEstimate.winResult.ok)
            {
                readRequest();
                showRequest(null);
                setSelectRowRequest(lastRowIndex, currentRequest.id);
            }
        }
        private void btnReference_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;
            WindowPlaningReference windowPlaningReference = new WindowPlaningReference(this);
            windowPlaningReference.currentRequest = currentRequest;
            windowPlaningReference.ShowDialog();
            if (windowPlaningReference.winResult.ok)
            {
                readRequest();
                showRequest(null);
                setSelectRowRequest(lastRowIndex, currentRequest.id);
            }
        }
        /// <summary>
        /// Tag 1, set by showActivitys for suspended requests, lifts the suspension directly. Tag 0
        /// opens the buy-service dialog with the request description filled in and adds a
        /// planning-stage buy-service activity.
        /// </summary>
        private void btnBuyService_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;

            if (Convert.ToInt32(btnBuyService.Tag) == 1)
            {
                Result tempResult = new Result();
                tempResult = new BRequest().updateDeSuspension(currentRequest.id, PublicVariable.gUserId);
                message = tempResult.message;
                if (tempResult.ok)
                {
                    readRequest();
                    showRequest(null);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
            else
            {
                WindowActivityBuyService wActivityBuyService = new WindowActivityBuyService(this);
                wActivityBuyService.isEditWindow = false;
                wActivityBuyService.currentBuyService.technicalDescription = currentRequest.descriptionRequest;
                wActivityBuyService.ShowDialog();
                if (wActivityBuyService.winResult.ok)
                {
                    EActivity newActivity = new EActivity();
                    // The program tab uses the PlaningBuyService type, while the preparation tab
                    // adds activities of type BuyService.
                    newActivity.activityType = activityType.PlaningBuyService;
                    newActivity.buyService = wActivityBuyService.currentBuyService;
                    Result tempResult = new Result();
                    tempResult = new BBuyService().addActivityBuyService(new List<int>() { currentRequest.id }, newActivity, PublicVariable.gUserId);
                    message = tempResult.message;
                    if (tempResult.ok)
                    {
                        readRequest();
                        showRequest(null);
                        setSelectRowRequest(lastRowIndex, currentRequest.id);
                    }
                }
            }
        }
        /// <summary>
        /// The dialog gets the highlighted request, but the new workshop activity is added to every
        /// ticked request, or to the highlighted one when none is ticked. After reload, showRequest
        /// re-ticks the same requests so the selection survives.
        /// </summary>
        private void btnPraprationAddActivityWorkshop_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;
            var listSelectedRequest = getSelectedRequests();
            if (listSelectedRequest.Count < 0)
                return;
            WindowActivityWorkshop windowActivityWorkshop = new WindowActivityWorkshop(this);
            windowActivityWorkshop.currentRequest = currentRequest;
            windowActivityWorkshop.ShowDialog();
            if (windowActivityWorkshop.winResult.ok)
            {
                EActivity tempActivity = new EActivity();
                tempActivity.activityType = activityType.workShop;
                tempActivity.workshop = new EWorkShop();
                tempActivity.workshop = windowActivityWorkshop.currentWorkshop;
                winResult = new BWorkshop().addActivityWorkshop(listSelectedRequest, tempActivity, PublicVariable.gUserId);
                message = winResult.message;
                if (winResult.ok)
                {
                    readRequest();
                    showRequest(listSelectedRequest);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
        }
        /// <summary>
        /// Adds the same material list and required date to every ticked request, or the
        /// highlighted one, then reloads and keeps the ticks.
        /// </summary>
        private void btnPraprationAddActivityMaterial_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;
            var listSelectedRequest = getSelectedRequests();
            if (listSelectedRequest.Count < 0)
                return;
            WindowActivityMaterial windowActivityMaterial = new WindowActivityMaterial(this);
            windowActivityMaterial.currentRequest = currentRequest;
            windowActivityMaterial.ShowDialog();
            if (windowActivityMaterial.winResult.ok)
            {
                EActivity tempActivity = new EActivity();
                tempActivity.activityType = activityType.Meterial;
                tempActivity.material = windowActivityMaterial.newMaterials;
                tempActivity.requireDate = windowActivityMaterial.pdtpRequireDateMaterial.SelectedDate.ToString();
                winResult = new BMaterial().addMaterials(listSelectedRequest, tempActivity, PublicVariable.gUserId);
                message = winResult.message;
                if (winResult.ok)
                {
                    readRequest();
                    showRequest(listSelectedRequest);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
        }
        /// <summary>
        /// Adds one buy-service activity to every ticked request, or the highlighted one, then
        /// reloads and keeps the ticks.
        /// </summary>
        private void btnPraprationAddActivityBuyService_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;
            var listSelectedRequest = getSelectedRequests();
            if (listSelectedRequest.Count < 0)
                return;
            WindowActivityBuyService windowActivityBuyService = new WindowActivityBuyService(this);
            windowActivityBuyService.isEditWindow = false;
            windowActivityBuyService.ShowDialog();
            if (windowActivityBuyService.winResult.ok)
            {
                EActivity tempActivity = new EActivity();
                tempActivity.activityType = activityType.BuyService;
                tempActivity.buyService = windowActivityBuyService.currentBuyService;
                winResult = new BBuyService().addActivityBuyService(listSelectedRequest, tempActivity, PublicVariable.gUserId);
                message = winResult.message;
                if (winResult.ok)
                {
                    readRequest();
                    showRequest(listSelectedRequest);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
        }
        /// <summary>
        /// Suspends the whole request; isActivity false tells the dialog it works on a request, not
        /// on one activity.
        /// </summary>
        private void btnPraprationSuspension_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            int lastRowIndex = dgvRequest.SelectedIndex;
            WindowSuspension windowSuspenssion = new WindowSuspension(this);
            windowSuspenssion.isActivity = false;
            windowSuspenssion.currentRequest = currentRequest;
            windowSuspenssion.ShowDialog();
            if (windowSuspenssion.winResult.ok)
            {
                readRequest();
                showRequest(null);
                setSelectRowRequest(lastRowIndex, currentRequest.id);
            }
        }
        /// <summary>
        /// Hands a prepared request to the run stage after three checks, in this order: at least
        /// one activity, no suspended activity, and prerequisites set on every activity. The loop
        /// stops at the first activity without prerequisites. Example: 3 activities with the second
        /// unset stops with counter 2; if none is suspended, the prerequisite message is shown.
        /// </summary>
        private void btnPreparationReferenceRun_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            var lastRowIndex = dgvRequest.SelectedIndex;
            bool isCheckToDone = true;
            int activityCounter = 0;
            foreach (EActivity i in currentRequest.activity)
            {
                activityCounter++;
                if (i.prerequisiteSet == false)
                {
                    isCheckToDone = false;
                    break;
                }
            }
            if (activityCounter == 0)
            {
                this.message = "حداقل یک فعالیت باید تعریف شده باشد";
            }
            else if (currentRequest.activity.Any(i => i.status == activityStatus.Suspended))
            {
                message = "جهت ارجاع هیچ فعالیتی نباید تعلیق باشد";
            }
            else if (isCheckToDone)
            {
                winResult = new BActivity().updatePreparated(currentRequest.id, PublicVariable.gUserId);
                message = winResult.message;
                if (winResult.ok)
                {
                    readRequest();
                    showRequest(null);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
            else
            {
                message = "پیش نیاز همه فعالیت ها را مشخص کنید";
            }
        }
        /// <summary>
        /// Only a request in status ReadyToSendToEmployer can be finalized; it is sent with an
        /// empty text argument.
        /// </summary>
        private void btnPraprationFinalRequest_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            var lastRowIndex = dgvRequest.SelectedIndex;
            if (currentRequest.status != EntityLayer.Definitions.statusRequest.ReadyToSendToEmployer)
            {
                this.message = "درخواست هایی که وضعیت کنترل کیفیت دارند قابل اتمام هستند";
            }
            else
            {
                winResult = new BRequest().updateReadySendToEmployerRequest(currentRequest.id, PublicVariable.gUserId, "");
                message = winResult.message;
                if (winResult.ok)
                {
                    readRequest();
                    showRequest(null);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
        }
        /// <summary>
        /// Edits the highlighted activity. The request must be InPreparation or
        /// ReturnFromQualityControl, and the activity must not be Done, Canceled or Suspended;
        /// otherwise nothing happens and no message is shown. The dialog and the business call are
        /// chosen by activity type.
        /// </summary>
        private void btnPraprationEditActivity_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            var lastRowIndex = dgvRequest.SelectedIndex;
            var currentActvity = getCurrentActivity();
            if (currentActvity == null)
                return;
            var lastActivityRowIndex = dgvActivity.SelectedIndex;
            if (currentRequest.status != statusRequest.InPreparation && currentRequest.status != statusRequest.ReturnFromQualityControl)
            {
            }
            else if ((currentActvity.status == activityStatus.Done || currentActvity.status == activityStatus.Canceled) || currentActvity.status == activityStatus.Suspended)
            {
            }
            else if (currentActvity.activityType == activityType.workShop)
            {
                WindowActivityWorkshop windowActivityWorkshop = new WindowActivityWorkshop(this);
                windowActivityWorkshop.isEditWindow = true;
                windowActivityWorkshop.currentWorkshop = currentActvity.workshop;
                windowActivityWorkshop.ShowDialog();
                if (windowActivityWorkshop.winResult.ok)
                {
                    EActivity tempActivity = new EActivity();
                    tempActivity.activityType = activityType.workShop;
                    tempActivity.workshop = new EWorkShop();
                    tempActivity.workshop = windowActivityWorkshop.currentWorkshop;
                    winResult = new BWorkshop().editActivityWorkshop(tempActivity);
                    message = winResult.message;
                    if (winResult.ok)
                    {
                        readRequest();
                        showRequest(null);
                        setSelectRowRequest(lastRowIndex, currentRequest.id);
                    }
                }
            }
            else if (currentActvity.activityType == activityType.Meterial)
            {
                WindowActivityMaterial windowActivityMaterial = new WindowActivityMaterial(this);
                windowActivityMaterial.isEditWindow = true;
                windowActivityMaterial.oldMaterials = currentActvity.material;
                windowActivityMaterial.ShowDialog();
                // The material dialog returns three lists: edited, new and deleted materials. Each
                // non-empty list is saved by its own call and followed by a reload on success. The
                // message setter appends, so all results show together, while winResult keeps only
                // the last one.
                if (windowActivityMaterial.winResult.ok && windowActivityMaterial.editOldMaterials.Count() > 0)
                {
                    EActivity tempActivity = new EActivity();
                    tempActivity.activityType = activityType.Meterial;
                    tempActivity.material = windowActivityMaterial.editOldMaterials;
                    winResult = new BMaterial().editMaterials(tempActivity, currentRequest.id, PublicVariable.gUserId);
                    message = winResult.message;
                    if (winResult.ok)
                    {
                        readRequest();
                        showRequest(null);
                        setSelectRowRequest(lastRowIndex, currentRequest.id);
                    }
                }
                if (windowActivityMaterial.winResult.ok && windowActivityMaterial.newMaterials.Count() > 0)
                {
                    EActivity tempActivity = new EActivity();
                    // The new materials carry the existing activity's id, so addMaterials gets the
                    // activity they belong with.
                    tempActivity.id = currentActvity.id;
                    tempActivity.activityType = activityType.Meterial;
                    tempActivity.material = windowActivityMaterial.newMaterials;
                    winResult = new BMaterial().addMaterials(new List<int>() { currentRequest.id }, tempActivity, PublicVariable.gUserId);
                    message = winResult.message;
                    if (winResult.ok)
                    {
                        readRequest();
                        showRequest(null);
                        setSelectRowRequest(lastRowIndex, currentRequest.id);
                    }
                }
                if (windowActivityMaterial.winResult.ok && windowActivityMaterial.deleteOldMaterials.Count() > 0)
                {
                    winResult = new BMaterial().deleteMaterials(windowActivityMaterial.deleteOldMaterials, PublicVariable.gUserId);
                    message = winResult.message;
                    if (winResult.ok)
                    {
                        readRequest();
                        showRequest(null);
                        setSelectRowRequest(lastRowIndex, currentRequest.id);
                    }
                }
            }
            else if (currentActvity.activityType == activityType.BuyService)
            {
                WindowActivityBuyService windowActivityBuyService = new WindowActivityBuyService(this);
                windowActivityBuyService.isEditWindow = true;
                windowActivityBuyService.currentBuyService = currentActvity.buyService;
                windowActivityBuyService.ShowDialog();
                if (windowActivityBuyService.winResult.ok)
                {
                    EActivity tempActivity = new EActivity();
                    tempActivity.activityType = activityType.BuyService;
                    tempActivity.buyService = windowActivityBuyService.currentBuyService;
                    winResult = new BBuyService().editActivityBuyService(tempActivity);
                    message = winResult.message;
                    if (winResult.ok)
                    {
                        readRequest();
                        showRequest(null);
                        setSelectRowRequest(lastRowIndex, currentRequest.id);
                    }
                }
            }
        }
        /// <summary>
        /// The prerequisite dialog gets the request's activities and the chosen activity id. The
        /// list is reloaded after it closes, whatever the outcome.
        /// </summary>
        private void btnPraprationPrerequisitActivity_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            var lastRowIndex = dgvRequest.SelectedIndex;
            var currentActvity = getCurrentActivity();
            if (currentActvity == null)
                return;
            var lastActivityRowIndex = dgvActivity.SelectedIndex;
            WindowActivityPrerequisite windowActivityPrerequisite = new WindowActivityPrerequisite();
            windowActivityPrerequisite.listActivity = currentRequest.activity;
            windowActivityPrerequisite.activityId = currentActvity.id;
            windowActivityPrerequisite.ShowDialog();
            readRequest();
            showRequest(null);
            setSelectRowRequest(lastRowIndex, currentRequest.id);
        }
        /// <summary>
        /// Only a suspended activity can be resumed; others return without a message.
        /// </summary>
        private void btnPraprationDeSuspentionActivity_Click(object sender, RoutedEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            var lastRowIndex = dgvRequest.SelectedIndex;
            var currentActvity = getCurrentActivity();
            if (currentActvity == null)
                return;
            var lastActivityRowIndex = dgvActivity.SelectedIndex;
            if (currentActvity == null || currentActvity.status != activityStatus.Suspended)
                return;
            Result tempResult = new Result();
            tempResult = new BActivity().updateDeSuspension(currentActvity.id, PublicVariable.gUserId);
            message = tempResult.message;
            if (tempResult.ok)
            {
                readRequest();
                showRequest(null);
                setSelectRowRequest(lastRowIndex, currentRequest.id);
            }
        }
        /// <summary>
        /// Records the day's operation hours and then refreshes only the hour labels.
        /// </summary>
        private void btnRunDailyOperation_Click(object sender, RoutedEventArgs e)
        {
            WindowDefineDailyOperation windowDefineDailyOperation = new WindowDefineDailyOperation(this);
            windowDefineDailyOperation.ShowDialog();
            showDayHourly();
        }
        /// <summary>
        /// Opens the hour entry dialog only when the workshop is not Done, and always reloads the
        /// run list afterwards.
        /// </summary>
        private void btnRunWorkshopSet_Click(object sender, RoutedEventArgs e)
        {
            var currentActivity = getCurrentRunActivity();
            if (currentActivity == null)
                return;
            if (listWorkShopActivity.Where(i => i.id == currentActivity.id).Single().workshop.status != workshopStatus.Done)
            {
                WindowRunWorkshopHuorlySet windowRunWorkshopHuorlySet = new WindowRunWorkshopHuorlySet(this);
                windowRunWorkshopHuorlySet.currentActivityId = currentActivity.id;
                windowRunWorkshopHuorlySet.currentRequestId = currentActivity.request.id;
                windowRunWorkshopHuorlySet.ShowDialog();
                readRequestRun();
                showActivityRun();
                showDayHourly();
            }
        }
        /// <summary>
        /// Prints the activity report only when activities are loaded; a null report from the
        /// business layer skips printing.
        /// </summary>
        private void btnRunPrintList_Click(object sender, RoutedEventArgs e)
        {
            if (listWorkShopActivity == null || listWorkShopActivity.Count <= 0)
                return;
            var currentReport = new BActivity().reportActivity();
            if (currentReport == null)
                return;
            currentReport.Compile();
            currentReport.Render();
            currentReport.Show();
        }
        /// <summary>
        /// Suspends the selected run activity; isActivity true makes the dialog act on the activity
        /// instead of its request.
        /// </summary>
        private void btnRunSuspention_Click(object sender, RoutedEventArgs e)
        {
            var currentActivity = getCurrentRunActivity();
            if (currentActivity == null)
                return;
            WindowSuspension windowSuspenssion = new WindowSuspension(this);
            windowSuspenssion.isActivity = true;
            windowSuspenssion.currentActivity = currentActivity;
            windowSuspenssion.ShowDialog();
            if (windowSuspenssion.winResult.ok)
            {
                readRequestRun();
                showActivityRun();
                showDayHourly();
            }
        }
        /// <summary>
        /// Cancels the selected buy service after asking for a reason. The id sent is the owning
        /// activity's id, and the list is reloaded on success.
        /// </summary>
        private void btnBuyServiceRevers_Click(object sender, RoutedEventArgs e)
        {
            EActivity currentBuyService = getCurrentBuyService();
            if (currentBuyService == null)
                return;
            WindowMessageBox newWindowMassageBox = new WindowMessageBox();
            newWindowMassageBox._title = "  کادر ورود پیغام  ";
            newWindowMassageBox._lable = "توضیح لغو برون سپاری";
            newWindowMassageBox.ShowDialog();
            if (newWindowMassageBox._resultOk)
            {
                winResult = new BBuyService().reversActivityBuyService(newWindowMassageBox._inputText, currentBuyService.id, PublicVariable.gUserId);
                message = winResult.message;
                if (winResult.ok)
                {
                    readBuyService();
                    showBuyServices();
                }

            }
        }
        /// <summary>
        /// The remittance dialog opens in manager mode when the buy service is waiting for the
        /// manager.
        /// </summary>
        private void btnBuyServiceRemittance_Click(object sender, RoutedEventArgs e)
        {
            EActivity currentBuyService = getCurrentBuyService();
            if (currentBuyService == null)
                return;
            WindowBuyServiceRemittance newWindowBuyServiceRemittance = new WindowBuyServiceRemittance(this);
            if (currentBuyService.buyService.status == BuyServiceStatus.BuyServiceToManager)
                newWindowBuyServiceRemittance.isManager = true;
            newWindowBuyServiceRemittance.currentActivityBuyService = currentBuyService;
            newWindowBuyServiceRemittance.ShowDialog();
            if (newWindowBuyServiceRemittance.winResult.ok)
            {
                readBuyService();
                showBuyServices();
            }
        }
        private void btnBuyServiceSendToPlace_Click(object sender, RoutedEventArgs e)
        {
            EActivity currentBuyService = getCurrentBuyService();
            if (currentBuyService == null)
                return;
            WindowBuyServiceSendToPlace newWindowBuyServiceSendToPlace = new WindowBuyServiceSendToPlace(this);
            newWindowBuyServiceSendToPlace.currentActivityBuyService = currentBuyService;
            newWindowBuyServiceSendToPlace.ShowDialog();
            if (newWindowBuyServiceSendToPlace.winResult.ok)
            {
                readBuyService();
                showBuyServices();
            }
        }
        private void btnBuyServiceReciveFromPlace_Click(object sender, RoutedEventArgs e)
        {
            EActivity currentBuyService = getCurrentBuyService();
            if (currentBuyService == null)
                return;
            WindowBuyServiceReciveFromPlace windowBuyServiceReciveFromPlace = new WindowBuyServiceReciveFromPlace(this);
            windowBuyServiceReciveFromPlace.currentActivityBuyService = currentBuyService;
            windowBuyServiceReciveFromPlace.ShowDialog();
            if (windowBuyServiceReciveFromPlace.winResult.ok)
            {
                readBuyService();
                showBuyServices();
            }
        }
        /// <summary>
        /// Enables the buy-service buttons from the user's role and the service status. The manager
        /// can only confirm remittances that wait for the manager; other users get the one step
        /// that fits the status. With no row selected, or a status not listed, the buttons keep
        /// their previous state.
        /// </summary>
        private void dgvBuyService_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EActivity currentBuyService = getCurrentBuyService();
            if (currentBuyService == null)
                return;
            if (PublicVariable.gUserJobId == managerId)
            {
                btnBuyServiceRemittance.Content = "تایید حواله";
                if (currentBuyService.buyService.status == BuyServiceStatus.BuyServiceToManager)
                    btnBuyServiceRemittance.IsEnabled = true;
                else
                    btnBuyServiceRemittance.IsEnabled = false;
                btnBuyServiceSendToPlace.IsEnabled = false;
                btnBuyServiceReciveFromPlace.IsEnabled = false;
            }
            else
            {
                if (currentBuyService.buyService.status == BuyServiceStatus.BuyServiceToApplicant || currentBuyService.buyService.status == BuyServiceStatus.CanceledAfterRemittance)
                {
                    btnBuyServiceRemittance.IsEnabled = true;
                    btnBuyServiceSendToPlace.IsEnabled = false;
                    btnBuyServiceReciveFromPlace.IsEnabled = false;
                }
                else if (currentBuyService.buyService.status == BuyServiceStatus.BuyServiceToManager )
                {
                    btnBuyServiceRemittance.IsEnabled = false;
                    btnBuyServiceSendToPlace.IsEnabled = false;
                    btnBuyServiceReciveFromPlace.IsEnabled = false;
                }
                else if (currentBuyService.buyService.status == BuyServiceStatus.WaitToSendBuyServiceToPlace)
                {
                    btnBuyServiceRemittance.IsEnabled = true;
                    btnBuyServiceSendToPlace.IsEnabled = false;
                    btnBuyServiceReciveFromPlace.IsEnabled = false;
                }
                else if (currentBuyService.buyService.status == BuyServiceStatus.SendToPlace)
                {
                    btnBuyServiceRemittance.IsEnabled = false;
                    btnBuyServiceSendToPlace.IsEnabled = true;
                    btnBuyServiceReciveFromPlace.IsEnabled = false;
                }
                else if (currentBuyService.buyService.status == BuyServiceStatus.ReciveAfterSendToPlace)
                {
                    btnBuyServiceRemittance.IsEnabled = false;
                    btnBuyServiceSendToPlace.IsEnabled = false;
                    btnBuyServiceReciveFromPlace.IsEnabled = true;
                }
                else if (currentBuyService.buyService.status == BuyServiceStatus.Canceled)
                {
                    btnBuyServiceRemittance.IsEnabled = false;
                    btnBuyServiceSendToPlace.IsEnabled = false;
                    btnBuyServiceReciveFromPlace.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// The status dialog gets the selected material id and the other materials of its activity,
        /// as collected on selection.
        /// </summary>
        private void btnStoreMaterialSetStatus_Click(object sender, RoutedEventArgs e)
        {
            int currentMaterialId = getCurrentMaterialId();
            if (currentMaterialId <= 0)
                return;
            WindowStoreMaterialSetStatus windowStoreMaterialSetStatus = new WindowStoreMaterialSetStatus(this);
            windowStoreMaterialSetStatus.currentMaterialId = currentMaterialId;
            windowStoreMaterialSetStatus.listInGroupMaterial = listInGroupMaterial;
            windowStoreMaterialSetStatus.ShowDialog();
            if (windowStoreMaterialSetStatus.winResult.ok)
            {
                readMaterial();
                showMaterial();
            }
        }
        private void btnStoreMaterialRemittance_Click(object sender, RoutedEventArgs e)
        {
            int currentMaterialId = getCurrentMaterialId();
            if (currentMaterialId <= 0)
                return;
            WindowStoreMaterialSubmitRemittance windowStoreMaterialSubmitRemittance = new WindowStoreMaterialSubmitRemittance(this);
            // When the material is waiting for the manager, the remittance dialog opens in manager
            // mode.
            if (listMaterial.SelectMany(i => i.material).Single(m => m.id == currentMaterialId).status == MaterialStatus.ToManager)
                windowStoreMaterialSubmitRemittance.isManager = true;
            windowStoreMaterialSubmitRemittance.currentMaterialId = currentMaterialId;
            windowStoreMaterialSubmitRemittance.ShowDialog();
            if (windowStoreMaterialSubmitRemittance.winResult.ok)
            {
                readMaterial();
                showMaterial();
            }
        }
        private void btnStoreMaterialReciveFromPlace_Click(object sender, RoutedEventArgs e)
        {
            int currentMaterialId = getCurrentMaterialId();
            if (currentMaterialId <= 0)
                return;
            WindowStoreMaterialReciveFromPlace windowStoreMaterialReciveFromPlace = new WindowStoreMaterialReciveFromPlace(this);
            windowStoreMaterialReciveFromPlace.currentMaterialId = currentMaterialId;
            windowStoreMaterialReciveFromPlace.ShowDialog();
            if (windowStoreMaterialReciveFromPlace.winResult.ok)
            {
                readMaterial();
                showMaterial();
            }
        }
        /// <summary>
        /// Finds the selected material by id in every loaded activity and takes the materials of
        /// its activity as the group. If several entries match, the last one wins. It then
        /// highlights the group's rows green and enables the store buttons by role and material
        /// status.
        /// </summary>
        private void dgvMaterial_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EMaterial currentMaterial = new EMaterial();
            int currentMaterialId = getCurrentMaterialId();
            EActivity currentListActivity = new EActivity();
            foreach (EActivity i in listMaterial)
            {
                foreach (EMaterial j in i.material)
                    if (j.id == currentMaterialId)
                    {
                        currentMaterial = j;
                        currentListActivity = j.activity;
                    }
            }
            // The group comes from the material's own activity reference, and the status dialog
            // later receives it.
            listInGroupMaterial = currentListActivity.material;
            foreach (var item in dgvMaterial.Items)
            {
                // Group members are highlighted by comparing each row's id with the group. The id
                // is read by reflection from the row item; rows not yet generated are skipped.
                int itemId = (int)item.GetType().GetProperty("id").GetValue(item, null);
                var i = (DataGridRow)dgvMaterial.ItemContainerGenerator.ContainerFromItem(item);
                if (i == null)
                    continue;
                if (listInGroupMaterial.Any(j => j.id == itemId))
                    i.Background = System.Windows.Media.Brushes.LightGreen;
                else
                    i.Background = System.Windows.Media.Brushes.White;
            }

            // The manager may only confirm remittances waiting for the manager; other users can
            // always add store material and get the buttons that fit the status. A status not
            // listed leaves the other buttons unchanged.
            if (PublicVariable.gUserJobId == managerId)
            {
                if (currentMaterial.status == MaterialStatus.ToManager)
                    btnStoreMaterialRemittance.IsEnabled = true;
                else
                    btnStoreMaterialRemittance.IsEnabled = false;
                btnStoreMaterialSetStatus.IsEnabled = false;
                btnStoreMaterialReciveFromPlace.IsEnabled = false;
                btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                btnStoreMaterialNewStoreMaterial.IsEnabled = false;
            }
            else
            {
                btnStoreMaterialNewStoreMaterial.IsEnabled = true;
                if (currentMaterial.status == MaterialStatus.WaitToStatusAndWaitForRemittance)
                {
                    btnStoreMaterialSetStatus.IsEnabled = true;
                    btnStoreMaterialRemittance.IsEnabled = false;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
                else if (currentMaterial.status == MaterialStatus.WaitToRemittance)
                {
                    btnStoreMaterialSetStatus.IsEnabled = false;
                    btnStoreMaterialRemittance.IsEnabled = true;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
                else if (currentMaterial.status == MaterialStatus.ToManager)
                {
                    btnStoreMaterialSetStatus.IsEnabled = false;
                    btnStoreMaterialRemittance.IsEnabled = false;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
                else if (currentMaterial.status == MaterialStatus.WaitForRentmancCancel)
                {
                    btnStoreMaterialSetStatus.IsEnabled = false;
                    btnStoreMaterialRemittance.IsEnabled = false;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
                else if (currentMaterial.status == MaterialStatus.WaitForRentmance)
                {
                    btnStoreMaterialSetStatus.IsEnabled = false;
                    btnStoreMaterialRemittance.IsEnabled = true;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
                else if (currentMaterial.status == MaterialStatus.InSupplyPlace)
                {
                    btnStoreMaterialSetStatus.IsEnabled = false;
                    btnStoreMaterialRemittance.IsEnabled = false;
                    btnStoreMaterialReciveFromPlace.IsEnabled = true;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
                else if (currentMaterial.status == MaterialStatus.Canceled)
                {
                    btnStoreMaterialSetStatus.IsEnabled = false;
                    btnStoreMaterialRemittance.IsEnabled = false;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
                else if (currentMaterial.status == MaterialStatus.InStore)
                {
                    btnStoreMaterialSetStatus.IsEnabled = false;
                    btnStoreMaterialRemittance.IsEnabled = false;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = true;
                }
                else if (currentMaterial.status == MaterialStatus.ReciveAfterCancel)
                {
                    btnStoreMaterialSetStatus.IsEnabled = true;
                    btnStoreMaterialRemittance.IsEnabled = false;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
                else if (currentMaterial.status == MaterialStatus.Done)
                {
                    btnStoreMaterialSetStatus.IsEnabled = false;
                    btnStoreMaterialRemittance.IsEnabled = false;
                    btnStoreMaterialReciveFromPlace.IsEnabled = false;
                    btnStoreMaterialDeliveryToWorkshop.IsEnabled = false;
                }
            }
        }
        /// <summary>
        /// The delivery dialog gets every material activity that contains the selected material.
        /// The list is reloaded after it closes, whatever the outcome.
        /// </summary>
        private void btnStoreMaterialDeliveryToWorkshop_Click(object sender, RoutedEventArgs e)
        {
            int currentMaterialId = getCurrentMaterialId();
            if (currentMaterialId < 1)
                return;
            WindowStoreMaterialDeliveryToWorkshop windowStoreMaterialDeliveryToWorkshop = new WindowStoreMaterialDeliveryToWorkshop(this);
            windowStoreMaterialDeliveryToWorkshop.listMaterial = listMaterial.Where(i => i.material.Any(m => m.id == currentMaterialId)).ToList();
            windowStoreMaterialDeliveryToWorkshop.ShowDialog();
            readMaterial();
            showMaterial();
        }
        /// <summary>
        /// Adds materials to the store without a request. The dialog also allows editing existing
        /// materials, but that path here only shows a message.
        /// </summary>
        private void btnStoreMaterialNewStoreMaterial_Click(object sender, RoutedEventArgs e)
        {
            WindowActivityMaterial window = new WindowActivityMaterial(this);
            window.isEditWindow = false;
            window.ShowDialog();
            if (window.winResult.ok && window.newMaterials.Count()>0)
            {
                EActivity tempActivity = new EActivity();
                tempActivity.activityType = activityType.Meterial;
                tempActivity.material = window.newMaterials;
                tempActivity.requireDate = window.pdtpRequireDateMaterial.SelectedDate.ToString();
                Result tempResult = new Result();
                tempResult = new BMaterial().addStoreMaterials(tempActivity, PublicVariable.gUserId);
                message = tempResult.message;
                if (tempResult.ok)
                {
                    readMaterial();
                    showMaterial();
                }
            }
            else if (window.winResult.ok && window.editOldMaterials.Count() > 0)
            {

                message = "امکان اصلاح موارد تعریف شده در این صفحه وجود ندارد";

            }
        }
        /// <summary>
        /// Uploads the new files first, then deletes the removed ones. okStatus keeps the upload
        /// result because the delete call overwrites winResult. The list reloads if either call
        /// succeeded. Example: upload succeeds and delete fails, and the reload still happens.
        /// </summary>
        private void btnGeneralAddFile_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            var lastRowIndex = dgvRequest.SelectedIndex;
            WindowFileUpDown windowFileUpDown = new WindowFileUpDown(this);
            windowFileUpDown.fileGroup = fileGroup.Standerd;
            windowFileUpDown.listOldFile = currentRequest.relativeFiles;
            windowFileUpDown.ShowDialog();
            if (windowFileUpDown.winResult.ok)
            {
                winResult = new BRequest().uoloadFile(windowFileUpDown.listNewFile, currentRequest.id);
                message = winResult.message;
                var okStatus = winResult.ok;
                if (windowFileUpDown.listDelFile.Count() > 0)
                {

                    winResult = new BRequest().deleteFile(windowFileUpDown.listDelFile);
                    message = winResult.message;
                }
                if (winResult.ok || okStatus == true)
                {
                    readRequest();
                    showRequest(null);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }


            }
        }
        /// <summary>
        /// Asks for a text and adds it to the request's descriptions with a fixed section text as
        /// the fourth argument, then reloads and reselects the request.
        /// </summary>
        private void btnGeneralAddDescription_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var currentRequest = getCurrentRequest();
            if (currentRequest == null)
                return;
            var lastRowIndex = dgvRequest.SelectedIndex;
            WindowMessageBox windowMessageBox = new WindowMessageBox();
            windowMessageBox._title = "افزودن یک متن به توضیحات درخواست";
            windowMessageBox._lable = "توضیح";
            windowMessageBox.ShowDialog();
            if (windowMessageBox._resultOk == true)
            {
                winResult = new BRequest().addDescription(currentRequest.id, PublicVariable.gUserId, windowMessageBox._inputText,"پذیش");
                message = winResult.message;
                if (winResult.ok)
                {
                    readRequest();
                    showRequest(null);
                    setSelectRowRequest(lastRowIndex, currentRequest.id);
                }
            }
        }
    }
}
