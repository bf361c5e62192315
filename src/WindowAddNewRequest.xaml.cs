/*
 * Lets the user create a new request or edit an existing one, and passes the outcome message to
 * the parent window. On load it reads the user's requests, contracts and users into lists and
 * combos, and when currentEditRequest is set before showing, it fills the form from that request.
 * Choosing a contract builds a request code in txtPreCode and lists that contract's requests as
 * follow-up targets. Choosing a follow-up builds a dash-suffixed code and locks the contract.
 * Saving validates the fields, then adds or updates through BRequest, records the shown code and
 * closes on success.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Media;
using System.Windows.Media;
using EntityLayer;



namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowAddNewRequest.xaml
    /// </summary>
    public partial class WindowAddNewRequest : Window
    {
        /// <summary>
        /// Parent window that receives status messages through its message member.
        /// </summary>
        private MainWindow winParent;
        /// <summary>
        /// Outcome the caller reads after the window closes; set to not ok on exit and replaced by
        /// the business layer's result on save.
        /// </summary>
        public Result winResult = new Result();

        /// <summary>
        /// When non-null before loading, the window works in edit mode: the form is prefilled from
        /// it and saving updates this request instead of adding one.
        /// </summary>
        public ERequest currentEditRequest { get; set; }

        /// <summary>
        /// All requests readable by the current user; source of the follow-up list and of the
        /// lookup in cmbReturnToRequest_SelectionChanged, so it must be read before any contract is
        /// selected.
        /// </summary>
        List<ERequestTravel> listRequest = new List<ERequestTravel>();
        /// <summary>
        /// Contracts shown in cmbContractCode; looked up by id to get a contract's preNumber.
        /// </summary>
        List<EContract> listContractCode;

        /// <summary>
        /// Set only after a successful save, to the text of txtPreCode such as "P0012" or
        /// "P0012-2".
        /// </summary>
        public string lastAddCodeRequest; //کد خرید درخواست آخر

        public WindowAddNewRequest(MainWindow parent)
        {
            InitializeComponent();
            this.winParent = parent;
        }

        private void readRequest()
        {
            // Reads with the all page type for the logged-in user's id.
            listRequest = new BusinessLogicLayer.BRequest().readAll(Definitions.pageType.all, PublicVariable.gUserId);
        }

        // پر کردن نوع فرآیند
        private void fillcmbProccessType()
        {
            // The ids double as enum values: saving casts SelectedValue to
            // Definitions.processType, and edit mode compares these ids with the converted enum.
            var pt = new List<VolumeList>();
            pt.Add(new VolumeList()
            {
                id = 1,
                name = "ساخت"
            });
            pt.Add(new VolumeList()
            {
                id = 2,
                name = "تعمیر"
            });
            this.cmbProcessType.ItemsSource = pt;
            this.cmbProcessType.SelectedValuePath = "id";
            this.cmbProcessType.DisplayMemberPath = "name";
        }

        private void fillcmbUrgency()
        {
            // Ids are used against Definitions.urgency the same way as the process type ids.
            var urg = new List<VolumeList>();
            urg.Add(new VolumeList()
            {
                id = 1,
                name = "N"
            });
            urg.Add(new VolumeList()
            {
                id = 2,
                name = "U"
            });
            urg.Add(new VolumeList()
            {
                id = 3,
                name = "H"
            });
            urg.Add(new VolumeList()
            {
                id = 4,
                name = "E"
            });
            this.cmbUrgency.ItemsSource = urg;
            this.cmbUrgency.SelectedValuePath = "id";
            this.cmbUrgency.DisplayMemberPath = "name";
        }

        private void fillcmbRequest(int contractId)
        {
            // Requests of the chosen contract; an empty result leaves the follow-up combo empty.
            var allRequest = listRequest.Where(i => i.contract.id == contractId).ToList();

            if (allRequest != null)
            {
                // One entry per request code, taking the first request found for each code, so
                // follow-ups that share a code are not listed twice; preNumber P and code 12 give
                // the label "P0012 (company-contract code)".
                cmbReturnToRequest.ItemsSource = allRequest.GroupBy(i => i.code).Select(g => g.First()).Select(i => new
                {
                    id = i.id,
                    name = i.contract.preNumber + (i.code.ToString("0000")) + " (" + i.contract.employer.companyName + "-" + i.contract.code + ")"
                }).Distinct().ToList();

                cmbReturnToRequest.DisplayMemberPath = "name";
                cmbReturnToRequest.SelectedValuePath = "id";
                // Nothing is preselected, so a follow-up is chosen only by the user.
                cmbReturnToRequest.SelectedIndex = -1;
            }
            else
                cmbReturnToRequest.ItemsSource = null;

        }

        private void fillcmbContractCode()
        {
            listContractCode = new List<EContract>();
            listContractCode = new BusinessLogicLayer.BContract().readAll();

            if (listContractCode != null)
            {
                cmbContractCode.ItemsSource = listContractCode.Select(i => new VolumeList()
                {
                    id = i.id,
                    name = i.code + "-" + i.employer.companyName,
                }).ToList();

                cmbContractCode.DisplayMemberPath = "name";
                cmbContractCode.SelectedValuePath = "id";

                // No contract is preselected; the save check treats index -1 as missing unless a
                // follow-up is chosen.
                cmbContractCode.SelectedIndex = -1;
            }
        }

        private void fillcmbUser()
        {
            var allUser = new List<EUser>();
            allUser = new BusinessLogicLayer.BUser().readAll();

            // Each user is labelled with personel name and family; the ids feed transfereeUser on
            // save and the edit-mode match.
            cmbTransfereeUser.ItemsSource = allUser.Select(i => new VolumeList()
            {
                id = i.id,
                name = i.personel.name + " " + i.personel.family,
            }).ToList();

            cmbTransfereeUser.SelectedValuePath = "id";
            cmbTransfereeUser.DisplayMemberPath = "name";
        }

        /// <summary>
        /// Must run after the combos are filled, because it selects each value by scanning that
        /// combo's Items; a value with no matching item leaves that combo unselected.
        /// </summary>
        private void fillEditRequest()
        {
            lblTitle.Content = " ویرایش درخواست ";
            txtEmployerCode.Text = currentEditRequest.employerCode;

            foreach (VolumeList item in cmbProcessType.Items)
            {
                // The enum is converted to its numeric value so it can be compared with the list
                // ids.
                if (item.id == Convert.ToInt32(currentEditRequest.processType))
                {
                    cmbProcessType.SelectedItem = item;
                    break;
                }
            }

            txtLicenseCode.Text = currentEditRequest.licenseCode;
            foreach (VolumeList item in cmbUrgency.Items)
            {
                if (item.id == Convert.ToInt32(currentEditRequest.urgency))
                {
                    cmbUrgency.SelectedItem = item;
                    break;
                }
            }


            txtNumber.Text = currentEditRequest.number.ToString();

            foreach (VolumeList item in cmbContractCode.Items)
            {
                if (item.id == currentEditRequest.contract.id)
                {
                    // Selecting the contract raises SelectionChanged, which rewrites txtPreCode
                    // with the next new code and refills the follow-up list, so the request's own
                    // code is set after it.
                    cmbContractCode.SelectedItem = item;
                    break;
                }
            }
            // Rebuilds the request's own code from preNumber, the code padded to four digits, and
            // a dash plus beReturned when nonzero; P, 45 and 3 give "P0045-3", while beReturned 0
            // gives "P0045".
            txtPreCode.Text = currentEditRequest.contract.preNumber + currentEditRequest.code.ToString("0000") + (currentEditRequest.beReturned != 0 ? "-" + currentEditRequest.beReturned : "");
            foreach (VolumeList item in cmbTransfereeUser.Items)
            {
                if (item.id == currentEditRequest.transfereeUser.id)
                {
                    cmbTransfereeUser.SelectedItem = item;
                    break;
                }
            }
            // enterDate is stored as text and parsed back into a Persian date.
            pdtEnterDate.SelectedDate = PersianCalendarWPF.PersianDate.Parse(currentEditRequest.enterDate);
            txtDescriptionRequest.Text = currentEditRequest.descriptionRequest;
        }

        /// <summary>
        /// Order matters: requests are read first because selecting a contract in edit mode fills
        /// the follow-up list from them, and every combo is filled before fillEditRequest looks for
        /// items in it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            /// در حالت ویرایش صفحه کرو و پر می شود
            readRequest();

            fillcmbProccessType();
            fillcmbUrgency();
            fillcmbContractCode();
            fillcmbUser();

            if (currentEditRequest != null)
                fillEditRequest();
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            // Marks the dialog as cancelled for the caller.
            winResult.ok = false;
            Close();
        }
        private void cmbContractCode_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int currentContractId = Convert.ToInt32(cmbContractCode.SelectedValue);
            // Single requires exactly one contract with this id in listContractCode.
            var prenumber = listContractCode.Where(i => i.id == currentContractId).Single();
            // The contract's preNumber is joined to getLastRequestCode's value padded to four
            // digits, so P and 7 give "P0007".
            txtPreCode.Text = prenumber.preNumber + new BusinessLogicLayer.BContract().getLastRequestCode(currentContractId).ToString("0000");

            // Refills the follow-up combo for this contract, which clears any earlier follow-up
            // choice.
            fillcmbRequest(currentContractId);
        }
        private void btnAddRequest_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in a fixed order and stop at the first failure, which turns that field's
            // label red and focuses the field; each check that passes resets its label to black.
            bool okRequest = true;
            if (txtEmployerCode.Text == "")
            {
                okRequest = false;
                lblEmployerCode.Foreground = Brushes.Red;
                txtEmployerCode.Focus();
            }
            else
            {
                lblEmployerCode.Foreground = Brushes.Black;
                if (cmbProcessType.SelectedIndex == -1)
                {
                    okRequest = false;
                    cmblblProcessType.Foreground = Brushes.Red;
                    cmbProcessType.Focus();

                }

                else
                {
                    cmblblProcessType.Foreground = Brushes.Black;
                    if (cmbUrgency.SelectedIndex == -1)
                    {
                        okRequest = false;
                        lblUrgency.Foreground = Brushes.Red;
                        cmbUrgency.Focus();
                    }

                    else
                    {
                        lblUrgency.Foreground = Brushes.Black;
                        // A chosen follow-up also satisfies this check, because choosing it
                        // selects its contract.
                        if (cmbContractCode.SelectedIndex == -1 && cmbReturnToRequest.SelectedIndex == -1)
                        {
                            okRequest = false;
                            lblContractCode.Foreground = Brushes.Red;
                            cmbContractCode.Focus();
                        }

                        else
                        {
                            lblContractCode.Foreground = Brushes.Black;
                            if (cmbTransfereeUser.SelectedIndex == -1)
                            {
                                okRequest = false;
                                lblTransfereeUser.Foreground = Brushes.Red;
                                cmbTransfereeUser.Focus();
                            }

                            else
                            {
                                lblTransfereeUser.Foreground = Brushes.Black;
                                // An empty description only turns its label red; nothing is saved
                                // and no message is posted.
                                if (txtDescriptionRequest.Text == "")
                                {
                                    lblDescriptionRequest.Foreground = Brushes.Red;
                                }

                                else
                                {
                                    lblDescriptionRequest.Foreground = Brushes.Black;
                                    if (okRequest)
                                    {
                                        ERequest addRequest = new ERequest();
                                        addRequest.active = true;
                                        int currentContractId = Convert.ToInt32(cmbContractCode.SelectedValue);
                                        // Convert.ToInt32 gives 0 when no follow-up is selected.
                                        int currRetToRequestId = Convert.ToInt32(cmbReturnToRequest.SelectedValue);
                                        int currentUserId = Convert.ToInt32(cmbTransfereeUser.SelectedValue);
                                        addRequest.processType = (Definitions.processType)cmbProcessType.SelectedValue;
                                        addRequest.licenseCode = txtLicenseCode.Text;
                                        addRequest.urgency = (Definitions.urgency)cmbUrgency.SelectedValue;
                                        // Digits only are typed here, but paste is not filtered,
                                        // so text that is not an int stops the save.
                                        if (txtNumber.Text != "" && !int.TryParse(txtNumber.Text, out _))
                                        {
                                            winParent.message = "فیلدها را بررسی کنید";
                                            txtNumber.Focus();
                                            return;
                                        }
                                        if (txtNumber.Text != "")
                                            addRequest.number = Convert.ToInt32(txtNumber.Text);
                                        // Stored as the text form of the selected date.
                                        addRequest.enterDate = pdtEnterDate.SelectedDate.ToString();
                                        addRequest.descriptionRequest = txtDescriptionRequest.Text;
                                        addRequest.employerCode = txtEmployerCode.Text;

                                        // For a new request the id field carries the follow-up
                                        // target's id, or 0 when none is chosen.
                                        addRequest.id = currRetToRequestId;

                                        if (currentEditRequest == null)
                                            winResult = new BusinessLogicLayer.BRequest().addRequest(addRequest, PublicVariable.gUserId, currentContractId, currentUserId);
                                        else
                                        {
                                            // In edit mode the id becomes the edited request's
                                            // own, and fields this form does not show are copied
                                            // over so that the update keeps them.
                                            addRequest.id = currentEditRequest.id;
                                            addRequest.finishDate = currentEditRequest.finishDate;
                                            addRequest.statusSEndToEmployer = currentEditRequest.statusSEndToEmployer;
                                            winResult = new BusinessLogicLayer.BRequest().updateRequestEditRecive(addRequest, PublicVariable.gUserId, currentContractId, currentUserId);
                                        }

                                        // The parent shows the business layer's message whether or
                                        // not the save succeeded.
                                        winParent.message = winResult.message;

                                        if (winResult.ok)
                                        {
                                            // Callers can read the code that was shown at save
                                            // time, such as "P0012-2" for a follow-up.
                                            lastAddCodeRequest = txtPreCode.Text;
                                            this.Close();
                                        }
                                    }

                                    else
                                    {
                                        winParent.message = "فیلدها را بررسی کنید";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        private void cmbReturnToRequest_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int currentRequestId = Convert.ToInt32(cmbReturnToRequest.SelectedValue);
            // Single requires the selected id to be present in listRequest.
            var request = listRequest.Where(i => i.id == currentRequestId).Single();
            // Keeps the target's own code and adds a dash and getLastReturnRequestCode's value, so
            // P, 12 and 2 give "P0012-2".
            txtPreCode.Text = request.contract.preNumber + request.code.ToString("0000") + "-" + new BusinessLogicLayer.BContract().getLastReturnRequestCode(currentRequestId);
            // Selects the follow-up's contract by id, as the items are VolumeList objects;
            // disabling the combo stops the contract from being changed afterwards.
            cmbContractCode.SelectedValue = request.contract.id;
            cmbContractCode.IsEnabled = false;
        }

        private void txtNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text that contains any character other than 0 to 9.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }
        private void txtLicenseCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Same digit-only filter as txtNumber.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);

        }

    }
}
