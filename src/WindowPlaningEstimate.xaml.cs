/*
 * Records a commitment date and amount for a request. The caller sets currentRequest before
 * showing the window; on load it shows the authorized delivery date and any existing commitment
 * date. The days box and the date picker update each other through their change handlers. Saving
 * first requires an amount, then planning values with volume and priority set, then a commitment
 * date that differs positively from today. It warns once when the date is not before the
 * authorized date, and a second click confirms. Messages go to the parent's message property, and
 * the outcome goes to winResult.
 */
using EntityLayer;
using BusinessLogicLayer;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PersianCalendarWPF;


namespace FenlaTra {
    public partial class WindowPlaningEstimate : Window {
        private MainWindow winParent;
        public bool isManager { get; set; }
        public ERequest currentRequest { get; set; } = new ERequest();

        public Result winResult { get; set; } = new Result();
        /// <summary>
        /// Set by the first save whose date triggers the authorized-date warning, so that the next
        /// click skips the warning; reset once that check is passed.
        /// </summary>
        bool okDate = false;

		public WindowPlaningEstimate(MainWindow parent) {
            InitializeComponent();
            winParent = parent;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // بارگزاری تاریخ مجاز
            lblAuthorizeDate.Content = "تاریخ مجاز تحویل: " + currentRequest.authorizedDate;

            if (currentRequest.planing != null && currentRequest.planing.commitmentDate != null)
                pdtpCommitmentDate.SelectedDate = PersianDate.Parse(currentRequest.planing.commitmentDate);
        }


        private void btnExit_Click(object sender, RoutedEventArgs e) {
            winResult.ok = false;
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e) {
            if (txtEstimateAmount.Text == "") {
                winParent.message = "مبلغ تعهد را مشخص کنید";
                txtEstimateAmount.Focus();
            }
            else {
                string commitmentDate = pdtpCommitmentDate.SelectedDate.ToString();
                if (currentRequest.planing == null || currentRequest.planing.volume == 0 || currentRequest.planing.priority == 0) {
                    winParent.message = "لطفا اولویت های درخواست را تنظیم کنید";
                    return;
                }
                if (Divert.differentDate(commitmentDate, PublicVariable.ToDayDate) <= 0)  {
                     winParent.message = " تاریخ تعهد نمی تواند قبل از امروز باشد";
                    return;
                }

                // Because okDate is checked first, the warning and orange highlight appear only
                // once; clicking save again with the same date goes on to save.
                if (!okDate && Divert.differentDate(currentRequest.authorizedDate, commitmentDate) <= 0) {
                    okDate = true;
                    winParent.message = "دقت کنید، تاریخ تعهد دیرتر از تاریخ مجاز است. درصورت تایید، دوباره دکمه ثبت را کلیک کنید.";
                    lblAuthorizeDate.Background = System.Windows.Media.Brushes.OrangeRed;
                    return;
                }
                okDate = false;
                // Commas added by digit grouping are removed before conversion, e.g. "1,250,000"
                // becomes 1250000. If the save fails, the window stays open and winResult holds
                // the failed result.
                winResult = new BRequest().updateCommitAmount(commitmentDate, Convert.ToInt64(txtEstimateAmount.Text.Replace(",", "")), currentRequest.id , PublicVariable.gUserId);
                if (winResult.ok) {
                    winParent.message = winResult.message;
                    Close();
                }
            }
        }

        private void txtDaysNeed_TextChanged(object sender, TextChangedEventArgs e) {
            // Empty or unreadable text counts as 0 days.
            long.TryParse(txtDaysNeed.Text, out long days);
            // Counts above 365 are capped. Typing 500 rewrites the box to "365", which raises this
            // handler again with 365.
            if (days > 365) {
                days = 365;
                txtDaysNeed.Text = "365";
            }
            // Setting the date raises SelectedDateChanged, which writes the day count computed
            // from the picked date back into this box.
            pdtpCommitmentDate.SelectedDate = PersianDate.Parse(PublicVariable.ToDayDate).AddDays((int)days);
        }

        private void pdtpCommitmentDate_SelectedDateChanged(object sender, RoutedEventArgs e) {

            txtDaysNeed.Text = Divert.differentDate(pdtpCommitmentDate.SelectedDate.ToString(), PublicVariable.ToDayDate).ToString();
        }

        private void txtEstimateAmount_TextChanged(object sender, TextChangedEventArgs e) {
			if (txtEstimateAmount.Text != "") {
				// Replacing Text moves the caret, so it is put back at the end to let typing
				// continue.
				txtEstimateAmount.Text = Divert.groupDigits(txtEstimateAmount.Text);
				txtEstimateAmount.SelectionStart = txtEstimateAmount.Text.Length;
			}
		}

        private void txtEstimateAmount_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Input is marked handled, and so dropped, when the typed text contains any non-digit;
            // only digits get through.
            e.Handled = System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[^0-9]+");
        }

        private void txtDaysNeed_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            e.Handled = System.Text.RegularExpressions.Regex.IsMatch(e.Text, "[^0-9]+");
        }
    }
}
