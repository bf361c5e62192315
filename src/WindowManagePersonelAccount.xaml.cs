/*
 * Lets an operator set the login account of one personnel record: its user name, password, admin
 * or ordinary role, and a set of per-page access flags. The caller assigns currentPerson before
 * showing the window. Window_Loaded then reads that person and any existing user through the
 * business layer and fills the controls. btnAdd_Click builds an EUser from the controls and hands
 * it to userCreateUpdate. Credentials are only validated and sent when the change handlers flagged
 * an edit or the person has no user yet, and every message goes to the parent window's message
 * property.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using BusinessLogicLayer;
using EntityLayer;


namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowManagePersonelAccount.xaml
    /// </summary>
    public partial class WindowManagePersonelAccount : Window
    {
        /// <summary>
        /// Id of the person's existing user, filled in by Window_Loaded; it stays 0 when no user is
        /// found, and btnAdd_Click treats any value of 0 or below as a new account that must be
        /// given credentials.
        /// </summary>
        private int currentUserId = 0;

        /// <summary>
        /// Parent window, kept so that validation and save outcomes can be reported by assigning
        /// its message property.
        /// </summary>
        MainWindow winParent;

        /// <summary>
        /// نشان میدهد نام کاربری تغییر کرده ( آیا این نام کاربری جدید است یا نه ) 
        /// در ادیت کردن استفاده می شود
        /// </summary>
        bool isChangedUserName = false;


        /// <summary>
        /// چک می کند که پنجره بارگذاری شده یا نه برای مدیریت تغییرات نام کاربری
        /// </summary>
        bool isLoaded = false;

        /// <summary>
        /// نگهداری کردن پرسنل فعلی
        /// مریبوط به ترفند انتقال شی بین پنجره ها
        /// </summary>
        public EPersonel currentPerson { get; set; }

        /// <summary>
        /// سازنده پنجره مدیریت دسترسی به حساب کاربری پرسنل
        /// </summary>
        /// <param name="parent"></param>
        public WindowManagePersonelAccount(MainWindow parent)
        {
            
            InitializeComponent();
            // The user radio's IsChecked in XAML raised its Checked handler during
            // InitializeComponent; that is no edit, so the credentials start unchanged.
            isChangedUserName = false;
            winParent = parent;


          
        }

        /// <summary>
        /// Tree-shaped item: each instance holds its child items in an ObservableCollection that
        /// starts empty rather than null, so children can be added without a null check.
        /// </summary>
        public class CustomItem
        {
            public int id { get; set; }
            public string Name { get; set; }
            public bool Checked { get; set; }
            public string Foreground { get; set; }
            public ObservableCollection<CustomItem> Children { get; set; } = new ObservableCollection<CustomItem>();
        }

        #region event
        /// <summary>
        /// Requires currentPerson to be assigned before the window loads, because its id is read
        /// before any null check; the person is then read afresh by id and, if found, titled with a
        /// prefix chosen by gender.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // isLoaded is true only while this method fills the controls, so the TextChanged,
            // PasswordChanged and Checked events raised by that filling are not taken as edits;
            // without it, loading an existing account would mark it changed and force a new
            // password on save.
            isLoaded = true;
            EPersonel eperson = new EPersonel();
            eperson = new BPersonel().readById(currentPerson.id);

            // When no person is found, nothing is filled in and currentUserId stays 0.
            if (eperson != null)
            {
                lblPerson.Content = ((eperson.gender) ? "آقای " : "خانم ") + eperson.name + " " + eperson.family;

                EUser user = new EUser();

                user = new BUser().findUserByPersonelId(currentPerson.id);
                // Without a user the id stays 0 and every box keeps its XAML state, so saving
                // takes the new-account path.
                if (user != null)
                {
                    currentUserId = user.id;
                    txtUserName.Text = user.userName;
                    // Any type other than admin is shown as an ordinary user.
                    if (user.type == Definitions.userType.admin)
                        radioButtonAdmin.IsChecked = true;
                    else radioButtonUser.IsChecked = true;

                    chbxPageProfile.IsChecked = user.access.profile;
                    chbxPageNonWorkshopDaily.IsChecked = user.access.nonWorkshopDaily;
                    chbxPageRequestShow.IsChecked = user.access.requestShow;
                    chbxPageContract.IsChecked = user.access.contract;
                    chbxPageReceiving.IsChecked = user.access.receiving;
                    chbxPagePrograming.IsChecked = user.access.programing;
                    chbxPagePreparation.IsChecked = user.access.preparation;
                    chbxPageRunning.IsChecked = user.access.running;
                    chbxPageBuyService.IsChecked = user.access.buyService;
                    chbxPageMaterial.IsChecked = user.access.material;
                    chbxPageSupplyPlace.IsChecked = user.access.supplyPlace;

                    chbxPageCost.IsChecked = user.access.cost;
                    chbxPageStatusReport.IsChecked = user.access.statusReport;
                    chbxPageTransportation.IsChecked = user.access.transportation;
                    chbxPageFinancial.IsChecked = user.access.financial;
                    chbxPageReport.IsChecked = user.access.report;

                }
            }
            // From here on, any change to the user name, password or role counts as a real edit.
            isLoaded = false;
        }

        /// <summary>
        /// Builds the user to save. The id is always the current one, while name, password and role
        /// are copied only when credentials were edited or no account exists yet. For example, on
        /// an account with id 7 where only check boxes changed, the credential block is skipped and
        /// id 7 is sent with the new access flags. Each failed check reports through the parent,
        /// focuses the offending field and returns without saving.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            EUser user = new EUser();
            user.id = currentUserId;
            if (isChangedUserName || currentUserId <= 0)
            {
                //username recreate
                if (txtUserName.Text == "")
                {
                    winParent.message = "نام کاربری را وارد کنید";
                    txtUserName.Focus();
                    return;
                }
                if (txtPassword.Password == "")
                {
                    winParent.message = "رمز عبور را وارد کنید";
                    txtPassword.Focus();
                    return;
                }
                if (txtRepassword.Password == "")
                {
                    winParent.message = "تکرار رمز را وارد کنید";
                    txtRepassword.Focus();
                    return;
                }

                // Both boxes must hold exactly the same text; string.Equals compares ordinally and
                // is case-sensitive.
                if (!txtRepassword.Password.Equals(txtPassword.Password))
                {
                    winParent.message = "رمز عبور و تکرار آن با هم هم خوانی ندارند";
                    txtRepassword.Focus();
                    return;
                }

                user.userName = txtUserName.Text;
                user.password = txtPassword.Password;
                // IsChecked is a nullable bool, so only an explicit true selects admin; false or
                // null gives an ordinary user.
                if (radioButtonAdmin.IsChecked == true)
                    user.type = Definitions.userType.admin;
                else user.type = Definitions.userType.user;
            }

            // Access flags are rebuilt from the check boxes on every save, whether or not
            // credentials changed; a box that is not checked, or is undetermined, gives false.
            user.access = new EUserAccess();
            user.access.profile = chbxPageProfile.IsChecked == true;
            user.access.nonWorkshopDaily = chbxPageNonWorkshopDaily.IsChecked == true;
            user.access.requestShow = chbxPageRequestShow.IsChecked == true;
            user.access.contract = chbxPageContract.IsChecked == true;
            user.access.receiving = chbxPageReceiving.IsChecked == true;
            user.access.programing = chbxPagePrograming.IsChecked == true;
            user.access.preparation = chbxPagePreparation.IsChecked == true;
            user.access.running = chbxPageRunning.IsChecked == true;
            user.access.buyService = chbxPageBuyService.IsChecked == true;
            user.access.material = chbxPageMaterial.IsChecked == true;
            user.access.supplyPlace = chbxPageSupplyPlace.IsChecked == true;

            user.access.cost = chbxPageCost.IsChecked == true;
            user.access.statusReport = chbxPageStatusReport.IsChecked == true;
            user.access.transportation = chbxPageTransportation.IsChecked == true;
            user.access.financial = chbxPageFinancial.IsChecked == true;
            user.access.report = chbxPageReport.IsChecked == true;


            Result result2 = new Result();
            // The person id travels alongside the user so the business layer can tie the account
            // to this person; the window closes only when the result is ok, and otherwise stays
            // open with the message shown through the parent.
            result2 = new BUser().userCreateUpdate(user, currentPerson.id);
            winParent.message = result2.message;
            if (result2.ok)
                Close();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Counts typing in the user name box as a credential edit, unless Window_Loaded is the one
        /// filling it.
        /// </summary>
        private void txtUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded)
                isChangedUserName = true;
        }

        /// <summary>
        /// Changing the role also counts as a credential edit, so a role change alone requires the
        /// password and its repeat to be entered again.
        /// </summary>
        private void radioButtonUser_Checked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
                isChangedUserName = true;
        }

        private void radioButtonAdmin_Checked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
                isChangedUserName = true;
        }

        /// <summary>
        /// Master box: copies its own state to every page access box; an undetermined state clears
        /// them all, since only true counts as checked.
        /// </summary>
        private void chbxPageAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                chbxPageProfile.IsChecked = true;
                chbxPageNonWorkshopDaily.IsChecked = true;
                chbxPageRequestShow.IsChecked = true;
                chbxPageContract.IsChecked = true;
                chbxPageReceiving.IsChecked = true;
                chbxPagePrograming.IsChecked = true;
                chbxPagePreparation.IsChecked = true;
                chbxPageRunning.IsChecked = true;
                chbxPageBuyService.IsChecked = true;
                chbxPageProfile.IsChecked = true;
                chbxPageMaterial.IsChecked = true;
                chbxPageSupplyPlace.IsChecked = true;

                chbxPageCost.IsChecked = true;
                chbxPageStatusReport.IsChecked = true;
                chbxPageTransportation.IsChecked = true;
                chbxPageFinancial.IsChecked = true;
                chbxPageReport.IsChecked = true;
            }
            else
            {
                chbxPageProfile.IsChecked = false;
                chbxPageNonWorkshopDaily.IsChecked = false;
                chbxPageRequestShow.IsChecked = false;
                chbxPageContract.IsChecked = false;
                chbxPageReceiving.IsChecked = false;
                chbxPagePrograming.IsChecked = false;
                chbxPagePreparation.IsChecked = false;
                chbxPageRunning.IsChecked = false;
                chbxPageBuyService.IsChecked = false;
                chbxPageProfile.IsChecked = false;
                chbxPageMaterial.IsChecked = false;
                chbxPageSupplyPlace.IsChecked = false;

                chbxPageCost.IsChecked = false;
                chbxPageStatusReport.IsChecked = false;
                chbxPageTransportation.IsChecked = false;
                chbxPageFinancial.IsChecked = false;
                chbxPageReport.IsChecked = false;
            }
        }

        /// <summary>
        /// A new password alone is enough to send credentials, but the user name must then also be
        /// non-empty to pass validation.
        /// </summary>
        private void txtPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!isLoaded)
                isChangedUserName = true;
        }
        #endregion
    }
}
