/*
 * Checks a remote XML update manifest and, when the user asks, replaces the program's executable
 * with a newer download. btnCheckUpdate_Click loads the manifest with LINQ to XML and only
 * displays the running version, the advertised version and a description. btnUpdate_Click reads
 * the same manifest again with a streaming reader to get the version and an address, and compares
 * versions. If the manifest version is newer, it renames the current executable to a backup and
 * starts an asynchronous download into the freed name. messageComplete runs when that download
 * ends and restores the backup if the download failed.
 */
using BusinessLogicLayer;
using EntityLayer;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;


namespace FenlaTra
{
    public partial class WindowManageUpdateApp : Window
    {
        private MainWindow winParent;
        public WindowManageUpdateApp(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void btnCheckUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The version comes from the assembly's full name, so the label shows the
            // AssemblyVersion in four parts, such as 1.2.0.0.
            lblCurrentVersion.Content = new AssemblyName(GetType().Assembly.FullName).Version;
            string url = "https://updates.example/velvevio/update.xml";
            // These are process-wide ServicePointManager settings, so they apply to every later
            // web request in the application, not only to this one.
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            XDocument reader;
            try
            {
                // XDocument.Load downloads and parses the whole manifest; any network or XML error
                // is shown in a message box and leaves the labels as they were.
                reader = XDocument.Load(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return;
            }
            // Each match overwrites the label, so if the manifest has several version elements the
            // last one in document order is shown. If there are none, the label is left unchanged.
            foreach (var xe in reader.Descendants("version"))
            {
                lblNewVersion.Content = xe.Value;
            }

            // XML names are case-sensitive, so only elements spelled exactly "Description" are
            // read here.
            foreach (var xe in reader.Descendants("Description"))
            {
                txtInfo.Text = xe.Value;
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            string url="";
            Version newVersion = null;
            // باز کردن فایل xml که آدرس سایت و ورژن در آن ذخیره شده

      

            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            string xmlURL = "https://updates.example/velvevio/update.xml";
            // Declared outside the try so that finally can close the reader even when parsing
            // throws.
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(xmlURL);
                // With DtdProcessing.Ignore, a manifest that has a DOCTYPE is still read, and its
                // DTD is skipped.
                reader.DtdProcessing = DtdProcessing.Ignore;
                // MoveToContent skips the declaration, comments and whitespace to reach the root
                // element; the loop runs only when that root is named "update", otherwise url and
                // newVersion keep their initial values.
                reader.MoveToContent();
                string elementName = "";
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "update"))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            elementName = reader.Name;
                        }
                        else
                        {
                            if (reader.NodeType == XmlNodeType.Text && reader.HasValue)
                            {
                                switch (elementName)
                                {
                                    case "version":
                                        // The Version constructor throws on a string that is not
                                        // two to four numeric parts; the catch then ends the whole
                                        // application.
                                        newVersion = new Version(reader.Value);
                                        break;
                                    case "url":
                                        url = reader.Value;
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Any failure while reading the manifest shuts down the entire application, not
                // only this window.
                Application.Current.Shutdown();
                return;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }


            // تست نسخه نرم افزار
            Version applicationVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            if (applicationVersion.CompareTo(newVersion) < 0)
            {
                // سوال دانلود

                if (MessageBox.Show("آیا فایل آپدیت دانلود شود؟", "سوال",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    string url1 = "https://updates.example/velvevio/FenlaTra.exe";
                    WebClient client = new WebClient();

                    client.DownloadFileCompleted
                        += new AsyncCompletedEventHandler(messageComplete);

                    // An existing backup is deleted first because File.Move throws when the
                    // destination file already exists; then the current executable is renamed to
                    // the backup name so the download can take its place.
                    if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra_Backup.exe")) 
                    {
                        File.Delete(AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra_Backup.exe");
                        File.Move(AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra.exe", AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra_Backup.exe");

                    }
                    else {
                        File.Move(AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra.exe", AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra_Backup.exe");

                    }
                    // DownloadFileAsync returns at once and writes the file in the background; its
                    // outcome is reported later through messageComplete.
                    client.DownloadFileAsync(
                        //Param1 = Link of file
                        new System.Uri(url1),
                        //Param2 = Path to save
                        AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra.exe"
                    );
                    MessageBox.Show("Software Updated!");
                }
            }
            else
            {
                MessageBox.Show("This App is Up to Date!");
            }
        }

        /// <summary>
        /// Handles DownloadFileCompleted for the update download. On error it shows the error text
        /// and returns; otherwise it reports that the file was downloaded.
        /// </summary>
        private void messageComplete(object sender, AsyncCompletedEventArgs e)
        {
            // A failed download puts the backed-up program back in place
            if (e.Error != null)
            {
                // Any partial file is deleted first, because File.Move cannot overwrite the name
                // the backup is moved back to.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra.exe"))
                    File.Delete(AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra.exe");
                File.Move(AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra_Backup.exe", AppDomain.CurrentDomain.BaseDirectory + "\\FenlaTra.exe");
                MessageBox.Show(e.Error.Message);
                return;
            }
            // Displays that file is downloaded
            MessageBox.Show("File Downloaded");
        }
    }
}
