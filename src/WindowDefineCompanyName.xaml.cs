/*
 * Asks for a company name, passes it to BSetting().setCompanyName and shows the returned message
 * through the parent window.
 */
using System.Windows;
using System.Windows.Controls;

using EntityLayer;


namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowDefineCompanyName.xaml
    /// </summary>
    public partial class WindowDefineCompanyName : System.Windows.Window
    {
        private MainWindow winParent;
        public WindowDefineCompanyName(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Result result = new Result();
            result = new BusinessLogicLayer.BSetting().setCompanyName(txtCompanyName.Text);
            winParent.message = result.message;
            // The window closes only on success, so the user can edit the name and try again.
            if (result.ok) this.Close();
        }
    }
}
