/*
 * Shows job definitions as a tree and lets the user add top-level workshop and non-workshop jobs,
 * add sub jobs under a selected job, and edit a job. showTreeView reloads listJob from
 * BusinessLogicLayer.BJob and rebuilds the tree, and loadTreeViewNode and getCurrentJob read that
 * cached list. Every save goes through saveJob, which reports the result to the parent window and
 * rebuilds the tree on success. btnJobEdit.Tag is the edit-mode flag shared by the add and edit
 * buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenlaTra
{
    /// <summary>
    /// Interaction logic for WindowDefineJob.xaml
    /// </summary>
    public partial class WindowDefineJob : Window
    {
        #region Global
            
            /// <summary>
            /// Owner window; its message property receives the status texts set here.
            /// </summary>
            public MainWindow winParent;
            /// <summary>
            /// Result of the last create or update, replaced on every save.
            /// </summary>
            public EntityLayer.Result winResult { get; set; } = new EntityLayer.Result();
            /// <summary>
            /// Job copied into the text boxes when edit mode was switched on; btnJobAdd reads its
            /// id while the mode is on.
            /// </summary>
            EntityLayer.EJob currentJobSelected;
            /// <summary>
            /// Jobs from the last showTreeView call; tree lookups by id and level use this cache.
            /// </summary>
            List<EntityLayer.EJob> listJob = new List<EntityLayer.EJob>();

        #endregion

        #region Windows

            public WindowDefineJob(MainWindow parent)
            {
                InitializeComponent();
                winParent = parent;
            }

        #endregion

        #region View

            /// <summary>
            /// Rebuilds the tree: two green category nodes, tagged -1 instead of a job id, each
            /// holding the red top-level jobs (determinLevel 0) of one type, with descendants added
            /// by loadTreeViewNode and everything expanded.
            /// </summary>
            private void showTreeView()
            {
                treeViewJob.Items.Clear();
                listJob = new BusinessLogicLayer.BJob().read();
                // Load Workshop treeViewitem
                var list = listJob.Where(i => i.determinLevel == 0 && i.type == true).ToList();
                TreeViewItem tv = new TreeViewItem();
                tv.Header = "کارگاهی";
                treeViewJob.Items.Add(tv);
                tv.Foreground = Brushes.Green;
                tv.Tag = -1;

                // Load workshpo children
                if(list.Count>0)
                {
                    foreach(var i in list)
                    {
                       TreeViewItem tv1 = new TreeViewItem();
                       tv1.Header = i.name;
                       tv.Items.Add(tv1);
                       tv1.Foreground = Brushes.Red;
                       tv1.Tag = i.id;
                       loadTreeViewNode(tv1);
                       tv1.IsExpanded = true;
                    }
                }
                tv.IsExpanded = true;
                // Load non -Workshop treeViewitem
                var list1 = listJob.Where(i => i.determinLevel == 0 && i.type == false).ToList();
                tv = new TreeViewItem();
                tv.Header = "غیرکارگاهی";
                treeViewJob.Items.Add(tv);
                tv.Foreground = Brushes.Green;
                tv.Tag = -1;

                // Load non- workshpo children
                if (list1.Count > 0)
                {
                    foreach (var i in list1)
                    {
                        TreeViewItem tv1 = new TreeViewItem();
                        tv1.Header = i.name;
                        tv.Items.Add(tv1);
                        tv1.Foreground = Brushes.Red;
                        tv1.Tag = i.id;
                        loadTreeViewNode(tv1);
                        tv1.IsExpanded = true;
                    }
                }
                tv.IsExpanded = true;

            }

            /// <summary>
            /// Adds under tn one node per job whose level equals tn's Tag, then recurses into each
            /// new node, so a job with level 7 appears below the node of job 7. A node whose id no
            /// job uses as its level gets no children, and that ends the recursion.
            /// </summary>
            private void loadTreeViewNode(TreeViewItem tn)
            {
                int tag = Convert.ToInt32(tn.Tag);

                var list = listJob.Where(i => i.level == tag).ToList();
                if (list.Count > 0)
                {
                    foreach (var j in list)
                    {
                        TreeViewItem node = new TreeViewItem();
                        node.Tag = j.id;
                        node.Header = j.name + " (" + j.detail + ")";
                        tn.Items.Add(node);
                        // check whether have the childern
                        var cnt = list.Count;
                        int cursor = Convert.ToInt32(cnt);
                        if (cursor > 0)
                        {
                             
                            loadTreeViewNode(node);
                        }

                        node = null;
                    }
                }
            }

            /// <summary>
            /// Returns the job of the selected node, found in listJob by the node's Tag, or null
            /// when nothing is loaded or selected or the Tag does not match exactly one job id.
            /// </summary>
            private EntityLayer.EJob getCurrentJob()
            {
                int currentId;

                if (listJob == null || listJob.Count == 0) return null;
                if (treeViewJob.SelectedItem == null) return null;
                var rowView = treeViewJob.SelectedItem;
                // Tag is read by reflection and unboxed, so it must hold an int.
                currentId = (int)rowView.GetType().GetProperty("Tag").GetValue(rowView, null);
                var list = listJob.Where(i => i.id == currentId).ToList();
                if (list.Count != 1) return null;
                return list.Single();



            }
        #endregion

        #region Metod

            /// <summary>
            /// Validates the name, then creates or updates one job. jobLevel is 0 for a top-level
            /// job and otherwise the parent's id, and determinLevel follows as 0 or 1, the split
            /// used when the tree is built. Example: a sub job under job 7 goes out with level 7
            /// and determinLevel 1.
            /// </summary>
            private void saveJob(int jobLevel,bool isEdit,bool isWorkshop )
            {
                lblName.Foreground = Brushes.Black;
                // An empty name only turns the label red; nothing is saved or reported.
                if (txtName.Text=="")
                {
                   
                    lblName.Foreground = Brushes.Red;
                }
                else // Save data
                {
                    EntityLayer.EJob itemJob = new EntityLayer.EJob();
                    itemJob.id = jobLevel;
                    itemJob.level = jobLevel;
                    itemJob.name = txtName.Text;
                    itemJob.detail = txtDetail.Text;
                    itemJob.type = isWorkshop;
                    if (jobLevel == 0) itemJob.determinLevel = 0; else itemJob.determinLevel = 1;
                    if (isEdit) winResult = new BusinessLogicLayer.BJob().update(itemJob);
                    else winResult = new BusinessLogicLayer.BJob().create(itemJob);
                    // Passed on before ok is checked, so failures are reported too.
                    winParent.message = winResult.message;
                    if (winResult.ok)
                    {
                        // Edit mode is reset after a successful save so the next add click creates
                        // instead of updating.
                        showTreeView();
                        txtName.Text = "";
                        txtDetail.Text = "";
                        btnJobEdit.Tag = 0;
                        btnJobEdit.Content = "ویرایش";
                        btnJobAdd.Content = "+تخصص کارگاه";

                    }
                }
            }

        #endregion

        #region Event_Control
            private void Window_Loaded(object sender, RoutedEventArgs e)
            {
                showTreeView();
            }

            private void btnExit_Click(object sender, RoutedEventArgs e)
            {
                Close();
            }

            private void btnJobAdd_Click(object sender, RoutedEventArgs e)
            {
                // Convert.ToInt32 turns a null Tag into 0, so an unset Tag means off.
                if (Convert.ToInt32(btnJobEdit.Tag) == 0) // Edit mode is off
                {
                    saveJob(0,false,true);
                }else
                {
                    // Edit mode only turns on after btnJobEdit_Click has set currentJobSelected,
                    // so it is filled here; its id goes in as both id and level.
                    saveJob(currentJobSelected.id,true,false);
                }
            }

            /// <summary>
            /// Toggles edit mode: turning it on copies the selected job into the text boxes and
            /// relabels both buttons, turning it off drops the job and clears them.
            /// </summary>
            private void btnJobEdit_Click(object sender, RoutedEventArgs e)
            {
                if (Convert.ToInt32(btnJobEdit.Tag) == 0) // Edit mode is off
                {
                    currentJobSelected = getCurrentJob();
                    if (currentJobSelected == null)
                    {
                        winParent.message = " لطفا یک تخصص یا فعالیت را انتخاب کنید ";
                    }else // Ok
                    {
                        txtName.Text = currentJobSelected.name;
                        txtDetail.Text = currentJobSelected.detail;
                        btnJobEdit.Tag = 1;
                        btnJobEdit.Content = "لغو ویرایش";
                        btnJobAdd.Content = "ذخیره تغییرات";
                    }
                }else // Edit mode is on
                {
                    currentJobSelected = null;
                    txtName.Text = "";
                    txtDetail.Text = "";
                    btnJobEdit.Tag = 0;
                    btnJobEdit.Content = "ویرایش";
                   btnJobAdd.Content = "+تخصص کارگاه";
                }
            }

            private void btnAddNoneWorkshop_Click(object sender, RoutedEventArgs e)
            {
                saveJob(0,false,false);
            }

            private void btnSubJobAdd_Click(object sender, RoutedEventArgs e)
            {
                // The parent is kept apart from currentJobSelected, which an open edit still needs.
                EntityLayer.EJob parentJob = getCurrentJob();
                if (parentJob == null)
                {
                    winParent.message = " لطفا یک تخصص را انتخاب کنید ";
                }
                else saveJob(parentJob.id,false, parentJob.type);
            }




        #endregion


      
    }
}
