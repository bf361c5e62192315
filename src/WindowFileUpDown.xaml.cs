/*
 * A dialog that manages file attachments in two grids: files already attached (listOldFile) and
 * files added in this session (listNewFile). The caller fills the public lists and pageTypeLoad
 * before showing the window, because Window_Loaded draws them. Adding reads a file from disk and
 * asks for its category through WindowMessageBox. Removing a new file drops it, while removing an
 * old one moves it into listDelFile. Closing sets winResult.ok, true from btnAddRequest_Click and
 * false from btnExit_Click, so the caller can decide whether to use the three lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EntityLayer;
using System.IO;
using Microsoft.Win32;
using System.Windows.Controls;
using BusinessLogicLayer;
using EntityLayer.Definitions;

namespace FenlaTra
{
    public partial class WindowFileUpDown : Window
    {
        public fileGroup fileGroup { get; set; }
        /// <summary>
        /// When this is 1, adding a file first empties listNewFile, so at most one new file is
        /// kept.
        /// </summary>
        public int pageTypeLoad { get; set; }
        public Result winResult { get; set; } = new Result();
        public List<EAtachFile> listOldFile { get; set; } = new List<EAtachFile>();
        public List<EAtachFile> listNewFile { get; set; } = new List<EAtachFile>();
        /// <summary>
        /// Collects old files the user removed; they are taken out of listOldFile, and this list is
        /// left for the caller to read.
        /// </summary>
        public List<EAtachFile> listDelFile { get; set; } = new List<EAtachFile>();

        private MainWindow winParent;

        public WindowFileUpDown(MainWindow parent)
        {
            InitializeComponent();

            winParent = parent;
        }

        void showFileList()
        {
            // Both grids are cleared first, so an empty list shows as an empty grid.
            dgvFileListOld.ItemsSource = null;
            dgvFileListNew.ItemsSource = null;

            if (listOldFile != null && listOldFile.Count > 0)
            {
                dgvFileListOld.ItemsSource = listOldFile.Select(i => new
                {
                    id = i.id,
                    file = i.fileName,
                    date = i.uploadDate,
                    group = Divert.fileGroupToString(i.fileGroup)
                });
            }

            if (listNewFile != null && listNewFile.Count > 0)
            {
                dgvFileListNew.ItemsSource = listNewFile.Select(i => new
                {
                    id = i.id,
                    file = i.fileName,
                    date = i.uploadDate,
                    group = Divert.fileGroupToString(i.fileGroup)
                });

            }
        }

        /// <summary>
        /// Writes the bytes to the temp folder under the file's bare name, replacing any file
        /// already there, and then starts that path through the shell.
        /// </summary>
        void openFile(EAtachFile file)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetFileName(file.fileName));
            FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
            fileStream.Write(file.fileData, 0, file.fileData.Length);
            fileStream.Close();

            System.Diagnostics.Process.Start(path);
        }

        int getCurrentFileNewId()
        {
            int rValue;
            // Returns 0 for "nothing selected"; new files get negative ids, so a selected new file
            // never returns 0.
            if (listNewFile == null || listNewFile.Count == 0) return 0;
            if (dgvFileListNew.SelectedIndex == -1) return 0;

            object currentdRowItem = dgvFileListNew.SelectedItem;
            rValue = (int)currentdRowItem.GetType().GetProperty("id").GetValue(currentdRowItem, null);
            if (rValue == 0) return 0;
            return rValue;
        }

        int getCurrentFileIOldId()
        {
            int rValue;
            // Same lookup for the old-files grid, with 0 again meaning no selection.
            if (listOldFile == null || listOldFile.Count == 0) return 0;
            if (dgvFileListOld.SelectedIndex == -1) return 0;

            object currentdRowItem = dgvFileListOld.SelectedItem;
            rValue = (int)currentdRowItem.GetType().GetProperty("id").GetValue(currentdRowItem, null);
            if (rValue == 0) return 0;
            return rValue;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            showFileList();
        }

        private void btnFileAddNew_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog myFileDialog = new OpenFileDialog();

            if (myFileDialog.ShowDialog() == true)
            {
                // The list order sets the index that the switch below maps to a fileGroup value,
                // so both must change together.
                List<string> list = new List<string>();
                list.Add("نقشه");
                list.Add("عکس قطعه قبل از فرایند");
                list.Add("عکس قطعه در حین از فرایند");
                list.Add("عکس قطعه بعد از فرایند");

                WindowMessageBox win = new WindowMessageBox();
                win._isComboBox = true;
                win._title = "دسته بندی فایل";
                win._lblList = "نوع دسته بندی فایل مورد نظر را تعیین کنید";
                win._listComboBox = list;
                win.ShowDialog();
                if (win._resultOk)
                {
                    EAtachFile file = new EAtachFile();
                    // The id is one below the lowest new id (-1 for the first file), so it stays
                    // unique after a removal and is never 0, which reads as "no selection".
                    file.id = listNewFile.Count == 0 ? -1 : listNewFile.Min(i => i.id) - 1;
                    file.uploadDate = PublicVariable.ToDayDate;
                    // Keeps only the text after the last backslash as the stored name.
                    var FileName = myFileDialog.FileName.Split('\\');
                    file.fileName = FileName[FileName.Length - 1];
                    // Loads the chosen file's content into fileData through
                    // Fileing().imageToStream.
                    file.fileData = new Fileing().imageToStream(myFileDialog.FileName);
                    // An index outside 0 to 3 leaves fileGroup at its default value.
                    switch (win._selectedIndex)
                    {
                        case 0:
                            file.fileGroup = fileGroup.MAP;
                            break;
                        case 1:
                            file.fileGroup = fileGroup.PIECE_BEFORE;
                            break;
                        case 2:
                            file.fileGroup = fileGroup.PIECE_DURING;
                            break;
                        case 3:
                            file.fileGroup = fileGroup.PIECE_AFTER;
                            break;
                    }
                    if (pageTypeLoad == 1) listNewFile.Clear();
                    listNewFile.Add(file);
                    showFileList();
                }
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = false;
            this.Close();
        }

        private void btnAddRequest_Click(object sender, RoutedEventArgs e)
        {
            winResult.ok = true;
            this.Close();
        }

        private void btnFileRemove_Click(object sender, RoutedEventArgs e)
        {
            // The new-files grid is checked first, so when both grids have a selection only the
            // new file is removed.
            int currentId = getCurrentFileNewId();
            if (currentId != 0)
            {
                List<EAtachFile> getValue = listNewFile.Where(i => i.id == currentId).ToList();
                if (getValue.Count == 1)
                {
                    listNewFile.Remove(getValue.Single());
                    showFileList();
                }
            }
            else
            {
                currentId = getCurrentFileIOldId();
                if (currentId != 0)
                {
                    List<EAtachFile> getValue = listOldFile.Where(i => i.id == currentId).ToList();
                    if (getValue.Count == 1)
                    {
                        // Moved into listDelFile before it leaves listOldFile, so the removal
                        // stays on record for the caller.
                        listDelFile.Add(getValue.Single());
                        listOldFile.Remove(getValue.Single());
                        showFileList();
                    }
                }
                else
                {
                    winParent.message = "هیچ فایلی انتخاب نشده است";
                }
            }
        }

        private void dgvFileListOld_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // Both grids are read-only: every cell edit is cancelled.
            e.Cancel = true;
        }

        private void dgvFileListNew_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = true;
        }
    }
}
