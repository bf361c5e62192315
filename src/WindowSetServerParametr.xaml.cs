/*
 * Collects server address, database name, username and password, and asks Bconnect to build a
 * connection string from them. When that succeeds, the result's message is encrypted with
 * CryptionAlgorithm and stored as a value under a current-user registry key, and the window
 * closes. A failed build shows the returned message instead.
 */
using System.Windows;
using BusinessLogicLayer;
using EntityLayer;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowSetServerParametr.xaml
    /// </summary>
    public partial class WindowSetServerParametr : Window
    {
        public WindowSetServerParametr()
        {
            InitializeComponent();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // All four fields are required; text is trimmed only when passed on, so a box holding
            // only spaces passes this check.
            if (txtIpServer.Text == "" || txtDatabaseName.Text == "" || txtUsername.Text == "" || txtPassword.Text == "")
            {
                MessageBox.Show("پارامترهای مورد نظر را پر کنید");
                return;
            }
            Result Res = new Result();

            Res = Bconnect.buildEntityConnectionString(txtIpServer.Text.Trim(), txtDatabaseName.Text.Trim(), txtUsername.Text.Trim(), txtPassword.Text.Trim());
            if (Res.ok)
            {
                try
                {
                    // CreateSubKey opens the key if it already exists, so saving again overwrites
                    // the previous value.
                    Microsoft.Win32.RegistryKey keyConnection = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\velvevioConnection");

                    try
                    {
                        // The message of a successful result is what is encrypted and stored.
                        keyConnection.SetValue("CreateConnectionVELVEVIO", CryptionAlgorithm.EncryptTextUsingUTF8(Res.message));
                    }
                    catch
                    {
                        MessageBox.Show("مشکلی در اتصال به منبع به وجود آمده است");
                        // Returning here still runs the finally block, so the key is closed on
                        // both paths.
                        return;
                    }
                    finally
                    {
                        //Cleaning
                        keyConnection.Close();
                    }
                    // Shown only when the write succeeded; a failed write returns above.
                    MessageBox.Show("اطلاعات سرور ثبت شد.");
                    Close();
                }
                catch
                {
                    // Catches failures in opening the registry key itself, such as CreateSubKey
                    // throwing.
                    MessageBox.Show("مشکلی در ثبت اطلاعات منبع به وجود آمده است");
                }
            }
            else
            {
                // On failure the result message explains why the string could not be built.
                MessageBox.Show(Res.message);
            }

        }
    }
}
