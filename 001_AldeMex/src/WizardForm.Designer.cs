namespace AldeMex {
	partial class WizardForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardForm));
            this.pnlTop = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lbTop = new System.Windows.Forms.Label();
            this.pnl0Welcome = new System.Windows.Forms.Panel();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.WizLangTitle = new System.Windows.Forms.Label();
            this.lb0 = new System.Windows.Forms.Label();
            this.pnl1Lotus = new System.Windows.Forms.Panel();
            this.cbLotusAuthEtoken = new System.Windows.Forms.CheckBox();
            this.btnLotusIdSelect = new System.Windows.Forms.Button();
            this.lbIdFileTip = new System.Windows.Forms.Label();
            this.lbLotusPassword = new System.Windows.Forms.Label();
            this.rbLotusAnotherId = new System.Windows.Forms.RadioButton();
            this.rbLotusCurrentId = new System.Windows.Forms.RadioButton();
            this.tbLotusPassword = new System.Windows.Forms.TextBox();
            this.tbLotusUserId = new System.Windows.Forms.TextBox();
            this.lblLotusOptions = new System.Windows.Forms.Label();
            this.tbLotusCurrentId = new System.Windows.Forms.TextBox();
            this.lbNotesId = new System.Windows.Forms.Label();
            this.gbBottom = new System.Windows.Forms.GroupBox();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.pnl2LotusDb = new System.Windows.Forms.Panel();
            this.lbDbTip = new System.Windows.Forms.Label();
            this.lbServerTip = new System.Windows.Forms.Label();
            this.rbDbServer = new System.Windows.Forms.RadioButton();
            this.rbDbLocal = new System.Windows.Forms.RadioButton();
            this.lbDbPath = new System.Windows.Forms.Label();
            this.tbLotusDb = new System.Windows.Forms.TextBox();
            this.tbServer = new System.Windows.Forms.TextBox();
            this.lblLotusSetDb = new System.Windows.Forms.Label();
            this.lbDominoServer = new System.Windows.Forms.Label();
            this.pnl5SyncMode = new System.Windows.Forms.Panel();
            this.cbCalendarEnabled = new System.Windows.Forms.CheckBox();
            this.rbOneWayGoogle = new System.Windows.Forms.RadioButton();
            this.rbOneWayLotus = new System.Windows.Forms.RadioButton();
            this.rbTwoWay = new System.Windows.Forms.RadioButton();
            this.lblEventDetDescr = new System.Windows.Forms.Label();
            this.lblEventsSelMode = new System.Windows.Forms.Label();
            this.pnl6Activation = new System.Windows.Forms.Panel();
            this.tbActCode = new System.Windows.Forms.TextBox();
            this.lblActivCode = new System.Windows.Forms.Label();
            this.btnBuyNow = new System.Windows.Forms.Button();
            this.lbClickBuyNow = new System.Windows.Forms.Label();
            this.lbActivationNote = new System.Windows.Forms.Label();
            this.lblProductKey = new System.Windows.Forms.Label();
            this.tbActivationKey = new System.Windows.Forms.TextBox();
            this.tbLotusUsername = new System.Windows.Forms.TextBox();
            this.lblLotusNotesName = new System.Windows.Forms.Label();
            this.lbActivation0 = new System.Windows.Forms.Label();
            this.pnl7Finish = new System.Windows.Forms.Panel();
            this.lbSuccess = new System.Windows.Forms.Label();
            this.pnl4Calendars = new System.Windows.Forms.Panel();
            this.cbUseSMS = new System.Windows.Forms.CheckBox();
            this.lblGoogleCalToLotus = new System.Windows.Forms.Label();
            this.lblGoogleCalDef = new System.Windows.Forms.Label();
            this.lblCalsList = new System.Windows.Forms.Label();
            this.combDefCal = new System.Windows.Forms.ComboBox();
            this.lstCalendars = new System.Windows.Forms.CheckedListBox();
            this.lblGoogleConfCals = new System.Windows.Forms.Label();
            this.pnl3Google = new System.Windows.Forms.Panel();
            this.tbGoogleEmail = new System.Windows.Forms.TextBox();
            this.btnProxy = new System.Windows.Forms.Button();
            this.lblGoogleEmailAddrExampl = new System.Windows.Forms.Label();
            this.lblGoogleEmailAddr = new System.Windows.Forms.Label();
            this.lblGoogleEnterCred = new System.Windows.Forms.Label();
            this.lbValidating = new System.Windows.Forms.Label();
            this.pnl55Contacts = new System.Windows.Forms.Panel();
            this.rbContactsGoogleOverwrites = new System.Windows.Forms.RadioButton();
            this.rbContactsLotusOverwrites = new System.Windows.Forms.RadioButton();
            this.rbContactsMerge = new System.Windows.Forms.RadioButton();
            this.lblMergeContFirstRun = new System.Windows.Forms.Label();
            this.tbMergeDescr = new System.Windows.Forms.TextBox();
            this.pnl52Contacts = new System.Windows.Forms.Panel();
            this.cbContEnabled = new System.Windows.Forms.CheckBox();
            this.rbContOneWayGoogle = new System.Windows.Forms.RadioButton();
            this.rbContOneWayLotus = new System.Windows.Forms.RadioButton();
            this.rbContTwoWay = new System.Windows.Forms.RadioButton();
            this.lblYouCanAdvConf = new System.Windows.Forms.Label();
            this.lblContSelectSyncMode = new System.Windows.Forms.Label();
            this.pnl56Tasks = new System.Windows.Forms.Panel();
            this.lblTasksPwdDescr = new System.Windows.Forms.Label();
            this.tbTasksPassword = new System.Windows.Forms.TextBox();
            this.lblTasksPassword = new System.Windows.Forms.Label();
            this.cbTskEnabled = new System.Windows.Forms.CheckBox();
            this.rbTskOneWayGoogle = new System.Windows.Forms.RadioButton();
            this.rbTskOneWayLotus = new System.Windows.Forms.RadioButton();
            this.rbTskTwoWay = new System.Windows.Forms.RadioButton();
            this.lblTasksAdvSett = new System.Windows.Forms.Label();
            this.lblTskSelSyncMode = new System.Windows.Forms.Label();
            this.pnl56TasksList = new System.Windows.Forms.Panel();
            this.lblToGoogleDescr = new System.Windows.Forms.Label();
            this.lblSelectGoogleTasks = new System.Windows.Forms.Label();
            this.lblSelectTasksList = new System.Windows.Forms.Label();
            this.combDefTaskList = new System.Windows.Forms.ComboBox();
            this.lstTasksLists = new System.Windows.Forms.CheckedListBox();
            this.lblConfGoogleTasks = new System.Windows.Forms.Label();
            this.pnl58DocsSyncMode = new System.Windows.Forms.Panel();
            this.cbNbEnabled = new System.Windows.Forms.CheckBox();
            this.rbNbOneWayGoogle = new System.Windows.Forms.RadioButton();
            this.rbNbOneWayLotus = new System.Windows.Forms.RadioButton();
            this.rbNbTwoWay = new System.Windows.Forms.RadioButton();
            this.lblNbAdvSett = new System.Windows.Forms.Label();
            this.lblNbSelSyncMode = new System.Windows.Forms.Label();
            this.pnl59NbLotusDb = new System.Windows.Forms.Panel();
            this.lblNbServerLocal = new System.Windows.Forms.Label();
            this.grpNbDbLocation = new System.Windows.Forms.GroupBox();
            this.rbNbDbLocal = new System.Windows.Forms.RadioButton();
            this.rbNbDbServer = new System.Windows.Forms.RadioButton();
            this.grpNbDbType = new System.Windows.Forms.GroupBox();
            this.rbNbTypeManual = new System.Windows.Forms.RadioButton();
            this.rbNbTypeMailDb = new System.Windows.Forms.RadioButton();
            this.lbNbDbTip = new System.Windows.Forms.Label();
            this.lbNbServerTip = new System.Windows.Forms.Label();
            this.lbNbDbPath = new System.Windows.Forms.Label();
            this.tbNbLotusDb = new System.Windows.Forms.TextBox();
            this.tbNbServer = new System.Windows.Forms.TextBox();
            this.lblNbLotusSetDb = new System.Windows.Forms.Label();
            this.lbNbDominoServer = new System.Windows.Forms.Label();
            this.pnlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.pnl0Welcome.SuspendLayout();
            this.pnl1Lotus.SuspendLayout();
            this.pnl2LotusDb.SuspendLayout();
            this.pnl5SyncMode.SuspendLayout();
            this.pnl6Activation.SuspendLayout();
            this.pnl7Finish.SuspendLayout();
            this.pnl4Calendars.SuspendLayout();
            this.pnl3Google.SuspendLayout();
            this.pnl55Contacts.SuspendLayout();
            this.pnl52Contacts.SuspendLayout();
            this.pnl56Tasks.SuspendLayout();
            this.pnl56TasksList.SuspendLayout();
            this.pnl58DocsSyncMode.SuspendLayout();
            this.pnl59NbLotusDb.SuspendLayout();
            this.grpNbDbLocation.SuspendLayout();
            this.grpNbDbType.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlTop
            // 
            this.pnlTop.BackColor = System.Drawing.SystemColors.Window;
            this.pnlTop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pnlTop.Controls.Add(this.pictureBox1);
            this.pnlTop.Controls.Add(this.lbTop);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Margin = new System.Windows.Forms.Padding(4);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(659, 85);
            this.pnlTop.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(575, 11);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(69, 64);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lbTop
            // 
            this.lbTop.AutoSize = true;
            this.lbTop.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbTop.Location = new System.Drawing.Point(16, 30);
            this.lbTop.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbTop.Name = "lbTop";
            this.lbTop.Size = new System.Drawing.Size(96, 24);
            this.lbTop.TabIndex = 0;
            this.lbTop.Text = "Welcome";
            // 
            // pnl0Welcome
            // 
            this.pnl0Welcome.Controls.Add(this.cbLanguage);
            this.pnl0Welcome.Controls.Add(this.WizLangTitle);
            this.pnl0Welcome.Controls.Add(this.lb0);
            this.pnl0Welcome.Location = new System.Drawing.Point(0, 92);
            this.pnl0Welcome.Margin = new System.Windows.Forms.Padding(4);
            this.pnl0Welcome.Name = "pnl0Welcome";
            this.pnl0Welcome.Size = new System.Drawing.Size(661, 283);
            this.pnl0Welcome.TabIndex = 0;
            // 
            // cbLanguage
            // 
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4"});
            this.cbLanguage.Location = new System.Drawing.Point(197, 12);
            this.cbLanguage.Margin = new System.Windows.Forms.Padding(4);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(239, 24);
            this.cbLanguage.TabIndex = 27;
            this.cbLanguage.SelectedIndexChanged += new System.EventHandler(this.cbLanguage_SelectedIndexChanged);
            // 
            // WizLangTitle
            // 
            this.WizLangTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.WizLangTitle.Location = new System.Drawing.Point(16, 16);
            this.WizLangTitle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.WizLangTitle.Name = "WizLangTitle";
            this.WizLangTitle.Size = new System.Drawing.Size(172, 16);
            this.WizLangTitle.TabIndex = 1;
            this.WizLangTitle.Text = "Language:";
            this.WizLangTitle.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lb0
            // 
            this.lb0.Location = new System.Drawing.Point(16, 54);
            this.lb0.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lb0.Name = "lb0";
            this.lb0.Size = new System.Drawing.Size(629, 246);
            this.lb0.TabIndex = 0;
            this.lb0.Text = "Configuration wizard will guide you through the steps required to configure AweSy" +
    "nc.\r\n\r\nClick \'Next\' button to continue.";
            // 
            // pnl1Lotus
            // 
            this.pnl1Lotus.Controls.Add(this.cbLotusAuthEtoken);
            this.pnl1Lotus.Controls.Add(this.btnLotusIdSelect);
            this.pnl1Lotus.Controls.Add(this.lbIdFileTip);
            this.pnl1Lotus.Controls.Add(this.lbLotusPassword);
            this.pnl1Lotus.Controls.Add(this.rbLotusAnotherId);
            this.pnl1Lotus.Controls.Add(this.rbLotusCurrentId);
            this.pnl1Lotus.Controls.Add(this.tbLotusPassword);
            this.pnl1Lotus.Controls.Add(this.tbLotusUserId);
            this.pnl1Lotus.Controls.Add(this.lblLotusOptions);
            this.pnl1Lotus.Controls.Add(this.tbLotusCurrentId);
            this.pnl1Lotus.Controls.Add(this.lbNotesId);
            this.pnl1Lotus.Location = new System.Drawing.Point(0, 92);
            this.pnl1Lotus.Margin = new System.Windows.Forms.Padding(4);
            this.pnl1Lotus.Name = "pnl1Lotus";
            this.pnl1Lotus.Size = new System.Drawing.Size(661, 294);
            this.pnl1Lotus.TabIndex = 0;
            // 
            // cbLotusAuthEtoken
            // 
            this.cbLotusAuthEtoken.AutoSize = true;
            this.cbLotusAuthEtoken.Location = new System.Drawing.Point(311, 159);
            this.cbLotusAuthEtoken.Name = "cbLotusAuthEtoken";
            this.cbLotusAuthEtoken.Size = new System.Drawing.Size(189, 21);
            this.cbLotusAuthEtoken.TabIndex = 28;
            this.cbLotusAuthEtoken.Text = "Authenticate with eToken";
            this.cbLotusAuthEtoken.UseVisualStyleBackColor = true;
            this.cbLotusAuthEtoken.CheckedChanged += new System.EventHandler(this.cbLotusAuthEtoken_CheckedChanged);
            // 
            // btnLotusIdSelect
            // 
            this.btnLotusIdSelect.Location = new System.Drawing.Point(608, 189);
            this.btnLotusIdSelect.Margin = new System.Windows.Forms.Padding(4);
            this.btnLotusIdSelect.Name = "btnLotusIdSelect";
            this.btnLotusIdSelect.Size = new System.Drawing.Size(37, 25);
            this.btnLotusIdSelect.TabIndex = 14;
            this.btnLotusIdSelect.Text = "...";
            this.btnLotusIdSelect.UseVisualStyleBackColor = true;
            this.btnLotusIdSelect.Click += new System.EventHandler(this.btnLotusIdSelect_Click);
            // 
            // lbIdFileTip
            // 
            this.lbIdFileTip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbIdFileTip.Location = new System.Drawing.Point(311, 112);
            this.lbIdFileTip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbIdFileTip.Name = "lbIdFileTip";
            this.lbIdFileTip.Size = new System.Drawing.Size(347, 34);
            this.lbIdFileTip.TabIndex = 0;
            this.lbIdFileTip.Text = "It is recommended to use your current ID file setting if you don\'t switch ID files" +
    " often.";
            // 
            // lbLotusPassword
            // 
            this.lbLotusPassword.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbLotusPassword.Location = new System.Drawing.Point(20, 224);
            this.lbLotusPassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbLotusPassword.Name = "lbLotusPassword";
            this.lbLotusPassword.Size = new System.Drawing.Size(277, 16);
            this.lbLotusPassword.TabIndex = 0;
            this.lbLotusPassword.Text = "Password:";
            this.lbLotusPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // rbLotusAnotherId
            // 
            this.rbLotusAnotherId.AutoSize = true;
            this.rbLotusAnotherId.Location = new System.Drawing.Point(311, 82);
            this.rbLotusAnotherId.Margin = new System.Windows.Forms.Padding(4);
            this.rbLotusAnotherId.Name = "rbLotusAnotherId";
            this.rbLotusAnotherId.Size = new System.Drawing.Size(153, 21);
            this.rbLotusAnotherId.TabIndex = 12;
            this.rbLotusAnotherId.TabStop = true;
            this.rbLotusAnotherId.Text = "Use specified ID file";
            this.rbLotusAnotherId.UseVisualStyleBackColor = true;
            // 
            // rbLotusCurrentId
            // 
            this.rbLotusCurrentId.AutoSize = true;
            this.rbLotusCurrentId.Location = new System.Drawing.Point(311, 54);
            this.rbLotusCurrentId.Margin = new System.Windows.Forms.Padding(4);
            this.rbLotusCurrentId.Name = "rbLotusCurrentId";
            this.rbLotusCurrentId.Size = new System.Drawing.Size(164, 21);
            this.rbLotusCurrentId.TabIndex = 11;
            this.rbLotusCurrentId.TabStop = true;
            this.rbLotusCurrentId.Text = "Use my current ID file";
            this.rbLotusCurrentId.UseVisualStyleBackColor = true;
            this.rbLotusCurrentId.CheckedChanged += new System.EventHandler(this.rbCurrentId_CheckedChanged);
            // 
            // tbLotusPassword
            // 
            this.tbLotusPassword.Location = new System.Drawing.Point(310, 220);
            this.tbLotusPassword.Margin = new System.Windows.Forms.Padding(4);
            this.tbLotusPassword.Name = "tbLotusPassword";
            this.tbLotusPassword.Size = new System.Drawing.Size(333, 22);
            this.tbLotusPassword.TabIndex = 15;
            this.tbLotusPassword.UseSystemPasswordChar = true;
            this.tbLotusPassword.TextChanged += new System.EventHandler(this.tbLotusPassword_TextChanged);
            // 
            // tbLotusUserId
            // 
            this.tbLotusUserId.AcceptsReturn = true;
            this.tbLotusUserId.Location = new System.Drawing.Point(310, 190);
            this.tbLotusUserId.Margin = new System.Windows.Forms.Padding(4);
            this.tbLotusUserId.Name = "tbLotusUserId";
            this.tbLotusUserId.Size = new System.Drawing.Size(288, 22);
            this.tbLotusUserId.TabIndex = 13;
            this.tbLotusUserId.TextChanged += new System.EventHandler(this.tbLotusUserId_TextChanged);
            // 
            // lblLotusOptions
            // 
            this.lblLotusOptions.AutoSize = true;
            this.lblLotusOptions.Location = new System.Drawing.Point(17, 16);
            this.lblLotusOptions.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLotusOptions.Name = "lblLotusOptions";
            this.lblLotusOptions.Size = new System.Drawing.Size(260, 17);
            this.lblLotusOptions.TabIndex = 0;
            this.lblLotusOptions.Text = "Please define your Lotus Notes options.";
            // 
            // tbLotusCurrentId
            // 
            this.tbLotusCurrentId.Location = new System.Drawing.Point(310, 190);
            this.tbLotusCurrentId.Margin = new System.Windows.Forms.Padding(4);
            this.tbLotusCurrentId.Name = "tbLotusCurrentId";
            this.tbLotusCurrentId.ReadOnly = true;
            this.tbLotusCurrentId.Size = new System.Drawing.Size(332, 22);
            this.tbLotusCurrentId.TabIndex = 0;
            // 
            // lbNotesId
            // 
            this.lbNotesId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbNotesId.Location = new System.Drawing.Point(20, 193);
            this.lbNotesId.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNotesId.Name = "lbNotesId";
            this.lbNotesId.Size = new System.Drawing.Size(277, 16);
            this.lbNotesId.TabIndex = 0;
            this.lbNotesId.Text = "ID file:";
            this.lbNotesId.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // gbBottom
            // 
            this.gbBottom.Enabled = false;
            this.gbBottom.Location = new System.Drawing.Point(0, 422);
            this.gbBottom.Margin = new System.Windows.Forms.Padding(4);
            this.gbBottom.Name = "gbBottom";
            this.gbBottom.Padding = new System.Windows.Forms.Padding(4);
            this.gbBottom.Size = new System.Drawing.Size(691, 2);
            this.gbBottom.TabIndex = 0;
            this.gbBottom.TabStop = false;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(536, 432);
            this.btnNext.Margin = new System.Windows.Forms.Padding(4);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(113, 28);
            this.btnNext.TabIndex = 97;
            this.btnNext.Text = "Next >";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(415, 432);
            this.btnBack.Margin = new System.Windows.Forms.Padding(4);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(113, 28);
            this.btnBack.TabIndex = 98;
            this.btnBack.Text = "< Back";
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(293, 432);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(113, 28);
            this.btnCancel.TabIndex = 99;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Location = new System.Drawing.Point(0, 85);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox3.Size = new System.Drawing.Size(699, 2);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            // 
            // pnl2LotusDb
            // 
            this.pnl2LotusDb.Controls.Add(this.lbDbTip);
            this.pnl2LotusDb.Controls.Add(this.lbServerTip);
            this.pnl2LotusDb.Controls.Add(this.rbDbServer);
            this.pnl2LotusDb.Controls.Add(this.rbDbLocal);
            this.pnl2LotusDb.Controls.Add(this.lbDbPath);
            this.pnl2LotusDb.Controls.Add(this.tbLotusDb);
            this.pnl2LotusDb.Controls.Add(this.tbServer);
            this.pnl2LotusDb.Controls.Add(this.lblLotusSetDb);
            this.pnl2LotusDb.Controls.Add(this.lbDominoServer);
            this.pnl2LotusDb.Location = new System.Drawing.Point(0, 92);
            this.pnl2LotusDb.Margin = new System.Windows.Forms.Padding(4);
            this.pnl2LotusDb.Name = "pnl2LotusDb";
            this.pnl2LotusDb.Size = new System.Drawing.Size(661, 283);
            this.pnl2LotusDb.TabIndex = 0;
            // 
            // lbDbTip
            // 
            this.lbDbTip.AutoSize = true;
            this.lbDbTip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbDbTip.Location = new System.Drawing.Point(311, 241);
            this.lbDbTip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbDbTip.Name = "lbDbTip";
            this.lbDbTip.Size = new System.Drawing.Size(172, 17);
            this.lbDbTip.TabIndex = 0;
            this.lbDbTip.Text = "Example: mail\\johndoe.nsf";
            // 
            // lbServerTip
            // 
            this.lbServerTip.AutoSize = true;
            this.lbServerTip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbServerTip.Location = new System.Drawing.Point(307, 160);
            this.lbServerTip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbServerTip.Name = "lbServerTip";
            this.lbServerTip.Size = new System.Drawing.Size(244, 17);
            this.lbServerTip.TabIndex = 0;
            this.lbServerTip.Text = "Example: DominoServer/Organization";
            // 
            // rbDbServer
            // 
            this.rbDbServer.AutoSize = true;
            this.rbDbServer.Location = new System.Drawing.Point(311, 82);
            this.rbDbServer.Margin = new System.Windows.Forms.Padding(4);
            this.rbDbServer.Name = "rbDbServer";
            this.rbDbServer.Size = new System.Drawing.Size(123, 21);
            this.rbDbServer.TabIndex = 22;
            this.rbDbServer.TabStop = true;
            this.rbDbServer.Text = "Domino Server";
            this.rbDbServer.UseVisualStyleBackColor = true;
            // 
            // rbDbLocal
            // 
            this.rbDbLocal.AutoSize = true;
            this.rbDbLocal.Location = new System.Drawing.Point(311, 54);
            this.rbDbLocal.Margin = new System.Windows.Forms.Padding(4);
            this.rbDbLocal.Name = "rbDbLocal";
            this.rbDbLocal.Size = new System.Drawing.Size(146, 21);
            this.rbDbLocal.TabIndex = 21;
            this.rbDbLocal.TabStop = true;
            this.rbDbLocal.Text = "Local Workstation ";
            this.rbDbLocal.UseVisualStyleBackColor = true;
            this.rbDbLocal.CheckedChanged += new System.EventHandler(this.rbDbLocal_CheckedChanged);
            // 
            // lbDbPath
            // 
            this.lbDbPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbDbPath.AutoEllipsis = true;
            this.lbDbPath.Location = new System.Drawing.Point(21, 217);
            this.lbDbPath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbDbPath.Name = "lbDbPath";
            this.lbDbPath.Size = new System.Drawing.Size(277, 16);
            this.lbDbPath.TabIndex = 0;
            this.lbDbPath.Text = "Database path:";
            this.lbDbPath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbLotusDb
            // 
            this.tbLotusDb.Location = new System.Drawing.Point(311, 213);
            this.tbLotusDb.Margin = new System.Windows.Forms.Padding(4);
            this.tbLotusDb.Name = "tbLotusDb";
            this.tbLotusDb.Size = new System.Drawing.Size(333, 22);
            this.tbLotusDb.TabIndex = 24;
            this.tbLotusDb.TextChanged += new System.EventHandler(this.tbLotusDb_TextChanged);
            // 
            // tbServer
            // 
            this.tbServer.Location = new System.Drawing.Point(311, 132);
            this.tbServer.Margin = new System.Windows.Forms.Padding(4);
            this.tbServer.Name = "tbServer";
            this.tbServer.Size = new System.Drawing.Size(333, 22);
            this.tbServer.TabIndex = 23;
            this.tbServer.TextChanged += new System.EventHandler(this.tbServer_TextChanged);
            // 
            // lblLotusSetDb
            // 
            this.lblLotusSetDb.AutoSize = true;
            this.lblLotusSetDb.Location = new System.Drawing.Point(17, 16);
            this.lblLotusSetDb.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLotusSetDb.Name = "lblLotusSetDb";
            this.lblLotusSetDb.Size = new System.Drawing.Size(353, 17);
            this.lblLotusSetDb.TabIndex = 0;
            this.lblLotusSetDb.Text = "Please select your Lotus Notes mail database location.";
            // 
            // lbDominoServer
            // 
            this.lbDominoServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbDominoServer.AutoEllipsis = true;
            this.lbDominoServer.Location = new System.Drawing.Point(21, 135);
            this.lbDominoServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbDominoServer.Name = "lbDominoServer";
            this.lbDominoServer.Size = new System.Drawing.Size(277, 16);
            this.lbDominoServer.TabIndex = 0;
            this.lbDominoServer.Text = "Server Name:";
            this.lbDominoServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pnl5SyncMode
            // 
            this.pnl5SyncMode.Controls.Add(this.cbCalendarEnabled);
            this.pnl5SyncMode.Controls.Add(this.rbOneWayGoogle);
            this.pnl5SyncMode.Controls.Add(this.rbOneWayLotus);
            this.pnl5SyncMode.Controls.Add(this.rbTwoWay);
            this.pnl5SyncMode.Controls.Add(this.lblEventDetDescr);
            this.pnl5SyncMode.Controls.Add(this.lblEventsSelMode);
            this.pnl5SyncMode.Location = new System.Drawing.Point(0, 92);
            this.pnl5SyncMode.Margin = new System.Windows.Forms.Padding(4);
            this.pnl5SyncMode.Name = "pnl5SyncMode";
            this.pnl5SyncMode.Size = new System.Drawing.Size(661, 294);
            this.pnl5SyncMode.TabIndex = 0;
            // 
            // cbCalendarEnabled
            // 
            this.cbCalendarEnabled.AutoSize = true;
            this.cbCalendarEnabled.Location = new System.Drawing.Point(120, 57);
            this.cbCalendarEnabled.Margin = new System.Windows.Forms.Padding(4);
            this.cbCalendarEnabled.Name = "cbCalendarEnabled";
            this.cbCalendarEnabled.Size = new System.Drawing.Size(223, 21);
            this.cbCalendarEnabled.TabIndex = 54;
            this.cbCalendarEnabled.Text = "Enable events synchronization";
            this.cbCalendarEnabled.UseVisualStyleBackColor = true;
            this.cbCalendarEnabled.CheckedChanged += new System.EventHandler(this.cbCalendarEnabled_CheckedChanged);
            // 
            // rbOneWayGoogle
            // 
            this.rbOneWayGoogle.AutoSize = true;
            this.rbOneWayGoogle.Location = new System.Drawing.Point(120, 174);
            this.rbOneWayGoogle.Margin = new System.Windows.Forms.Padding(4);
            this.rbOneWayGoogle.Name = "rbOneWayGoogle";
            this.rbOneWayGoogle.Size = new System.Drawing.Size(196, 21);
            this.rbOneWayGoogle.TabIndex = 53;
            this.rbOneWayGoogle.TabStop = true;
            this.rbOneWayGoogle.Text = "One way: Google -> Notes";
            this.rbOneWayGoogle.UseVisualStyleBackColor = true;
            // 
            // rbOneWayLotus
            // 
            this.rbOneWayLotus.AutoSize = true;
            this.rbOneWayLotus.Location = new System.Drawing.Point(120, 139);
            this.rbOneWayLotus.Margin = new System.Windows.Forms.Padding(4);
            this.rbOneWayLotus.Name = "rbOneWayLotus";
            this.rbOneWayLotus.Size = new System.Drawing.Size(196, 21);
            this.rbOneWayLotus.TabIndex = 52;
            this.rbOneWayLotus.TabStop = true;
            this.rbOneWayLotus.Text = "One way: Notes -> Google";
            this.rbOneWayLotus.UseVisualStyleBackColor = true;
            // 
            // rbTwoWay
            // 
            this.rbTwoWay.AutoSize = true;
            this.rbTwoWay.Location = new System.Drawing.Point(120, 105);
            this.rbTwoWay.Margin = new System.Windows.Forms.Padding(4);
            this.rbTwoWay.Name = "rbTwoWay";
            this.rbTwoWay.Size = new System.Drawing.Size(203, 21);
            this.rbTwoWay.TabIndex = 51;
            this.rbTwoWay.TabStop = true;
            this.rbTwoWay.Text = "Two way: Notes <-> Google";
            this.rbTwoWay.UseVisualStyleBackColor = true;
            // 
            // lblEventDetDescr
            // 
            this.lblEventDetDescr.AutoSize = true;
            this.lblEventDetDescr.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblEventDetDescr.Location = new System.Drawing.Point(120, 226);
            this.lblEventDetDescr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblEventDetDescr.Name = "lblEventDetDescr";
            this.lblEventDetDescr.Size = new System.Drawing.Size(381, 17);
            this.lblEventDetDescr.TabIndex = 0;
            this.lblEventDetDescr.Text = "You can configure advanced synchronization settings later.";
            // 
            // lblEventsSelMode
            // 
            this.lblEventsSelMode.AutoSize = true;
            this.lblEventsSelMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblEventsSelMode.Location = new System.Drawing.Point(17, 16);
            this.lblEventsSelMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblEventsSelMode.Name = "lblEventsSelMode";
            this.lblEventsSelMode.Size = new System.Drawing.Size(335, 17);
            this.lblEventsSelMode.TabIndex = 0;
            this.lblEventsSelMode.Text = "Please select desired events synchronization mode.";
            // 
            // pnl6Activation
            // 
            this.pnl6Activation.Controls.Add(this.tbActCode);
            this.pnl6Activation.Controls.Add(this.lblActivCode);
            this.pnl6Activation.Controls.Add(this.btnBuyNow);
            this.pnl6Activation.Controls.Add(this.lbClickBuyNow);
            this.pnl6Activation.Controls.Add(this.lbActivationNote);
            this.pnl6Activation.Controls.Add(this.lblProductKey);
            this.pnl6Activation.Controls.Add(this.tbActivationKey);
            this.pnl6Activation.Controls.Add(this.tbLotusUsername);
            this.pnl6Activation.Controls.Add(this.lblLotusNotesName);
            this.pnl6Activation.Controls.Add(this.lbActivation0);
            this.pnl6Activation.Location = new System.Drawing.Point(0, 92);
            this.pnl6Activation.Margin = new System.Windows.Forms.Padding(4);
            this.pnl6Activation.Name = "pnl6Activation";
            this.pnl6Activation.Size = new System.Drawing.Size(661, 306);
            this.pnl6Activation.TabIndex = 0;
            // 
            // tbActCode
            // 
            this.tbActCode.Location = new System.Drawing.Point(248, 82);
            this.tbActCode.Margin = new System.Windows.Forms.Padding(4);
            this.tbActCode.Name = "tbActCode";
            this.tbActCode.ReadOnly = true;
            this.tbActCode.Size = new System.Drawing.Size(393, 22);
            this.tbActCode.TabIndex = 0;
            // 
            // lblActivCode
            // 
            this.lblActivCode.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblActivCode.AutoSize = true;
            this.lblActivCode.Location = new System.Drawing.Point(17, 85);
            this.lblActivCode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblActivCode.Name = "lblActivCode";
            this.lblActivCode.Size = new System.Drawing.Size(110, 17);
            this.lblActivCode.TabIndex = 0;
            this.lblActivCode.Text = "Activation Code:";
            this.lblActivCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnBuyNow
            // 
            this.btnBuyNow.Location = new System.Drawing.Point(544, 160);
            this.btnBuyNow.Margin = new System.Windows.Forms.Padding(4);
            this.btnBuyNow.Name = "btnBuyNow";
            this.btnBuyNow.Size = new System.Drawing.Size(100, 28);
            this.btnBuyNow.TabIndex = 62;
            this.btnBuyNow.Text = "Buy Now";
            this.btnBuyNow.UseVisualStyleBackColor = true;
            this.btnBuyNow.Click += new System.EventHandler(this.btnBuyNow_Click);
            // 
            // lbClickBuyNow
            // 
            this.lbClickBuyNow.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.lbClickBuyNow.Location = new System.Drawing.Point(17, 160);
            this.lbClickBuyNow.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbClickBuyNow.Name = "lbClickBuyNow";
            this.lbClickBuyNow.Size = new System.Drawing.Size(524, 33);
            this.lbClickBuyNow.TabIndex = 0;
            this.lbClickBuyNow.Text = "If you don\'t have product key yet, you can purchase it now by click on this button" +
    ":";
            this.lbClickBuyNow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbActivationNote
            // 
            this.lbActivationNote.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbActivationNote.Location = new System.Drawing.Point(15, 203);
            this.lbActivationNote.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbActivationNote.Name = "lbActivationNote";
            this.lbActivationNote.Size = new System.Drawing.Size(643, 100);
            this.lbActivationNote.TabIndex = 0;
            this.lbActivationNote.Text = resources.GetString("lbActivationNote.Text");
            // 
            // lblProductKey
            // 
            this.lblProductKey.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblProductKey.AutoSize = true;
            this.lblProductKey.Location = new System.Drawing.Point(17, 118);
            this.lblProductKey.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblProductKey.Name = "lblProductKey";
            this.lblProductKey.Size = new System.Drawing.Size(89, 17);
            this.lblProductKey.TabIndex = 0;
            this.lblProductKey.Text = "Product Key:";
            this.lblProductKey.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbActivationKey
            // 
            this.tbActivationKey.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.tbActivationKey.Location = new System.Drawing.Point(248, 114);
            this.tbActivationKey.Margin = new System.Windows.Forms.Padding(4);
            this.tbActivationKey.Name = "tbActivationKey";
            this.tbActivationKey.Size = new System.Drawing.Size(393, 22);
            this.tbActivationKey.TabIndex = 61;
            this.tbActivationKey.TextChanged += new System.EventHandler(this.tbActivationKey_TextChanged);
            // 
            // tbLotusUsername
            // 
            this.tbLotusUsername.Location = new System.Drawing.Point(248, 50);
            this.tbLotusUsername.Margin = new System.Windows.Forms.Padding(4);
            this.tbLotusUsername.Name = "tbLotusUsername";
            this.tbLotusUsername.ReadOnly = true;
            this.tbLotusUsername.Size = new System.Drawing.Size(393, 22);
            this.tbLotusUsername.TabIndex = 0;
            // 
            // lblLotusNotesName
            // 
            this.lblLotusNotesName.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblLotusNotesName.AutoSize = true;
            this.lblLotusNotesName.Location = new System.Drawing.Point(16, 54);
            this.lblLotusNotesName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLotusNotesName.Name = "lblLotusNotesName";
            this.lblLotusNotesName.Size = new System.Drawing.Size(163, 17);
            this.lblLotusNotesName.TabIndex = 0;
            this.lblLotusNotesName.Text = "Lotus Notes User Name:";
            this.lblLotusNotesName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbActivation0
            // 
            this.lbActivation0.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbActivation0.Location = new System.Drawing.Point(16, 0);
            this.lbActivation0.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbActivation0.Name = "lbActivation0";
            this.lbActivation0.Size = new System.Drawing.Size(628, 43);
            this.lbActivation0.TabIndex = 0;
            this.lbActivation0.Text = "If you have already purchased AldeMex license key, you can activate it right now." +
    " Otherwise you can skip this screen by clicking Next to use the program in evalu" +
    "ation mode.";
            // 
            // pnl7Finish
            // 
            this.pnl7Finish.Controls.Add(this.lbSuccess);
            this.pnl7Finish.Location = new System.Drawing.Point(0, 92);
            this.pnl7Finish.Margin = new System.Windows.Forms.Padding(4);
            this.pnl7Finish.Name = "pnl7Finish";
            this.pnl7Finish.Size = new System.Drawing.Size(661, 306);
            this.pnl7Finish.TabIndex = 0;
            // 
            // lbSuccess
            // 
            this.lbSuccess.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbSuccess.Location = new System.Drawing.Point(17, 16);
            this.lbSuccess.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbSuccess.Name = "lbSuccess";
            this.lbSuccess.Size = new System.Drawing.Size(628, 254);
            this.lbSuccess.TabIndex = 0;
            this.lbSuccess.Text = "Lang.F7_Wizz_12Fin_Text";
            // 
            // pnl4Calendars
            // 
            this.pnl4Calendars.Controls.Add(this.cbUseSMS);
            this.pnl4Calendars.Controls.Add(this.lblGoogleCalToLotus);
            this.pnl4Calendars.Controls.Add(this.lblGoogleCalDef);
            this.pnl4Calendars.Controls.Add(this.lblCalsList);
            this.pnl4Calendars.Controls.Add(this.combDefCal);
            this.pnl4Calendars.Controls.Add(this.lstCalendars);
            this.pnl4Calendars.Controls.Add(this.lblGoogleConfCals);
            this.pnl4Calendars.Location = new System.Drawing.Point(0, 92);
            this.pnl4Calendars.Margin = new System.Windows.Forms.Padding(4);
            this.pnl4Calendars.Name = "pnl4Calendars";
            this.pnl4Calendars.Size = new System.Drawing.Size(661, 294);
            this.pnl4Calendars.TabIndex = 0;
            // 
            // cbUseSMS
            // 
            this.cbUseSMS.AutoSize = true;
            this.cbUseSMS.Location = new System.Drawing.Point(269, 258);
            this.cbUseSMS.Margin = new System.Windows.Forms.Padding(4);
            this.cbUseSMS.Name = "cbUseSMS";
            this.cbUseSMS.Size = new System.Drawing.Size(248, 21);
            this.cbUseSMS.TabIndex = 43;
            this.cbUseSMS.Text = "Use SMS notification for reminders";
            this.cbUseSMS.UseVisualStyleBackColor = true;
            // 
            // lblGoogleCalToLotus
            // 
            this.lblGoogleCalToLotus.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblGoogleCalToLotus.Location = new System.Drawing.Point(269, 209);
            this.lblGoogleCalToLotus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleCalToLotus.Name = "lblGoogleCalToLotus";
            this.lblGoogleCalToLotus.Size = new System.Drawing.Size(376, 32);
            this.lblGoogleCalToLotus.TabIndex = 0;
            this.lblGoogleCalToLotus.Text = "Events from Lotus Notes will be put into this calendar by default";
            // 
            // lblGoogleCalDef
            // 
            this.lblGoogleCalDef.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblGoogleCalDef.Location = new System.Drawing.Point(20, 181);
            this.lblGoogleCalDef.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleCalDef.Name = "lblGoogleCalDef";
            this.lblGoogleCalDef.Size = new System.Drawing.Size(235, 36);
            this.lblGoogleCalDef.TabIndex = 0;
            this.lblGoogleCalDef.Text = "Choose default Google calendar:";
            this.lblGoogleCalDef.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblCalsList
            // 
            this.lblCalsList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCalsList.Location = new System.Drawing.Point(20, 48);
            this.lblCalsList.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblCalsList.Name = "lblCalsList";
            this.lblCalsList.Size = new System.Drawing.Size(235, 39);
            this.lblCalsList.TabIndex = 0;
            this.lblCalsList.Text = "Select calendars for synchronization:";
            this.lblCalsList.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // combDefCal
            // 
            this.combDefCal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combDefCal.FormattingEnabled = true;
            this.combDefCal.Location = new System.Drawing.Point(269, 177);
            this.combDefCal.Margin = new System.Windows.Forms.Padding(4);
            this.combDefCal.Name = "combDefCal";
            this.combDefCal.Size = new System.Drawing.Size(375, 24);
            this.combDefCal.TabIndex = 42;
            this.combDefCal.SelectedIndexChanged += new System.EventHandler(this.combDefCal_SelectedIndexChanged);
            // 
            // lstCalendars
            // 
            this.lstCalendars.FormattingEnabled = true;
            this.lstCalendars.Location = new System.Drawing.Point(269, 47);
            this.lstCalendars.Margin = new System.Windows.Forms.Padding(4);
            this.lstCalendars.Name = "lstCalendars";
            this.lstCalendars.Size = new System.Drawing.Size(375, 106);
            this.lstCalendars.TabIndex = 41;
            this.lstCalendars.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstCalendars_ItemCheck);
            this.lstCalendars.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstCalendars_KeyPress);
            this.lstCalendars.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstCalendars_MouseUp);
            // 
            // lblGoogleConfCals
            // 
            this.lblGoogleConfCals.AutoSize = true;
            this.lblGoogleConfCals.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblGoogleConfCals.Location = new System.Drawing.Point(17, 16);
            this.lblGoogleConfCals.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleConfCals.Name = "lblGoogleConfCals";
            this.lblGoogleConfCals.Size = new System.Drawing.Size(369, 17);
            this.lblGoogleConfCals.TabIndex = 0;
            this.lblGoogleConfCals.Text = "Please configure your Google calendars synchronization.";
            // 
            // pnl3Google
            // 
            this.pnl3Google.Controls.Add(this.tbGoogleEmail);
            this.pnl3Google.Controls.Add(this.btnProxy);
            this.pnl3Google.Controls.Add(this.lblGoogleEmailAddrExampl);
            this.pnl3Google.Controls.Add(this.lblGoogleEmailAddr);
            this.pnl3Google.Controls.Add(this.lblGoogleEnterCred);
            this.pnl3Google.Location = new System.Drawing.Point(0, 92);
            this.pnl3Google.Margin = new System.Windows.Forms.Padding(4);
            this.pnl3Google.Name = "pnl3Google";
            this.pnl3Google.Size = new System.Drawing.Size(661, 294);
            this.pnl3Google.TabIndex = 0;
            // 
            // tbGoogleEmail
            // 
            this.tbGoogleEmail.Location = new System.Drawing.Point(311, 97);
            this.tbGoogleEmail.Margin = new System.Windows.Forms.Padding(4);
            this.tbGoogleEmail.Name = "tbGoogleEmail";
            this.tbGoogleEmail.Size = new System.Drawing.Size(333, 22);
            this.tbGoogleEmail.TabIndex = 31;
            this.tbGoogleEmail.TextChanged += new System.EventHandler(this.tbGoogleEmail_TextChanged);
            // 
            // btnProxy
            // 
            this.btnProxy.Location = new System.Drawing.Point(440, 176);
            this.btnProxy.Margin = new System.Windows.Forms.Padding(4);
            this.btnProxy.Name = "btnProxy";
            this.btnProxy.Size = new System.Drawing.Size(204, 28);
            this.btnProxy.TabIndex = 34;
            this.btnProxy.Text = "Proxy Setup";
            this.btnProxy.UseVisualStyleBackColor = true;
            this.btnProxy.Click += new System.EventHandler(this.btnProxy_Click);
            // 
            // lblGoogleEmailAddrExampl
            // 
            this.lblGoogleEmailAddrExampl.AutoSize = true;
            this.lblGoogleEmailAddrExampl.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblGoogleEmailAddrExampl.Location = new System.Drawing.Point(311, 126);
            this.lblGoogleEmailAddrExampl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleEmailAddrExampl.Name = "lblGoogleEmailAddrExampl";
            this.lblGoogleEmailAddrExampl.Size = new System.Drawing.Size(197, 17);
            this.lblGoogleEmailAddrExampl.TabIndex = 0;
            this.lblGoogleEmailAddrExampl.Text = "Example: johndoe@gmail.com";
            // 
            // lblGoogleEmailAddr
            // 
            this.lblGoogleEmailAddr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblGoogleEmailAddr.Location = new System.Drawing.Point(20, 101);
            this.lblGoogleEmailAddr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleEmailAddr.Name = "lblGoogleEmailAddr";
            this.lblGoogleEmailAddr.Size = new System.Drawing.Size(281, 16);
            this.lblGoogleEmailAddr.TabIndex = 0;
            this.lblGoogleEmailAddr.Text = "Google email address:";
            this.lblGoogleEmailAddr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblGoogleEnterCred
            // 
            this.lblGoogleEnterCred.AutoSize = true;
            this.lblGoogleEnterCred.Location = new System.Drawing.Point(17, 16);
            this.lblGoogleEnterCred.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblGoogleEnterCred.Name = "lblGoogleEnterCred";
            this.lblGoogleEnterCred.Size = new System.Drawing.Size(243, 17);
            this.lblGoogleEnterCred.TabIndex = 0;
            this.lblGoogleEnterCred.Text = "Please enter your Google credentials";
            // 
            // lbValidating
            // 
            this.lbValidating.AutoSize = true;
            this.lbValidating.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbValidating.Location = new System.Drawing.Point(227, 402);
            this.lbValidating.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbValidating.Name = "lbValidating";
            this.lbValidating.Size = new System.Drawing.Size(239, 17);
            this.lbValidating.TabIndex = 0;
            this.lbValidating.Text = "Validating values. Please wait...";
            this.lbValidating.Visible = false;
            // 
            // pnl55Contacts
            // 
            this.pnl55Contacts.Controls.Add(this.rbContactsGoogleOverwrites);
            this.pnl55Contacts.Controls.Add(this.rbContactsLotusOverwrites);
            this.pnl55Contacts.Controls.Add(this.rbContactsMerge);
            this.pnl55Contacts.Controls.Add(this.lblMergeContFirstRun);
            this.pnl55Contacts.Controls.Add(this.tbMergeDescr);
            this.pnl55Contacts.Location = new System.Drawing.Point(0, 92);
            this.pnl55Contacts.Margin = new System.Windows.Forms.Padding(4);
            this.pnl55Contacts.Name = "pnl55Contacts";
            this.pnl55Contacts.Size = new System.Drawing.Size(661, 303);
            this.pnl55Contacts.TabIndex = 100;
            // 
            // rbContactsGoogleOverwrites
            // 
            this.rbContactsGoogleOverwrites.AutoEllipsis = true;
            this.rbContactsGoogleOverwrites.Location = new System.Drawing.Point(48, 145);
            this.rbContactsGoogleOverwrites.Margin = new System.Windows.Forms.Padding(4);
            this.rbContactsGoogleOverwrites.Name = "rbContactsGoogleOverwrites";
            this.rbContactsGoogleOverwrites.Size = new System.Drawing.Size(595, 37);
            this.rbContactsGoogleOverwrites.TabIndex = 53;
            this.rbContactsGoogleOverwrites.TabStop = true;
            this.rbContactsGoogleOverwrites.Text = "Remove all Lotus Notes contacts and overwrite with contacts from Google";
            this.rbContactsGoogleOverwrites.UseVisualStyleBackColor = true;
            // 
            // rbContactsLotusOverwrites
            // 
            this.rbContactsLotusOverwrites.AutoEllipsis = true;
            this.rbContactsLotusOverwrites.Location = new System.Drawing.Point(48, 97);
            this.rbContactsLotusOverwrites.Margin = new System.Windows.Forms.Padding(4);
            this.rbContactsLotusOverwrites.Name = "rbContactsLotusOverwrites";
            this.rbContactsLotusOverwrites.Size = new System.Drawing.Size(595, 41);
            this.rbContactsLotusOverwrites.TabIndex = 52;
            this.rbContactsLotusOverwrites.TabStop = true;
            this.rbContactsLotusOverwrites.Text = "Remove all Google contacts and overwrite with contacts from Lotus Notes";
            this.rbContactsLotusOverwrites.UseVisualStyleBackColor = true;
            // 
            // rbContactsMerge
            // 
            this.rbContactsMerge.AutoEllipsis = true;
            this.rbContactsMerge.Checked = true;
            this.rbContactsMerge.Location = new System.Drawing.Point(48, 50);
            this.rbContactsMerge.Margin = new System.Windows.Forms.Padding(4);
            this.rbContactsMerge.Name = "rbContactsMerge";
            this.rbContactsMerge.Size = new System.Drawing.Size(595, 39);
            this.rbContactsMerge.TabIndex = 51;
            this.rbContactsMerge.TabStop = true;
            this.rbContactsMerge.Text = "Merge Lotus Notes and Google contacts";
            this.rbContactsMerge.UseVisualStyleBackColor = true;
            // 
            // lblMergeContFirstRun
            // 
            this.lblMergeContFirstRun.AutoSize = true;
            this.lblMergeContFirstRun.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblMergeContFirstRun.Location = new System.Drawing.Point(17, 16);
            this.lblMergeContFirstRun.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMergeContFirstRun.Name = "lblMergeContFirstRun";
            this.lblMergeContFirstRun.Size = new System.Drawing.Size(344, 17);
            this.lblMergeContFirstRun.TabIndex = 0;
            this.lblMergeContFirstRun.Text = "Please select how to process contacts on the first run";
            // 
            // tbMergeDescr
            // 
            this.tbMergeDescr.BackColor = System.Drawing.SystemColors.Control;
            this.tbMergeDescr.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbMergeDescr.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tbMergeDescr.Location = new System.Drawing.Point(49, 203);
            this.tbMergeDescr.Margin = new System.Windows.Forms.Padding(4);
            this.tbMergeDescr.Multiline = true;
            this.tbMergeDescr.Name = "tbMergeDescr";
            this.tbMergeDescr.Size = new System.Drawing.Size(551, 76);
            this.tbMergeDescr.TabIndex = 54;
            this.tbMergeDescr.Text = "If you select Merge option, and have the same contacts on both sides, they will b" +
    "e duplicated, and you\'ll need to clean them up manually.";
            // 
            // pnl52Contacts
            // 
            this.pnl52Contacts.Controls.Add(this.cbContEnabled);
            this.pnl52Contacts.Controls.Add(this.rbContOneWayGoogle);
            this.pnl52Contacts.Controls.Add(this.rbContOneWayLotus);
            this.pnl52Contacts.Controls.Add(this.rbContTwoWay);
            this.pnl52Contacts.Controls.Add(this.lblYouCanAdvConf);
            this.pnl52Contacts.Controls.Add(this.lblContSelectSyncMode);
            this.pnl52Contacts.Location = new System.Drawing.Point(0, 92);
            this.pnl52Contacts.Margin = new System.Windows.Forms.Padding(4);
            this.pnl52Contacts.Name = "pnl52Contacts";
            this.pnl52Contacts.Size = new System.Drawing.Size(661, 294);
            this.pnl52Contacts.TabIndex = 101;
            // 
            // cbContEnabled
            // 
            this.cbContEnabled.AutoSize = true;
            this.cbContEnabled.Location = new System.Drawing.Point(120, 57);
            this.cbContEnabled.Margin = new System.Windows.Forms.Padding(4);
            this.cbContEnabled.Name = "cbContEnabled";
            this.cbContEnabled.Size = new System.Drawing.Size(234, 21);
            this.cbContEnabled.TabIndex = 10;
            this.cbContEnabled.Text = "Enable contacts synchronization";
            this.cbContEnabled.UseVisualStyleBackColor = true;
            this.cbContEnabled.CheckedChanged += new System.EventHandler(this.cbContEnabled_CheckedChanged);
            // 
            // rbContOneWayGoogle
            // 
            this.rbContOneWayGoogle.AutoSize = true;
            this.rbContOneWayGoogle.Location = new System.Drawing.Point(120, 174);
            this.rbContOneWayGoogle.Margin = new System.Windows.Forms.Padding(4);
            this.rbContOneWayGoogle.Name = "rbContOneWayGoogle";
            this.rbContOneWayGoogle.Size = new System.Drawing.Size(196, 21);
            this.rbContOneWayGoogle.TabIndex = 53;
            this.rbContOneWayGoogle.TabStop = true;
            this.rbContOneWayGoogle.Text = "One way: Google -> Notes";
            this.rbContOneWayGoogle.UseVisualStyleBackColor = true;
            // 
            // rbContOneWayLotus
            // 
            this.rbContOneWayLotus.AutoSize = true;
            this.rbContOneWayLotus.Location = new System.Drawing.Point(120, 139);
            this.rbContOneWayLotus.Margin = new System.Windows.Forms.Padding(4);
            this.rbContOneWayLotus.Name = "rbContOneWayLotus";
            this.rbContOneWayLotus.Size = new System.Drawing.Size(196, 21);
            this.rbContOneWayLotus.TabIndex = 52;
            this.rbContOneWayLotus.TabStop = true;
            this.rbContOneWayLotus.Text = "One way: Notes -> Google";
            this.rbContOneWayLotus.UseVisualStyleBackColor = true;
            // 
            // rbContTwoWay
            // 
            this.rbContTwoWay.AutoSize = true;
            this.rbContTwoWay.Location = new System.Drawing.Point(120, 105);
            this.rbContTwoWay.Margin = new System.Windows.Forms.Padding(4);
            this.rbContTwoWay.Name = "rbContTwoWay";
            this.rbContTwoWay.Size = new System.Drawing.Size(203, 21);
            this.rbContTwoWay.TabIndex = 51;
            this.rbContTwoWay.TabStop = true;
            this.rbContTwoWay.Text = "Two way: Notes <-> Google";
            this.rbContTwoWay.UseVisualStyleBackColor = true;
            // 
            // lblYouCanAdvConf
            // 
            this.lblYouCanAdvConf.AutoSize = true;
            this.lblYouCanAdvConf.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblYouCanAdvConf.Location = new System.Drawing.Point(120, 226);
            this.lblYouCanAdvConf.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblYouCanAdvConf.Name = "lblYouCanAdvConf";
            this.lblYouCanAdvConf.Size = new System.Drawing.Size(381, 17);
            this.lblYouCanAdvConf.TabIndex = 0;
            this.lblYouCanAdvConf.Text = "You can configure advanced synchronization settings later.";
            // 
            // lblContSelectSyncMode
            // 
            this.lblContSelectSyncMode.AutoSize = true;
            this.lblContSelectSyncMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblContSelectSyncMode.Location = new System.Drawing.Point(17, 16);
            this.lblContSelectSyncMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblContSelectSyncMode.Name = "lblContSelectSyncMode";
            this.lblContSelectSyncMode.Size = new System.Drawing.Size(346, 17);
            this.lblContSelectSyncMode.TabIndex = 0;
            this.lblContSelectSyncMode.Text = "Please select desired contacts synchronization mode.";
            // 
            // pnl56Tasks
            // 
            this.pnl56Tasks.Controls.Add(this.lblTasksPwdDescr);
            this.pnl56Tasks.Controls.Add(this.tbTasksPassword);
            this.pnl56Tasks.Controls.Add(this.lblTasksPassword);
            this.pnl56Tasks.Controls.Add(this.cbTskEnabled);
            this.pnl56Tasks.Controls.Add(this.rbTskOneWayGoogle);
            this.pnl56Tasks.Controls.Add(this.rbTskOneWayLotus);
            this.pnl56Tasks.Controls.Add(this.rbTskTwoWay);
            this.pnl56Tasks.Controls.Add(this.lblTasksAdvSett);
            this.pnl56Tasks.Controls.Add(this.lblTskSelSyncMode);
            this.pnl56Tasks.Location = new System.Drawing.Point(0, 92);
            this.pnl56Tasks.Margin = new System.Windows.Forms.Padding(4);
            this.pnl56Tasks.Name = "pnl56Tasks";
            this.pnl56Tasks.Size = new System.Drawing.Size(661, 294);
            this.pnl56Tasks.TabIndex = 102;
            // 
            // lblTasksPwdDescr
            // 
            this.lblTasksPwdDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTasksPwdDescr.Location = new System.Drawing.Point(117, 193);
            this.lblTasksPwdDescr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTasksPwdDescr.Name = "lblTasksPwdDescr";
            this.lblTasksPwdDescr.Size = new System.Drawing.Size(493, 76);
            this.lblTasksPwdDescr.TabIndex = 56;
            this.lblTasksPwdDescr.Text = "Enter your original Google password in case Google 2 step authentication activate" +
    "d in your account.\r\nOtherwise, keep this password field empty.";
            // 
            // tbTasksPassword
            // 
            this.tbTasksPassword.Location = new System.Drawing.Point(297, 162);
            this.tbTasksPassword.Margin = new System.Windows.Forms.Padding(4);
            this.tbTasksPassword.Name = "tbTasksPassword";
            this.tbTasksPassword.Size = new System.Drawing.Size(247, 22);
            this.tbTasksPassword.TabIndex = 55;
            this.tbTasksPassword.UseSystemPasswordChar = true;
            // 
            // lblTasksPassword
            // 
            this.lblTasksPassword.AutoSize = true;
            this.lblTasksPassword.Location = new System.Drawing.Point(117, 165);
            this.lblTasksPassword.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTasksPassword.Name = "lblTasksPassword";
            this.lblTasksPassword.Size = new System.Drawing.Size(106, 17);
            this.lblTasksPassword.TabIndex = 54;
            this.lblTasksPassword.Text = "Google Passwd";
            // 
            // cbTskEnabled
            // 
            this.cbTskEnabled.AutoSize = true;
            this.cbTskEnabled.Location = new System.Drawing.Point(120, 43);
            this.cbTskEnabled.Margin = new System.Windows.Forms.Padding(4);
            this.cbTskEnabled.Name = "cbTskEnabled";
            this.cbTskEnabled.Size = new System.Drawing.Size(214, 21);
            this.cbTskEnabled.TabIndex = 10;
            this.cbTskEnabled.Text = "Enable tasks synchronization";
            this.cbTskEnabled.UseVisualStyleBackColor = true;
            this.cbTskEnabled.CheckedChanged += new System.EventHandler(this.cbTskEnabled_CheckedChanged);
            // 
            // rbTskOneWayGoogle
            // 
            this.rbTskOneWayGoogle.AutoSize = true;
            this.rbTskOneWayGoogle.Location = new System.Drawing.Point(120, 131);
            this.rbTskOneWayGoogle.Margin = new System.Windows.Forms.Padding(4);
            this.rbTskOneWayGoogle.Name = "rbTskOneWayGoogle";
            this.rbTskOneWayGoogle.Size = new System.Drawing.Size(196, 21);
            this.rbTskOneWayGoogle.TabIndex = 53;
            this.rbTskOneWayGoogle.TabStop = true;
            this.rbTskOneWayGoogle.Text = "One way: Google -> Notes";
            this.rbTskOneWayGoogle.UseVisualStyleBackColor = true;
            // 
            // rbTskOneWayLotus
            // 
            this.rbTskOneWayLotus.AutoSize = true;
            this.rbTskOneWayLotus.Location = new System.Drawing.Point(120, 101);
            this.rbTskOneWayLotus.Margin = new System.Windows.Forms.Padding(4);
            this.rbTskOneWayLotus.Name = "rbTskOneWayLotus";
            this.rbTskOneWayLotus.Size = new System.Drawing.Size(196, 21);
            this.rbTskOneWayLotus.TabIndex = 52;
            this.rbTskOneWayLotus.TabStop = true;
            this.rbTskOneWayLotus.Text = "One way: Notes -> Google";
            this.rbTskOneWayLotus.UseVisualStyleBackColor = true;
            // 
            // rbTskTwoWay
            // 
            this.rbTskTwoWay.AutoSize = true;
            this.rbTskTwoWay.Location = new System.Drawing.Point(120, 71);
            this.rbTskTwoWay.Margin = new System.Windows.Forms.Padding(4);
            this.rbTskTwoWay.Name = "rbTskTwoWay";
            this.rbTskTwoWay.Size = new System.Drawing.Size(203, 21);
            this.rbTskTwoWay.TabIndex = 51;
            this.rbTskTwoWay.TabStop = true;
            this.rbTskTwoWay.Text = "Two way: Notes <-> Google";
            this.rbTskTwoWay.UseVisualStyleBackColor = true;
            // 
            // lblTasksAdvSett
            // 
            this.lblTasksAdvSett.AutoSize = true;
            this.lblTasksAdvSett.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblTasksAdvSett.Location = new System.Drawing.Point(119, 269);
            this.lblTasksAdvSett.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTasksAdvSett.Name = "lblTasksAdvSett";
            this.lblTasksAdvSett.Size = new System.Drawing.Size(381, 17);
            this.lblTasksAdvSett.TabIndex = 0;
            this.lblTasksAdvSett.Text = "You can configure advanced synchronization settings later.";
            // 
            // lblTskSelSyncMode
            // 
            this.lblTskSelSyncMode.AutoSize = true;
            this.lblTskSelSyncMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblTskSelSyncMode.Location = new System.Drawing.Point(17, 16);
            this.lblTskSelSyncMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTskSelSyncMode.Name = "lblTskSelSyncMode";
            this.lblTskSelSyncMode.Size = new System.Drawing.Size(326, 17);
            this.lblTskSelSyncMode.TabIndex = 0;
            this.lblTskSelSyncMode.Text = "Please select desired tasks synchronization mode.";
            // 
            // pnl56TasksList
            // 
            this.pnl56TasksList.Controls.Add(this.lblToGoogleDescr);
            this.pnl56TasksList.Controls.Add(this.lblSelectGoogleTasks);
            this.pnl56TasksList.Controls.Add(this.lblSelectTasksList);
            this.pnl56TasksList.Controls.Add(this.combDefTaskList);
            this.pnl56TasksList.Controls.Add(this.lstTasksLists);
            this.pnl56TasksList.Controls.Add(this.lblConfGoogleTasks);
            this.pnl56TasksList.Location = new System.Drawing.Point(0, 92);
            this.pnl56TasksList.Margin = new System.Windows.Forms.Padding(4);
            this.pnl56TasksList.Name = "pnl56TasksList";
            this.pnl56TasksList.Size = new System.Drawing.Size(661, 294);
            this.pnl56TasksList.TabIndex = 103;
            // 
            // lblToGoogleDescr
            // 
            this.lblToGoogleDescr.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblToGoogleDescr.Location = new System.Drawing.Point(269, 209);
            this.lblToGoogleDescr.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblToGoogleDescr.Name = "lblToGoogleDescr";
            this.lblToGoogleDescr.Size = new System.Drawing.Size(379, 60);
            this.lblToGoogleDescr.TabIndex = 0;
            this.lblToGoogleDescr.Text = "Tasks from Lotus Notes will be put into this tasks list by default";
            // 
            // lblSelectGoogleTasks
            // 
            this.lblSelectGoogleTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSelectGoogleTasks.Location = new System.Drawing.Point(20, 181);
            this.lblSelectGoogleTasks.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSelectGoogleTasks.Name = "lblSelectGoogleTasks";
            this.lblSelectGoogleTasks.Size = new System.Drawing.Size(240, 43);
            this.lblSelectGoogleTasks.TabIndex = 0;
            this.lblSelectGoogleTasks.Text = "Choose default Google tasks list:";
            this.lblSelectGoogleTasks.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblSelectTasksList
            // 
            this.lblSelectTasksList.Location = new System.Drawing.Point(20, 48);
            this.lblSelectTasksList.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSelectTasksList.Name = "lblSelectTasksList";
            this.lblSelectTasksList.Size = new System.Drawing.Size(240, 53);
            this.lblSelectTasksList.TabIndex = 0;
            this.lblSelectTasksList.Text = "Select tasks lists for synchronization:";
            this.lblSelectTasksList.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // combDefTaskList
            // 
            this.combDefTaskList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combDefTaskList.FormattingEnabled = true;
            this.combDefTaskList.Location = new System.Drawing.Point(269, 177);
            this.combDefTaskList.Margin = new System.Windows.Forms.Padding(4);
            this.combDefTaskList.Name = "combDefTaskList";
            this.combDefTaskList.Size = new System.Drawing.Size(375, 24);
            this.combDefTaskList.TabIndex = 42;
            this.combDefTaskList.SelectedIndexChanged += new System.EventHandler(this.combDefTaskList_SelectedIndexChanged);
            // 
            // lstTasksLists
            // 
            this.lstTasksLists.FormattingEnabled = true;
            this.lstTasksLists.Location = new System.Drawing.Point(269, 47);
            this.lstTasksLists.Margin = new System.Windows.Forms.Padding(4);
            this.lstTasksLists.Name = "lstTasksLists";
            this.lstTasksLists.Size = new System.Drawing.Size(375, 106);
            this.lstTasksLists.TabIndex = 41;
            this.lstTasksLists.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstTasksLists_ItemCheck);
            this.lstTasksLists.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstTasksLists_KeyPress);
            this.lstTasksLists.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstTasksLists_MouseUp);
            // 
            // lblConfGoogleTasks
            // 
            this.lblConfGoogleTasks.AutoSize = true;
            this.lblConfGoogleTasks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblConfGoogleTasks.Location = new System.Drawing.Point(17, 16);
            this.lblConfGoogleTasks.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblConfGoogleTasks.Name = "lblConfGoogleTasks";
            this.lblConfGoogleTasks.Size = new System.Drawing.Size(340, 17);
            this.lblConfGoogleTasks.TabIndex = 0;
            this.lblConfGoogleTasks.Text = "Please configure your Google tasks synchronization.";
            // 
            // pnl58DocsSyncMode
            // 
            this.pnl58DocsSyncMode.Controls.Add(this.cbNbEnabled);
            this.pnl58DocsSyncMode.Controls.Add(this.rbNbOneWayGoogle);
            this.pnl58DocsSyncMode.Controls.Add(this.rbNbOneWayLotus);
            this.pnl58DocsSyncMode.Controls.Add(this.rbNbTwoWay);
            this.pnl58DocsSyncMode.Controls.Add(this.lblNbAdvSett);
            this.pnl58DocsSyncMode.Controls.Add(this.lblNbSelSyncMode);
            this.pnl58DocsSyncMode.Location = new System.Drawing.Point(0, 92);
            this.pnl58DocsSyncMode.Margin = new System.Windows.Forms.Padding(4);
            this.pnl58DocsSyncMode.Name = "pnl58DocsSyncMode";
            this.pnl58DocsSyncMode.Size = new System.Drawing.Size(661, 294);
            this.pnl58DocsSyncMode.TabIndex = 104;
            // 
            // cbNbEnabled
            // 
            this.cbNbEnabled.AutoSize = true;
            this.cbNbEnabled.Location = new System.Drawing.Point(120, 57);
            this.cbNbEnabled.Margin = new System.Windows.Forms.Padding(4);
            this.cbNbEnabled.Name = "cbNbEnabled";
            this.cbNbEnabled.Size = new System.Drawing.Size(250, 21);
            this.cbNbEnabled.TabIndex = 10;
            this.cbNbEnabled.Text = "Enable documents synchronization";
            this.cbNbEnabled.UseVisualStyleBackColor = true;
            this.cbNbEnabled.CheckedChanged += new System.EventHandler(this.cbNbEnabled_CheckedChanged);
            // 
            // rbNbOneWayGoogle
            // 
            this.rbNbOneWayGoogle.AutoSize = true;
            this.rbNbOneWayGoogle.Location = new System.Drawing.Point(120, 174);
            this.rbNbOneWayGoogle.Margin = new System.Windows.Forms.Padding(4);
            this.rbNbOneWayGoogle.Name = "rbNbOneWayGoogle";
            this.rbNbOneWayGoogle.Size = new System.Drawing.Size(196, 21);
            this.rbNbOneWayGoogle.TabIndex = 53;
            this.rbNbOneWayGoogle.TabStop = true;
            this.rbNbOneWayGoogle.Text = "One way: Google -> Notes";
            this.rbNbOneWayGoogle.UseVisualStyleBackColor = true;
            // 
            // rbNbOneWayLotus
            // 
            this.rbNbOneWayLotus.AutoSize = true;
            this.rbNbOneWayLotus.Location = new System.Drawing.Point(120, 139);
            this.rbNbOneWayLotus.Margin = new System.Windows.Forms.Padding(4);
            this.rbNbOneWayLotus.Name = "rbNbOneWayLotus";
            this.rbNbOneWayLotus.Size = new System.Drawing.Size(196, 21);
            this.rbNbOneWayLotus.TabIndex = 52;
            this.rbNbOneWayLotus.TabStop = true;
            this.rbNbOneWayLotus.Text = "One way: Notes -> Google";
            this.rbNbOneWayLotus.UseVisualStyleBackColor = true;
            // 
            // rbNbTwoWay
            // 
            this.rbNbTwoWay.AutoSize = true;
            this.rbNbTwoWay.Location = new System.Drawing.Point(120, 105);
            this.rbNbTwoWay.Margin = new System.Windows.Forms.Padding(4);
            this.rbNbTwoWay.Name = "rbNbTwoWay";
            this.rbNbTwoWay.Size = new System.Drawing.Size(203, 21);
            this.rbNbTwoWay.TabIndex = 51;
            this.rbNbTwoWay.TabStop = true;
            this.rbNbTwoWay.Text = "Two way: Notes <-> Google";
            this.rbNbTwoWay.UseVisualStyleBackColor = true;
            // 
            // lblNbAdvSett
            // 
            this.lblNbAdvSett.AutoSize = true;
            this.lblNbAdvSett.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblNbAdvSett.Location = new System.Drawing.Point(120, 226);
            this.lblNbAdvSett.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNbAdvSett.Name = "lblNbAdvSett";
            this.lblNbAdvSett.Size = new System.Drawing.Size(381, 17);
            this.lblNbAdvSett.TabIndex = 0;
            this.lblNbAdvSett.Text = "You can configure advanced synchronization settings later.";
            // 
            // lblNbSelSyncMode
            // 
            this.lblNbSelSyncMode.AutoSize = true;
            this.lblNbSelSyncMode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblNbSelSyncMode.Location = new System.Drawing.Point(17, 16);
            this.lblNbSelSyncMode.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNbSelSyncMode.Name = "lblNbSelSyncMode";
            this.lblNbSelSyncMode.Size = new System.Drawing.Size(362, 17);
            this.lblNbSelSyncMode.TabIndex = 0;
            this.lblNbSelSyncMode.Text = "Please select desired documents synchronization mode.";
            // 
            // pnl59NbLotusDb
            // 
            this.pnl59NbLotusDb.Controls.Add(this.lblNbServerLocal);
            this.pnl59NbLotusDb.Controls.Add(this.grpNbDbLocation);
            this.pnl59NbLotusDb.Controls.Add(this.grpNbDbType);
            this.pnl59NbLotusDb.Controls.Add(this.lbNbDbTip);
            this.pnl59NbLotusDb.Controls.Add(this.lbNbServerTip);
            this.pnl59NbLotusDb.Controls.Add(this.lbNbDbPath);
            this.pnl59NbLotusDb.Controls.Add(this.tbNbLotusDb);
            this.pnl59NbLotusDb.Controls.Add(this.tbNbServer);
            this.pnl59NbLotusDb.Controls.Add(this.lblNbLotusSetDb);
            this.pnl59NbLotusDb.Controls.Add(this.lbNbDominoServer);
            this.pnl59NbLotusDb.Location = new System.Drawing.Point(0, 92);
            this.pnl59NbLotusDb.Margin = new System.Windows.Forms.Padding(4);
            this.pnl59NbLotusDb.Name = "pnl59NbLotusDb";
            this.pnl59NbLotusDb.Size = new System.Drawing.Size(661, 306);
            this.pnl59NbLotusDb.TabIndex = 25;
            // 
            // lblNbServerLocal
            // 
            this.lblNbServerLocal.Location = new System.Drawing.Point(311, 167);
            this.lblNbServerLocal.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNbServerLocal.Name = "lblNbServerLocal";
            this.lblNbServerLocal.Size = new System.Drawing.Size(335, 25);
            this.lblNbServerLocal.TabIndex = 28;
            this.lblNbServerLocal.Text = "Local";
            this.lblNbServerLocal.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // grpNbDbLocation
            // 
            this.grpNbDbLocation.Controls.Add(this.rbNbDbLocal);
            this.grpNbDbLocation.Controls.Add(this.rbNbDbServer);
            this.grpNbDbLocation.Location = new System.Drawing.Point(311, 54);
            this.grpNbDbLocation.Margin = new System.Windows.Forms.Padding(4);
            this.grpNbDbLocation.Name = "grpNbDbLocation";
            this.grpNbDbLocation.Padding = new System.Windows.Forms.Padding(4);
            this.grpNbDbLocation.Size = new System.Drawing.Size(335, 92);
            this.grpNbDbLocation.TabIndex = 27;
            this.grpNbDbLocation.TabStop = false;
            this.grpNbDbLocation.Text = "Database Location";
            // 
            // rbNbDbLocal
            // 
            this.rbNbDbLocal.AutoSize = true;
            this.rbNbDbLocal.Location = new System.Drawing.Point(8, 30);
            this.rbNbDbLocal.Margin = new System.Windows.Forms.Padding(4);
            this.rbNbDbLocal.Name = "rbNbDbLocal";
            this.rbNbDbLocal.Size = new System.Drawing.Size(146, 21);
            this.rbNbDbLocal.TabIndex = 3;
            this.rbNbDbLocal.TabStop = true;
            this.rbNbDbLocal.Text = "Local Workstation ";
            this.rbNbDbLocal.UseVisualStyleBackColor = true;
            this.rbNbDbLocal.CheckedChanged += new System.EventHandler(this.rbNbDbLocal_CheckedChanged);
            // 
            // rbNbDbServer
            // 
            this.rbNbDbServer.AutoSize = true;
            this.rbNbDbServer.Location = new System.Drawing.Point(8, 59);
            this.rbNbDbServer.Margin = new System.Windows.Forms.Padding(4);
            this.rbNbDbServer.Name = "rbNbDbServer";
            this.rbNbDbServer.Size = new System.Drawing.Size(123, 21);
            this.rbNbDbServer.TabIndex = 4;
            this.rbNbDbServer.TabStop = true;
            this.rbNbDbServer.Text = "Domino Server";
            this.rbNbDbServer.UseVisualStyleBackColor = true;
            // 
            // grpNbDbType
            // 
            this.grpNbDbType.Controls.Add(this.rbNbTypeManual);
            this.grpNbDbType.Controls.Add(this.rbNbTypeMailDb);
            this.grpNbDbType.Location = new System.Drawing.Point(21, 54);
            this.grpNbDbType.Margin = new System.Windows.Forms.Padding(4);
            this.grpNbDbType.Name = "grpNbDbType";
            this.grpNbDbType.Padding = new System.Windows.Forms.Padding(4);
            this.grpNbDbType.Size = new System.Drawing.Size(276, 92);
            this.grpNbDbType.TabIndex = 26;
            this.grpNbDbType.TabStop = false;
            this.grpNbDbType.Text = "Notebook Database Type";
            // 
            // rbNbTypeManual
            // 
            this.rbNbTypeManual.AutoSize = true;
            this.rbNbTypeManual.Location = new System.Drawing.Point(8, 59);
            this.rbNbTypeManual.Margin = new System.Windows.Forms.Padding(4);
            this.rbNbTypeManual.Name = "rbNbTypeManual";
            this.rbNbTypeManual.Size = new System.Drawing.Size(138, 21);
            this.rbNbTypeManual.TabIndex = 2;
            this.rbNbTypeManual.TabStop = true;
            this.rbNbTypeManual.Text = "Defined Manually";
            this.rbNbTypeManual.UseVisualStyleBackColor = true;
            // 
            // rbNbTypeMailDb
            // 
            this.rbNbTypeMailDb.AutoSize = true;
            this.rbNbTypeMailDb.Location = new System.Drawing.Point(8, 30);
            this.rbNbTypeMailDb.Margin = new System.Windows.Forms.Padding(4);
            this.rbNbTypeMailDb.Name = "rbNbTypeMailDb";
            this.rbNbTypeMailDb.Size = new System.Drawing.Size(119, 21);
            this.rbNbTypeMailDb.TabIndex = 1;
            this.rbNbTypeMailDb.TabStop = true;
            this.rbNbTypeMailDb.Text = "Mail Database";
            this.rbNbTypeMailDb.UseVisualStyleBackColor = true;
            this.rbNbTypeMailDb.CheckedChanged += new System.EventHandler(this.rbNbTypeMailDb_CheckedChanged);
            // 
            // lbNbDbTip
            // 
            this.lbNbDbTip.AutoSize = true;
            this.lbNbDbTip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbNbDbTip.Location = new System.Drawing.Point(307, 254);
            this.lbNbDbTip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNbDbTip.Name = "lbNbDbTip";
            this.lbNbDbTip.Size = new System.Drawing.Size(172, 17);
            this.lbNbDbTip.TabIndex = 0;
            this.lbNbDbTip.Text = "Example: mail\\johndoe.nsf";
            // 
            // lbNbServerTip
            // 
            this.lbNbServerTip.AutoSize = true;
            this.lbNbServerTip.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lbNbServerTip.Location = new System.Drawing.Point(307, 198);
            this.lbNbServerTip.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNbServerTip.Name = "lbNbServerTip";
            this.lbNbServerTip.Size = new System.Drawing.Size(244, 17);
            this.lbNbServerTip.TabIndex = 0;
            this.lbNbServerTip.Text = "Example: DominoServer/Organization";
            // 
            // lbNbDbPath
            // 
            this.lbNbDbPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbNbDbPath.AutoEllipsis = true;
            this.lbNbDbPath.Location = new System.Drawing.Point(21, 228);
            this.lbNbDbPath.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNbDbPath.Name = "lbNbDbPath";
            this.lbNbDbPath.Size = new System.Drawing.Size(277, 16);
            this.lbNbDbPath.TabIndex = 0;
            this.lbNbDbPath.Text = "Database path:";
            this.lbNbDbPath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbNbLotusDb
            // 
            this.tbNbLotusDb.Location = new System.Drawing.Point(311, 224);
            this.tbNbLotusDb.Margin = new System.Windows.Forms.Padding(4);
            this.tbNbLotusDb.Name = "tbNbLotusDb";
            this.tbNbLotusDb.Size = new System.Drawing.Size(333, 22);
            this.tbNbLotusDb.TabIndex = 6;
            // 
            // tbNbServer
            // 
            this.tbNbServer.Location = new System.Drawing.Point(311, 167);
            this.tbNbServer.Margin = new System.Windows.Forms.Padding(4);
            this.tbNbServer.Name = "tbNbServer";
            this.tbNbServer.Size = new System.Drawing.Size(333, 22);
            this.tbNbServer.TabIndex = 5;
            // 
            // lblNbLotusSetDb
            // 
            this.lblNbLotusSetDb.AutoSize = true;
            this.lblNbLotusSetDb.Location = new System.Drawing.Point(17, 16);
            this.lblNbLotusSetDb.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNbLotusSetDb.Name = "lblNbLotusSetDb";
            this.lblNbLotusSetDb.Size = new System.Drawing.Size(448, 17);
            this.lblNbLotusSetDb.TabIndex = 0;
            this.lblNbLotusSetDb.Text = "Please select your Lotus Notes Notebook database type and location.";
            // 
            // lbNbDominoServer
            // 
            this.lbNbDominoServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lbNbDominoServer.AutoEllipsis = true;
            this.lbNbDominoServer.Location = new System.Drawing.Point(21, 171);
            this.lbNbDominoServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbNbDominoServer.Name = "lbNbDominoServer";
            this.lbNbDominoServer.Size = new System.Drawing.Size(277, 16);
            this.lbNbDominoServer.TabIndex = 0;
            this.lbNbDominoServer.Text = "Server Name:";
            this.lbNbDominoServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // WizardForm
            // 
            this.AcceptButton = this.btnNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(659, 466);
            this.Controls.Add(this.lbValidating);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.gbBottom);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnl6Activation);
            this.Controls.Add(this.pnl7Finish);
            this.Controls.Add(this.pnl1Lotus);
            this.Controls.Add(this.pnl59NbLotusDb);
            this.Controls.Add(this.pnl55Contacts);
            this.Controls.Add(this.pnl0Welcome);
            this.Controls.Add(this.pnl4Calendars);
            this.Controls.Add(this.pnl3Google);
            this.Controls.Add(this.pnl5SyncMode);
            this.Controls.Add(this.pnl2LotusDb);
            this.Controls.Add(this.pnl52Contacts);
            this.Controls.Add(this.pnl56TasksList);
            this.Controls.Add(this.pnl56Tasks);
            this.Controls.Add(this.pnl58DocsSyncMode);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(677, 513);
            this.MinimumSize = new System.Drawing.Size(677, 513);
            this.Name = "WizardForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "WizardForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardForm_FormClosing);
            this.Load += new System.EventHandler(this.WizardForm_Load);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.pnl0Welcome.ResumeLayout(false);
            this.pnl1Lotus.ResumeLayout(false);
            this.pnl1Lotus.PerformLayout();
            this.pnl2LotusDb.ResumeLayout(false);
            this.pnl2LotusDb.PerformLayout();
            this.pnl5SyncMode.ResumeLayout(false);
            this.pnl5SyncMode.PerformLayout();
            this.pnl6Activation.ResumeLayout(false);
            this.pnl6Activation.PerformLayout();
            this.pnl7Finish.ResumeLayout(false);
            this.pnl4Calendars.ResumeLayout(false);
            this.pnl4Calendars.PerformLayout();
            this.pnl3Google.ResumeLayout(false);
            this.pnl3Google.PerformLayout();
            this.pnl55Contacts.ResumeLayout(false);
            this.pnl55Contacts.PerformLayout();
            this.pnl52Contacts.ResumeLayout(false);
            this.pnl52Contacts.PerformLayout();
            this.pnl56Tasks.ResumeLayout(false);
            this.pnl56Tasks.PerformLayout();
            this.pnl56TasksList.ResumeLayout(false);
            this.pnl56TasksList.PerformLayout();
            this.pnl58DocsSyncMode.ResumeLayout(false);
            this.pnl58DocsSyncMode.PerformLayout();
            this.pnl59NbLotusDb.ResumeLayout(false);
            this.pnl59NbLotusDb.PerformLayout();
            this.grpNbDbLocation.ResumeLayout(false);
            this.grpNbDbLocation.PerformLayout();
            this.grpNbDbType.ResumeLayout(false);
            this.grpNbDbType.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
		private System.Windows.Forms.Panel pnlTop;
		private System.Windows.Forms.Panel pnl0Welcome;
		private System.Windows.Forms.GroupBox gbBottom;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lbTop;
		private System.Windows.Forms.Label lb0;
		private System.Windows.Forms.Panel pnl1Lotus;
		private System.Windows.Forms.RadioButton rbLotusAnotherId;
		private System.Windows.Forms.RadioButton rbLotusCurrentId;
		private System.Windows.Forms.Label lbNotesId;
		private System.Windows.Forms.TextBox tbLotusPassword;
		private System.Windows.Forms.Button btnLotusIdSelect;
		private System.Windows.Forms.TextBox tbLotusUserId;
		private System.Windows.Forms.Label lblLotusOptions;
		private System.Windows.Forms.Label lbLotusPassword;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Panel pnl2LotusDb;
		private System.Windows.Forms.Label lbDominoServer;
		private System.Windows.Forms.RadioButton rbDbServer;
		private System.Windows.Forms.RadioButton rbDbLocal;
		private System.Windows.Forms.Label lbDbPath;
		private System.Windows.Forms.TextBox tbLotusDb;
		private System.Windows.Forms.TextBox tbServer;
		private System.Windows.Forms.Label lblLotusSetDb;
		private System.Windows.Forms.Label lbDbTip;
		private System.Windows.Forms.Label lbServerTip;
		private System.Windows.Forms.Label lbIdFileTip;
		private System.Windows.Forms.Panel pnl5SyncMode;
		private System.Windows.Forms.RadioButton rbTwoWay;
		private System.Windows.Forms.Label lblEventDetDescr;
		private System.Windows.Forms.Label lblEventsSelMode;
		private System.Windows.Forms.RadioButton rbOneWayGoogle;
		private System.Windows.Forms.RadioButton rbOneWayLotus;
		private System.Windows.Forms.Panel pnl6Activation;
		private System.Windows.Forms.Label lbActivation0;
		private System.Windows.Forms.Label lbActivationNote;
		private System.Windows.Forms.Label lblProductKey;
		private System.Windows.Forms.TextBox tbActivationKey;
		private System.Windows.Forms.TextBox tbLotusUsername;
		private System.Windows.Forms.Label lblLotusNotesName;
        private System.Windows.Forms.Panel pnl7Finish;
		private System.Windows.Forms.Label lbSuccess;
		private System.Windows.Forms.Panel pnl4Calendars;
		private System.Windows.Forms.Label lblGoogleCalToLotus;
		private System.Windows.Forms.Label lblGoogleCalDef;
		private System.Windows.Forms.Label lblCalsList;
		private System.Windows.Forms.ComboBox combDefCal;
		private System.Windows.Forms.CheckedListBox lstCalendars;
		private System.Windows.Forms.Label lblGoogleConfCals;
		private System.Windows.Forms.Panel pnl3Google;
		private System.Windows.Forms.Label lblGoogleEmailAddrExampl;
		private System.Windows.Forms.Label lblGoogleEmailAddr;
		private System.Windows.Forms.Label lblGoogleEnterCred;
		private System.Windows.Forms.Button btnProxy;
		private System.Windows.Forms.TextBox tbLotusCurrentId;
		private System.Windows.Forms.TextBox tbGoogleEmail;
		private System.Windows.Forms.Button btnBuyNow;
		private System.Windows.Forms.Label lbClickBuyNow;
		private System.Windows.Forms.Label lbValidating;
		private System.Windows.Forms.CheckBox cbUseSMS;
		private System.Windows.Forms.TextBox tbActCode;
        private System.Windows.Forms.Label lblActivCode;
		private System.Windows.Forms.Panel pnl55Contacts;
		private System.Windows.Forms.RadioButton rbContactsGoogleOverwrites;
		private System.Windows.Forms.RadioButton rbContactsLotusOverwrites;
		private System.Windows.Forms.RadioButton rbContactsMerge;
		private System.Windows.Forms.Label lblMergeContFirstRun;
		private System.Windows.Forms.Panel pnl52Contacts;
		private System.Windows.Forms.RadioButton rbContOneWayGoogle;
		private System.Windows.Forms.RadioButton rbContOneWayLotus;
		private System.Windows.Forms.RadioButton rbContTwoWay;
		private System.Windows.Forms.Label lblYouCanAdvConf;
		private System.Windows.Forms.Label lblContSelectSyncMode;
		private System.Windows.Forms.CheckBox cbContEnabled;
		private System.Windows.Forms.CheckBox cbCalendarEnabled;
        private System.Windows.Forms.TextBox tbMergeDescr;
        private System.Windows.Forms.Panel pnl56Tasks;
        private System.Windows.Forms.CheckBox cbTskEnabled;
        private System.Windows.Forms.RadioButton rbTskOneWayGoogle;
        private System.Windows.Forms.RadioButton rbTskOneWayLotus;
        private System.Windows.Forms.RadioButton rbTskTwoWay;
        private System.Windows.Forms.Label lblTasksAdvSett;
        private System.Windows.Forms.Label lblTskSelSyncMode;
        private System.Windows.Forms.Panel pnl56TasksList;
        private System.Windows.Forms.Label lblToGoogleDescr;
        private System.Windows.Forms.Label lblSelectGoogleTasks;
        private System.Windows.Forms.Label lblSelectTasksList;
        private System.Windows.Forms.ComboBox combDefTaskList;
        private System.Windows.Forms.CheckedListBox lstTasksLists;
        private System.Windows.Forms.Label lblConfGoogleTasks;
		private System.Windows.Forms.Label WizLangTitle;
		private System.Windows.Forms.ComboBox cbLanguage;
        private System.Windows.Forms.Panel pnl58DocsSyncMode;
        private System.Windows.Forms.CheckBox cbNbEnabled;
        private System.Windows.Forms.RadioButton rbNbOneWayGoogle;
        private System.Windows.Forms.RadioButton rbNbOneWayLotus;
        private System.Windows.Forms.RadioButton rbNbTwoWay;
        private System.Windows.Forms.Label lblNbAdvSett;
        private System.Windows.Forms.Label lblNbSelSyncMode;
        private System.Windows.Forms.Panel pnl59NbLotusDb;
        private System.Windows.Forms.Label lbNbDbTip;
        private System.Windows.Forms.Label lbNbServerTip;
        private System.Windows.Forms.RadioButton rbNbDbServer;
        private System.Windows.Forms.RadioButton rbNbDbLocal;
        private System.Windows.Forms.Label lbNbDbPath;
        private System.Windows.Forms.TextBox tbNbLotusDb;
        private System.Windows.Forms.TextBox tbNbServer;
        private System.Windows.Forms.Label lblNbLotusSetDb;
        private System.Windows.Forms.Label lbNbDominoServer;
        private System.Windows.Forms.GroupBox grpNbDbType;
        private System.Windows.Forms.RadioButton rbNbTypeManual;
        private System.Windows.Forms.RadioButton rbNbTypeMailDb;
        private System.Windows.Forms.GroupBox grpNbDbLocation;
        private System.Windows.Forms.Label lblNbServerLocal;
        private System.Windows.Forms.CheckBox cbLotusAuthEtoken;
		private System.Windows.Forms.Label lblTasksPwdDescr;
		private System.Windows.Forms.TextBox tbTasksPassword;
		private System.Windows.Forms.Label lblTasksPassword;
	}
}
