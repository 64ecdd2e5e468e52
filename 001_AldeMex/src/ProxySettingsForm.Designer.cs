namespace AldeMex
{
    partial class ProxySettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region F5_Proxy
        private System.Windows.Forms.Panel pnlProxySettings;
        private System.Windows.Forms.GroupBox grpProxyType;
        private System.Windows.Forms.RadioButton rbProxyTypeNone;
        private System.Windows.Forms.RadioButton rbProxyTypeIE;
        private System.Windows.Forms.RadioButton rbProxyTypeManual;
        private System.Windows.Forms.TextBox tbProxyServer;
        private System.Windows.Forms.Label lblProxyServer;
        private System.Windows.Forms.TextBox tbProxyPort;
        private System.Windows.Forms.Label lblProxyPort;
        private System.Windows.Forms.GroupBox grpProxyAuth;
        private System.Windows.Forms.CheckBox cbUserProxAuth;
        private System.Windows.Forms.Label lblProxyUsername;
        private System.Windows.Forms.TextBox tbProxyPassword;
        private System.Windows.Forms.Label lblProxyPassword;
        private System.Windows.Forms.TextBox tbProxyUsername;
        private System.Windows.Forms.Button btnProxyOK;
        private System.Windows.Forms.Button btnCancel;
        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProxySettingsForm));
            this.pnlProxySettings = new System.Windows.Forms.Panel();
            this.grpProxyAuth = new System.Windows.Forms.GroupBox();
            this.tbProxyPassword = new System.Windows.Forms.TextBox();
            this.lblProxyPassword = new System.Windows.Forms.Label();
            this.tbProxyUsername = new System.Windows.Forms.TextBox();
            this.lblProxyUsername = new System.Windows.Forms.Label();
            this.cbUserProxAuth = new System.Windows.Forms.CheckBox();
            this.grpProxyType = new System.Windows.Forms.GroupBox();
            this.tbProxyPort = new System.Windows.Forms.TextBox();
            this.lblProxyPort = new System.Windows.Forms.Label();
            this.tbProxyServer = new System.Windows.Forms.TextBox();
            this.lblProxyServer = new System.Windows.Forms.Label();
            this.rbProxyTypeManual = new System.Windows.Forms.RadioButton();
            this.rbProxyTypeIE = new System.Windows.Forms.RadioButton();
            this.rbProxyTypeNone = new System.Windows.Forms.RadioButton();
            this.btnProxyOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlProxySettings.SuspendLayout();
            this.grpProxyAuth.SuspendLayout();
            this.grpProxyType.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlProxySettings
            // 
            this.pnlProxySettings.AccessibleName = "";
            this.pnlProxySettings.Controls.Add(this.grpProxyAuth);
            this.pnlProxySettings.Controls.Add(this.grpProxyType);
            this.pnlProxySettings.Location = new System.Drawing.Point(1, 2);
            this.pnlProxySettings.Margin = new System.Windows.Forms.Padding(4);
            this.pnlProxySettings.Name = "pnlProxySettings";
            this.pnlProxySettings.Size = new System.Drawing.Size(457, 310);
            this.pnlProxySettings.TabIndex = 0;
            // 
            // grpProxyAuth
            // 
            this.grpProxyAuth.Controls.Add(this.tbProxyPassword);
            this.grpProxyAuth.Controls.Add(this.lblProxyPassword);
            this.grpProxyAuth.Controls.Add(this.tbProxyUsername);
            this.grpProxyAuth.Controls.Add(this.lblProxyUsername);
            this.grpProxyAuth.Controls.Add(this.cbUserProxAuth);
            this.grpProxyAuth.Location = new System.Drawing.Point(4, 187);
            this.grpProxyAuth.Margin = new System.Windows.Forms.Padding(4);
            this.grpProxyAuth.Name = "grpProxyAuth";
            this.grpProxyAuth.Padding = new System.Windows.Forms.Padding(4);
            this.grpProxyAuth.Size = new System.Drawing.Size(449, 114);
            this.grpProxyAuth.TabIndex = 8;
            this.grpProxyAuth.TabStop = false;
            this.grpProxyAuth.Text = "Proxy Authentication";
            // 
            // tbProxyPassword
            // 
            this.tbProxyPassword.Location = new System.Drawing.Point(195, 81);
            this.tbProxyPassword.Margin = new System.Windows.Forms.Padding(4);
            this.tbProxyPassword.Name = "tbProxyPassword";
            this.tbProxyPassword.Size = new System.Drawing.Size(229, 22);
            this.tbProxyPassword.TabIndex = 11;
            this.tbProxyPassword.UseSystemPasswordChar = true;
            // 
            // lblProxyPassword
            // 
            this.lblProxyPassword.AutoSize = true;
            this.lblProxyPassword.Location = new System.Drawing.Point(12, 81);
            this.lblProxyPassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProxyPassword.Name = "lblProxyPassword";
            this.lblProxyPassword.Size = new System.Drawing.Size(108, 17);
            this.lblProxyPassword.TabIndex = 3;
            this.lblProxyPassword.Text = "Proxy Password";
            // 
            // tbProxyUsername
            // 
            this.tbProxyUsername.Location = new System.Drawing.Point(195, 48);
            this.tbProxyUsername.Margin = new System.Windows.Forms.Padding(4);
            this.tbProxyUsername.Name = "tbProxyUsername";
            this.tbProxyUsername.Size = new System.Drawing.Size(229, 22);
            this.tbProxyUsername.TabIndex = 10;
            // 
            // lblProxyUsername
            // 
            this.lblProxyUsername.AutoSize = true;
            this.lblProxyUsername.Location = new System.Drawing.Point(12, 48);
            this.lblProxyUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProxyUsername.Name = "lblProxyUsername";
            this.lblProxyUsername.Size = new System.Drawing.Size(112, 17);
            this.lblProxyUsername.TabIndex = 1;
            this.lblProxyUsername.Text = "Proxy Username";
            // 
            // cbUserProxAuth
            // 
            this.cbUserProxAuth.AutoSize = true;
            this.cbUserProxAuth.Location = new System.Drawing.Point(16, 23);
            this.cbUserProxAuth.Margin = new System.Windows.Forms.Padding(4);
            this.cbUserProxAuth.Name = "cbUserProxAuth";
            this.cbUserProxAuth.Size = new System.Drawing.Size(188, 21);
            this.cbUserProxAuth.TabIndex = 9;
            this.cbUserProxAuth.Text = "Use Proxy Authentication";
            this.cbUserProxAuth.UseVisualStyleBackColor = true;
            this.cbUserProxAuth.CheckedChanged += new System.EventHandler(this.cbUserProxAuth_CheckedChanged);
            // 
            // grpProxyType
            // 
            this.grpProxyType.Controls.Add(this.tbProxyPort);
            this.grpProxyType.Controls.Add(this.lblProxyPort);
            this.grpProxyType.Controls.Add(this.tbProxyServer);
            this.grpProxyType.Controls.Add(this.lblProxyServer);
            this.grpProxyType.Controls.Add(this.rbProxyTypeManual);
            this.grpProxyType.Controls.Add(this.rbProxyTypeIE);
            this.grpProxyType.Controls.Add(this.rbProxyTypeNone);
            this.grpProxyType.Location = new System.Drawing.Point(4, 4);
            this.grpProxyType.Margin = new System.Windows.Forms.Padding(4);
            this.grpProxyType.Name = "grpProxyType";
            this.grpProxyType.Padding = new System.Windows.Forms.Padding(4);
            this.grpProxyType.Size = new System.Drawing.Size(449, 176);
            this.grpProxyType.TabIndex = 2;
            this.grpProxyType.TabStop = false;
            this.grpProxyType.Text = "Defining Proxy Settings";
            // 
            // tbProxyPort
            // 
            this.tbProxyPort.Location = new System.Drawing.Point(151, 143);
            this.tbProxyPort.Margin = new System.Windows.Forms.Padding(4);
            this.tbProxyPort.Name = "tbProxyPort";
            this.tbProxyPort.Size = new System.Drawing.Size(76, 22);
            this.tbProxyPort.TabIndex = 7;
            this.tbProxyPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbProxyPort_KeyPress);
            // 
            // lblProxyPort
            // 
            this.lblProxyPort.AutoSize = true;
            this.lblProxyPort.Location = new System.Drawing.Point(12, 143);
            this.lblProxyPort.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProxyPort.Name = "lblProxyPort";
            this.lblProxyPort.Size = new System.Drawing.Size(34, 17);
            this.lblProxyPort.TabIndex = 5;
            this.lblProxyPort.Text = "Port";
            // 
            // tbProxyServer
            // 
            this.tbProxyServer.Location = new System.Drawing.Point(151, 114);
            this.tbProxyServer.Margin = new System.Windows.Forms.Padding(4);
            this.tbProxyServer.Name = "tbProxyServer";
            this.tbProxyServer.Size = new System.Drawing.Size(273, 22);
            this.tbProxyServer.TabIndex = 6;
            // 
            // lblProxyServer
            // 
            this.lblProxyServer.AutoSize = true;
            this.lblProxyServer.Location = new System.Drawing.Point(12, 114);
            this.lblProxyServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProxyServer.Name = "lblProxyServer";
            this.lblProxyServer.Size = new System.Drawing.Size(50, 17);
            this.lblProxyServer.TabIndex = 3;
            this.lblProxyServer.Text = "Server";
            // 
            // rbProxyTypeManual
            // 
            this.rbProxyTypeManual.AutoSize = true;
            this.rbProxyTypeManual.Location = new System.Drawing.Point(16, 80);
            this.rbProxyTypeManual.Margin = new System.Windows.Forms.Padding(4);
            this.rbProxyTypeManual.Name = "rbProxyTypeManual";
            this.rbProxyTypeManual.Size = new System.Drawing.Size(169, 21);
            this.rbProxyTypeManual.TabIndex = 5;
            this.rbProxyTypeManual.TabStop = true;
            this.rbProxyTypeManual.Text = "Manual Proxy Settings";
            this.rbProxyTypeManual.UseVisualStyleBackColor = true;
            this.rbProxyTypeManual.CheckedChanged += new System.EventHandler(this.rbProxyTypeManual_CheckedChanged);
            // 
            // rbProxyTypeIE
            // 
            this.rbProxyTypeIE.AutoSize = true;
            this.rbProxyTypeIE.Location = new System.Drawing.Point(16, 52);
            this.rbProxyTypeIE.Margin = new System.Windows.Forms.Padding(4);
            this.rbProxyTypeIE.Name = "rbProxyTypeIE";
            this.rbProxyTypeIE.Size = new System.Drawing.Size(256, 21);
            this.rbProxyTypeIE.TabIndex = 4;
            this.rbProxyTypeIE.TabStop = true;
            this.rbProxyTypeIE.Text = "Use Internet Explorer Proxy Settings";
            this.rbProxyTypeIE.UseVisualStyleBackColor = true;
            this.rbProxyTypeIE.CheckedChanged += new System.EventHandler(this.rbProxyTypeIE_CheckedChanged);
            // 
            // rbProxyTypeNone
            // 
            this.rbProxyTypeNone.AutoSize = true;
            this.rbProxyTypeNone.Location = new System.Drawing.Point(16, 23);
            this.rbProxyTypeNone.Margin = new System.Windows.Forms.Padding(4);
            this.rbProxyTypeNone.Name = "rbProxyTypeNone";
            this.rbProxyTypeNone.Size = new System.Drawing.Size(366, 21);
            this.rbProxyTypeNone.TabIndex = 3;
            this.rbProxyTypeNone.TabStop = true;
            this.rbProxyTypeNone.Text = "Do not use Proxy Settings (direct internet connection)";
            this.rbProxyTypeNone.UseVisualStyleBackColor = true;
            this.rbProxyTypeNone.CheckedChanged += new System.EventHandler(this.rbProxyTypeNone_CheckedChanged);
            // 
            // btnProxyOK
            // 
            this.btnProxyOK.Location = new System.Drawing.Point(223, 320);
            this.btnProxyOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnProxyOK.Name = "btnProxyOK";
            this.btnProxyOK.Size = new System.Drawing.Size(100, 28);
            this.btnProxyOK.TabIndex = 1;
            this.btnProxyOK.Text = "OK";
            this.btnProxyOK.UseVisualStyleBackColor = true;
            this.btnProxyOK.Click += new System.EventHandler(this.btnProxyOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(331, 320);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // ProxySettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(465, 358);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnProxyOK);
            this.Controls.Add(this.pnlProxySettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "ProxySettingsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Connection Options";
            this.pnlProxySettings.ResumeLayout(false);
            this.grpProxyAuth.ResumeLayout(false);
            this.grpProxyAuth.PerformLayout();
            this.grpProxyType.ResumeLayout(false);
            this.grpProxyType.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
