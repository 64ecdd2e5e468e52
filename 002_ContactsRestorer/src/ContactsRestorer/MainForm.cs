/*
 * Lets the user pick a contact backup file, browse its contacts in a grid and restore the checked
 * ones. Load creates the Restorer and fills the combo box from the backup file list. Choosing a
 * file loads its contacts, the search box filters them, and the restore button passes the checked
 * rows' paths and a progress callback to the Restorer. Every handler relies on Load having set
 * _restorer and files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using IxleVio;
using log4net;

namespace ContactsRestorer
{
    public class MainForm : Form
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(MainForm));
        
        /// <summary>
        /// The combo box's SelectedIndex is used as an index into this list, so its order must
        /// match the items added from GetViewFiles.
        /// </summary>
        private List<string> files;
        private Restorer _restorer;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView contactsGridView;
        private System.Windows.Forms.Button RestoreContacts;
        private System.Windows.Forms.Button DeselectAll;
        private System.Windows.Forms.Button SelectAll;
        private System.Windows.Forms.DataGridViewTextBoxColumn FilePath;
        private System.Windows.Forms.DataGridViewCheckBoxColumn cbColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn contactColumn;
        private System.Windows.Forms.ComboBox backupFileSelector;
        private System.Windows.Forms.Label numberOfContactsLabel;
        private System.Windows.Forms.TextBox searchTextBox;
        private System.Windows.Forms.CheckBox restorePhotosCheckBox;
        private System.Windows.Forms.ProgressBar progressBar;
        
        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            _restorer = new Restorer(this);
            files = Restorer.GetBackupFiles();
            var viewFiles = Restorer.GetViewFiles(files);
            backupFileSelector.Items.AddRange(viewFiles.ToArray());
            // A one-item placeholder source keeps the grid bound until a backup file is chosen.
            contactsGridView.DataSource = new List<string>() {""};
        }

        private void SelectAll_Click(object sender, EventArgs e)
        {
            // Only the rows of the current data source change, so after a search this checks just
            // the filtered contacts.
            foreach (DataGridViewRow row in contactsGridView.Rows)
            {
                // The checkbox cell is bound to the bool GridContact.CbColumn, so booleans are
                // written (Mono's grid does not convert the strings "true"/"false" for it).
                row.Cells[1].Value = true;
            }
        }

        private void DeselectAll_Click(object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in contactsGridView.Rows)
            {
                row.Cells[1].Value = false;
            }
        }

        private void RestoreContacts_Click(object sender, EventArgs e)
        {
            var contactCount = 0;
            var selectedContacts = new List<string>();
            progressBar.Value = 0;
            progressBar.Minimum = 0;
            foreach (DataGridViewRow row in contactsGridView.Rows)
            {
                // Both value forms pass this test. A bool true gives "True", which is lowered to
                // "true", and the column's string TrueValue matches as it is. Empty cells give
                // null and are skipped.
                if (row.Cells[1].Value?.ToString().ToLower() == "true")
                {
                    // Column 0 is the hidden FilePath column bound to Path, so paths are sent
                    // rather than display names.
                    selectedContacts.Add(row.Cells[0].EditedFormattedValue.ToString());
                    // Rows are unchecked as they are collected, so a second click does not send
                    // them again.
                    row.Cells[1].Value = false;
                    contactCount++;
                }
            }

            // With three checked rows the maximum is 3, and each call of the callback moves the
            // bar forward by its argument.
            progressBar.Maximum = contactCount;
            Func<int, bool> reportProgress = (x) =>
            {
                progressBar.Increment(x);
                return true;
            };
            if (_restorer.RestoreContacts(selectedContacts, restorePhotosCheckBox.Checked, reportProgress))
                MessageBox.Show(this, $"Restored contacts count: {contactCount}", "AldeMex Restorer", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void backupFileSelector_SelectedIndexChanged(object sender, EventArgs e)
        {
            _restorer.ChangeContacts(files[backupFileSelector.SelectedIndex].ToString());
            contactsGridView.DataSource = new List<GridContact>(_restorer.GridContacts);
            numberOfContactsLabel.Text = "Overall contacts in file: " + _restorer.GridContacts.Count;
        }

        private void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            // The match is case-sensitive, and an empty box matches every contact.
            contactsGridView.DataSource = _restorer.GridContacts.Where(x => x.ContactColumn.Contains(searchTextBox.Text))
                .ToList();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The column order fixes the indexes the handlers use: 0 is the path, 1 the checkbox and 2
        /// the contact.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.contactsGridView = new System.Windows.Forms.DataGridView();
            this.FilePath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cbColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.contactColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RestoreContacts = new System.Windows.Forms.Button();
            this.DeselectAll = new System.Windows.Forms.Button();
            this.SelectAll = new System.Windows.Forms.Button();
            this.backupFileSelector = new System.Windows.Forms.ComboBox();
            this.numberOfContactsLabel = new System.Windows.Forms.Label();
            this.searchTextBox = new System.Windows.Forms.TextBox();
            this.restorePhotosCheckBox = new System.Windows.Forms.CheckBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.contactsGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // contactsGridView
            // 
            this.contactsGridView.AllowUserToAddRows = false;
            this.contactsGridView.AllowUserToDeleteRows = false;
            this.contactsGridView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.contactsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.contactsGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FilePath,
            this.cbColumn,
            this.contactColumn});
            this.contactsGridView.Location = new System.Drawing.Point(10, 68);
            this.contactsGridView.MultiSelect = false;
            this.contactsGridView.Name = "contactsGridView";
            this.contactsGridView.Size = new System.Drawing.Size(362, 436);
            this.contactsGridView.TabIndex = 4;
            this.contactsGridView.VirtualMode = true;
            // 
            // FilePath
            // 
            this.FilePath.DataPropertyName = "Path";
            this.FilePath.HeaderText = "FilePath";
            this.FilePath.Name = "FilePath";
            this.FilePath.Visible = false;
            // 
            // cbColumn
            // 
            this.cbColumn.DataPropertyName = "CbColumn";
            this.cbColumn.FalseValue = "false";
            this.cbColumn.HeaderText = "";
            this.cbColumn.MinimumWidth = 15;
            this.cbColumn.Name = "cbColumn";
            this.cbColumn.ToolTipText = "Select contacts to restore";
            this.cbColumn.TrueValue = "true";
            this.cbColumn.Width = 30;
            // 
            // contactColumn
            // 
            this.contactColumn.DataPropertyName = "ContactColumn";
            this.contactColumn.HeaderText = "Contacts";
            this.contactColumn.Name = "contactColumn";
            this.contactColumn.ReadOnly = true;
            this.contactColumn.ToolTipText = "Contacts list";
            this.contactColumn.Width = 300;
            // 
            // RestoreContacts
            // 
            this.RestoreContacts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.RestoreContacts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.RestoreContacts.Location = new System.Drawing.Point(393, 127);
            this.RestoreContacts.Name = "RestoreContacts";
            this.RestoreContacts.Size = new System.Drawing.Size(181, 23);
            this.RestoreContacts.TabIndex = 7;
            this.RestoreContacts.Text = "Restore Contacts to Google";
            this.RestoreContacts.UseVisualStyleBackColor = true;
            this.RestoreContacts.Click += new System.EventHandler(this.RestoreContacts_Click);
            // 
            // DeselectAll
            // 
            this.DeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.DeselectAll.Location = new System.Drawing.Point(393, 97);
            this.DeselectAll.Name = "DeselectAll";
            this.DeselectAll.Size = new System.Drawing.Size(181, 23);
            this.DeselectAll.TabIndex = 6;
            this.DeselectAll.Text = "Deselect All";
            this.DeselectAll.UseVisualStyleBackColor = true;
            this.DeselectAll.Click += new System.EventHandler(this.DeselectAll_Click);
            // 
            // SelectAll
            // 
            this.SelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SelectAll.Location = new System.Drawing.Point(393, 68);
            this.SelectAll.Name = "SelectAll";
            this.SelectAll.Size = new System.Drawing.Size(181, 23);
            this.SelectAll.TabIndex = 5;
            this.SelectAll.Text = "Select All";
            this.SelectAll.UseVisualStyleBackColor = true;
            this.SelectAll.Click += new System.EventHandler(this.SelectAll_Click);
            // 
            // backupFileSelector
            // 
            this.backupFileSelector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.backupFileSelector.FormattingEnabled = true;
            this.backupFileSelector.Location = new System.Drawing.Point(12, 11);
            this.backupFileSelector.Name = "backupFileSelector";
            this.backupFileSelector.Size = new System.Drawing.Size(562, 21);
            this.backupFileSelector.TabIndex = 8;
            this.backupFileSelector.SelectedIndexChanged += new System.EventHandler(this.backupFileSelector_SelectedIndexChanged);
            // 
            // numberOfContactsLabel
            // 
            this.numberOfContactsLabel.AutoSize = true;
            this.numberOfContactsLabel.Location = new System.Drawing.Point(378, 491);
            this.numberOfContactsLabel.Name = "numberOfContactsLabel";
            this.numberOfContactsLabel.Size = new System.Drawing.Size(106, 13);
            this.numberOfContactsLabel.TabIndex = 9;
            this.numberOfContactsLabel.Text = "Number of contacts: ";
            // 
            // searchTextBox
            // 
            this.searchTextBox.Location = new System.Drawing.Point(12, 42);
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.Size = new System.Drawing.Size(360, 20);
            this.searchTextBox.TabIndex = 10;
            this.searchTextBox.Text = "Search...";
            this.searchTextBox.TextChanged += new System.EventHandler(this.searchTextBox_TextChanged);
            // 
            // restorePhotosCheckBox
            // 
            this.restorePhotosCheckBox.AutoSize = true;
            this.restorePhotosCheckBox.Location = new System.Drawing.Point(393, 45);
            this.restorePhotosCheckBox.Name = "restorePhotosCheckBox";
            this.restorePhotosCheckBox.Size = new System.Drawing.Size(98, 17);
            this.restorePhotosCheckBox.TabIndex = 11;
            this.restorePhotosCheckBox.Text = "Restore photos";
            this.restorePhotosCheckBox.UseVisualStyleBackColor = true;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(393, 156);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(181, 23);
            this.progressBar.TabIndex = 12;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(589, 516);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.restorePhotosCheckBox);
            this.Controls.Add(this.searchTextBox);
            this.Controls.Add(this.numberOfContactsLabel);
            this.Controls.Add(this.backupFileSelector);
            this.Controls.Add(this.contactsGridView);
            this.Controls.Add(this.RestoreContacts);
            this.Controls.Add(this.DeselectAll);
            this.Controls.Add(this.SelectAll);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "MainForm";
            this.Text = "AldeMex Conctact Restorer";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.contactsGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
