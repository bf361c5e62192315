/*
 * A general dialog for entering or showing a value. The caller sets the public properties before
 * showing the window, Window_Loaded copies them onto the controls, and after the window closes the
 * caller reads _resultOk together with _inputText or _selectedIndex. It has three modes: text
 * entry, read-only output where _isOutput hides OK, and list choice where _isComboBox swaps the
 * text box for a combo box.
 */
using EntityLayer;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenlaTra
{
    /// <summary>
    /// windowMessageBox.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowMessageBox : Window
    {
        /// <summary>
        /// Set to true only when OK passes validation, and set to false by Cancel. Closing the
        /// window any other way leaves the value it already had.
        /// </summary>
        public bool _resultOk { get; set; }
        public bool _isOutput { get; set; }
        #region inputInfo
        public string _title { get; set; }
        public string _lable { get; set; }
        public string _currentText { get; set; }

        /// <summary>
        /// This property fills the text box on load and receives the entered text when OK is
        /// clicked.
        /// </summary>
        public string _inputText { get; set; }
        #endregion

        #region comBoxInfo
        // عدم امکان ورود اطلاعات
        public bool _isComboBox { get; set; }
        public string _lblList { get; set; }
        public List<string> _listComboBox { get; set; }
        /// <summary>
        /// Set on OK to the chosen zero-based position in _listComboBox.
        /// </summary>
        public int _selectedIndex { get; set; }
        #endregion

        public WindowMessageBox()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A null property leaves the text that the XAML defines.
            if(_title != null)
                lblTitle.Content = _title;
            if (_lable != null)
                lblInput.Content = _lable;
            if (_inputText != null)
                txtInput.Text = _inputText;

            //حالت خروجی باشد
            if (_isOutput)
            {
                txtInput.TextWrapping = TextWrapping.Wrap;
                btnOk.Visibility = Visibility.Hidden;

            }

            // دامنه موارد باشد
            if (_isComboBox)
            {
                txtInput.Visibility = Visibility.Collapsed;
                cmbList.Visibility = Visibility.Visible;
                lblList.Content = _lblList;
                cmbList.ItemsSource = _listComboBox;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _resultOk = false;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_isComboBox)
            {
                // SelectedIndex -1 means nothing is chosen; an error label appears and the dialog
                // stays open.
                if (cmbList.SelectedIndex == -1)
                {
                    lblError.Content = "یکی از موارد لیست را انتخاب کنید";
                    lblError.Visibility = Visibility.Visible;
                    return;
                }
                _resultOk = true;
                _selectedIndex = cmbList.SelectedIndex;
            }
            else
            {
                // Only a completely empty box is rejected, by turning the label red and keeping
                // the dialog open; text made only of spaces is accepted.
                if (txtInput.Text == "")
                {
                    lblInput.Foreground = Brushes.Red;
                    return;
                }
                _inputText = txtInput.Text;
                _resultOk = true;
            }

            Close();
        }
    }
}
