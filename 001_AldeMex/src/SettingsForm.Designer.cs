using System.ComponentModel; 
using System.Windows.Forms;

namespace AldeMex {
    partial class SettingsForm {

        private void InitializeComponentPart2() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsForm));
            // 
            // lblSyncIntervalUnits
            // 
            this.lblSyncIntervalUnits.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSyncIntervalUnits.Name = "lblSyncIntervalUnits";
            this.lblSyncIntervalUnits.Size = new System.Drawing.Size(85, 38);
            this.lblSyncIntervalUnits.TabIndex = 4;
            this.lblSyncIntervalUnits.Text = "minutes";
            this.lblSyncIntervalUnits.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblGeneralIcon
            // 
            this.lblGeneralIcon.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblGeneralIcon.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblGeneralIcon.ImageKey = "general";
            this.lblGeneralIcon.ImageList = this.imgList;
            this.lblGeneralIcon.Location = new System.Drawing.Point(17, 12);
            this.lblGeneralIcon.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGeneralIcon.Name = "lblGeneralIcon";
            this.lblGeneralIcon.Size = new System.Drawing.Size(427, 36);
            this.lblGeneralIcon.TabIndex = 6;
            this.lblGeneralIcon.Text = "General";
            this.lblGeneralIcon.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlNetwork
            // 
            this.pnlNetwork.Controls.Add(this.cbNotesBaloon);
            this.pnlNetwork.Controls.Add(this.cbNetworkBaloon);
            this.pnlNetwork.Controls.Add(this.grpProxyAuth);
            this.pnlNetwork.Controls.Add(this.grpProxyType);
            this.pnlNetwork.Controls.Add(this.cbSsl);
            this.pnlNetwork.Controls.Add(this.lblNetwork);
            this.pnlNetwork.Controls.Add(this.label15);
            this.pnlNetwork.Location = new System.Drawing.Point(7, 10);
            this.pnlNetwork.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnlNetwork.Name = "pnlNetwork";
            this.pnlNetwork.Size = new System.Drawing.Size(459, 580);
            this.pnlNetwork.TabIndex = 18;
            // 
            // cbNotesBaloon
            // 
            this.cbNotesBaloon.Checked = true;
            this.cbNotesBaloon.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbNotesBaloon.Location = new System.Drawing.Point(33, 138);
            this.cbNotesBaloon.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbNotesBaloon.Name = "cbNotesBaloon";
            this.cbNotesBaloon.Size = new System.Drawing.Size(415, 37);
            this.cbNotesBaloon.TabIndex = 15;
            this.cbNotesBaloon.Text = "Show balloon popup if Notes database is unavailable";
            this.cbNotesBaloon.UseVisualStyleBackColor = true;
            // 
            // cbNetworkBaloon
            // 
            this.cbNetworkBaloon.Checked = true;
            this.cbNetworkBaloon.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbNetworkBaloon.Location = new System.Drawing.Point(33, 103);
            this.cbNetworkBaloon.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbNetworkBaloon.Name = "cbNetworkBaloon";
            this.cbNetworkBaloon.Size = new System.Drawing.Size(415, 37);
            this.cbNetworkBaloon.TabIndex = 14;
            this.cbNetworkBaloon.Text = "Show balloon popup if network is unavailable";
            this.cbNetworkBaloon.UseVisualStyleBackColor = true;
            // 
            // grpProxyAuth
            // 
            this.grpProxyAuth.Controls.Add(this.tbProxyPassword);
            this.grpProxyAuth.Controls.Add(this.lblProxyPassword);
            this.grpProxyAuth.Controls.Add(this.tbProxyUsername);
            this.grpProxyAuth.Controls.Add(this.lblProxyUsername);
            this.grpProxyAuth.Controls.Add(this.cbUserProxAuth);
            this.grpProxyAuth.Location = new System.Drawing.Point(21, 384);
            this.grpProxyAuth.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpProxyAuth.Name = "grpProxyAuth";
            this.grpProxyAuth.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpProxyAuth.Size = new System.Drawing.Size(427, 121);
            this.grpProxyAuth.TabIndex = 13;
            this.grpProxyAuth.TabStop = false;
            this.grpProxyAuth.Text = "Proxy Authentication";
            // 
            // tbProxyPassword
            // 
            this.tbProxyPassword.Location = new System.Drawing.Point(171, 84);
            this.tbProxyPassword.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbProxyPassword.Name = "tbProxyPassword";
            this.tbProxyPassword.Size = new System.Drawing.Size(245, 20);
            this.tbProxyPassword.TabIndex = 11;
            this.tbProxyPassword.UseSystemPasswordChar = true;
            // 
            // lblProxyPassword
            // 
            this.lblProxyPassword.AutoSize = true;
            this.lblProxyPassword.Location = new System.Drawing.Point(15, 84);
            this.lblProxyPassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProxyPassword.Name = "lblProxyPassword";
            this.lblProxyPassword.Size = new System.Drawing.Size(94, 15);
            this.lblProxyPassword.TabIndex = 3;
            this.lblProxyPassword.Text = "Proxy Password";
            // 
            // tbProxyUsername
            // 
            this.tbProxyUsername.Location = new System.Drawing.Point(171, 50);
            this.tbProxyUsername.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbProxyUsername.Name = "tbProxyUsername";
            this.tbProxyUsername.Size = new System.Drawing.Size(245, 20);
            this.tbProxyUsername.TabIndex = 10;
            // 
            // lblProxyUsername
            // 
            this.lblProxyUsername.AutoSize = true;
            this.lblProxyUsername.Location = new System.Drawing.Point(15, 50);
            this.lblProxyUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProxyUsername.Name = "lblProxyUsername";
            this.lblProxyUsername.Size = new System.Drawing.Size(98, 15);
            this.lblProxyUsername.TabIndex = 1;
            this.lblProxyUsername.Text = "Proxy Username";
            // 
            // cbUserProxAuth
            // 
            this.cbUserProxAuth.AutoSize = true;
            this.cbUserProxAuth.Location = new System.Drawing.Point(16, 26);
            this.cbUserProxAuth.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbUserProxAuth.Name = "cbUserProxAuth";
            this.cbUserProxAuth.Size = new System.Drawing.Size(164, 19);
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
            this.grpProxyType.Location = new System.Drawing.Point(21, 193);
            this.grpProxyType.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpProxyType.Name = "grpProxyType";
            this.grpProxyType.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpProxyType.Size = new System.Drawing.Size(427, 180);
            this.grpProxyType.TabIndex = 12;
            this.grpProxyType.TabStop = false;
            this.grpProxyType.Text = "Defining Proxy Settings";
            // 
            // tbProxyPort
            // 
            this.tbProxyPort.Location = new System.Drawing.Point(137, 143);
            this.tbProxyPort.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbProxyPort.Name = "tbProxyPort";
            this.tbProxyPort.Size = new System.Drawing.Size(76, 20);
            this.tbProxyPort.TabIndex = 7;
            this.tbProxyPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbProxyPort_KeyPress);
            // 
            // lblProxyPort
            // 
            this.lblProxyPort.AutoSize = true;
            this.lblProxyPort.Location = new System.Drawing.Point(12, 143);
            this.lblProxyPort.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProxyPort.Name = "lblProxyPort";
            this.lblProxyPort.Size = new System.Drawing.Size(29, 15);
            this.lblProxyPort.TabIndex = 5;
            this.lblProxyPort.Text = "Port";
            // 
            // tbProxyServer
            // 
            this.tbProxyServer.Location = new System.Drawing.Point(137, 114);
            this.tbProxyServer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbProxyServer.Name = "tbProxyServer";
            this.tbProxyServer.Size = new System.Drawing.Size(279, 20);
            this.tbProxyServer.TabIndex = 6;
            // 
            // lblProxyServer
            // 
            this.lblProxyServer.AutoSize = true;
            this.lblProxyServer.Location = new System.Drawing.Point(12, 114);
            this.lblProxyServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProxyServer.Name = "lblProxyServer";
            this.lblProxyServer.Size = new System.Drawing.Size(42, 15);
            this.lblProxyServer.TabIndex = 3;
            this.lblProxyServer.Text = "Server";
            // 
            // rbProxyTypeManual
            // 
            this.rbProxyTypeManual.AutoSize = true;
            this.rbProxyTypeManual.Location = new System.Drawing.Point(16, 80);
            this.rbProxyTypeManual.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbProxyTypeManual.Name = "rbProxyTypeManual";
            this.rbProxyTypeManual.Size = new System.Drawing.Size(150, 19);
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
            this.rbProxyTypeIE.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbProxyTypeIE.Name = "rbProxyTypeIE";
            this.rbProxyTypeIE.Size = new System.Drawing.Size(223, 19);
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
            this.rbProxyTypeNone.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbProxyTypeNone.Name = "rbProxyTypeNone";
            this.rbProxyTypeNone.Size = new System.Drawing.Size(315, 19);
            this.rbProxyTypeNone.TabIndex = 3;
            this.rbProxyTypeNone.TabStop = true;
            this.rbProxyTypeNone.Text = "Do not use Proxy Settings (direct internet connection)";
            this.rbProxyTypeNone.UseVisualStyleBackColor = true;
            this.rbProxyTypeNone.CheckedChanged += new System.EventHandler(this.rbProxyTypeNone_CheckedChanged);
            // 
            // cbSsl
            // 
            this.cbSsl.AutoSize = true;
            this.cbSsl.Checked = true;
            this.cbSsl.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbSsl.Location = new System.Drawing.Point(33, 79);
            this.cbSsl.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbSsl.Name = "cbSsl";
            this.cbSsl.Size = new System.Drawing.Size(129, 19);
            this.cbSsl.TabIndex = 11;
            this.cbSsl.Text = "Use SSL ( https:// )";
            this.cbSsl.UseVisualStyleBackColor = true;
            // 
            // lblNetwork
            // 
            this.lblNetwork.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblNetwork.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblNetwork.ImageKey = "network";
            this.lblNetwork.ImageList = this.imgList;
            this.lblNetwork.Location = new System.Drawing.Point(17, 12);
            this.lblNetwork.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNetwork.Name = "lblNetwork";
            this.lblNetwork.Size = new System.Drawing.Size(427, 36);
            this.lblNetwork.TabIndex = 9;
            this.lblNetwork.Text = "Network";
            this.lblNetwork.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label15
            // 
            this.label15.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label15.Location = new System.Drawing.Point(21, 55);
            this.label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(427, 2);
            this.label15.TabIndex = 10;
            // 
            // pnlUpdates
            // 
            this.pnlUpdates.AutoSize = true;
            this.pnlUpdates.Controls.Add(this.lbLastCheckUpdate);
            this.pnlUpdates.Controls.Add(this.cbCheckDaily);
            this.pnlUpdates.Controls.Add(this.btnCheckUpdate);
            this.pnlUpdates.Controls.Add(this.cbCheckOnStartup);
            this.pnlUpdates.Controls.Add(this.label5);
            this.pnlUpdates.Controls.Add(this.lblUpdates);
            this.pnlUpdates.Location = new System.Drawing.Point(7, 10);
            this.pnlUpdates.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnlUpdates.Name = "pnlUpdates";
            this.pnlUpdates.Size = new System.Drawing.Size(459, 580);
            this.pnlUpdates.TabIndex = 7;
            // 
            // lbLastCheckUpdate
            // 
            this.lbLastCheckUpdate.AutoSize = true;
            this.lbLastCheckUpdate.Location = new System.Drawing.Point(33, 158);
            this.lbLastCheckUpdate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLastCheckUpdate.Name = "lbLastCheckUpdate";
            this.lbLastCheckUpdate.Size = new System.Drawing.Size(113, 15);
            this.lbLastCheckUpdate.TabIndex = 15;
            this.lbLastCheckUpdate.Text = "Last checked at: {0}";
            // 
            // cbCheckDaily
            // 
            this.cbCheckDaily.AutoSize = true;
            this.cbCheckDaily.Location = new System.Drawing.Point(33, 113);
            this.cbCheckDaily.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbCheckDaily.Name = "cbCheckDaily";
            this.cbCheckDaily.Size = new System.Drawing.Size(153, 19);
            this.cbCheckDaily.TabIndex = 3;
            this.cbCheckDaily.Text = "Check for Update Daily";
            this.cbCheckDaily.UseVisualStyleBackColor = true;
            // 
            // btnCheckUpdate
            // 
            this.btnCheckUpdate.Location = new System.Drawing.Point(33, 199);
            this.btnCheckUpdate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCheckUpdate.Name = "btnCheckUpdate";
            this.btnCheckUpdate.Size = new System.Drawing.Size(260, 27);
            this.btnCheckUpdate.TabIndex = 14;
            this.btnCheckUpdate.Text = "Check for Update Now";
            this.btnCheckUpdate.UseVisualStyleBackColor = true;
            this.btnCheckUpdate.Click += new System.EventHandler(this.btnCheckUpdate_Click);
            // 
            // cbCheckOnStartup
            // 
            this.cbCheckOnStartup.AutoSize = true;
            this.cbCheckOnStartup.Location = new System.Drawing.Point(33, 76);
            this.cbCheckOnStartup.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbCheckOnStartup.Name = "cbCheckOnStartup";
            this.cbCheckOnStartup.Size = new System.Drawing.Size(242, 19);
            this.cbCheckOnStartup.TabIndex = 2;
            this.cbCheckOnStartup.Text = "Check for Update when AldeMex Starts";
            this.cbCheckOnStartup.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label5.Location = new System.Drawing.Point(21, 55);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(427, 2);
            this.label5.TabIndex = 11;
            // 
            // lblUpdates
            // 
            this.lblUpdates.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblUpdates.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblUpdates.ImageKey = "updates";
            this.lblUpdates.ImageList = this.imgList;
            this.lblUpdates.Location = new System.Drawing.Point(17, 12);
            this.lblUpdates.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblUpdates.Name = "lblUpdates";
            this.lblUpdates.Size = new System.Drawing.Size(427, 36);
            this.lblUpdates.TabIndex = 6;
            this.lblUpdates.Text = "Updates";
            this.lblUpdates.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlRegistration
            // 
            this.pnlRegistration.Controls.Add(this.lbLicNotifDescr);
            this.pnlRegistration.Controls.Add(this.tbLicNotifDays);
            this.pnlRegistration.Controls.Add(this.lbLicNotifFor);
            this.pnlRegistration.Controls.Add(this.cbLicNotifYes);
            this.pnlRegistration.Controls.Add(this.lbLicNotifText);
            this.pnlRegistration.Controls.Add(this.btnLicense);
            this.pnlRegistration.Controls.Add(this.txtLicKey);
            this.pnlRegistration.Controls.Add(this.lbLicKey);
            this.pnlRegistration.Controls.Add(this.lbActCode);
            this.pnlRegistration.Controls.Add(this.txtActCode);
            this.pnlRegistration.Controls.Add(this.linkBuyNow);
            this.pnlRegistration.Controls.Add(this.lbNoticeHeader);
            this.pnlRegistration.Controls.Add(this.btnRefreshUsername);
            this.pnlRegistration.Controls.Add(this.lbRegistration);
            this.pnlRegistration.Controls.Add(this.txtSerial);
            this.pnlRegistration.Controls.Add(this.btnRegister);
            this.pnlRegistration.Controls.Add(this.txtNotesUser);
            this.pnlRegistration.Controls.Add(this.lbUsername);
            this.pnlRegistration.Controls.Add(this.lbSerial);
            this.pnlRegistration.Controls.Add(this.label11);
            this.pnlRegistration.Controls.Add(this.lbNoticeBody);
            this.pnlRegistration.Location = new System.Drawing.Point(7, 10);
            this.pnlRegistration.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnlRegistration.Name = "pnlRegistration";
            this.pnlRegistration.Size = new System.Drawing.Size(459, 580);
            this.pnlRegistration.TabIndex = 17;
            this.pnlRegistration.VisibleChanged += new System.EventHandler(this.pnlRegistration_VisibleChanged);
            // 
            // lbLicNotifDescr
            // 
            this.lbLicNotifDescr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLicNotifDescr.AutoSize = true;
            this.lbLicNotifDescr.Location = new System.Drawing.Point(177, 490);
            this.lbLicNotifDescr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLicNotifDescr.Name = "lbLicNotifDescr";
            this.lbLicNotifDescr.Size = new System.Drawing.Size(117, 15);
            this.lbLicNotifDescr.TabIndex = 28;
            this.lbLicNotifDescr.Text = "days before expiring";
            // 
            // tbLicNotifDays
            // 
            this.tbLicNotifDays.Location = new System.Drawing.Point(125, 487);
            this.tbLicNotifDays.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbLicNotifDays.Name = "tbLicNotifDays";
            this.tbLicNotifDays.Size = new System.Drawing.Size(47, 20);
            this.tbLicNotifDays.TabIndex = 27;
            this.tbLicNotifDays.Text = "7";
            this.tbLicNotifDays.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbLicNotifDays.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.checkIsNumeric);
            // 
            // lbLicNotifFor
            // 
            this.lbLicNotifFor.AutoSize = true;
            this.lbLicNotifFor.Location = new System.Drawing.Point(96, 490);
            this.lbLicNotifFor.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLicNotifFor.Name = "lbLicNotifFor";
            this.lbLicNotifFor.Size = new System.Drawing.Size(21, 15);
            this.lbLicNotifFor.TabIndex = 26;
            this.lbLicNotifFor.Text = "for";
            this.lbLicNotifFor.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbLicNotifYes
            // 
            this.cbLicNotifYes.AutoSize = true;
            this.cbLicNotifYes.Location = new System.Drawing.Point(21, 489);
            this.cbLicNotifYes.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.cbLicNotifYes.Name = "cbLicNotifYes";
            this.cbLicNotifYes.Size = new System.Drawing.Size(49, 19);
            this.cbLicNotifYes.TabIndex = 25;
            this.cbLicNotifYes.Text = "Yes";
            this.cbLicNotifYes.UseVisualStyleBackColor = true;
            // 
            // lbLicNotifText
            // 
            this.lbLicNotifText.AutoSize = true;
            this.lbLicNotifText.Location = new System.Drawing.Point(19, 462);
            this.lbLicNotifText.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLicNotifText.Name = "lbLicNotifText";
            this.lbLicNotifText.Size = new System.Drawing.Size(166, 15);
            this.lbLicNotifText.TabIndex = 24;
            this.lbLicNotifText.Text = "Notify for expiring product key";
            // 
            // btnLicense
            // 
            this.btnLicense.Location = new System.Drawing.Point(321, 535);
            this.btnLicense.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnLicense.Name = "btnLicense";
            this.btnLicense.Size = new System.Drawing.Size(125, 28);
            this.btnLicense.TabIndex = 23;
            this.btnLicense.Text = "License";
            this.btnLicense.UseVisualStyleBackColor = true;
            this.btnLicense.Visible = false;
            this.btnLicense.Click += new System.EventHandler(this.btnLicense_Click);
            // 
            // txtLicKey
            // 
            this.txtLicKey.Location = new System.Drawing.Point(21, 538);
            this.txtLicKey.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtLicKey.Name = "txtLicKey";
            this.txtLicKey.Size = new System.Drawing.Size(292, 20);
            this.txtLicKey.TabIndex = 21;
            this.txtLicKey.Visible = false;
            this.txtLicKey.TextChanged += new System.EventHandler(this.txtLicKey_TextChanged);
            // 
            // lbLicKey
            // 
            this.lbLicKey.AutoSize = true;
            this.lbLicKey.Location = new System.Drawing.Point(21, 519);
            this.lbLicKey.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLicKey.Name = "lbLicKey";
            this.lbLicKey.Size = new System.Drawing.Size(73, 15);
            this.lbLicKey.TabIndex = 22;
            this.lbLicKey.Text = "License Key";
            this.lbLicKey.Visible = false;
            // 
            // lbActCode
            // 
            this.lbActCode.AutoSize = true;
            this.lbActCode.Location = new System.Drawing.Point(21, 319);
            this.lbActCode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbActCode.Name = "lbActCode";
            this.lbActCode.Size = new System.Drawing.Size(90, 15);
            this.lbActCode.TabIndex = 0;
            this.lbActCode.Text = "Activation Code";
            // 
            // txtActCode
            // 
            this.txtActCode.Location = new System.Drawing.Point(21, 337);
            this.txtActCode.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtActCode.Name = "txtActCode";
            this.txtActCode.ReadOnly = true;
            this.txtActCode.Size = new System.Drawing.Size(425, 20);
            this.txtActCode.TabIndex = 0;
            this.txtActCode.TabStop = false;
            // 
            // linkBuyNow
            // 
            this.linkBuyNow.Location = new System.Drawing.Point(185, 418);
            this.linkBuyNow.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.linkBuyNow.Name = "linkBuyNow";
            this.linkBuyNow.Size = new System.Drawing.Size(263, 34);
            this.linkBuyNow.TabIndex = 20;
            this.linkBuyNow.TabStop = true;
            this.linkBuyNow.Text = "Don\'t have a key? Buy Now!";
            this.linkBuyNow.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkBuyNow.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkBuyNow_LinkClicked);
            // 
            // lbNoticeHeader
            // 
            this.lbNoticeHeader.AutoSize = true;
            this.lbNoticeHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbNoticeHeader.Location = new System.Drawing.Point(21, 70);
            this.lbNoticeHeader.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNoticeHeader.Name = "lbNoticeHeader";
            this.lbNoticeHeader.Size = new System.Drawing.Size(72, 17);
            this.lbNoticeHeader.TabIndex = 19;
            this.lbNoticeHeader.Text = "Warning!";
            // 
            // btnRefreshUsername
            // 
            this.btnRefreshUsername.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshUsername.Image")));
            this.btnRefreshUsername.Location = new System.Drawing.Point(416, 286);
            this.btnRefreshUsername.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnRefreshUsername.Name = "btnRefreshUsername";
            this.btnRefreshUsername.Size = new System.Drawing.Size(32, 28);
            this.btnRefreshUsername.TabIndex = 18;
            this.btnRefreshUsername.UseVisualStyleBackColor = true;
            this.btnRefreshUsername.Click += new System.EventHandler(this.btnRefreshUsername_Click);
            // 
            // lbRegistration
            // 
            this.lbRegistration.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbRegistration.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbRegistration.ImageKey = "registration";
            this.lbRegistration.ImageList = this.imgList;
            this.lbRegistration.Location = new System.Drawing.Point(17, 12);
            this.lbRegistration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbRegistration.Name = "lbRegistration";
            this.lbRegistration.Size = new System.Drawing.Size(427, 36);
            this.lbRegistration.TabIndex = 9;
            this.lbRegistration.Text = "Registration";
            this.lbRegistration.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtSerial
            // 
            this.txtSerial.Location = new System.Drawing.Point(21, 389);
            this.txtSerial.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(425, 20);
            this.txtSerial.TabIndex = 1;
            this.txtSerial.TextChanged += new System.EventHandler(this.tbSerial_TextChanged);
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(21, 421);
            this.btnRegister.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(163, 28);
            this.btnRegister.TabIndex = 15;
            this.btnRegister.Text = "Activate";
            this.btnRegister.UseVisualStyleBackColor = true;
            this.btnRegister.Click += new System.EventHandler(this.btnActivate_Click);
            // 
            // txtNotesUser
            // 
            this.txtNotesUser.Location = new System.Drawing.Point(21, 288);
            this.txtNotesUser.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtNotesUser.Name = "txtNotesUser";
            this.txtNotesUser.ReadOnly = true;
            this.txtNotesUser.Size = new System.Drawing.Size(385, 20);
            this.txtNotesUser.TabIndex = 0;
            this.txtNotesUser.TabStop = false;
            this.txtNotesUser.TextChanged += new System.EventHandler(this.txtNotesUser_TextChanged);
            // 
            // lbUsername
            // 
            this.lbUsername.AutoSize = true;
            this.lbUsername.Location = new System.Drawing.Point(21, 268);
            this.lbUsername.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbUsername.Name = "lbUsername";
            this.lbUsername.Size = new System.Drawing.Size(98, 15);
            this.lbUsername.TabIndex = 13;
            this.lbUsername.Text = "Lotus Username";
            // 
            // lbSerial
            // 
            this.lbSerial.AutoSize = true;
            this.lbSerial.Location = new System.Drawing.Point(21, 369);
            this.lbSerial.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbSerial.Name = "lbSerial";
            this.lbSerial.Size = new System.Drawing.Size(62, 15);
            this.lbSerial.TabIndex = 12;
            this.lbSerial.Text = "Serial Key";
            // 
            // label11
            // 
            this.label11.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label11.Location = new System.Drawing.Point(21, 55);
            this.label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(427, 2);
            this.label11.TabIndex = 10;
            // 
            // lbNoticeBody
            // 
            this.lbNoticeBody.Location = new System.Drawing.Point(21, 94);
            this.lbNoticeBody.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNoticeBody.Name = "lbNoticeBody";
            this.lbNoticeBody.Size = new System.Drawing.Size(427, 172);
            this.lbNoticeBody.TabIndex = 11;
            this.lbNoticeBody.Text = "Activation Notice";
            // 
            // pnlGoogle
            // 
            this.pnlGoogle.Controls.Add(this.gbGoogleOAuth);
            this.pnlGoogle.Controls.Add(this.lblGoogleCredDescr);
            this.pnlGoogle.Controls.Add(this.btnCheckGoogleCred);
            this.pnlGoogle.Controls.Add(this.lblGoogleSep);
            this.pnlGoogle.Controls.Add(this.lblGoogleIcon);
            this.pnlGoogle.Controls.Add(this.txtGoogleUser);
            this.pnlGoogle.Controls.Add(this.lblGoogleUser);
            this.pnlGoogle.Location = new System.Drawing.Point(7, 10);
            this.pnlGoogle.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnlGoogle.Name = "pnlGoogle";
            this.pnlGoogle.Size = new System.Drawing.Size(459, 580);
            this.pnlGoogle.TabIndex = 5;
            // 
            // gbGoogleOAuth
            // 
            this.gbGoogleOAuth.Controls.Add(this.btnGoogleOAuthHelp);
            this.gbGoogleOAuth.Controls.Add(this.lblGoogleClientSecret);
            this.gbGoogleOAuth.Controls.Add(this.cbGoogleClientIdUseDefault);
            this.gbGoogleOAuth.Controls.Add(this.txtGoogleClientSecret);
            this.gbGoogleOAuth.Controls.Add(this.lblGoogleClientID);
            this.gbGoogleOAuth.Controls.Add(this.txtGoogleClientID);
            this.gbGoogleOAuth.Location = new System.Drawing.Point(21, 76);
            this.gbGoogleOAuth.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbGoogleOAuth.Name = "gbGoogleOAuth";
            this.gbGoogleOAuth.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gbGoogleOAuth.Size = new System.Drawing.Size(427, 110);
            this.gbGoogleOAuth.TabIndex = 14;
            this.gbGoogleOAuth.TabStop = false;
            this.gbGoogleOAuth.Text = "OAuth Settings";
            // 
            // btnGoogleOAuthHelp
            // 
            this.btnGoogleOAuthHelp.Location = new System.Drawing.Point(379, 20);
            this.btnGoogleOAuthHelp.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnGoogleOAuthHelp.Name = "btnGoogleOAuthHelp";
            this.btnGoogleOAuthHelp.Size = new System.Drawing.Size(37, 23);
            this.btnGoogleOAuthHelp.TabIndex = 16;
            this.btnGoogleOAuthHelp.Text = "?";
            this.btnGoogleOAuthHelp.UseVisualStyleBackColor = true;
            this.btnGoogleOAuthHelp.Click += new System.EventHandler(this.btnGoogleOAuthHelp_Click);
            // 
            // lblGoogleClientSecret
            // 
            this.lblGoogleClientSecret.AutoSize = true;
            this.lblGoogleClientSecret.Location = new System.Drawing.Point(5, 82);
            this.lblGoogleClientSecret.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleClientSecret.Name = "lblGoogleClientSecret";
            this.lblGoogleClientSecret.Size = new System.Drawing.Size(76, 15);
            this.lblGoogleClientSecret.TabIndex = 18;
            this.lblGoogleClientSecret.Text = "Client Secret";
            // 
            // cbGoogleClientIdUseDefault
            // 
            this.cbGoogleClientIdUseDefault.AutoSize = true;
            this.cbGoogleClientIdUseDefault.Location = new System.Drawing.Point(8, 22);
            this.cbGoogleClientIdUseDefault.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.cbGoogleClientIdUseDefault.Name = "cbGoogleClientIdUseDefault";
            this.cbGoogleClientIdUseDefault.Size = new System.Drawing.Size(91, 19);
            this.cbGoogleClientIdUseDefault.TabIndex = 15;
            this.cbGoogleClientIdUseDefault.Text = "Use default";
            this.cbGoogleClientIdUseDefault.UseVisualStyleBackColor = true;
            this.cbGoogleClientIdUseDefault.CheckedChanged += new System.EventHandler(this.cbGoogleClientIdUseDefault_CheckedChanged);
            // 
            // txtGoogleClientSecret
            // 
            this.txtGoogleClientSecret.Location = new System.Drawing.Point(176, 79);
            this.txtGoogleClientSecret.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtGoogleClientSecret.Name = "txtGoogleClientSecret";
            this.txtGoogleClientSecret.Size = new System.Drawing.Size(241, 20);
            this.txtGoogleClientSecret.TabIndex = 18;
            // 
            // lblGoogleClientID
            // 
            this.lblGoogleClientID.AutoSize = true;
            this.lblGoogleClientID.Location = new System.Drawing.Point(5, 50);
            this.lblGoogleClientID.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleClientID.Name = "lblGoogleClientID";
            this.lblGoogleClientID.Size = new System.Drawing.Size(53, 15);
            this.lblGoogleClientID.TabIndex = 14;
            this.lblGoogleClientID.Text = "Client ID";
            // 
            // txtGoogleClientID
            // 
            this.txtGoogleClientID.Location = new System.Drawing.Point(176, 47);
            this.txtGoogleClientID.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtGoogleClientID.Name = "txtGoogleClientID";
            this.txtGoogleClientID.Size = new System.Drawing.Size(241, 20);
            this.txtGoogleClientID.TabIndex = 17;
            // 
            // lblGoogleCredDescr
            // 
            this.lblGoogleCredDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblGoogleCredDescr.Location = new System.Drawing.Point(21, 277);
            this.lblGoogleCredDescr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleCredDescr.Name = "lblGoogleCredDescr";
            this.lblGoogleCredDescr.Size = new System.Drawing.Size(427, 133);
            this.lblGoogleCredDescr.TabIndex = 13;
            this.lblGoogleCredDescr.Text = resources.GetString("lblGoogleCredDescr.Text");
            // 
            // btnCheckGoogleCred
            // 
            this.btnCheckGoogleCred.Location = new System.Drawing.Point(260, 234);
            this.btnCheckGoogleCred.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnCheckGoogleCred.Name = "btnCheckGoogleCred";
            this.btnCheckGoogleCred.Size = new System.Drawing.Size(188, 28);
            this.btnCheckGoogleCred.TabIndex = 20;
            this.btnCheckGoogleCred.Text = "Check Credentials";
            this.btnCheckGoogleCred.UseVisualStyleBackColor = true;
            this.btnCheckGoogleCred.Click += new System.EventHandler(this.btnCheckGoogleCred_Click);
            // 
            // lblGoogleSep
            // 
            this.lblGoogleSep.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblGoogleSep.Location = new System.Drawing.Point(21, 55);
            this.lblGoogleSep.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleSep.Name = "lblGoogleSep";
            this.lblGoogleSep.Size = new System.Drawing.Size(427, 2);
            this.lblGoogleSep.TabIndex = 11;
            // 
            // lblGoogleIcon
            // 
            this.lblGoogleIcon.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblGoogleIcon.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblGoogleIcon.ImageKey = "google";
            this.lblGoogleIcon.ImageList = this.imgList;
            this.lblGoogleIcon.Location = new System.Drawing.Point(17, 12);
            this.lblGoogleIcon.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleIcon.Name = "lblGoogleIcon";
            this.lblGoogleIcon.Size = new System.Drawing.Size(427, 36);
            this.lblGoogleIcon.TabIndex = 10;
            this.lblGoogleIcon.Text = "Google ID";
            this.lblGoogleIcon.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtGoogleUser
            // 
            this.txtGoogleUser.Location = new System.Drawing.Point(197, 204);
            this.txtGoogleUser.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.txtGoogleUser.Name = "txtGoogleUser";
            this.txtGoogleUser.Size = new System.Drawing.Size(251, 20);
            this.txtGoogleUser.TabIndex = 19;
            this.txtGoogleUser.Enter += new System.EventHandler(this.txtGoogleUser_Enter);
            this.txtGoogleUser.Validating += new System.ComponentModel.CancelEventHandler(this.txtGoogleUser_Validating);
            // 
            // lblGoogleUser
            // 
            this.lblGoogleUser.AutoSize = true;
            this.lblGoogleUser.Location = new System.Drawing.Point(21, 207);
            this.lblGoogleUser.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleUser.Name = "lblGoogleUser";
            this.lblGoogleUser.Size = new System.Drawing.Size(76, 15);
            this.lblGoogleUser.TabIndex = 0;
            this.lblGoogleUser.Text = "Google User";
            // 
            // pnlCalendar
            // 
            this.pnlCalendar.Controls.Add(this.cbSyncRemovedEvents);
            this.pnlCalendar.Controls.Add(this.cbCalEnabled);
            this.pnlCalendar.Controls.Add(this.grpSyncMode);
            this.pnlCalendar.Controls.Add(this.lblSyncModeDesc);
            this.pnlCalendar.Controls.Add(this.pnlOneWay);
            this.pnlCalendar.Controls.Add(this.pnlTwoWay);
            this.pnlCalendar.Controls.Add(this.grpLimit);
            this.pnlCalendar.Controls.Add(this.label13);
            this.pnlCalendar.Controls.Add(this.lblCalendar);
            this.pnlCalendar.Location = new System.Drawing.Point(7, 10);
            this.pnlCalendar.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnlCalendar.Name = "pnlCalendar";
            this.pnlCalendar.Size = new System.Drawing.Size(459, 580);
            this.pnlCalendar.TabIndex = 7;
            // 
            // cbSyncRemovedEvents
            // 
            this.cbSyncRemovedEvents.AutoSize = true;
            this.cbSyncRemovedEvents.Location = new System.Drawing.Point(33, 320);
            this.cbSyncRemovedEvents.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbSyncRemovedEvents.Name = "cbSyncRemovedEvents";
            this.cbSyncRemovedEvents.Size = new System.Drawing.Size(185, 19);
            this.cbSyncRemovedEvents.TabIndex = 27;
            this.cbSyncRemovedEvents.Text = "Synchronize removed events";
            this.cbSyncRemovedEvents.UseVisualStyleBackColor = true;
            // 
            // cbCalEnabled
            // 
            this.cbCalEnabled.AutoSize = true;
            this.cbCalEnabled.Location = new System.Drawing.Point(33, 70);
            this.cbCalEnabled.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbCalEnabled.Name = "cbCalEnabled";
            this.cbCalEnabled.Size = new System.Drawing.Size(207, 19);
            this.cbCalEnabled.TabIndex = 5;
            this.cbCalEnabled.Text = "Enable calendar synchronization";
            this.cbCalEnabled.UseVisualStyleBackColor = true;
            this.cbCalEnabled.CheckedChanged += new System.EventHandler(this.cbCalEnabled_CheckedChanged);
            // 
            // grpSyncMode
            // 
            this.grpSyncMode.Controls.Add(this.rbTwoWay);
            this.grpSyncMode.Controls.Add(this.rbOneWay);
            this.grpSyncMode.Location = new System.Drawing.Point(21, 100);
            this.grpSyncMode.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpSyncMode.Name = "grpSyncMode";
            this.grpSyncMode.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpSyncMode.Size = new System.Drawing.Size(427, 47);
            this.grpSyncMode.TabIndex = 22;
            this.grpSyncMode.TabStop = false;
            this.grpSyncMode.Text = "Synchronization Mode";
            // 
            // rbTwoWay
            // 
            this.rbTwoWay.AutoSize = true;
            this.rbTwoWay.Location = new System.Drawing.Point(153, 18);
            this.rbTwoWay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbTwoWay.Name = "rbTwoWay";
            this.rbTwoWay.Size = new System.Drawing.Size(77, 19);
            this.rbTwoWay.TabIndex = 10;
            this.rbTwoWay.TabStop = true;
            this.rbTwoWay.Text = "Two Way";
            this.rbTwoWay.UseVisualStyleBackColor = true;
            this.rbTwoWay.CheckedChanged += new System.EventHandler(this.rbOneWay_CheckedChanged);
            // 
            // rbOneWay
            // 
            this.rbOneWay.AutoSize = true;
            this.rbOneWay.Location = new System.Drawing.Point(12, 18);
            this.rbOneWay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbOneWay.Name = "rbOneWay";
            this.rbOneWay.Size = new System.Drawing.Size(77, 19);
            this.rbOneWay.TabIndex = 9;
            this.rbOneWay.TabStop = true;
            this.rbOneWay.Text = "One Way";
            this.rbOneWay.UseVisualStyleBackColor = true;
            this.rbOneWay.CheckedChanged += new System.EventHandler(this.rbOneWay_CheckedChanged);
            // 
            // lblSyncModeDesc
            // 
            this.lblSyncModeDesc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSyncModeDesc.Location = new System.Drawing.Point(21, 274);
            this.lblSyncModeDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSyncModeDesc.Name = "lblSyncModeDesc";
            this.lblSyncModeDesc.Size = new System.Drawing.Size(427, 37);
            this.lblSyncModeDesc.TabIndex = 23;
            this.lblSyncModeDesc.Text = "Sync Mode Desc";
            // 
            // pnlOneWay
            // 
            this.pnlOneWay.Controls.Add(this.cbOneWayRestore);
            this.pnlOneWay.Controls.Add(this.grpDirection);
            this.pnlOneWay.Controls.Add(this.grpOneWayOnConflict);
            this.pnlOneWay.Location = new System.Drawing.Point(21, 150);
            this.pnlOneWay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnlOneWay.Name = "pnlOneWay";
            this.pnlOneWay.Size = new System.Drawing.Size(435, 117);
            this.pnlOneWay.TabIndex = 24;
            // 
            // cbOneWayRestore
            // 
            this.cbOneWayRestore.AutoSize = true;
            this.cbOneWayRestore.Location = new System.Drawing.Point(12, 91);
            this.cbOneWayRestore.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.cbOneWayRestore.Name = "cbOneWayRestore";
            this.cbOneWayRestore.Size = new System.Drawing.Size(167, 19);
            this.cbOneWayRestore.TabIndex = 16;
            this.cbOneWayRestore.Text = "Restore Removed Events";
            this.cbOneWayRestore.UseVisualStyleBackColor = true;
            // 
            // grpDirection
            // 
            this.grpDirection.Controls.Add(this.rbOneWayGoogle2Lotus);
            this.grpDirection.Controls.Add(this.rbOneWayLotus2Google);
            this.grpDirection.Location = new System.Drawing.Point(0, 0);
            this.grpDirection.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpDirection.Name = "grpDirection";
            this.grpDirection.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpDirection.Size = new System.Drawing.Size(200, 84);
            this.grpDirection.TabIndex = 10;
            this.grpDirection.TabStop = false;
            this.grpDirection.Text = "Direction";
            // 
            // rbOneWayGoogle2Lotus
            // 
            this.rbOneWayGoogle2Lotus.AutoSize = true;
            this.rbOneWayGoogle2Lotus.Location = new System.Drawing.Point(12, 53);
            this.rbOneWayGoogle2Lotus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbOneWayGoogle2Lotus.Name = "rbOneWayGoogle2Lotus";
            this.rbOneWayGoogle2Lotus.Size = new System.Drawing.Size(120, 19);
            this.rbOneWayGoogle2Lotus.TabIndex = 12;
            this.rbOneWayGoogle2Lotus.TabStop = true;
            this.rbOneWayGoogle2Lotus.Text = "Google To Notes";
            this.rbOneWayGoogle2Lotus.UseVisualStyleBackColor = true;
            this.rbOneWayGoogle2Lotus.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbOneWayLotus2Google
            // 
            this.rbOneWayLotus2Google.AutoSize = true;
            this.rbOneWayLotus2Google.Location = new System.Drawing.Point(12, 25);
            this.rbOneWayLotus2Google.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbOneWayLotus2Google.Name = "rbOneWayLotus2Google";
            this.rbOneWayLotus2Google.Size = new System.Drawing.Size(120, 19);
            this.rbOneWayLotus2Google.TabIndex = 11;
            this.rbOneWayLotus2Google.TabStop = true;
            this.rbOneWayLotus2Google.Text = "Notes To Google";
            this.rbOneWayLotus2Google.UseVisualStyleBackColor = true;
            this.rbOneWayLotus2Google.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // grpOneWayOnConflict
            // 
            this.grpOneWayOnConflict.Controls.Add(this.rbOneWayConflictIfOlder);
            this.grpOneWayOnConflict.Controls.Add(this.rbOneWayConflictAlways);
            this.grpOneWayOnConflict.Location = new System.Drawing.Point(208, 0);
            this.grpOneWayOnConflict.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpOneWayOnConflict.Name = "grpOneWayOnConflict";
            this.grpOneWayOnConflict.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpOneWayOnConflict.Size = new System.Drawing.Size(219, 84);
            this.grpOneWayOnConflict.TabIndex = 13;
            this.grpOneWayOnConflict.TabStop = false;
            this.grpOneWayOnConflict.Text = "Conflict Handling";
            // 
            // rbOneWayConflictIfOlder
            // 
            this.rbOneWayConflictIfOlder.AutoSize = true;
            this.rbOneWayConflictIfOlder.Location = new System.Drawing.Point(12, 53);
            this.rbOneWayConflictIfOlder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbOneWayConflictIfOlder.Name = "rbOneWayConflictIfOlder";
            this.rbOneWayConflictIfOlder.Size = new System.Drawing.Size(90, 19);
            this.rbOneWayConflictIfOlder.TabIndex = 15;
            this.rbOneWayConflictIfOlder.TabStop = true;
            this.rbOneWayConflictIfOlder.Text = "Do Nothing";
            this.rbOneWayConflictIfOlder.UseVisualStyleBackColor = true;
            this.rbOneWayConflictIfOlder.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbOneWayConflictAlways
            // 
            this.rbOneWayConflictAlways.AutoSize = true;
            this.rbOneWayConflictAlways.Location = new System.Drawing.Point(12, 26);
            this.rbOneWayConflictAlways.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbOneWayConflictAlways.Name = "rbOneWayConflictAlways";
            this.rbOneWayConflictAlways.Size = new System.Drawing.Size(79, 19);
            this.rbOneWayConflictAlways.TabIndex = 14;
            this.rbOneWayConflictAlways.TabStop = true;
            this.rbOneWayConflictAlways.Text = "Overwrite";
            this.rbOneWayConflictAlways.UseVisualStyleBackColor = true;
            this.rbOneWayConflictAlways.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // pnlTwoWay
            // 
            this.pnlTwoWay.Controls.Add(this.grpTwoWayOnConflict);
            this.pnlTwoWay.Location = new System.Drawing.Point(21, 150);
            this.pnlTwoWay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnlTwoWay.Name = "pnlTwoWay";
            this.pnlTwoWay.Size = new System.Drawing.Size(435, 117);
            this.pnlTwoWay.TabIndex = 25;
            // 
            // grpTwoWayOnConflict
            // 
            this.grpTwoWayOnConflict.Controls.Add(this.rbTwoWayConflictGoogle);
            this.grpTwoWayOnConflict.Controls.Add(this.rbTwoWayConflictLotus);
            this.grpTwoWayOnConflict.Controls.Add(this.rbTwoWayConflictNewer);
            this.grpTwoWayOnConflict.Location = new System.Drawing.Point(0, 0);
            this.grpTwoWayOnConflict.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpTwoWayOnConflict.Name = "grpTwoWayOnConflict";
            this.grpTwoWayOnConflict.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpTwoWayOnConflict.Size = new System.Drawing.Size(427, 111);
            this.grpTwoWayOnConflict.TabIndex = 1;
            this.grpTwoWayOnConflict.TabStop = false;
            this.grpTwoWayOnConflict.Text = "Conflict Handling";
            // 
            // rbTwoWayConflictGoogle
            // 
            this.rbTwoWayConflictGoogle.AutoSize = true;
            this.rbTwoWayConflictGoogle.Location = new System.Drawing.Point(12, 81);
            this.rbTwoWayConflictGoogle.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbTwoWayConflictGoogle.Name = "rbTwoWayConflictGoogle";
            this.rbTwoWayConflictGoogle.Size = new System.Drawing.Size(68, 19);
            this.rbTwoWayConflictGoogle.TabIndex = 2;
            this.rbTwoWayConflictGoogle.TabStop = true;
            this.rbTwoWayConflictGoogle.Text = "Google";
            this.rbTwoWayConflictGoogle.UseVisualStyleBackColor = true;
            this.rbTwoWayConflictGoogle.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbTwoWayConflictLotus
            // 
            this.rbTwoWayConflictLotus.AutoSize = true;
            this.rbTwoWayConflictLotus.Location = new System.Drawing.Point(12, 53);
            this.rbTwoWayConflictLotus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbTwoWayConflictLotus.Name = "rbTwoWayConflictLotus";
            this.rbTwoWayConflictLotus.Size = new System.Drawing.Size(60, 19);
            this.rbTwoWayConflictLotus.TabIndex = 1;
            this.rbTwoWayConflictLotus.TabStop = true;
            this.rbTwoWayConflictLotus.Text = "Notes";
            this.rbTwoWayConflictLotus.UseVisualStyleBackColor = true;
            this.rbTwoWayConflictLotus.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // rbTwoWayConflictNewer
            // 
            this.rbTwoWayConflictNewer.AutoSize = true;
            this.rbTwoWayConflictNewer.Location = new System.Drawing.Point(12, 25);
            this.rbTwoWayConflictNewer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbTwoWayConflictNewer.Name = "rbTwoWayConflictNewer";
            this.rbTwoWayConflictNewer.Size = new System.Drawing.Size(64, 19);
            this.rbTwoWayConflictNewer.TabIndex = 0;
            this.rbTwoWayConflictNewer.TabStop = true;
            this.rbTwoWayConflictNewer.Text = "Newer";
            this.rbTwoWayConflictNewer.UseVisualStyleBackColor = true;
            this.rbTwoWayConflictNewer.CheckedChanged += new System.EventHandler(this.rbMode_CheckedChanged);
            // 
            // grpLimit
            // 
            this.grpLimit.Controls.Add(this.lbTo);
            this.grpLimit.Controls.Add(this.lbFrom);
            this.grpLimit.Controls.Add(this.lblLimitDescr);
            this.grpLimit.Controls.Add(this.tbLimitTo);
            this.grpLimit.Controls.Add(this.tbLimitFrom);
            this.grpLimit.Controls.Add(this.lblLimitTo);
            this.grpLimit.Controls.Add(this.lblLimitFrom);
            this.grpLimit.Location = new System.Drawing.Point(21, 346);
            this.grpLimit.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpLimit.Name = "grpLimit";
            this.grpLimit.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.grpLimit.Size = new System.Drawing.Size(427, 118);
            this.grpLimit.TabIndex = 26;
            this.grpLimit.TabStop = false;
            this.grpLimit.Text = "Synchronization Timeframe";
            // 
            // lbTo
            // 
            this.lbTo.AutoSize = true;
            this.lbTo.Location = new System.Drawing.Point(12, 64);
            this.lbTo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbTo.Name = "lbTo";
            this.lbTo.Size = new System.Drawing.Size(17, 15);
            this.lbTo.TabIndex = 27;
            this.lbTo.Text = "to";
            // 
            // lbFrom
            // 
            this.lbFrom.AutoSize = true;
            this.lbFrom.Location = new System.Drawing.Point(12, 32);
            this.lbFrom.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbFrom.Name = "lbFrom";
            this.lbFrom.Size = new System.Drawing.Size(32, 15);
            this.lbFrom.TabIndex = 26;
            this.lbFrom.Text = "from";
            // 
            // lblLimitDescr
            // 
            this.lblLimitDescr.AutoSize = true;
            this.lblLimitDescr.Location = new System.Drawing.Point(76, 95);
            this.lblLimitDescr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLimitDescr.Name = "lblLimitDescr";
            this.lblLimitDescr.Size = new System.Drawing.Size(80, 15);
            this.lblLimitDescr.TabIndex = 25;
            this.lblLimitDescr.Text = "0 = Unlimited";
            // 
            // tbLimitTo
            // 
            this.tbLimitTo.Location = new System.Drawing.Point(80, 63);
            this.tbLimitTo.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbLimitTo.Name = "tbLimitTo";
            this.tbLimitTo.Size = new System.Drawing.Size(49, 20);
            this.tbLimitTo.TabIndex = 18;
            this.tbLimitTo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbLimitTo.Validating += new System.ComponentModel.CancelEventHandler(this.tbLimitTo_Validating);
            // 
            // tbLimitFrom
            // 
            this.tbLimitFrom.Location = new System.Drawing.Point(80, 28);
            this.tbLimitFrom.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.tbLimitFrom.Name = "tbLimitFrom";
            this.tbLimitFrom.Size = new System.Drawing.Size(49, 20);
            this.tbLimitFrom.TabIndex = 17;
            this.tbLimitFrom.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbLimitFrom.Validating += new System.ComponentModel.CancelEventHandler(this.tbLimitFrom_Validating);
            // 
            // lblLimitTo
            // 
            this.lblLimitTo.AutoSize = true;
            this.lblLimitTo.Location = new System.Drawing.Point(145, 66);
            this.lblLimitTo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLimitTo.Name = "lblLimitTo";
            this.lblLimitTo.Size = new System.Drawing.Size(133, 15);
            this.lblLimitTo.TabIndex = 22;
            this.lblLimitTo.Text = "Number of days sync to";
            // 
            // lblLimitFrom
            // 
            this.lblLimitFrom.AutoSize = true;
            this.lblLimitFrom.Location = new System.Drawing.Point(145, 32);
            this.lblLimitFrom.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLimitFrom.Name = "lblLimitFrom";
            this.lblLimitFrom.Size = new System.Drawing.Size(148, 15);
            this.lblLimitFrom.TabIndex = 21;
            this.lblLimitFrom.Text = "Number of days sync from";
            // 
            // label13
            // 
            this.label13.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label13.Location = new System.Drawing.Point(21, 55);
            this.label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(427, 2);
            this.label13.TabIndex = 11;
            // 
            // lblCalendar
            // 
            this.lblCalendar.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblCalendar.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCalendar.ImageKey = "calendar";
            this.lblCalendar.ImageList = this.imgList;
            this.lblCalendar.Location = new System.Drawing.Point(17, 12);
            this.lblCalendar.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCalendar.Name = "lblCalendar";
            this.lblCalendar.Size = new System.Drawing.Size(427, 36);
            this.lblCalendar.TabIndex = 6;
            this.lblCalendar.Text = "Calendar";
            this.lblCalendar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnlLotus
            // 
            this.pnlLotus.Controls.Add(this.InteropTroblShout);
            this.pnlLotus.Controls.Add(this.lblLotusSep);
            this.pnlLotus.Controls.Add(this.lblLotusIcon);
            this.pnlLotus.Controls.Add(this.IDSettings);
            this.pnlLotus.Location = new System.Drawing.Point(7, 10);
            this.pnlLotus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.pnlLotus.Name = "pnlLotus";
            this.pnlLotus.Size = new System.Drawing.Size(459, 580);
            this.pnlLotus.TabIndex = 7;
            // 
            // InteropTroblShout
            // 
            this.InteropTroblShout.Controls.Add(this.rbInterop0);
            this.InteropTroblShout.Controls.Add(this.rbInterop8);
            this.InteropTroblShout.Controls.Add(this.rbInterop6);
            this.InteropTroblShout.Controls.Add(this.InteropVersion);
            this.InteropTroblShout.Controls.Add(this.InteropTroblDescr);
            this.InteropTroblShout.Location = new System.Drawing.Point(21, 455);
            this.InteropTroblShout.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.InteropTroblShout.Name = "InteropTroblShout";
            this.InteropTroblShout.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.InteropTroblShout.Size = new System.Drawing.Size(427, 122);
            this.InteropTroblShout.TabIndex = 13;
            this.InteropTroblShout.TabStop = false;
            this.InteropTroblShout.Text = "Troubleshooting (debug)";
            // 
            // rbInterop0
            // 
            this.rbInterop0.AutoSize = true;
            this.rbInterop0.Location = new System.Drawing.Point(319, 18);
            this.rbInterop0.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbInterop0.Name = "rbInterop0";
            this.rbInterop0.Size = new System.Drawing.Size(52, 19);
            this.rbInterop0.TabIndex = 16;
            this.rbInterop0.TabStop = true;
            this.rbInterop0.Text = "Auto";
            this.rbInterop0.UseVisualStyleBackColor = true;
            // 
            // rbInterop8
            // 
            this.rbInterop8.AutoSize = true;
            this.rbInterop8.Location = new System.Drawing.Point(231, 18);
            this.rbInterop8.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbInterop8.Name = "rbInterop8";
            this.rbInterop8.Size = new System.Drawing.Size(69, 19);
            this.rbInterop8.TabIndex = 15;
            this.rbInterop8.TabStop = true;
            this.rbInterop8.Text = "Force 8";
            this.rbInterop8.UseVisualStyleBackColor = true;
            // 
            // rbInterop6
            // 
            this.rbInterop6.AutoSize = true;
            this.rbInterop6.Location = new System.Drawing.Point(144, 18);
            this.rbInterop6.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.rbInterop6.Name = "rbInterop6";
            this.rbInterop6.Size = new System.Drawing.Size(69, 19);
            this.rbInterop6.TabIndex = 14;
            this.rbInterop6.TabStop = true;
            this.rbInterop6.Text = "Force 6";
            this.rbInterop6.UseVisualStyleBackColor = true;
            // 
            // InteropVersion
            // 
            this.InteropVersion.AutoSize = true;
            this.InteropVersion.Location = new System.Drawing.Point(9, 21);
            this.InteropVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.InteropVersion.Name = "InteropVersion";
            this.InteropVersion.Size = new System.Drawing.Size(92, 15);
            this.InteropVersion.TabIndex = 2;
            this.InteropVersion.Text = "Interop Version:";
            // 
            // InteropTroblDescr
            // 
            this.InteropTroblDescr.AutoEllipsis = true;
            this.InteropTroblDescr.ForeColor = System.Drawing.SystemColors.ControlText;
            this.InteropTroblDescr.Location = new System.Drawing.Point(9, 43);
            this.InteropTroblDescr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.InteropTroblDescr.Name = "InteropTroblDescr";
            this.InteropTroblDescr.Size = new System.Drawing.Size(403, 71);
            this.InteropTroblDescr.TabIndex = 0;
            this.InteropTroblDescr.Text = "Don\'t change this unless you know what you do! ";
            // 
            // lblLotusSep
            // 
            this.lblLotusSep.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblLotusSep.Location = new System.Drawing.Point(21, 55);
            this.lblLotusSep.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLotusSep.Name = "lblLotusSep";
            this.lblLotusSep.Size = new System.Drawing.Size(427, 2);
            this.lblLotusSep.TabIndex = 10;
            // 
            // lblLotusIcon
            // 
            this.lblLotusIcon.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblLotusIcon.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblLotusIcon.ImageKey = "lotus";
            this.lblLotusIcon.ImageList = this.imgList;
            this.lblLotusIcon.Location = new System.Drawing.Point(17, 12);
            this.lblLotusIcon.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLotusIcon.Name = "lblLotusIcon";
            this.lblLotusIcon.Size = new System.Drawing.Size(427, 36);
            this.lblLotusIcon.TabIndex = 9;
            this.lblLotusIcon.Text = "Lotus Notes ID";
            this.lblLotusIcon.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // IDSettings
            // 
            this.IDSettings.Controls.Add(this.cbLotusAuthEtoken);
            this.IDSettings.Controls.Add(this.lblLotusCredDesc);
            this.IDSettings.Controls.Add(this.btnCheckLotusCred);
            this.IDSettings.Controls.Add(this.tbIdFikeDescr);
            this.IDSettings.Controls.Add(this.rbDefinedIdFile);
            this.IDSettings.Controls.Add(this.rbCurentIdFile);
            this.IDSettings.Controls.Add(this.txtLotusPasswd);
            this.IDSettings.Controls.Add(this.lblLotusPasswd);
            this.IDSettings.Controls.Add(this.lblLotusIdFile);
            this.IDSettings.Controls.Add(this.txtLotusIdFile);
            this.IDSettings.Controls.Add(this.lblCurrentIdFile);
            this.IDSettings.Controls.Add(this.btnLotusIdFile);
            this.IDSettings.Location = new System.Drawing.Point(21, 64);
            this.IDSettings.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.IDSettings.Name = "IDSettings";
            this.IDSettings.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.IDSettings.Size = new System.Drawing.Size(427, 389);
            this.IDSettings.TabIndex = 6;
            this.IDSettings.TabStop = false;
            this.IDSettings.Text = "ID Settings";
            // 
            // cbLotusAuthEtoken
            // 
            this.cbLotusAuthEtoken.AutoSize = true;
            this.cbLotusAuthEtoken.Location = new System.Drawing.Point(13, 119);
            this.cbLotusAuthEtoken.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.cbLotusAuthEtoken.Name = "cbLotusAuthEtoken";
            this.cbLotusAuthEtoken.Size = new System.Drawing.Size(165, 19);
            this.cbLotusAuthEtoken.TabIndex = 27;
            this.cbLotusAuthEtoken.Text = "Authenticate with eToken";
        }
    }
}
