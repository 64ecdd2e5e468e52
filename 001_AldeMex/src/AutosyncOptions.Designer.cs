using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AldeMex
{
  #region user-control

  public class AutosyncOptions : Form
  {
    private readonly ValbeRix.Settings _settings;

    #region controls

    private GroupBox gbDays;
    private CheckBox cbSun;
    private CheckBox cbSat;
    private CheckBox cbFri;
    private CheckBox cbThu;
    private CheckBox cbWen;
    private CheckBox cbTue;
    private CheckBox cbMon;
    private CheckBox cbAll;
    private DateTimePicker dtLimitFrom;
    private CheckBox cbLimitByTime;
    private Label lblFrom;
    private Label lblTo;
    private DateTimePicker dtLimitTo;
    private Button btnOk;
    private Button btnCancel;

    #endregion controls

    private volatile bool _isInCheckedChanged = false;

    private System.ComponentModel.IContainer components = null;

    public AutosyncOptions(ValbeRix.Settings settings)
    {
      // init
      InitializeComponent();
      _settings = settings;
      LoadLangs();
      // fields
      dtLimitFrom.Format = DateTimePickerFormat.Custom;
      dtLimitFrom.CustomFormat = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern;
      dtLimitTo.Format = DateTimePickerFormat.Custom;
      dtLimitTo.CustomFormat = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern;
      LoadToFields();
    }

    void LoadLangs()
    {
      Text = ValbeRix.Lang.F10_AutoRunCapt;

      gbDays.Text = ValbeRix.Lang.F10_AutoRunGbSyncOpt;
      cbSun.Text = ValbeRix.Lang.F10_AutoRunCbSun;
      cbMon.Text = ValbeRix.Lang.F10_AutoRunCbMon;
      cbTue.Text = ValbeRix.Lang.F10_AutoRunCbTues;
      cbWen.Text = ValbeRix.Lang.F10_AutoRunCbWed;
      cbThu.Text = ValbeRix.Lang.F10_AutoRunCbThu;
      cbFri.Text = ValbeRix.Lang.F10_AutoRunCbFri;
      cbSat.Text = ValbeRix.Lang.F10_AutoRunCbSat;
      cbAll.Text = ValbeRix.Lang.F10_AutoRunCbAll;
      cbLimitByTime.Text = ValbeRix.Lang.F10_AutoRunCbLimitByTime;
      lblFrom.Text = ValbeRix.Lang.F10_AutoRunLblFrom;
      lblTo.Text = ValbeRix.Lang.F10_AutoRunLblTo;
      btnCancel.Text = ValbeRix.Lang.F10_AutoRunBtnCancel;
    }

    void LoadToFields()
    {
      var selected = new System.Collections.Generic.List<int>(_settings.AutoSyncDays);

      for (int i = 0; i < CbDays.Count; i++)
        CbDays[i].Checked = selected.Contains(i);

      dtLimitFrom.Value = _settings.AutoSyncFrom;
      dtLimitTo.Value = _settings.AutoSyncTo;
      cbLimitByTime.Checked = _settings.AutoSyncLimitByTime;
      cbLimitByTime_CheckedChanged(cbLimitByTime, null);
    }

    System.Collections.Generic.List<CheckBox> CbDays
    {
      get
      {
        return new System.Collections.Generic.List<CheckBox>()
        {
          cbSun, cbMon, cbTue, cbWen, cbThu, cbFri, cbSat
        };
      }
    }

    void cbDay_CheckedChanged(object sender, EventArgs e)
    {
      if (_isInCheckedChanged) return;
      _isInCheckedChanged = true;
      try
      {
        if (sender == cbAll) // cbAll
        {
          foreach (CheckBox cb in CbDays)
            cb.Checked = cbAll.Checked;
        }
        else // one of the other checkboxes
        {
          bool hasSelected = false;
          bool doesntHaveSelected = false;
          foreach (CheckBox cb in CbDays)
          {
            if (cb.Checked) hasSelected = true;
            else doesntHaveSelected = true;
          }
          if (hasSelected && doesntHaveSelected)
            cbAll.CheckState = CheckState.Indeterminate;
          else
          {
            cbAll.CheckState = CheckState.Unchecked;
            cbAll.Checked = hasSelected;
          }
        }
      }
      catch (Exception ex)
      {
        _log.ErrorFormat("Error in AutoRunTuning.cbDay_CheckedChanged: {0}", ex.Message);
      }
      finally
      {
        _isInCheckedChanged = false;
      }
    }

    private void cbLimitByTime_CheckedChanged(object sender, EventArgs e)
    {
      dtLimitFrom.Enabled = dtLimitTo.Enabled = cbLimitByTime.Checked;
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
      if (cbLimitByTime.Checked && dtLimitFrom.Value.TimeOfDay > dtLimitTo.Value.TimeOfDay)
      {
        MessageBox.Show(this, ValbeRix.Lang.F10_AutoRunMsgValidDates, ValbeRix.Lang.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      var selected = new System.Collections.Generic.List<int>();
      for (int i = 0; i < CbDays.Count; i++)
        if (CbDays[i].Checked) selected.Add(i);

      _settings.AutoSyncDays = selected.ToArray();
      _settings.AutoSyncFrom = dtLimitFrom.Value;
      _settings.AutoSyncTo = dtLimitTo.Value;
      _settings.AutoSyncLimitByTime = cbLimitByTime.Checked;

      DialogResult = DialogResult.OK;
      Close();
    }

    #region init from designer

    /// <summary> Clean up any resources being used. </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> Required method for Designer support - do not modify the contents of this method with the code editor. </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutosyncOptions));
      this.gbDays = new System.Windows.Forms.GroupBox();
      this.dtLimitTo = new System.Windows.Forms.DateTimePicker();
      this.cbAll = new System.Windows.Forms.CheckBox();
      this.lblFrom = new System.Windows.Forms.Label();
      this.lblTo = new System.Windows.Forms.Label();
      this.cbFri = new System.Windows.Forms.CheckBox();
      this.dtLimitFrom = new System.Windows.Forms.DateTimePicker();
      this.cbThu = new System.Windows.Forms.CheckBox();
      this.cbLimitByTime = new System.Windows.Forms.CheckBox();
      this.cbWen = new System.Windows.Forms.CheckBox();
      this.cbTue = new System.Windows.Forms.CheckBox();
      this.cbMon = new System.Windows.Forms.CheckBox();
      this.cbSun = new System.Windows.Forms.CheckBox();
      this.cbSat = new System.Windows.Forms.CheckBox();
      this.btnOk = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.gbDays.SuspendLayout();
      this.SuspendLayout();
      // 
      // gbDays
      // 
      this.gbDays.Controls.Add(this.cbLimitByTime);
      this.gbDays.Controls.Add(this.dtLimitTo);
      this.gbDays.Controls.Add(this.cbAll);
      this.gbDays.Controls.Add(this.lblFrom);
      this.gbDays.Controls.Add(this.lblTo);
      this.gbDays.Controls.Add(this.cbFri);
      this.gbDays.Controls.Add(this.dtLimitFrom);
      this.gbDays.Controls.Add(this.cbThu);
      this.gbDays.Controls.Add(this.cbWen);
      this.gbDays.Controls.Add(this.cbTue);
      this.gbDays.Controls.Add(this.cbMon);
      this.gbDays.Controls.Add(this.cbSun);
      this.gbDays.Controls.Add(this.cbSat);
      this.gbDays.Location = new System.Drawing.Point(12, 12);
      this.gbDays.Name = "gbDays";
      this.gbDays.Size = new System.Drawing.Size(428, 84);
      this.gbDays.TabIndex = 0;
      this.gbDays.TabStop = false;
      this.gbDays.Text = "Synchronization timeframe";
      // 
      // dtLimitTo
      // 
      this.dtLimitTo.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.dtLimitTo.Location = new System.Drawing.Point(352, 51);
      this.dtLimitTo.Name = "dtLimitTo";
      this.dtLimitTo.ShowUpDown = true;
      this.dtLimitTo.Size = new System.Drawing.Size(70, 20);
      this.dtLimitTo.TabIndex = 21;
      this.dtLimitTo.Value = new System.DateTime(2011, 4, 12, 23, 59, 0, 0);
      // 
      // cbAll
      // 
      this.cbAll.AutoSize = true;
      this.cbAll.Location = new System.Drawing.Point(359, 19);
      this.cbAll.Name = "cbAll";
      this.cbAll.Size = new System.Drawing.Size(37, 17);
      this.cbAll.TabIndex = 8;
      this.cbAll.Text = "All";
      this.cbAll.UseVisualStyleBackColor = true;
      this.cbAll.CheckedChanged += new EventHandler(cbDay_CheckedChanged);
      // 
      // lblFrom
      // 
      this.lblFrom.Location = new System.Drawing.Point(140, 55);
      this.lblFrom.Name = "lblFrom";
      this.lblFrom.Size = new System.Drawing.Size(64, 13);
      this.lblFrom.TabIndex = 4;
      this.lblFrom.Text = "From:";
      this.lblFrom.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // lblTo
      // 
      this.lblTo.Location = new System.Drawing.Point(285, 55);
      this.lblTo.Name = "lblTo";
      this.lblTo.Size = new System.Drawing.Size(61, 13);
      this.lblTo.TabIndex = 5;
      this.lblTo.Text = "To:";
      this.lblTo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // cbFri
      // 
      this.cbFri.AutoSize = true;
      this.cbFri.Location = new System.Drawing.Point(209, 19);
      this.cbFri.Name = "cbFri";
      this.cbFri.Size = new System.Drawing.Size(37, 17);
      this.cbFri.TabIndex = 5;
      this.cbFri.Text = "Fri";
      this.cbFri.UseVisualStyleBackColor = true;
      this.cbFri.CheckedChanged += new EventHandler(cbDay_CheckedChanged);
      // 
      // dtLimitFrom
      // 
      this.dtLimitFrom.Format = System.Windows.Forms.DateTimePickerFormat.Time;
      this.dtLimitFrom.Location = new System.Drawing.Point(209, 51);
      this.dtLimitFrom.Name = "dtLimitFrom";
      this.dtLimitFrom.ShowUpDown = true;
      this.dtLimitFrom.Size = new System.Drawing.Size(70, 20);
      this.dtLimitFrom.TabIndex = 20;
      this.dtLimitFrom.Value = new System.DateTime(2011, 4, 12, 0, 0, 0, 0);
      // 
      // cbThu
      // 
      this.cbThu.AutoSize = true;
      this.cbThu.Location = new System.Drawing.Point(159, 19);
      this.cbThu.Name = "cbThu";
      this.cbThu.Size = new System.Drawing.Size(45, 17);
      this.cbThu.TabIndex = 4;
      this.cbThu.Text = "Thu";
      this.cbThu.UseVisualStyleBackColor = true;
      this.cbThu.CheckedChanged += new EventHandler(cbDay_CheckedChanged);
      // 
      // cbLimitByTime
      // 
      this.cbLimitByTime.AutoSize = true;
      this.cbLimitByTime.Location = new System.Drawing.Point(9, 54);
      this.cbLimitByTime.Name = "cbLimitByTime";
      this.cbLimitByTime.Size = new System.Drawing.Size(107, 17);
      this.cbLimitByTime.TabIndex = 10;
      this.cbLimitByTime.Text = "Enable timeframe";
      this.cbLimitByTime.UseVisualStyleBackColor = true;
      this.cbLimitByTime.CheckedChanged += new EventHandler(cbLimitByTime_CheckedChanged);
      // 
      // cbWen
      // 
      this.cbWen.AutoSize = true;
      this.cbWen.Location = new System.Drawing.Point(109, 19);
      this.cbWen.Name = "cbWen";
      this.cbWen.Size = new System.Drawing.Size(49, 17);
      this.cbWen.TabIndex = 3;
      this.cbWen.Text = "Wed";
      this.cbWen.UseVisualStyleBackColor = true;
      this.cbWen.CheckedChanged += new EventHandler(cbDay_CheckedChanged);
      // 
      // cbTue
      // 
      this.cbTue.AutoSize = true;
      this.cbTue.Location = new System.Drawing.Point(59, 19);
      this.cbTue.Name = "cbTue";
      this.cbTue.Size = new System.Drawing.Size(45, 17);
      this.cbTue.TabIndex = 2;
      this.cbTue.Text = "Tue";
      this.cbTue.UseVisualStyleBackColor = true;
      this.cbTue.CheckedChanged += new EventHandler(cbDay_CheckedChanged);
      // 
      // cbMon
      // 
      this.cbMon.AutoSize = true;
      this.cbMon.Location = new System.Drawing.Point(9, 19);
      this.cbMon.Name = "cbMon";
      this.cbMon.Size = new System.Drawing.Size(47, 17);
      this.cbMon.TabIndex = 1;
      this.cbMon.Text = "Mon";
      this.cbMon.UseVisualStyleBackColor = true;
      this.cbMon.CheckedChanged += new EventHandler(cbDay_CheckedChanged);
      // 
      // cbSun
      // 
      this.cbSun.AutoSize = true;
      this.cbSun.Location = new System.Drawing.Point(309, 19);
      this.cbSun.Name = "cbSun";
      this.cbSun.Size = new System.Drawing.Size(45, 17);
      this.cbSun.TabIndex = 7;
      this.cbSun.Text = "Sun";
      this.cbSun.UseVisualStyleBackColor = true;
      this.cbSun.CheckedChanged += new EventHandler(cbDay_CheckedChanged);
      // 
      // cbSat
      // 
      this.cbSat.AutoSize = true;
      this.cbSat.Location = new System.Drawing.Point(259, 19);
      this.cbSat.Name = "cbSat";
      this.cbSat.Size = new System.Drawing.Size(42, 17);
      this.cbSat.TabIndex = 6;
      this.cbSat.Text = "Sat";
      this.cbSat.UseVisualStyleBackColor = true;
      this.cbSat.CheckedChanged += new EventHandler(cbDay_CheckedChanged);
      // 
      // btnOk
      // 
      this.btnOk.Location = new System.Drawing.Point(141, 111);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(75, 23);
      this.btnOk.TabIndex = 30;
      this.btnOk.Text = "OK";
      this.btnOk.UseVisualStyleBackColor = true;
      this.btnOk.Click += new EventHandler(btnOk_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(222, 111);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 31;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // AutosyncOptions
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(449, 148);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOk);
      this.Controls.Add(this.gbDays);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.Name = "AutosyncOptions";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Automatic Sync";
      this.gbDays.ResumeLayout(false);
      this.gbDays.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion init from designer

    private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(AutosyncOptions));
  }

  #endregion user-control
}
