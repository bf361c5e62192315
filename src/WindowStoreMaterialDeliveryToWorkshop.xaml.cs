/*
 * Hands over the materials of a set of activities to a chosen person. The opener fills
 * listMaterial with the activities to deliver. On load the person box is filled. On save, the ids
 * of those activities are collected and sent with the chosen person's id and the current user's id
 * to BMaterial.deliveryMaterials. winResult is public, so the opener can read the outcome after
 * the window closes.
 */
using BusinessLogicLayer;
using EntityLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FenlaTra
{
    public partial class WindowStoreMaterialDeliveryToWorkshop : Window
    {
        private MainWindow winParent;
        /// <summary>
        /// Supplied by the opener; only each item's id is used here.
        /// </summary>
        public List<EActivity> listMaterial { get; set; } = new List<EActivity>();
        public Result winResult = new Result();
        public WindowStoreMaterialDeliveryToWorkshop(MainWindow parent)
        {
            InitializeComponent();
            winParent = parent;
        }
        private void fillcmbTransferee()
        {
            List<EPersonel> listTransferee = new List<EPersonel>();
            listTransferee = new BPersonel().readAll(true);
            cmbWorkshopTransferee.ItemsSource = null;
            if (listTransferee != null)
            {
                // Names are shown as name plus family, and SelectedValue yields the person's id.
                cmbWorkshopTransferee.ItemsSource = listTransferee.Select(i => new { id = i.id, name = i.name + " " + i.family }).ToList();
                cmbWorkshopTransferee.SelectedValuePath = "id";
                cmbWorkshopTransferee.DisplayMemberPath = "name";
                cmbWorkshopTransferee.Text = "";
                cmbWorkshopTransferee.SelectedIndex = -1;
                cmbWorkshopTransferee.SelectedValue = 0;
                cmbWorkshopTransferee.SelectedItem = 0;
            }
        }
        #region Click
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            fillcmbTransferee();
        }
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving is blocked until a person is chosen.
            if (cmbWorkshopTransferee.SelectedIndex == -1)
            {
                winParent.message = "تحویل گیرنده را مشخص کنید";
            }
            else
            {
                int idTransferee = Convert.ToInt32(cmbWorkshopTransferee.SelectedValue);

                List<int> listId = new List<int>();
                foreach (EActivity item in listMaterial)
                {
                    listId.Add(item.id);
                }
                // With no activities nothing is sent, no message is shown and the window stays
                // open.
                if (listId.Count() > 0)
                {
                    winResult = new BMaterial().deliveryMaterials(listId, idTransferee, PublicVariable.gUserId);
                    winParent.message = winResult.message;
                    // The window closes only on success; on failure the message is shown and the
                    // choice is kept for another try.
                    if (winResult.ok) this.Close();
                }
            }
        }
        #endregion
    }
}
