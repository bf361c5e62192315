/*
 * Lets the user choose which other activities the activity with id activityId depends on. On load
 * it removes that activity from listActivity and shows each remaining activity that does not
 * already depend on it, directly or through a chain, as a numbered check box. Boxes for activities
 * that are already its prerequisites start ticked. Saving sends the ticked ids, or an empty list
 * from the second save button, to BActivity.updateActivityPreequist, and the window closes only if
 * the result is ok. listActivity and activityId must be set before the window loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BusinessLogicLayer;
using System.Windows.Controls;
using EntityLayer;

namespace FenlaTra
{
    public partial class WindowActivityPrerequisite : Window
    {
        public List<EActivity> listActivity { get; set; } = new List<EActivity>();
        public int activityId { get; set; }

        private List<byte> requisit = new List<byte>();


        public WindowActivityPrerequisite()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Searches the prerequisite tree of activity depth-first and returns true if
        /// currentActivityId appears at any depth. For example, if C lists B and B lists A,
        /// findActivity(C, A.id) finds nothing in C's own list but returns true through the
        /// recursive call on B.
        /// </summary>
        private bool findActivity(EActivity activity, int currentActivityId)
        {
            if (activity.prerequisite.Any(a => a.id == currentActivityId))
                return true;

            if (activity.prerequisite.Count == 0)
                return false;

            foreach (EActivity item in activity.prerequisite)
                if (findActivity(item, currentActivityId))
                    return true;
            return false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Single throws unless exactly one activity has activityId. Removing it keeps the
            // activity from being offered as its own prerequisite, and it changes the list object
            // held in listActivity.
            EActivity activity = listActivity.Where(act => act.id == activityId).Single();
            listActivity.Remove(activity);

            String strActivity;
            int i = 1;
            if (listActivity.Count > 0)
                foreach (EActivity item in listActivity)
                    if (!findActivity(item, activity.id))
                    {
                        // i counts only the activities that are listed, so the numbering stays
                        // consecutive when some are skipped.
                        strActivity = i.ToString() + " ";
                        // Each of the three types gets a type tag and a description taken from a
                        // different field; any other type gets only its number.
                        if (item.activityType == EntityLayer.Definitions.activityType.اجرایی)
                            strActivity += "(کارگاهی) " + item.workshop.jobAction.name + " :" + item.workshop.activityStatment;
                        else if (item.activityType == EntityLayer.Definitions.activityType.پزشی)
                            strActivity += "(متریال و قطعه) " + item.material[0].technicalDescription;
                        else if (item.activityType == EntityLayer.Definitions.activityType.تامین)
                            strActivity += "(برون سپاری) " + item.buyService.technicalDescription;

                        CheckBox cb = new CheckBox();
                        // Tag keeps the activity id that btnSave_Click reads back.
                        cb.Tag = item.id;
                        cb.Content = strActivity;
                        btnSave.Content = "ذخیره";
                        // Existing prerequisites start ticked, so saving without changes resends
                        // the same set.
                        if (activity.prerequisite.Any(ia => ia.id == item.id))
                        {
                            cb.IsChecked = true;
                            btnSave.Content = "ذخیره";
                        }
                        lbxActivity.Items.Add(cb);
                        i++;
                    }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            List<int> idActivities = new List<int>();


            // The cast holds because Window_Loaded adds only CheckBox items.
            foreach (CheckBox item in lbxActivity.Items)
            {
                if (item.IsChecked == true)
                {
                    idActivities.Add(Convert.ToInt32(item.Tag));
                }
            }

            Result result = new Result();
            // When result.ok is false the window stays open.
            result = new BActivity().updateActivityPreequist(activityId, idActivities);
            if (result.ok)
                Close();
        }

        private void btnSaveNotHave_Click(object sender, RoutedEventArgs e)
        {
            // Sends an empty id list whatever boxes are ticked.
            List<int> idActivities = new List<int>();

            Result result = new Result();
            result = new BActivity().updateActivityPreequist(activityId, idActivities);
            if (result.ok)
                Close();
        }
    }
}
