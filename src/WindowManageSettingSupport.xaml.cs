/*
 * Edits two groups of program settings: the manager and preparation jobs, and whether a custom
 * program date replaces the current date. showSetting fills both job combos from
 * BJob.readProficiency and restores the stored Setting into the controls. Each save button writes
 * only its own group through BSetting and posts the result message on the parent window.
 */
using BusinessLogicLayer;
using EntityLayer;
using PersianCalendarWPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowManageSettingSupport.xaml
    /// </summary>
    public partial class WindowManageSettingSupport : Window
    {
        MainWindow winParent;
        List<EJob> listJob = new List<EJob>();
        public WindowManageSettingSupport(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        void showSetting()
        {
            listJob = new BJob().readProficiency();
            // Each combo gets its own copy of the list holding the same EJob objects, so the
            // restore below can select by object using items taken from listJob.
            cmbManagerJob.ItemsSource = listJob.ToList();
            cmbManagerJob.SelectedValuePath = "id";
            cmbManagerJob.DisplayMemberPath = "name";
            cmbManagerJob.SelectedIndex = -1;
            cmbManagerJob.SelectedItem = null;
            cmbPreprationJob.ItemsSource = listJob.ToList();
            cmbPreprationJob.SelectedValuePath = "id";
            cmbPreprationJob.DisplayMemberPath = "name";
            cmbPreprationJob.SelectedIndex = -1;
            cmbPreprationJob.SelectedItem = null;
            var setting = new Setting();
            setting = new BSetting().getSetting();
            if (setting != null)
            {
                if (setting.isCustumParogramDate == true)
                {
                    rbtnCostomer.IsChecked = true;
                   pdtpCustomeDate.SelectedDate=  PersianDate.Parse(setting.customProgramDate);
                }
                // An id of 0 means no job is stored. Single throws if the stored id is missing
                // from the proficiency list or appears more than once.
                if (setting.ManagerJobId != 0)
                {
                    var jobItem = listJob.Where(i => i.id == setting.ManagerJobId).Single();
                    cmbManagerJob.SelectedItem = jobItem;
                }
                if (setting.PreprationJobId != 0)
                {
                    var jobItem = listJob.Where(i => i.id == setting.PreprationJobId).Single();
                    cmbPreprationJob.SelectedItem = jobItem;
                }
            }
           
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showSetting();
        }

        private void btnOkJob_Click(object sender, RoutedEventArgs e)
        {
       
            // Saving requires a preparation job. The manager job may be left empty, in which case
            // Convert.ToInt32 turns the null SelectedValue into 0, the value showSetting treats as
            // none.
            if (cmbPreprationJob.SelectedIndex != -1)
            {
                Setting setting = new Setting();
                setting.ManagerJobId= Convert.ToInt32(cmbManagerJob.SelectedValue);
                setting.PreprationJobId = Convert.ToInt32(cmbPreprationJob.SelectedValue);
                 
                winParent.message = new BSetting().setJob(setting).message;

            }
        }

        /// <summary>
        /// Saves the date mode: the custom radio stores the picker's date as the program date,
        /// which WindowLogin reads into PublicVariable.ToDayDate at the next login.
        /// </summary>
        private void btnOkCurrentDateSet_Click(object sender, RoutedEventArgs e)
        {
            Setting setting = new Setting();
            setting.isCustumParogramDate = rbtnCostomer.IsChecked == true;
            // Stored as text, which showSetting turns back into a date with PersianDate.Parse.
            setting.customProgramDate = pdtpCustomeDate.SelectedDate.ToString();
            winParent.message = new BSetting().setProgramDate(setting).message;
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Enables the date picker; nothing in this class disables it again.
        /// </summary>
        private void rbtnCostomer_Checked(object sender, RoutedEventArgs e)
        {
            pdtpCustomeDate.IsEnabled = true;
        }
    }
}
