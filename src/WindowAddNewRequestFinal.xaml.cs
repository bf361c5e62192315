/*
 * Completes an existing request, given in currentRequest before showing, with a supervisor,
 * material code, cost center, map number and attached files. On load, the supervisor combo lists
 * the supervisors of the request's contract. The upload buttons open WindowFileUpDown dialogs and
 * collect new document and picture files in two lists. Saving checks the fields against the
 * contract and process type, writes them into currentRequest with those files, and calls
 * updateRequest, then closes on success and passes the message to the parent.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Media;
using EntityLayer;



namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowAddNewRequestFinal.xaml
    /// </summary>
    public partial class WindowAddNewRequestFinal : Window
    {
        private MainWindow winParent;

        public ERequest currentRequest { get; set; }
        /// <summary>
        /// Stays a default Result until a save reaches the business layer.
        /// </summary>
        public Result winResult { get; set; } = new Result();

        /// <summary>
        /// Files added in this window, kept apart by group so that each requirement and each label
        /// count can be checked separately.
        /// </summary>
        List<EAtachFile> listNewFilePicture = new List<EAtachFile>();
        List<EAtachFile> listNewFileStruct = new List<EAtachFile>();

        public WindowAddNewRequestFinal(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;

        }

        /// <summary>
        /// Set by the first save with an empty material code, so that press stops there and a
        /// second press lets an empty code through.
        /// </summary>
        bool okMaterialCode = false;

        private void fillRequest()
        {
            //نا ظر
            List<ESupervisor> allSupervisor = new List<ESupervisor>();
            // Supervisors of the request's contract, so currentRequest must be set before loading.
            allSupervisor = new BusinessLogicLayer.BContract().readAllSupervisorsByContractId(currentRequest.contract.id);

            if (allSupervisor != null)
            {
                cmbSupervisor.ItemsSource = allSupervisor.Select(i => new { id = i.id, fullName = i.name + " " + i.family }).ToList();
                cmbSupervisor.SelectedValuePath = "id";
                cmbSupervisor.DisplayMemberPath = "fullName";


                // Clears the shown text and the selection, so the user must pick a supervisor.
                cmbSupervisor.Text = "";
                cmbSupervisor.SelectedIndex = -1;
            }
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillRequest();
        }

        private void btnAddRequest_Click(object sender, RoutedEventArgs e)
        {                       
            if (cmbSupervisor.SelectedIndex == -1)
            {
                cmbSupervisor.Focus();
                winParent.message = " ناظر درخواست را انتخاب کنید";
            }
            else
            {
                // Checks run in order and stop at the first failure, which posts a message to the
                // parent.
                if (txtMaterialCode.Text == "" && !okMaterialCode)
                {
                    okMaterialCode = true;
                }
                else if ((txtCostCenter.Text == "" || txtCostCenter.Text == "0") && currentRequest.contract.costCenter == 2)
                {
                    // Reached when the contract's costCenter is 2 and the field is empty or 0.
                    winParent.message = "مرکز هزینه کالا الزامی است";
                }
                else if ((txtMapNumber.Text == "" || txtMapNumber.Text == "0") && currentRequest.processType == Definitions.processType.ساخت)
                {
                    winParent.message = " شماره نقشه و مدارک را وارد کنید";
                }                
                else if (listNewFileStruct.Count() == 0 && currentRequest.processType == (Definitions.processType)1)
                {
                    // Document files are required for process type value 1 and picture files for
                    // value 2.
                    winParent.message = "فایل مستندات را بارگذاری کنید.";
                }
                else if (listNewFilePicture.Count() == 0 && currentRequest.processType == (Definitions.processType)2)
                {
                    winParent.message = "فایل عکس را بارگذاری کنید.";
                }
                else
                {
                    currentRequest.supervisor = new ESupervisor();
                    // Only the supervisor's id is set, on a fresh object.
                    currentRequest.supervisor.id = Convert.ToInt32(cmbSupervisor.SelectedValue);
                    if (txtMapNumber.Text != "")
                        currentRequest.mapNumber = Convert.ToInt64(txtMapNumber.Text);

                    // An empty cost center is saved as 0.
                    currentRequest.costCenter = txtCostCenter.Text == "" ? 0 : Convert.ToInt32(txtCostCenter.Text);
                    currentRequest.materialCode = txtMaterialCode.Text;

                    // Holds only the files added in this window, document files first and then
                    // pictures.
                    currentRequest.relativeFiles = (listNewFileStruct.Concat(listNewFilePicture)).ToList();

                    winResult = new BusinessLogicLayer.BRequest().updateRequest(currentRequest, PublicVariable.gUserId);
                    winParent.message = winResult.message;

                    if (winResult.ok)
                        this.Close();
                }



            }
        }

        private void btnUpStruct_Click(object sender, RoutedEventArgs e)
        {
            // Opened modally with the request's existing files; each ok result adds its new files
            // to the list, so repeated uploads build up.
            var addEdit = new WindowFileUpDown(winParent);
            addEdit.fileGroup = Definitions.fileGroup.مستندات;
            // فایل های قدیمی پیوست شده به درخواست
            addEdit.listOldFile = currentRequest.relativeFiles;
            addEdit.ShowDialog();

            if (addEdit.winResult.ok)
            {
                listNewFileStruct = (listNewFileStruct.Concat(addEdit.listNewFile)).ToList();
                lblFileStruct.Content = "فایل مستندات (" + (listNewFileStruct.Count()) + ")";
            }
        }

        private void btnUpPicture_Click(object sender, RoutedEventArgs e)
        {
            var addEdit = new WindowFileUpDown(winParent);
            // فایل عکس
            addEdit.fileGroup = Definitions.fileGroup.عکس;
            addEdit.listOldFile = currentRequest.relativeFiles;
            addEdit.ShowDialog();

            if (addEdit.winResult.ok)
            {
                listNewFilePicture = (listNewFilePicture.Concat(addEdit.listNewFile)).ToList();
                lblFilePictur.Content = "عکس از قطعه (" + (listNewFilePicture.Count()) + ")";
            }
        }

        private void txtMaterialCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text containing any non-digit; the same filter guards the cost center
            // and map number.
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtCostCenter_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);
        }

        private void txtMapNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = new Regex("[^0-9]+").IsMatch(e.Text);

        }
    }
}
