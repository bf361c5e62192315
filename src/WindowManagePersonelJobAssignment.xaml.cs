/*
 * Lets the user choose which jobs a person holds and which of them is the main one, then saves
 * both. Window_Loaded reads the person's current jobs and the full job list. showCheckTree turns
 * the job list into a two-root checkbox tree and binds it through DataContext. OnCheck rebuilds
 * listPersonJob from the ticked boxes and feeds it to cmbMainJob, reselecting
 * currentPerson.topProficiencyId. The load flag keeps OnCheck idle while the lists and tree are
 * being built, and btnAdd_Click sends the ticked ids and chosen main job to BPersonel.addJobs,
 * closing only when that call reports success.
 */
using BusinessLogicLayer;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowManagePersonelJobAssignment.xaml
    /// </summary>
    public partial class WindowManagePersonelJobAssignment : Window
    {

        /// <summary>
        /// Bindable tree node: id is a job id, or -1 for the two grouping roots, and Checked
        /// carries the checkbox state that OnCheck and btnAdd_Click read back.
        /// </summary>
        public class CustomItem
        {
            public int id { get; set; }
            public string Name { get; set; }
            public bool Checked { get; set; }
            public string Foreground { get; set; }
            public ObservableCollection<CustomItem> Children { get; set; } = new ObservableCollection<CustomItem>();
        }
        /// <summary>
        /// Root list of the tree holding the two grouping nodes; it becomes the DataContext, and
        /// OnCheck and btnAdd_Click walk the tree from here.
        /// </summary>
        ObservableCollection<CustomItem> OC { get; set; }
        /// <summary>
        /// Children of whichever root showCheckTree is filling at the moment; it is replaced
        /// between the roots so each root gets its own list.
        /// </summary>
        ObservableCollection<CustomItem> ChildOC { get; set; }

        MainWindow winParent;
        List<EJob> listJob = new List<EJob>();
        /// <summary>
        /// The person's jobs: first loaded from the database, then replaced by OnCheck with the
        /// ticked jobs; it also serves as cmbMainJob's items source.
        /// </summary>
        List<EJob> listPersonJob = new List<EJob>();

        /// <summary>
        /// Must be set before the window loads, as Window_Loaded dereferences it with no null
        /// check; cmbMainJob_SelectionChanged writes the chosen main job back into its
        /// topProficiencyId.
        /// </summary>
        public EPersonel currentPerson { get; set; }

        public WindowManagePersonelJobAssignment(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }

        /// <summary>
        /// Jobs with determinLevel 0 become the top entries, split by type into the first root
        /// (true) and the second root (false). A top entry starts checked when listPersonJob holds
        /// a job with the same id, and loadCheckTreeNode then hangs the rest of its branch below
        /// it, unchecked.
        /// </summary>
        void showCheckTree()
        {
            OC = new ObservableCollection<CustomItem>();
            ChildOC = new ObservableCollection<CustomItem>();
            OC.Add(new CustomItem() { id = -1, Name = "کارگاهی", Checked = false, Children = ChildOC, Foreground = "Brushes.Green" });
            bool _checked;
            var topProficiencyOptions = listJob.Where(i => i.determinLevel == 0 && i.type == true).ToList();
            if (topProficiencyOptions.Count > 0)
            {
                foreach (var item in topProficiencyOptions)
                {
                    if (listPersonJob != null && listPersonJob.Any(lp => lp.id == item.id)) { _checked = true; }
                    else { _checked = false; }
                    var tn = new CustomItem() { id = item.id, Name = item.name, Checked = _checked };
                    ChildOC.Add(tn);
                    loadCheckTreeNode(tn);
                }
            }
            // A fresh collection is needed because the first root still holds the old one; adding
            // to it would put both groups under the first root.
            ChildOC = new ObservableCollection<CustomItem>();
            OC.Add(new CustomItem() { id = -1, Name = "غیرکارگاهی", Checked = false, Children = ChildOC, Foreground = "Brushes.Green" });
            var topProficiencyOptions2 = listJob.Where(i => i.determinLevel == 0 && i.type == false).ToList();
            if (topProficiencyOptions2.Count > 0)
            {
                foreach (var item in topProficiencyOptions2)
                {
                    if (listPersonJob != null && listPersonJob.Any(lp => lp.id == item.id)) { _checked = true; }
                    else { _checked = false; }
                    var tn = new CustomItem() { id = item.id, Name = item.name, Checked = _checked };
                    ChildOC.Add(tn);
                    loadCheckTreeNode(tn);
                }
            }

            cmbMainJob.ItemsSource = listPersonJob;
            DataContext = OC;
        }

        /// <summary>
        /// Adds every job whose level equals node.id as a child labelled "name (detail)", then
        /// recurses into each child, so a branch ends only where no job names the node as its
        /// parent. Example: top job 5 receives the jobs with level 5, and each of those receives
        /// the jobs whose level is its own id.
        /// </summary>
        void loadCheckTreeNode(CustomItem node)
        {
            var lstJobs = listJob.Where(i => i.level == node.id).ToList();
            if (lstJobs.Count > 0)
            {
                foreach (var item in lstJobs)
                {
                    var tn = new CustomItem() { id = item.id, Name = item.name + " (" + item.detail + ")", Checked = false };
                    node.Children.Add(tn);
                    if (lstJobs.Count > 0)
                    {
                        loadCheckTreeNode(tn);
                    }
                }
            }
        }

        /// <summary>
        /// Builds TreeViewItems directly instead of through binding. The window's load path uses
        /// showCheckTree, not this.
        /// </summary>
        void showTreeView()
        {
            treeViewJob.Items.Clear();
            TreeViewItem tn;
            var topProficiencyOptions = listJob.Where(i => i.determinLevel == 0 && i.type == true).ToList();
            tn = new TreeViewItem();
            tn.Header = "کارگاهی";
            treeViewJob.Items.Add(tn);
            tn.Foreground = Brushes.Green;
            tn.Tag = -1;
            if (topProficiencyOptions.Count > 0)
            {
                foreach (var item in topProficiencyOptions)
                {
                    var tn2 = new TreeViewItem();
                    tn2.Header = item.name;
                    tn.Items.Add(tn2);
                    tn2.Foreground = Brushes.Red;
                    tn2.Tag = item.id;
                    if (listPersonJob != null && listPersonJob.Any(lp => lp.id == item.id))
                    {
                    }
                    loadTreeViewNode(tn2);
                    tn2.IsExpanded = true;
                }
            }
            tn.IsExpanded = true;

            var topProficiencyOptions2 = listJob.Where(i => i.determinLevel == 0 && i.type == false).ToList();
            tn = new TreeViewItem();
            tn.Header = "غیرکارگاهی";
            treeViewJob.Items.Add(tn);
            tn.Foreground = Brushes.Green;
            tn.Tag = -1;
            if (topProficiencyOptions2.Count > 0)
            {
                foreach (var item in topProficiencyOptions2)
                {
                    var tn2 = new TreeViewItem();
                    tn2.Header = item.name;
                    tn.Items.Add(tn2);
                    tn2.Foreground = Brushes.Red;
                    tn2.Tag = item.id;
                    if (listPersonJob != null && listPersonJob.Any(lp => lp.id == item.id))
                    {
                    }
                    loadTreeViewNode(tn2);
                    tn2.IsExpanded = true;
                }
            }
            tn.IsExpanded = true;
            cmbMainJob.ItemsSource = listPersonJob;
        }

        /// <summary>
        /// Same recursion as loadCheckTreeNode, but the parent id comes from the TreeViewItem's
        /// Tag, which holds the job id.
        /// </summary>
        void loadTreeViewNode(TreeViewItem tn)
        {
            var tag = Convert.ToInt32(tn.Tag);
            var lstJobs = listJob.Where(i => i.level == tag).ToList();
            if (lstJobs.Count > 0)
            {
                foreach (var item in lstJobs)
                {
                    var tn2 = new TreeViewItem();
                    tn2.Tag = item.id;
                    tn2.Header = item.name + " (" + item.detail + ")";
                    tn.Items.Add(tn2);
                    if (lstJobs.Count > 0)
                    {
                        loadTreeViewNode(tn2);
                    }
                }
            }

            cmbMainJob.ItemsSource = listPersonJob;
        }

        /// <summary>
        /// Only the boxes one level below the two roots are read, so ticks deeper in the tree never
        /// reach listPersonJob. The list is cleared first, so this must not run before
        /// showCheckTree has used the loaded jobs to set the initial check states.
        /// </summary>
        public void OnCheck()
        {
            if (load) return;

            listPersonJob.Clear();
            foreach (var item in OC)
            {
                foreach (var subitem in item.Children)
                {
                    if (subitem.Checked == true)
                    {
                        // Single throws unless exactly one job in listJob carries this id.
                        listPersonJob.Add(listJob.Where(i => i.id == subitem.id).Single());
                    }
                }
            }
            // Setting null first forces a rebind, since the same list instance, refilled in place,
            // is assigned again.
            cmbMainJob.ItemsSource = null;
            cmbMainJob.ItemsSource = listPersonJob;
            cmbMainJob.SelectedValuePath = "id";
            cmbMainJob.DisplayMemberPath = "name";
            // Index -1 leaves topProficiencyId untouched because cmbMainJob_SelectionChanged
            // ignores it; the loop below then restores the stored main job, or leaves nothing
            // selected when that job is no longer ticked.
            cmbMainJob.SelectedIndex = -1;
            foreach (var item in cmbMainJob.Items)
            {
                // Items are EJob objects read through reflection, and the cast requires id to be
                // an int property.
                if ((int)item.GetType().GetProperty("id").GetValue(item, null) == currentPerson.topProficiencyId)
                {
                    cmbMainJob.SelectedItem = item;
                    break;
                }
            }


        }

        /// <summary>
        /// True while Window_Loaded fills the lists and the tree; OnCheck returns at once while it
        /// is set.
        /// </summary>
        private bool load;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            load = true;
            lblPerson.Content = ((currentPerson.gender == true) ? "آقای " : "خانم ") + currentPerson.name + " " + currentPerson.family;
            // The person's jobs must be read before showCheckTree, which uses them for the initial
            // check states. OnCheck runs only after load is reset, filling cmbMainJob from those
            // states.
            listPersonJob = new BPersonel().readJobs(currentPerson.id);
            listJob = new BJob().read();
            showCheckTree();
            load = false;
            OnCheck();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            Result result = new Result();

            List<int> idList = new List<int>();
            foreach (var item in OC)
            {
                foreach (var subitem in item.Children)
                {
                    if (subitem.Checked == true)
                    {
                        idList.Add(subitem.id);
                    }
                }
            }

            // 0 is sent when no main job is chosen; otherwise SelectedValue is the job id, because
            // OnCheck set SelectedValuePath to id.
            int mainJobId = 0;
            if (cmbMainJob.SelectedIndex != -1)
            {
                mainJobId = Convert.ToInt32(cmbMainJob.SelectedValue);
            }

            result = new BPersonel().addJobs(currentPerson.id, idList, mainJobId);
            winParent.message = result.message;
            // On failure the window stays open; the message reaches the parent either way.
            if (result.ok) Close();
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            OnCheck();
        }

        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            OnCheck();
        }

        /// <summary>
        /// Index -1 occurs while OnCheck rebinds the combo, and skipping it keeps the stored main
        /// job so OnCheck can select it again.
        /// </summary>
        private void cmbMainJob_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbMainJob.SelectedIndex != -1)
            {
                currentPerson.topProficiencyId = Convert.ToInt32(cmbMainJob.SelectedValue);
            }
        }
    }
}
