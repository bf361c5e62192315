/*
 * Signs a user in and fills the application-wide PublicVariable state that the rest of the program
 * reads. On load, and again after the server-settings dialog closes, checkConnection reads an
 * encrypted connection string from the current user's registry, decrypts it into
 * PublicVariable.mainConnectionString and enables the login button only if that and the settings
 * query succeed. btnLogin_Click then looks up the user by name and password, checks the account
 * type against the chosen radio button, copies settings and user details into PublicVariable,
 * writes an entry log and closes the window with isLogin set. A caller can read isLogin after the
 * window closes to tell whether sign-in happened.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessLogicLayer;
using EntityLayer;


namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowLogin.xaml
    /// </summary>
    public partial class WindowLogin : Window
    {
        /// <summary>
        /// Becomes true once credentials and role match; it is set before the log entry is written,
        /// so it can be true while the window stays open because the log was not saved.
        /// </summary>
        public bool isLogin { get; set; } = false;
        public WindowLogin()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {

            // If either field is empty the click does nothing and shows no message.
            if (txtUsername.Text != "" && (txtPassword.Password != "")) {

                BUser bu = new BUser();
                // A null result means no account matched the name and password, which leads to the
                // not-found message below.
                EUser currsentUser = bu.findUser(txtUsername.Text, txtPassword.Password);
                if (currsentUser != null) {

                    // The Admin radio button accepts both SystemAdmin and Admin accounts; a valid
                    // account whose type does not match the selected button gets the same
                    // not-found message as a wrong password.
                    if (rbtnAdmin.IsChecked == true && (currsentUser.type == EntityLayer.Definitions.userType.SystemAdmin || currsentUser.type == EntityLayer.Definitions.userType.Admin)) {

                        Setting s = new Setting();
                        s = new BusinessLogicLayer.BSetting().getSetting();
                        if (s != null) {
                            PublicVariable.companyName = s.companyName;
                            // The program date is the custom date from settings when that option
                            // is on, otherwise today's date from Divert; if no settings row comes
                            // back, the value left by checkConnection stays.
                            PublicVariable.ToDayDate = (s.isCustumParogramDate) ? s.customProgramDate : Divert.getDateNow();
                        }

                        PublicVariable.gUserJobId = currsentUser.personel.topProficiencyId;
                        // setUser records which branch signed in: 1 for the admin branch here, 2
                        // for the user branch below.
                        PublicVariable.setUser = 1;
                        PublicVariable.gUserId = currsentUser.id;
                        PublicVariable.gPersonelId = currsentUser.personel.id;
                        PublicVariable.gType = currsentUser.type;
                        PublicVariable.gUserFirstName = currsentUser.personel.name;
                        PublicVariable.gUserFamily = currsentUser.personel.family;
                        PublicVariable.gUserAccess = currsentUser.access;
                        EUserLog ul = new EUserLog();
                        ul.computerName = Environment.MachineName;
                        // The entry time is the program date and the current time joined by a
                        // hyphen, so with a custom program date the log carries that date rather
                        // than the real one.
                        ul.enterDate = PublicVariable.ToDayDate + "-" + Divert.getTimeNow();
                        this.isLogin = true;
                        // The window closes only if the log entry is saved; otherwise it stays
                        // open with no message.
                        if (new BUserLog().createLog(ul, currsentUser.id).ok) this.Close();
                    }
                    else if (rbtnUser.IsChecked == true && (currsentUser.type == EntityLayer.Definitions.userType.User)) {

                        Setting s = new Setting();
                        s = new BusinessLogicLayer.BSetting().getSetting();
                        if (s != null) {
                            PublicVariable.companyName = s.companyName;
                            PublicVariable.ToDayDate = (s.isCustumParogramDate) ? s.customProgramDate : Divert.getDateNow();
                        }
                        PublicVariable.gUserJobId = currsentUser.personel.topProficiencyId;
                        // Same steps as the admin branch, differing only in setUser being 2 for
                        // ordinary users.
                        PublicVariable.setUser = 2;
                        PublicVariable.gUserId = currsentUser.id;
                        PublicVariable.gPersonelId = currsentUser.personel.id;
                        PublicVariable.gType = currsentUser.type;
                        PublicVariable.gUserFirstName = currsentUser.personel.name;
                        PublicVariable.gUserFamily = currsentUser.personel.family;
                        PublicVariable.gUserAccess = currsentUser.access;
                        EUserLog ul = new EUserLog();
                        ul.computerName = Environment.MachineName;
                        ul.enterDate = PublicVariable.ToDayDate + "-" + Divert.getTimeNow();
                        this.isLogin = true;
                        if (new BUserLog().createLog(ul, currsentUser.id).ok) this.Close();
                    }
                    else {
                        MessageBox.Show("کاربری با این مشخصات پیدا نشد");
                    }

                }
                else {
                    MessageBox.Show("کاربری با این مشخصات پیدا نشد");
                }
            }

        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void lblSetting_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Topmost is dropped while the server-settings dialog is open so that dialog can
            // appear above this window, then restored, and the connection is rechecked so new
            // settings take effect at once.
            var sdf = new WindowSetServerParametr();
            this.Topmost = false;
            sdf.ShowDialog();
            this.Topmost = true;
            checkConnection();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            checkConnection();
            this.txtUsername.Focus();
        }

        private void checkConnection()
        {
            string strParam = "";
            // CreateSubKey opens the key and creates it if absent, so soft is not null and can be
            // closed in finally.
            Microsoft.Win32.RegistryKey soft = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\velvevioConnection");
            try {
                // If the value is missing, GetValue yields null and ToString throws, which lands
                // in the catch and disables login.
                strParam = soft.GetValue("CreateConnectionVELVEVIO").ToString();
                if (strParam == "") {
                    System.Windows.MessageBox.Show("تنظیمات ارتباط با سرور را کنترل کنید");
                    btnLogin.IsEnabled = false;
                }
                else {
                    // Any exception from decryption or from the settings query below ends in the
                    // catch, which turns the login button off again even though it was just
                    // enabled.
                    PublicVariable.mainConnectionString = EntityLayer.CryptionAlgorithm.DecryptTextUsingUTF8(strParam);
                    btnLogin.IsEnabled = true;
                    Setting s = new Setting();
                    s = new BusinessLogicLayer.BSetting().getSetting();
                    PublicVariable.ToDayDate = (s != null && s.isCustumParogramDate) ? s.customProgramDate : EntityLayer.Divert.getDateNow();
                }
            }
            catch {
                System.Windows.MessageBox.Show("ارتباط با سرور برقرار نیست");
                btnLogin.IsEnabled = false;
            }
            finally {
                soft.Close();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }
    }
}
