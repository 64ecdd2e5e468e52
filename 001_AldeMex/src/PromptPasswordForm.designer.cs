using System;
using System.Windows.Forms;
using ValbeRix;
using AldeMex.Forms;

namespace AldeMex
{
  public class PromptPasswordForm : Form
  {
    private readonly Settings _settings;

    private readonly bool _isLotus;
    private readonly bool _allowSave;

    private Label lbPrompt;
    private TextBox tbPassword;
    private Button btnOK;
    private Button btnCancel;
    public CheckBox cbSavePassword;

    private System.ComponentModel.IContainer components = null;

    public static void Prompt(Form parent, Settings settings, bool allowSave)
    {
      if (String.IsNullOrEmpty(settings.LotusPasswd) && !settings.LotusPasswordIsEmpty && !settings.LotusAuthByEtoken)
      {
        using (var dlgForm = new PromptPasswordForm(settings, true, allowSave))
        {
          dlgForm.ShowDialog(parent);
        }
      }
    }

    public PromptPasswordForm(Settings settings, bool isLotus, bool allowSave)
    {
      InitializeComponent();

      _settings = settings;
      _allowSave = allowSave;
      _isLotus = isLotus;

      if (_isLotus)
      {
        lbPrompt.Text = Lang.F6_Pswd_promptForLotusPassword;
        this.Text = Lang.F6_Pswd_PromptFormLotusPwdCaption;
      }
      else
      {
        lbPrompt.Text = Lang.F6_Pswd_promptForGooglePassword;
        this.Text = Lang.F6_Pswd_PromptFormGooglePwd;
      }
      this.SetLanguages();
    }

    private void SetLanguages()
    {
      this.cbSavePassword.Text = Lang.F6_Pswd_PromptFormCbSavePassword;
      this.btnCancel.Text = Lang.F6_Pswd_cancelButton;
    }

    private void btnOK_Click(object sender, EventArgs e)
    {
      if (this.cbSavePassword.Checked)
      {
        if (_isLotus)
        {
          _settings.LotusPasswd = this.tbPassword.Text;
          if (String.IsNullOrEmpty(_settings.LotusPasswd))
            _settings.LotusPasswordIsEmpty = true;
        }
        else
          _settings.SessionGooglePassword = this.tbPassword.Text;
        if (_allowSave)
          _settings.Save();
      }
      else
      {
        if (_isLotus)
          _settings.SessionLotusPassword = this.tbPassword.Text;
        else
          _settings.SessionGooglePassword = this.tbPassword.Text;
      }
    }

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PromptPasswordForm));
      this.lbPrompt = new System.Windows.Forms.Label();
      this.tbPassword = new System.Windows.Forms.TextBox();
      this.btnOK = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.cbSavePassword = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // lbPrompt
      // 
      this.lbPrompt.Location = new System.Drawing.Point(17, 16);
      this.lbPrompt.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lbPrompt.Name = "lbPrompt";
      this.lbPrompt.Size = new System.Drawing.Size(452, 57);
      this.lbPrompt.TabIndex = 0;
      this.lbPrompt.Text = "Lotus Notes password is not saved in settings. \r\nPlease enter the password here. If you click Cancel, Lotus Notes will prompt for password at the start of each synchronization.";
      // 
      // tbPassword
      // 
      this.tbPassword.Location = new System.Drawing.Point(17, 76);
      this.tbPassword.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.tbPassword.Name = "tbPassword";
      this.tbPassword.Size = new System.Drawing.Size(451, 22);
      this.tbPassword.TabIndex = 1;
      this.tbPassword.UseSystemPasswordChar = true;
      // 
      // btnOK
      // 
      this.btnOK.DialogResult = DialogResult.OK;
      this.btnOK.Location = new System.Drawing.Point(248, 150);
      this.btnOK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(100, 28);
      this.btnOK.TabIndex = 3;
      this.btnOK.Text = "OK";
      this.btnOK.UseVisualStyleBackColor = true;
      this.btnOK.Click += new EventHandler(btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(356, 150);
      this.btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(100, 28);
      this.btnCancel.TabIndex = 4;
      this.btnCancel.Text = "Cancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // cbSavePassword
      // 
      this.cbSavePassword.AutoSize = true;
      this.cbSavePassword.Location = new System.Drawing.Point(17, 110);
      this.cbSavePassword.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.cbSavePassword.Name = "cbSavePassword";
      this.cbSavePassword.Size = new System.Drawing.Size(348, 21);
      this.cbSavePassword.TabIndex = 2;
      this.cbSavePassword.Text = "Save password in settings and don't prompt again.";
      this.cbSavePassword.UseVisualStyleBackColor = true;
      // 
      // PromptPasswordForm
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(479, 185);
      this.Controls.Add(this.cbSavePassword);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.tbPassword);
      this.Controls.Add(this.lbPrompt);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
      this.MaximizeBox = false;
      this.MaximumSize = new System.Drawing.Size(497, 230);
      this.MinimumSize = new System.Drawing.Size(487, 217);
      this.Name = "PromptPasswordForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Password Prompt";
      this.TopMost = true;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
