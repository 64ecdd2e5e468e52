/*
 * Lists the files in the folder of one named log4net file appender and shows the chosen file's
 * text. On load, GetFileNames uses GetLogPath to find the folder. It wraps each file in a CFile,
 * sorts newest first with CFileComparier and binds the list to gridFiles. Selecting a row reads
 * that file into tbViewer, and TextChanged then scrolls to its end. The grid's context menu copies
 * the selected path or opens the log folder, and both use the same folder lookup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using ValbeRix;
using log4net;
using log4net.Appender;

namespace AldeMex
{
    public class LogViewer : Form
    {
        /// <summary>
        /// Name of the log4net appender whose folder is listed; it also picks the window caption.
        /// </summary>
        private readonly string _logAppenderName;
        private static readonly ILog _log = LogManager.GetLogger(typeof(LogViewer));
        /// <summary>
        /// Set by KeyDown on Ctrl+A and cleared by the next KeyPress, which it suppresses.
        /// </summary>
        private bool keyHandled = false;
        /// <summary>
        /// Limits the scroll-to-end in Activated to the first activation.
        /// </summary>
        private bool firstHit = true;
        private System.Windows.Forms.DataGridView gridFiles;
        private System.Windows.Forms.SplitContainer splitCont1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem copyLogPathToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openLogFolderToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn FullPath;
        private System.Windows.Forms.DataGridViewTextBoxColumn Modified;
        internal System.Windows.Forms.TextBox tbViewer;
        private System.ComponentModel.IContainer components = null;

        public LogViewer(string logAppenderName)
		{
            InitializeComponent();
            _logAppenderName = logAppenderName;
            // Exact name matches pick a caption; any other name, including null, gets the full-log
            // caption.
            if (_logAppenderName == "StatFileAppender") this.Text = Lang.F8_Log_ViewerEvents;
            else if (_logAppenderName == "StatFileContactsAppender") this.Text = Lang.F8_Log_ViewerContacts;
            else if (_logAppenderName == "StatFileTasksAppender") this.Text = Lang.F8_Log_ViewerTasks;
            else if (_logAppenderName == "StatFileDocsAppender") this.Text = Lang.F8_Log_ViewerNotebook;
            else this.Text = Lang.F8_Log_ViewerFull;
        }

        private void LogViewer_Load(object sender, EventArgs e)
        {
            try
            {
                List<CFile> names = GetFileNames();
                // Sorted in place before binding, so the grid shows the newest file first.
                names.Sort(new CFileComparier());
                gridFiles.DataSource = names;
                // Column 0 is FileName, the only visible column, and its header is set after
                // binding.
                gridFiles.Columns[0].HeaderText = Lang.F8_Log_ViewerColTitle;
            }
            catch (Exception ex)
            {
                _log.Error("Error while loading form", ex);
                MessageBox.Show(String.Format("Error while loading form ({0}).", ex.Message), Lang.Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Outside the try, so the menu texts are set even when listing the files fails.
            copyLogPathToolStripMenuItem.Text = Lang.F8_Log_ViewerCopyLogPath;
            openLogFolderToolStripMenuItem.Text = Lang.F8_Log_ViewerOpenLogFolder;
        }

        private List<CFile> GetFileNames()
        {
            List<CFile> matches = new List<CFile>();

            // Get the files in log folder
            string path = GetLogPath();
            string[] files;
            try
            {
                files = Directory.GetFiles(path);
            }
            catch (DirectoryNotFoundException) { return matches; }
            foreach (string file in files)
            {
                FileInfo info = new FileInfo(file);
                // Stores the bare name, the full path and the last write time, which the grid
                // columns bind to as FileName, FilePath and Modified.
                matches.Add(new CFile(info.Name, file, info.LastWriteTime));
            }

            return matches;
        }

        private string GetLogPath()
        {
            // Scans every appender in the logger's repository and takes the first FileAppender
            // whose Name matches and whose File is set; if none matches, the result is an empty
            // string.
            foreach (log4net.Appender.IAppender appender in _log.Logger.Repository.GetAppenders())
            {
                log4net.Appender.FileAppender fa = appender as log4net.Appender.FileAppender;
                if (fa != null)
                {
                    if (!String.IsNullOrEmpty(fa.File) && fa.Name == _logAppenderName)
                    {
                        return Path.GetDirectoryName(fa.File);
                    }
                }
            }
            return String.Empty;
        }

        private void gridFiles_SelectionChanged(object sender, EventArgs e)
        {
            // Declared outside the try so the error message can name the file; it stays empty if
            // the failure comes before the path is built.
            string filename = "";
            try
            {
                DataGridView dgv = sender as DataGridView;
                if (dgv == null) return;
                DataGridViewSelectedCellCollection selectedCells = dgv.SelectedCells;
                if (selectedCells.Count < 1) return;
                string path = GetLogPath();
                // Only the file name part of the second selected cell's value is kept and joined
                // to the current log folder.
                filename = Path.Combine(path, Path.GetFileName((string)selectedCells[1].Value));
                // FileShare.ReadWrite lets the file be read while a log writer still has it open
                // for writing.
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader sr = new StreamReader(fs))
                {
                    tbViewer.Text = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                _log.ErrorFormat("Error while opening log file: {0}, error: {1}", filename, ex.Message);
                MessageBox.Show(String.Format("Error while opening log file: {0} ({1})", filename, ex.Message), Lang.Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);                
            }
        }

        private void tbViewer_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (keyHandled)
            {
                // Swallows the character that the Ctrl+A keystroke produces, so the TextBox does
                // not process it after SelectAll.
                e.Handled = true;
                keyHandled = false;
            }
        }

        private void tbViewer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                tbViewer.SelectAll();
                keyHandled = true;
            }
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }

        private void copyLogPathToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                DataGridViewSelectedCellCollection selectedCells = gridFiles.SelectedCells;
                if (selectedCells.Count < 1) return;
                // Copies the second selected cell's value, cast to string, as shown in the grid.
                Clipboard.SetText((string)selectedCells[1].Value);
            }
            catch (Exception ex)
            {
                if (_log.IsErrorEnabled)
                    _log.Error(ex);
                MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void openLogFolderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the folder returned by GetLogPath with the shell; any failure is logged
                // with its stack trace and shown.
                Process.Start(GetLogPath());
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message + "\n" + ex.StackTrace);
                MessageBox.Show(ex.Message, Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void CancelViewer_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tbViewer_TextChanged(object sender, EventArgs e)
        {
            tbViewer.Focus();
            // Moving the caret to the end and scrolling to it shows the last lines of each newly
            // loaded file.
            tbViewer.SelectionStart = tbViewer.Text.Length;
            tbViewer.ScrollToCaret();
        }

        private void LogViewer_VisibleChanged(object sender, EventArgs e)
        {
            
        }

        private void LogViewer_Activated(object sender, EventArgs e)
        {
            // The same scroll-to-end is done once when the form is first activated, and firstHit
            // then blocks it on later activations.
            if (firstHit)
            {
                tbViewer.Focus();
                tbViewer.SelectionStart = tbViewer.Text.Length;
                tbViewer.ScrollToCaret();
                firstHit = false;
            }
        }

        private void LogViewer_KeyDown(object sender, KeyEventArgs e)
        {
            // With KeyPreview on, this form-level handler sees Escape before tbViewer's own
            // handler.
            if (e.KeyCode == Keys.Escape) Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogViewer));
            this.gridFiles = new System.Windows.Forms.DataGridView();
            this.FileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FullPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Modified = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyLogPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLogFolderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tbViewer = new System.Windows.Forms.TextBox();
            this.splitCont1 = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.gridFiles)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.splitCont1.Panel1.SuspendLayout();
            this.splitCont1.Panel2.SuspendLayout();
            this.splitCont1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridFiles
            // 
            this.gridFiles.AllowUserToAddRows = false;
            this.gridFiles.AllowUserToDeleteRows = false;
            this.gridFiles.BackgroundColor = System.Drawing.SystemColors.Window;
            this.gridFiles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridFiles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FileName,
            this.FullPath,
            this.Modified});
            this.gridFiles.ContextMenuStrip = this.contextMenuStrip1;
            this.gridFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridFiles.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.gridFiles.Location = new System.Drawing.Point(0, 0);
            this.gridFiles.MultiSelect = false;
            this.gridFiles.Name = "gridFiles";
            this.gridFiles.ReadOnly = true;
            this.gridFiles.RowHeadersVisible = false;
            this.gridFiles.RowTemplate.ReadOnly = true;
            this.gridFiles.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.gridFiles.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.gridFiles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridFiles.ShowCellErrors = false;
            this.gridFiles.ShowEditingIcon = false;
            this.gridFiles.Size = new System.Drawing.Size(146, 336);
            this.gridFiles.TabIndex = 0;
            this.gridFiles.SelectionChanged += new System.EventHandler(this.gridFiles_SelectionChanged);
            // 
            // FileName
            // 
            this.FileName.DataPropertyName = "FileName";
            this.FileName.FillWeight = 300F;
            this.FileName.HeaderText = "Files";
            this.FileName.Name = "FileName";
            this.FileName.ReadOnly = true;
            this.FileName.Width = 300;
            // 
            // FullPath
            // 
            this.FullPath.DataPropertyName = "FilePath";
            this.FullPath.HeaderText = "Full Path";
            this.FullPath.Name = "FullPath";
            this.FullPath.ReadOnly = true;
            this.FullPath.Visible = false;
            // 
            // Modified
            // 
            this.Modified.DataPropertyName = "Modified";
            this.Modified.HeaderText = "Modified";
            this.Modified.Name = "Modified";
            this.Modified.ReadOnly = true;
            this.Modified.Visible = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyLogPathToolStripMenuItem,
            this.openLogFolderToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(163, 48);
            // 
            // copyLogPathToolStripMenuItem
            // 
            this.copyLogPathToolStripMenuItem.Name = "copyLogPathToolStripMenuItem";
            this.copyLogPathToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.copyLogPathToolStripMenuItem.Text = "Copy Log Path";
            this.copyLogPathToolStripMenuItem.Click += new System.EventHandler(this.copyLogPathToolStripMenuItem_Click);
            // 
            // openLogFolderToolStripMenuItem
            // 
            this.openLogFolderToolStripMenuItem.Name = "openLogFolderToolStripMenuItem";
            this.openLogFolderToolStripMenuItem.Size = new System.Drawing.Size(162, 22);
            this.openLogFolderToolStripMenuItem.Text = "Open Log Folder";
            this.openLogFolderToolStripMenuItem.Click += new System.EventHandler(this.openLogFolderToolStripMenuItem_Click);
            // 
            // tbViewer
            // 
            this.tbViewer.BackColor = System.Drawing.SystemColors.Window;
            this.tbViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbViewer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbViewer.HideSelection = false;
            this.tbViewer.Location = new System.Drawing.Point(0, 0);
            this.tbViewer.Multiline = true;
            this.tbViewer.Name = "tbViewer";
            this.tbViewer.ReadOnly = true;
            this.tbViewer.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbViewer.Size = new System.Drawing.Size(596, 336);
            this.tbViewer.TabIndex = 1;
            this.tbViewer.TextChanged += new System.EventHandler(this.tbViewer_TextChanged);
            this.tbViewer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbViewer_KeyDown);
            this.tbViewer.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbViewer_KeyPress);
            // 
            // splitCont1
            // 
            this.splitCont1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitCont1.Location = new System.Drawing.Point(0, 0);
            this.splitCont1.Name = "splitCont1";
            // 
            // splitCont1.Panel1
            // 
            this.splitCont1.Panel1.Controls.Add(this.gridFiles);
            // 
            // splitCont1.Panel2
            // 
            this.splitCont1.Panel2.Controls.Add(this.tbViewer);
            this.splitCont1.Size = new System.Drawing.Size(746, 336);
            this.splitCont1.SplitterDistance = 146;
            this.splitCont1.TabIndex = 2;
            // 
            // LogViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(746, 336);
            this.Controls.Add(this.splitCont1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "LogViewer";
            this.ShowInTaskbar = false;
            this.Text = "Log Viewer";
            this.Load += new System.EventHandler(this.LogViewer_Load);
            this.Activated += new System.EventHandler(this.LogViewer_Activated);
            this.VisibleChanged += new System.EventHandler(this.LogViewer_VisibleChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LogViewer_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.gridFiles)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.splitCont1.Panel1.ResumeLayout(false);
            this.splitCont1.Panel2.ResumeLayout(false);
            this.splitCont1.Panel2.PerformLayout();
            this.splitCont1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }

    /// <summary>
    /// Read-only record of one log file, whose property names match the grid columns'
    /// DataPropertyName values.
    /// </summary>
    class CFile
    {
        private string _fileName;
        private string _filePath;
        private DateTime _modified;

        public CFile(string fileName, string filePath, DateTime modified)
        {
            _fileName = fileName;
            _filePath = filePath;
            _modified = modified;
        }

        public string FileName { get { return _fileName; } }
        public string FilePath { get { return _filePath; } }
        public DateTime Modified { get { return _modified; } }
    }

    class CFileComparier : IComparer<CFile>
    {
        /// <summary>
        /// The order is reversed so newer files sort first: a file written at 10:00 against one
        /// written at 09:00 returns -1, so the 10:00 file goes first, and equal times return 0.
        /// </summary>
        public int Compare(CFile file1, CFile file2)
        {
            if (file1.Modified < file2.Modified) return 1;
            else if (file1.Modified > file2.Modified) return -1;
            else return 0;
        }
    }
}
