namespace AldeMex {
  using System.ComponentModel;
  using System.Windows.Forms;
  using System;
  using System.Drawing;
  using System.Security.Principal;
  using Microsoft.Win32;
  using log4net;
  using log4net.Appender;
  using log4net.Layout;
  using log4net.Repository.Hierarchy;
  using ValbeRix;
  using ValbeRix.Utils;

  partial class SettingsForm {
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponentPart5() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
      this.grpContSyncMode.Text = "Synchronization Mode";
      //
      // rbContTwoWay
      //
      this.rbContTwoWay.AutoSize = true;
      this.rbContTwoWay.Location = new System.Drawing.Point(153, 18);
      this.rbContTwoWay.Margin = new System.Windows.Forms.Padding(4);
      this.rbContTwoWay.Name = "rbContTwoWay";
      this.rbContTwoWay.Size = new System.Drawing.Size(77, 19);
      this.rbContTwoWay.TabIndex = 3;
      this.rbContTwoWay.TabStop = true;
      this.rbContTwoWay.Text = "Two Way";
      this.rbContTwoWay.UseVisualStyleBackColor = true;
      //
      // rbContOneWay
      //
      this.rbContOneWay.AutoSize = true;
      this.rbContOneWay.Location = new System.Drawing.Point(12, 18);
      this.rbContOneWay.Margin = new System.Windows.Forms.Padding(4);
      this.rbContOneWay.Name = "rbContOneWay";
      this.rbContOneWay.Size = new System.Drawing.Size(77, 19);
      this.rbContOneWay.TabIndex = 2;
      this.rbContOneWay.TabStop = true;
      this.rbContOneWay.Text = "One Way";
      this.rbContOneWay.UseVisualStyleBackColor = true;
      this.rbContOneWay.CheckedChanged += new System.EventHandler(this.rbCont_CheckedChanged);
      //
      // lblContSyncModeDesc
      //
      this.lblContSyncModeDesc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblContSyncModeDesc.Location = new System.Drawing.Point(21, 274);
      this.lblContSyncModeDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblContSyncModeDesc.Name = "lblContSyncModeDesc";
      this.lblContSyncModeDesc.Size = new System.Drawing.Size(427, 37);
      this.lblContSyncModeDesc.TabIndex = 20;
      this.lblContSyncModeDesc.Text = "Sync Mode Desc";
      //
      // pnlContTwoWay
      //
      this.pnlContTwoWay.Controls.Add(this.grpContTwoWayOnConflict);
      this.pnlContTwoWay.Location = new System.Drawing.Point(21, 150);
      this.pnlContTwoWay.Margin = new System.Windows.Forms.Padding(4);
      this.pnlContTwoWay.Name = "pnlContTwoWay";
      this.pnlContTwoWay.Size = new System.Drawing.Size(435, 117);
      this.pnlContTwoWay.TabIndex = 22;
      //
      // grpContTwoWayOnConflict
      //
      this.grpContTwoWayOnConflict.Controls.Add(this.rbContTwoWayConflictGoogle);
      this.grpContTwoWayOnConflict.Controls.Add(this.rbContTwoWayConflictLotus);
      this.grpContTwoWayOnConflict.Controls.Add(this.rbContTwoWayConflictNewer);
      this.grpContTwoWayOnConflict.Location = new System.Drawing.Point(0, 0);
      this.grpContTwoWayOnConflict.Margin = new System.Windows.Forms.Padding(4);
      this.grpContTwoWayOnConflict.Name = "grpContTwoWayOnConflict";
      this.grpContTwoWayOnConflict.Padding = new System.Windows.Forms.Padding(4);
      this.grpContTwoWayOnConflict.Size = new System.Drawing.Size(427, 111);
      this.grpContTwoWayOnConflict.TabIndex = 1;
      this.grpContTwoWayOnConflict.TabStop = false;
      this.grpContTwoWayOnConflict.Text = "Conflict Handling";
      //
      // rbContTwoWayConflictGoogle
      //
      this.rbContTwoWayConflictGoogle.AutoSize = true;
      this.rbContTwoWayConflictGoogle.Location = new System.Drawing.Point(12, 81);
      this.rbContTwoWayConflictGoogle.Margin = new System.Windows.Forms.Padding(4);
      this.rbContTwoWayConflictGoogle.Name = "rbContTwoWayConflictGoogle";
      this.rbContTwoWayConflictGoogle.Size = new System.Drawing.Size(68, 19);
      this.rbContTwoWayConflictGoogle.TabIndex = 12;
      this.rbContTwoWayConflictGoogle.TabStop = true;
      this.rbContTwoWayConflictGoogle.Text = "Google";
      this.rbContTwoWayConflictGoogle.UseVisualStyleBackColor = true;
      this.rbContTwoWayConflictGoogle.CheckedChanged += new System.EventHandler(this.rbCont_CheckedChanged);
      //
      // rbContTwoWayConflictLotus
      //
      this.rbContTwoWayConflictLotus.AutoSize = true;
      this.rbContTwoWayConflictLotus.Location = new System.Drawing.Point(12, 53);
      this.rbContTwoWayConflictLotus.Margin = new System.Windows.Forms.Padding(4);
      this.rbContTwoWayConflictLotus.Name = "rbContTwoWayConflictLotus";
      this.rbContTwoWayConflictLotus.Size = new System.Drawing.Size(60, 19);
      this.rbContTwoWayConflictLotus.TabIndex = 11;
      this.rbContTwoWayConflictLotus.TabStop = true;
      this.rbContTwoWayConflictLotus.Text = "Notes";
      this.rbContTwoWayConflictLotus.UseVisualStyleBackColor = true;
      this.rbContTwoWayConflictLotus.CheckedChanged += new System.EventHandler(this.rbCont_CheckedChanged);
      //
      // rbContTwoWayConflictNewer
      //
      this.rbContTwoWayConflictNewer.AutoSize = true;
      this.rbContTwoWayConflictNewer.Location = new System.Drawing.Point(12, 25);
      this.rbContTwoWayConflictNewer.Margin = new System.Windows.Forms.Padding(4);
      this.rbContTwoWayConflictNewer.Name = "rbContTwoWayConflictNewer";
      this.rbContTwoWayConflictNewer.Size = new System.Drawing.Size(64, 19);
      this.rbContTwoWayConflictNewer.TabIndex = 10;
      this.rbContTwoWayConflictNewer.TabStop = true;
      this.rbContTwoWayConflictNewer.Text = "Newer";
      this.rbContTwoWayConflictNewer.UseVisualStyleBackColor = true;
      this.rbContTwoWayConflictNewer.CheckedChanged += new System.EventHandler(this.rbCont_CheckedChanged);
      //
      // lblContacts
      //
      this.lblContacts.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lblContacts.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.lblContacts.ImageKey = "contacts";
      this.lblContacts.ImageList = this.imgList;
      this.lblContacts.Location = new System.Drawing.Point(17, 12);
      this.lblContacts.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblContacts.Name = "lblContacts";
      this.lblContacts.Size = new System.Drawing.Size(427, 36);
      this.lblContacts.TabIndex = 9;
      this.lblContacts.Text = "Contacts";
      this.lblContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      //
      // label18
      //
      this.label18.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.label18.Location = new System.Drawing.Point(21, 55);
      this.label18.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label18.Name = "label18";
      this.label18.Size = new System.Drawing.Size(427, 2);
      this.label18.TabIndex = 10;
      //
      // btnOK
      //
      this.btnOK.Location = new System.Drawing.Point(459, 654);
      this.btnOK.Margin = new System.Windows.Forms.Padding(4);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(117, 31);
      this.btnOK.TabIndex = 2;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      //
      // btnCancel
      //
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(584, 654);
      this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(117, 31);
      this.btnCancel.TabIndex = 3;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      //
      // btnAbout
      //
      this.btnAbout.Location = new System.Drawing.Point(21, 654);
      this.btnAbout.Margin = new System.Windows.Forms.Padding(4);
      this.btnAbout.Name = "btnAbout";
      this.btnAbout.Size = new System.Drawing.Size(147, 31);
      this.btnAbout.TabIndex = 4;
      this.btnAbout.Text = "About";
      this.btnAbout.UseVisualStyleBackColor = true;
      this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
      //
      // btnWizard
      //
      this.btnWizard.Location = new System.Drawing.Point(180, 654);
      this.btnWizard.Margin = new System.Windows.Forms.Padding(4);
      this.btnWizard.Name = "btnWizard";
      this.btnWizard.Size = new System.Drawing.Size(196, 31);
      this.btnWizard.TabIndex = 5;
      this.btnWizard.Text = "Configuration Wizard";
      this.btnWizard.UseVisualStyleBackColor = true;
      this.btnWizard.Click += new System.EventHandler(this.btnWizard_Click);
      //
      // SettingsForm
      //
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(715, 698);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.btnWizard);
      this.Controls.Add(this.btnAbout);
      this.Controls.Add(this.grpSettings);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.Margin = new System.Windows.Forms.Padding(4);
      this.MaximizeBox = false;
      this.MinimumSize = new System.Drawing.Size(730, 735);
      this.Name = "SettingsForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Settings";
      this.Load += new System.EventHandler(this.SettingsForm_Load);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SettingsForm_KeyDown);
      this.grpSettings.ResumeLayout(false);
      this.grpSettingsTab.ResumeLayout(false);
      this.grpSettingsTab.PerformLayout();
      this.pnlContLotus.ResumeLayout(false);
      this.gbContGrpType.ResumeLayout(false);
      this.gbContGrpType.PerformLayout();
      this.grpContLotABPath.ResumeLayout(false);
      this.grpContLotABPath.PerformLayout();
      this.grpContLotABType.ResumeLayout(false);
      this.grpContLotABType.PerformLayout();
      this.pnlContFilter.ResumeLayout(false);
      this.gbFilter.ResumeLayout(false);
      this.gbFilter.PerformLayout();
      this.pnlGeneral.ResumeLayout(false);
      this.pnlGeneral.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numSyncInterval)).EndInit();
      this.gbCleaningOldData.ResumeLayout(false);
      this.gbCleaningOldData.PerformLayout();
      this.gbTrayDblClick.ResumeLayout(false);
      this.gbTrayDblClick.PerformLayout();
      this.pnlNetwork.ResumeLayout(false);
      this.pnlNetwork.PerformLayout();
      this.grpProxyAuth.ResumeLayout(false);
      this.grpProxyAuth.PerformLayout();
      this.grpProxyType.ResumeLayout(false);
      this.grpProxyType.PerformLayout();
      this.pnlUpdates.ResumeLayout(false);
      this.pnlUpdates.PerformLayout();
      this.pnlRegistration.ResumeLayout(false);
      this.pnlRegistration.PerformLayout();
      this.pnlGoogle.ResumeLayout(false);
      this.pnlGoogle.PerformLayout();
      this.gbGoogleOAuth.ResumeLayout(false);
      this.gbGoogleOAuth.PerformLayout();
      this.pnlCalendar.ResumeLayout(false);
      this.pnlCalendar.PerformLayout();
      this.grpSyncMode.ResumeLayout(false);
      this.grpSyncMode.PerformLayout();
      this.pnlOneWay.ResumeLayout(false);
      this.pnlOneWay.PerformLayout();
      this.grpDirection.ResumeLayout(false);
      this.grpDirection.PerformLayout();
      this.grpOneWayOnConflict.ResumeLayout(false);
      this.grpOneWayOnConflict.PerformLayout();
      this.pnlTwoWay.ResumeLayout(false);
      this.grpTwoWayOnConflict.ResumeLayout(false);
      this.grpTwoWayOnConflict.PerformLayout();
      this.grpLimit.ResumeLayout(false);
      this.grpLimit.PerformLayout();
      this.pnlLotus.ResumeLayout(false);
      this.InteropTroblShout.ResumeLayout(false);
      this.InteropTroblShout.PerformLayout();
      this.IDSettings.ResumeLayout(false);
      this.IDSettings.PerformLayout();
      this.pnlCalendarLotus.ResumeLayout(false);
      this.pnlCalendarLotus.PerformLayout();
      this.pnlCalendarGoogle.ResumeLayout(false);
      this.pnlCalendarGoogle.PerformLayout();
      this.grpCalGoogleOptions.ResumeLayout(false);
      this.grpCalGoogleOptions.PerformLayout();
      this.gpActionWhenCalDel.ResumeLayout(false);
      this.gpActionWhenCalDel.PerformLayout();
      this.pnlPrivacy.ResumeLayout(false);
      this.grpPrivDefaultLotusOptions.ResumeLayout(false);
      this.grpPrivDefaultLotusOptions.PerformLayout();
      this.grpPrivDefaultGoogleOptions.ResumeLayout(false);
      this.grpPrivDefaultGoogleOptions.PerformLayout();
      this.grpGoogleFields.ResumeLayout(false);
      this.grpGoogleFields.PerformLayout();
      this.grpNotesFields.ResumeLayout(false);
      this.grpNotesFields.PerformLayout();
      this.pnlTasks.ResumeLayout(false);
      this.pnlTasks.PerformLayout();
      this.pnlTasksOneWay.ResumeLayout(false);
      this.pnlTasksOneWay.PerformLayout();
      this.grpTasksDirection.ResumeLayout(false);
      this.grpTasksDirection.PerformLayout();
      this.grpTasksOneWayOnConflict.ResumeLayout(false);
      this.grpTasksOneWayOnConflict.PerformLayout();
      this.grpTasksSyncMode.ResumeLayout(false);
      this.grpTasksSyncMode.PerformLayout();
      this.pnlTasksTwoWay.ResumeLayout(false);
      this.grpTasksTwoWayOnConflict.ResumeLayout(false);
      this.grpTasksTwoWayOnConflict.PerformLayout();
      this.pnlTasksLotus.ResumeLayout(false);
      this.pnlTasksLotus.PerformLayout();
      this.pnlTasksGoogle.ResumeLayout(false);
      this.pnlTasksGoogle.PerformLayout();
      this.gpActionWhenGroupDel.ResumeLayout(false);
      this.gpActionWhenGroupDel.PerformLayout();
      this.pnlNotebook.ResumeLayout(false);
      this.pnlNotebook.PerformLayout();
      this.pnlNbOneWay.ResumeLayout(false);
      this.pnlNbOneWay.PerformLayout();
      this.grpNbDirection.ResumeLayout(false);
      this.grpNbDirection.PerformLayout();
      this.grpNbOneWayOnConflict.ResumeLayout(false);
      this.grpNbOneWayOnConflict.PerformLayout();
      this.grpNbSyncMode.ResumeLayout(false);
      this.grpNbSyncMode.PerformLayout();
      this.pnlNbTwoWay.ResumeLayout(false);
      this.grpNbTwoWayOnConflict.ResumeLayout(false);
      this.grpNbTwoWayOnConflict.PerformLayout();
      this.pnlNotebookLotus.ResumeLayout(false);
      this.grpNbLotABPath.ResumeLayout(false);
      this.grpNbLotABPath.PerformLayout();
      this.grpNbLotDbType.ResumeLayout(false);
      this.grpNbLotDbType.PerformLayout();
      this.pnlContacts.ResumeLayout(false);
      this.pnlContacts.PerformLayout();
      this.gbContFirstRun.ResumeLayout(false);
      this.pnlContOneWay.ResumeLayout(false);
      this.pnlContOneWay.PerformLayout();
      this.grpContDirection.ResumeLayout(false);
      this.grpContDirection.PerformLayout();
      this.grpContOneWayOnConflict.ResumeLayout(false);
      this.grpContOneWayOnConflict.PerformLayout();
      this.grpContSyncMode.ResumeLayout(false);
      this.grpContSyncMode.PerformLayout();
      this.pnlContTwoWay.ResumeLayout(false);
      this.grpContTwoWayOnConflict.ResumeLayout(false);
      this.grpContTwoWayOnConflict.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
