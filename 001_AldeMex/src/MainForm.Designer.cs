namespace AldeMex
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.btnSync = new System.Windows.Forms.Button();
            this.btnSettings = new System.Windows.Forms.Button();
            this.btnWizard = new System.Windows.Forms.Button();
            this.lblCalendar = new System.Windows.Forms.Label();
            this.lblContacts = new System.Windows.Forms.Label();
            this.lblTasks = new System.Windows.Forms.Label();
            this.lblNotebook = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.progressSync = new System.Windows.Forms.ProgressBar();
            this.tbMessages = new System.Windows.Forms.TextBox();
            this.btnLogEvents = new System.Windows.Forms.Button();
            this.btnLogContacts = new System.Windows.Forms.Button();
            this.btnLogTasks = new System.Windows.Forms.Button();
            this.btnLogNotebook = new System.Windows.Forms.Button();
            this.btnLogFull = new System.Windows.Forms.Button();
            this.btnIndexViewer = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnAbout = new System.Windows.Forms.Button();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.trayMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miShowHide = new System.Windows.Forms.ToolStripMenuItem();
            this.miSync = new System.Windows.Forms.ToolStripMenuItem();
            this.miSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.autoSyncTimer = new System.Windows.Forms.Timer(this.components);
            this.trayMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSync
            // 
            this.btnSync.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSync.Location = new System.Drawing.Point(12, 12);
            this.btnSync.Name = "btnSync";
            this.btnSync.Size = new System.Drawing.Size(230, 32);
            this.btnSync.TabIndex = 0;
            this.btnSync.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSync.UseVisualStyleBackColor = true;
            this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSettings.Location = new System.Drawing.Point(248, 12);
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(120, 32);
            this.btnSettings.TabIndex = 1;
            this.btnSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnSettings.UseVisualStyleBackColor = true;
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // btnWizard
            // 
            this.btnWizard.Location = new System.Drawing.Point(374, 12);
            this.btnWizard.Name = "btnWizard";
            this.btnWizard.Size = new System.Drawing.Size(170, 32);
            this.btnWizard.TabIndex = 2;
            this.btnWizard.UseVisualStyleBackColor = true;
            this.btnWizard.Click += new System.EventHandler(this.btnWizard_Click);
            // 
            // lblCalendar, lblContacts, lblTasks, lblNotebook: the parts, grey when not synced
            // 
            this.lblCalendar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCalendar.Location = new System.Drawing.Point(12, 54);
            this.lblCalendar.Name = "lblCalendar";
            this.lblCalendar.Size = new System.Drawing.Size(128, 22);
            this.lblCalendar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblContacts.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblContacts.Location = new System.Drawing.Point(146, 54);
            this.lblContacts.Name = "lblContacts";
            this.lblContacts.Size = new System.Drawing.Size(128, 22);
            this.lblContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTasks.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblTasks.Location = new System.Drawing.Point(280, 54);
            this.lblTasks.Name = "lblTasks";
            this.lblTasks.Size = new System.Drawing.Size(128, 22);
            this.lblTasks.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblNotebook.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblNotebook.Location = new System.Drawing.Point(414, 54);
            this.lblNotebook.Name = "lblNotebook";
            this.lblNotebook.Size = new System.Drawing.Size(130, 22);
            this.lblNotebook.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 84);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(532, 70);
            // 
            // progressSync
            // 
            this.progressSync.Location = new System.Drawing.Point(12, 158);
            this.progressSync.Name = "progressSync";
            this.progressSync.Size = new System.Drawing.Size(532, 14);
            // 
            // tbMessages
            // 
            this.tbMessages.Location = new System.Drawing.Point(12, 178);
            this.tbMessages.Multiline = true;
            this.tbMessages.Name = "tbMessages";
            this.tbMessages.ReadOnly = true;
            this.tbMessages.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbMessages.Size = new System.Drawing.Size(532, 114);
            this.tbMessages.TabIndex = 3;
            // 
            // log viewer and index viewer buttons
            // 
            this.btnLogEvents.Location = new System.Drawing.Point(12, 300);
            this.btnLogEvents.Name = "btnLogEvents";
            this.btnLogEvents.Size = new System.Drawing.Size(104, 26);
            this.btnLogEvents.TabIndex = 4;
            this.btnLogEvents.UseVisualStyleBackColor = true;
            this.btnLogEvents.Click += new System.EventHandler(this.btnLog_Click);
            this.btnLogContacts.Location = new System.Drawing.Point(122, 300);
            this.btnLogContacts.Name = "btnLogContacts";
            this.btnLogContacts.Size = new System.Drawing.Size(104, 26);
            this.btnLogContacts.TabIndex = 5;
            this.btnLogContacts.UseVisualStyleBackColor = true;
            this.btnLogContacts.Click += new System.EventHandler(this.btnLog_Click);
            this.btnLogTasks.Location = new System.Drawing.Point(232, 300);
            this.btnLogTasks.Name = "btnLogTasks";
            this.btnLogTasks.Size = new System.Drawing.Size(104, 26);
            this.btnLogTasks.TabIndex = 6;
            this.btnLogTasks.UseVisualStyleBackColor = true;
            this.btnLogTasks.Click += new System.EventHandler(this.btnLog_Click);
            this.btnLogNotebook.Location = new System.Drawing.Point(342, 300);
            this.btnLogNotebook.Name = "btnLogNotebook";
            this.btnLogNotebook.Size = new System.Drawing.Size(104, 26);
            this.btnLogNotebook.TabIndex = 7;
            this.btnLogNotebook.UseVisualStyleBackColor = true;
            this.btnLogNotebook.Click += new System.EventHandler(this.btnLog_Click);
            this.btnLogFull.Location = new System.Drawing.Point(452, 300);
            this.btnLogFull.Name = "btnLogFull";
            this.btnLogFull.Size = new System.Drawing.Size(92, 26);
            this.btnLogFull.TabIndex = 8;
            this.btnLogFull.UseVisualStyleBackColor = true;
            this.btnLogFull.Click += new System.EventHandler(this.btnLog_Click);
            this.btnIndexViewer.Location = new System.Drawing.Point(12, 334);
            this.btnIndexViewer.Name = "btnIndexViewer";
            this.btnIndexViewer.Size = new System.Drawing.Size(104, 26);
            this.btnIndexViewer.TabIndex = 9;
            this.btnIndexViewer.UseVisualStyleBackColor = true;
            this.btnIndexViewer.Click += new System.EventHandler(this.btnIndexViewer_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUpdate.Location = new System.Drawing.Point(232, 334);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(214, 26);
            this.btnUpdate.TabIndex = 10;
            this.btnUpdate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // btnAbout
            // 
            this.btnAbout.Location = new System.Drawing.Point(452, 334);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new System.Drawing.Size(92, 26);
            this.btnAbout.TabIndex = 11;
            this.btnAbout.UseVisualStyleBackColor = true;
            this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
            // 
            // trayMenu
            // 
            this.trayMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.miShowHide, this.miSync, this.miSettings });
            this.trayMenu.Name = "trayMenu";
            this.miShowHide.Name = "miShowHide";
            this.miShowHide.Click += new System.EventHandler(this.miShowHide_Click);
            this.miSync.Name = "miSync";
            this.miSync.Click += new System.EventHandler(this.btnSync_Click);
            this.miSettings.Name = "miSettings";
            this.miSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.trayMenu;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // autoSyncTimer: checks once a minute whether an automatic sync or update check is due
            // 
            this.autoSyncTimer.Interval = 60000;
            this.autoSyncTimer.Tick += new System.EventHandler(this.autoSyncTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(556, 372);
            this.Controls.Add(this.btnSync);
            this.Controls.Add(this.btnSettings);
            this.Controls.Add(this.btnWizard);
            this.Controls.Add(this.lblCalendar);
            this.Controls.Add(this.lblContacts);
            this.Controls.Add(this.lblTasks);
            this.Controls.Add(this.lblNotebook);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progressSync);
            this.Controls.Add(this.tbMessages);
            this.Controls.Add(this.btnLogEvents);
            this.Controls.Add(this.btnLogContacts);
            this.Controls.Add(this.btnLogTasks);
            this.Controls.Add(this.btnLogNotebook);
            this.Controls.Add(this.btnLogFull);
            this.Controls.Add(this.btnIndexViewer);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnAbout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AldeMex";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.trayMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnSync;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.Button btnWizard;
        private System.Windows.Forms.Label lblCalendar;
        private System.Windows.Forms.Label lblContacts;
        private System.Windows.Forms.Label lblTasks;
        private System.Windows.Forms.Label lblNotebook;
        internal System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ProgressBar progressSync;
        private System.Windows.Forms.TextBox tbMessages;
        private System.Windows.Forms.Button btnLogEvents;
        private System.Windows.Forms.Button btnLogContacts;
        private System.Windows.Forms.Button btnLogTasks;
        private System.Windows.Forms.Button btnLogNotebook;
        private System.Windows.Forms.Button btnLogFull;
        private System.Windows.Forms.Button btnIndexViewer;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Button btnAbout;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip trayMenu;
        private System.Windows.Forms.ToolStripMenuItem miShowHide;
        private System.Windows.Forms.ToolStripMenuItem miSync;
        private System.Windows.Forms.ToolStripMenuItem miSettings;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Timer autoSyncTimer;
    }
}
