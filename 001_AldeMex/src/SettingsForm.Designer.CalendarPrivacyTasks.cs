/*
 * Lays out the settings form's Notes credential, calendar, privacy and tasks pages, which stack at
 * one location and size, and wires their event handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValbeRix;
using ValbeRix.Utils;
using System.Security.Permissions;
using AldeMex;
using Google;
using System.IO;
using Task = System.Threading.Tasks.Task;

namespace AldeMex
{
	public partial class SettingsForm : Form, IThreadHelper
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Paired radio buttons share one CheckedChanged handler, and the server textbox overlaps
		/// the read-only "Local" box.
		/// </summary>
		private void InitializeComponentPart3()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AldeMex.SettingsForm));
			cbLotusAuthEtoken.UseVisualStyleBackColor = true;
			cbLotusAuthEtoken.CheckedChanged += new System.EventHandler(this.cbLotusAuthEtoken_CheckedChanged);
			// 
			// lblLotusCredDesc
			// 
			lblLotusCredDesc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lblLotusCredDesc.Location = new System.Drawing.Point(9, 252);
			lblLotusCredDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblLotusCredDesc.Name = "lblLotusCredDesc";
			lblLotusCredDesc.Size = new System.Drawing.Size(405, 126);
			lblLotusCredDesc.TabIndex = 26;
			lblLotusCredDesc.Text = resources.GetString("lblLotusCredDesc.Text");
			// 
			// btnCheckLotusCred
			// 
			btnCheckLotusCred.Location = new System.Drawing.Point(227, 210);
			btnCheckLotusCred.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			btnCheckLotusCred.Name = "btnCheckLotusCred";
			btnCheckLotusCred.Size = new System.Drawing.Size(188, 33);
			btnCheckLotusCred.TabIndex = 25;
			btnCheckLotusCred.Text = "Check Credentials";
			btnCheckLotusCred.UseVisualStyleBackColor = true;
			btnCheckLotusCred.Click += new System.EventHandler(this.btnCheckLotusCred_Click);
			// 
			// tbIdFikeDescr
			// 
			tbIdFikeDescr.BorderStyle = System.Windows.Forms.BorderStyle.None;
			tbIdFikeDescr.CausesValidation = false;
			tbIdFikeDescr.Cursor = System.Windows.Forms.Cursors.IBeam;
			tbIdFikeDescr.Enabled = false;
			tbIdFikeDescr.Location = new System.Drawing.Point(13, 68);
			tbIdFikeDescr.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			tbIdFikeDescr.Multiline = true;
			tbIdFikeDescr.Name = "tbIdFikeDescr";
			tbIdFikeDescr.Size = new System.Drawing.Size(403, 34);
			tbIdFikeDescr.TabIndex = 16;
			tbIdFikeDescr.Text = "Description of ID Settings\t";
			// 
			// rbDefinedIdFile
			// 
			rbDefinedIdFile.AutoSize = true;
			rbDefinedIdFile.Location = new System.Drawing.Point(13, 39);
			rbDefinedIdFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbDefinedIdFile.Name = "rbDefinedIdFile";
			rbDefinedIdFile.Size = new System.Drawing.Size(142, 19);
			rbDefinedIdFile.TabIndex = 8;
			rbDefinedIdFile.Text = "Use Specified ID File";
			rbDefinedIdFile.UseVisualStyleBackColor = true;
			rbDefinedIdFile.CheckedChanged += new System.EventHandler(this.rbDefinedIdFile_CheckedChanged);
			// 
			// rbCurentIdFile
			// 
			rbCurentIdFile.AutoSize = true;
			rbCurentIdFile.Location = new System.Drawing.Point(13, 18);
			rbCurentIdFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbCurentIdFile.Name = "rbCurentIdFile";
			rbCurentIdFile.Size = new System.Drawing.Size(131, 19);
			rbCurentIdFile.TabIndex = 7;
			rbCurentIdFile.Text = "Use Current ID File";
			rbCurentIdFile.UseVisualStyleBackColor = true;
			rbCurentIdFile.CheckedChanged += new System.EventHandler(this.rbCurentIdFile_CheckedChanged);
			// 
			// txtLotusPasswd
			// 
			txtLotusPasswd.Location = new System.Drawing.Point(151, 175);
			txtLotusPasswd.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			txtLotusPasswd.Name = "txtLotusPasswd";
			txtLotusPasswd.Size = new System.Drawing.Size(263, 20);
			txtLotusPasswd.TabIndex = 11;
			txtLotusPasswd.UseSystemPasswordChar = true;
			txtLotusPasswd.TextChanged += new System.EventHandler(this.txtLotusPasswd_TextChanged);
			// 
			// lblLotusPasswd
			// 
			lblLotusPasswd.AutoSize = true;
			lblLotusPasswd.Location = new System.Drawing.Point(9, 178);
			lblLotusPasswd.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblLotusPasswd.Name = "lblLotusPasswd";
			lblLotusPasswd.Size = new System.Drawing.Size(96, 15);
			lblLotusPasswd.TabIndex = 7;
			lblLotusPasswd.Text = "Notes Password";
			// 
			// lblLotusIdFile
			// 
			lblLotusIdFile.AutoSize = true;
			lblLotusIdFile.Location = new System.Drawing.Point(9, 149);
			lblLotusIdFile.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblLotusIdFile.Name = "lblLotusIdFile";
			lblLotusIdFile.Size = new System.Drawing.Size(75, 15);
			lblLotusIdFile.TabIndex = 4;
			lblLotusIdFile.Text = "Notes Id File";
			// 
			// txtLotusIdFile
			// 
			txtLotusIdFile.Location = new System.Drawing.Point(151, 146);
			txtLotusIdFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			txtLotusIdFile.Name = "txtLotusIdFile";
			txtLotusIdFile.Size = new System.Drawing.Size(219, 20);
			txtLotusIdFile.TabIndex = 9;
			// 
			// lblCurrentIdFile
			// 
			lblCurrentIdFile.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			lblCurrentIdFile.Location = new System.Drawing.Point(152, 148);
			lblCurrentIdFile.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblCurrentIdFile.Name = "lblCurrentIdFile";
			lblCurrentIdFile.Size = new System.Drawing.Size(263, 20);
			lblCurrentIdFile.TabIndex = 15;
			lblCurrentIdFile.Text = "File.id";
			// 
			// btnLotusIdFile
			// 
			btnLotusIdFile.Location = new System.Drawing.Point(379, 142);
			btnLotusIdFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			btnLotusIdFile.Name = "btnLotusIdFile";
			btnLotusIdFile.Size = new System.Drawing.Size(36, 31);
			btnLotusIdFile.TabIndex = 10;
			btnLotusIdFile.Text = "...";
			btnLotusIdFile.UseVisualStyleBackColor = true;
			btnLotusIdFile.Click += new System.EventHandler(this.btnLotusIdFile_Click);
			// 
			// pnlCalendarLotus
			// 
			pnlCalendarLotus.Controls.Add(tbLotusLocal);
			pnlCalendarLotus.Controls.Add(rbServer);
			pnlCalendarLotus.Controls.Add(rbLocal);
			pnlCalendarLotus.Controls.Add(txtLotusDatabase);
			pnlCalendarLotus.Controls.Add(lblLotusDatabase);
			pnlCalendarLotus.Controls.Add(txtLotusServer);
			pnlCalendarLotus.Controls.Add(lblLotusServer);
			pnlCalendarLotus.Controls.Add(cbExcludeSubscriptions);
			pnlCalendarLotus.Controls.Add(chStoreInCateg);
			pnlCalendarLotus.Controls.Add(label20);
			pnlCalendarLotus.Controls.Add(pnlCalendarLn);
			pnlCalendarLotus.Controls.Add(lblDBLocation);
			pnlCalendarLotus.Location = new System.Drawing.Point(7, 10);
			pnlCalendarLotus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			pnlCalendarLotus.Name = "pnlCalendarLotus";
			pnlCalendarLotus.Size = new System.Drawing.Size(459, 580);
			pnlCalendarLotus.TabIndex = 20;
			// 
			// tbLotusLocal
			// 
			tbLotusLocal.Enabled = false;
			tbLotusLocal.Location = new System.Drawing.Point(185, 134);
			tbLotusLocal.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			tbLotusLocal.Name = "tbLotusLocal";
			tbLotusLocal.ReadOnly = true;
			tbLotusLocal.Size = new System.Drawing.Size(261, 20);
			tbLotusLocal.TabIndex = 25;
			tbLotusLocal.Text = "Local";
			// 
			// rbServer
			// 
			rbServer.AutoSize = true;
			rbServer.Location = new System.Drawing.Point(185, 69);
			rbServer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbServer.Name = "rbServer";
			rbServer.Size = new System.Drawing.Size(63, 19);
			rbServer.TabIndex = 10;
			rbServer.Text = "Server";
			rbServer.UseVisualStyleBackColor = true;
			rbServer.CheckedChanged += new System.EventHandler(this.rbServer_CheckedChanged);
			// 
			// rbLocal
			// 
			rbLocal.AutoSize = true;
			rbLocal.Location = new System.Drawing.Point(185, 94);
			rbLocal.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbLocal.Name = "rbLocal";
			rbLocal.Size = new System.Drawing.Size(125, 19);
			rbLocal.TabIndex = 11;
			rbLocal.Text = "Local Workstation";
			rbLocal.UseVisualStyleBackColor = true;
			rbLocal.CheckedChanged += new System.EventHandler(this.rbServer_CheckedChanged);
			// 
			// txtLotusDatabase
			// 
			txtLotusDatabase.Location = new System.Drawing.Point(185, 166);
			txtLotusDatabase.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			txtLotusDatabase.Name = "txtLotusDatabase";
			txtLotusDatabase.Size = new System.Drawing.Size(261, 20);
			txtLotusDatabase.TabIndex = 13;
			txtLotusDatabase.Leave += new System.EventHandler(this.txtLotusDatabase_Leave);
			// 
			// lblLotusDatabase
			// 
			lblLotusDatabase.AutoSize = true;
			lblLotusDatabase.Location = new System.Drawing.Point(21, 166);
			lblLotusDatabase.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblLotusDatabase.Name = "lblLotusDatabase";
			lblLotusDatabase.Size = new System.Drawing.Size(87, 15);
			lblLotusDatabase.TabIndex = 18;
			lblLotusDatabase.Text = "Mail Database";
			// 
			// txtLotusServer
			// 
			txtLotusServer.Location = new System.Drawing.Point(185, 134);
			txtLotusServer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			txtLotusServer.Name = "txtLotusServer";
			txtLotusServer.Size = new System.Drawing.Size(261, 20);
			txtLotusServer.TabIndex = 12;
			txtLotusServer.Leave += new System.EventHandler(this.txtLotusServer_Leave);
			// 
			// lblLotusServer
			// 
			lblLotusServer.AutoSize = true;
			lblLotusServer.Location = new System.Drawing.Point(21, 134);
			lblLotusServer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblLotusServer.Name = "lblLotusServer";
			lblLotusServer.Size = new System.Drawing.Size(89, 15);
			lblLotusServer.TabIndex = 17;
			lblLotusServer.Text = "Domino Server";
			// 
			// cbExcludeSubscriptions
			// 
			cbExcludeSubscriptions.Location = new System.Drawing.Point(33, 234);
			cbExcludeSubscriptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbExcludeSubscriptions.Name = "cbExcludeSubscriptions";
			cbExcludeSubscriptions.Size = new System.Drawing.Size(417, 38);
			cbExcludeSubscriptions.TabIndex = 15;
			cbExcludeSubscriptions.Text = "Exclude events created by \"Add iCalendar feed\" in Eclipse-based client";
			cbExcludeSubscriptions.UseVisualStyleBackColor = true;
			// 
			// chStoreInCateg
			// 
			chStoreInCateg.Location = new System.Drawing.Point(33, 196);
			chStoreInCateg.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			chStoreInCateg.Name = "chStoreInCateg";
			chStoreInCateg.Size = new System.Drawing.Size(419, 38);
			chStoreInCateg.TabIndex = 14;
			chStoreInCateg.Text = "Store Google Calendar name in \"Categories\" field";
			chStoreInCateg.UseVisualStyleBackColor = true;
			// 
			// label20
			// 
			label20.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			label20.Location = new System.Drawing.Point(21, 55);
			label20.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label20.Name = "label20";
			label20.Size = new System.Drawing.Size(427, 2);
			label20.TabIndex = 10;
			// 
			// pnlCalendarLn
			// 
			pnlCalendarLn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			pnlCalendarLn.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			pnlCalendarLn.ImageKey = "lotus";
			pnlCalendarLn.ImageList = imgList;
			pnlCalendarLn.Location = new System.Drawing.Point(17, 12);
			pnlCalendarLn.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			pnlCalendarLn.Name = "pnlCalendarLn";
			pnlCalendarLn.Size = new System.Drawing.Size(427, 36);
			pnlCalendarLn.TabIndex = 9;
			pnlCalendarLn.Text = "Lotus Notes";
			pnlCalendarLn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblDBLocation
			// 
			lblDBLocation.AutoSize = true;
			lblDBLocation.Location = new System.Drawing.Point(21, 70);
			lblDBLocation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblDBLocation.Name = "lblDBLocation";
			lblDBLocation.Size = new System.Drawing.Size(110, 15);
			lblDBLocation.TabIndex = 23;
			lblDBLocation.Text = "Database Location";
			// 
			// pnlCalendarGoogle
			// 
			pnlCalendarGoogle.Controls.Add(grpCalGoogleOptions);
			pnlCalendarGoogle.Controls.Add(gpActionWhenCalDel);
			pnlCalendarGoogle.Controls.Add(combDefCal);
			pnlCalendarGoogle.Controls.Add(lblDefCal);
			pnlCalendarGoogle.Controls.Add(btnGetCalendars);
			pnlCalendarGoogle.Controls.Add(lblCalendarsList);
			pnlCalendarGoogle.Controls.Add(lstCalendars);
			pnlCalendarGoogle.Controls.Add(label14);
			pnlCalendarGoogle.Controls.Add(lblContactsGoogle);
			pnlCalendarGoogle.Location = new System.Drawing.Point(7, 10);
			pnlCalendarGoogle.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			pnlCalendarGoogle.Name = "pnlCalendarGoogle";
			pnlCalendarGoogle.Size = new System.Drawing.Size(459, 580);
			pnlCalendarGoogle.TabIndex = 21;
			// 
			// grpCalGoogleOptions
			// 
			grpCalGoogleOptions.Controls.Add(cbCalJoinRdateField);
			grpCalGoogleOptions.Location = new System.Drawing.Point(21, 421);
			grpCalGoogleOptions.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			grpCalGoogleOptions.Name = "grpCalGoogleOptions";
			grpCalGoogleOptions.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
			grpCalGoogleOptions.Size = new System.Drawing.Size(427, 52);
			grpCalGoogleOptions.TabIndex = 27;
			grpCalGoogleOptions.TabStop = false;
			grpCalGoogleOptions.Text = "Other options";
			// 
			// cbCalJoinRdateField
			// 
			cbCalJoinRdateField.AutoSize = true;
			cbCalJoinRdateField.Location = new System.Drawing.Point(5, 25);
			cbCalJoinRdateField.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			cbCalJoinRdateField.Name = "cbCalJoinRdateField";
			cbCalJoinRdateField.Size = new System.Drawing.Size(244, 19);
			cbCalJoinRdateField.TabIndex = 27;
			cbCalJoinRdateField.Text = "Make data compatible with Sony device";
			cbCalJoinRdateField.UseVisualStyleBackColor = true;
			// 
			// gpActionWhenCalDel
			// 
			gpActionWhenCalDel.Controls.Add(cbActionToCalendar);
			gpActionWhenCalDel.Controls.Add(rbActionRemove);
			gpActionWhenCalDel.Controls.Add(rbActionMoveToOther);
			gpActionWhenCalDel.Controls.Add(rbActionNotRemove);
			gpActionWhenCalDel.Location = new System.Drawing.Point(21, 279);
			gpActionWhenCalDel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			gpActionWhenCalDel.Name = "gpActionWhenCalDel";
			gpActionWhenCalDel.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			gpActionWhenCalDel.Size = new System.Drawing.Size(427, 129);
			gpActionWhenCalDel.TabIndex = 23;
			gpActionWhenCalDel.TabStop = false;
			gpActionWhenCalDel.Text = "If synced calendar is removed:";
			// 
			// cbActionToCalendar
			// 
			cbActionToCalendar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			cbActionToCalendar.FormattingEnabled = true;
			cbActionToCalendar.Location = new System.Drawing.Point(217, 71);
			cbActionToCalendar.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbActionToCalendar.Name = "cbActionToCalendar";
			cbActionToCalendar.Size = new System.Drawing.Size(199, 24);
			cbActionToCalendar.TabIndex = 25;
			// 
			// rbActionRemove
			// 
			rbActionRemove.AutoSize = true;
			rbActionRemove.Location = new System.Drawing.Point(12, 101);
			rbActionRemove.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbActionRemove.Name = "rbActionRemove";
			rbActionRemove.Size = new System.Drawing.Size(223, 19);
			rbActionRemove.TabIndex = 26;
			rbActionRemove.Text = "Remove its events from Lotus Notes";
			rbActionRemove.UseVisualStyleBackColor = true;
			rbActionRemove.CheckedChanged += new System.EventHandler(this.rbAction_CheckedChanged);
			// 
			// rbActionMoveToOther
			// 
			rbActionMoveToOther.AutoSize = true;
			rbActionMoveToOther.Location = new System.Drawing.Point(12, 43);
			rbActionMoveToOther.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbActionMoveToOther.Name = "rbActionMoveToOther";
			rbActionMoveToOther.Size = new System.Drawing.Size(200, 19);
			rbActionMoveToOther.TabIndex = 24;
			rbActionMoveToOther.Text = "Resync with another Calendar...";
			rbActionMoveToOther.UseVisualStyleBackColor = true;
			rbActionMoveToOther.CheckedChanged += new System.EventHandler(this.rbAction_CheckedChanged);
			// 
			// rbActionNotRemove
			// 
			rbActionNotRemove.AutoSize = true;
			rbActionNotRemove.Location = new System.Drawing.Point(12, 18);
			rbActionNotRemove.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbActionNotRemove.Name = "rbActionNotRemove";
			rbActionNotRemove.Size = new System.Drawing.Size(88, 19);
			rbActionNotRemove.TabIndex = 23;
			rbActionNotRemove.Text = "Do nothing";
			rbActionNotRemove.UseVisualStyleBackColor = true;
			rbActionNotRemove.CheckedChanged += new System.EventHandler(this.rbAction_CheckedChanged);
			// 
			// combDefCal
			// 
			combDefCal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			combDefCal.FormattingEnabled = true;
			combDefCal.Location = new System.Drawing.Point(248, 249);
			combDefCal.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			combDefCal.Name = "combDefCal";
			combDefCal.Size = new System.Drawing.Size(199, 24);
			combDefCal.TabIndex = 22;
			// 
			// lblDefCal
			// 
			lblDefCal.AutoSize = true;
			lblDefCal.Location = new System.Drawing.Point(21, 251);
			lblDefCal.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblDefCal.Name = "lblDefCal";
			lblDefCal.Size = new System.Drawing.Size(102, 15);
			lblDefCal.TabIndex = 25;
			lblDefCal.Text = "Default Calendar:";
			// 
			// btnGetCalendars
			// 
			btnGetCalendars.Location = new System.Drawing.Point(264, 70);
			btnGetCalendars.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			btnGetCalendars.Name = "btnGetCalendars";
			btnGetCalendars.Size = new System.Drawing.Size(184, 27);
			btnGetCalendars.TabIndex = 20;
			btnGetCalendars.Text = "Retrieve Calendars";
			btnGetCalendars.UseVisualStyleBackColor = true;
			btnGetCalendars.Click += new System.EventHandler(this.btnGetCalendars_Click);
			// 
			// lblCalendarsList
			// 
			lblCalendarsList.AutoSize = true;
			lblCalendarsList.Location = new System.Drawing.Point(21, 76);
			lblCalendarsList.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblCalendarsList.Name = "lblCalendarsList";
			lblCalendarsList.Size = new System.Drawing.Size(144, 15);
			lblCalendarsList.TabIndex = 24;
			lblCalendarsList.Text = "List of Google Calendars:";
			// 
			// lstCalendars
			// 
			lstCalendars.FormattingEnabled = true;
			lstCalendars.Location = new System.Drawing.Point(21, 105);
			lstCalendars.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			lstCalendars.Name = "lstCalendars";
			lstCalendars.Size = new System.Drawing.Size(425, 109);
			lstCalendars.TabIndex = 21;
			lstCalendars.SelectedIndexChanged += new System.EventHandler(this.lstCalendars_SelectedIndexChanged);
			lstCalendars.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lstCalendars_MouseUp);
			// 
			// label14
			// 
			label14.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			label14.Location = new System.Drawing.Point(21, 55);
			label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label14.Name = "label14";
			label14.Size = new System.Drawing.Size(427, 2);
			label14.TabIndex = 11;
			// 
			// lblContactsGoogle
			// 
			lblContactsGoogle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lblContactsGoogle.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblContactsGoogle.ImageKey = "google";
			lblContactsGoogle.ImageList = imgList;
			lblContactsGoogle.Location = new System.Drawing.Point(17, 12);
			lblContactsGoogle.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblContactsGoogle.Name = "lblContactsGoogle";
			lblContactsGoogle.Size = new System.Drawing.Size(427, 36);
			lblContactsGoogle.TabIndex = 10;
			lblContactsGoogle.Text = "Google";
			lblContactsGoogle.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlPrivacy
			// 
			pnlPrivacy.Controls.Add(grpPrivDefaultLotusOptions);
			pnlPrivacy.Controls.Add(grpPrivDefaultGoogleOptions);
			pnlPrivacy.Controls.Add(grpGoogleFields);
			pnlPrivacy.Controls.Add(lbPrivacyDescription);
			pnlPrivacy.Controls.Add(grpNotesFields);
			pnlPrivacy.Controls.Add(lblPrivacy);
			pnlPrivacy.Controls.Add(label17);
			pnlPrivacy.Location = new System.Drawing.Point(7, 10);
			pnlPrivacy.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			pnlPrivacy.Name = "pnlPrivacy";
			pnlPrivacy.Size = new System.Drawing.Size(459, 580);
			pnlPrivacy.TabIndex = 18;
			// 
			// grpPrivDefaultLotusOptions
			// 
			grpPrivDefaultLotusOptions.Controls.Add(rbPrivLdefPublic);
			grpPrivDefaultLotusOptions.Controls.Add(rbPrivLdefPrivate);
			grpPrivDefaultLotusOptions.Controls.Add(rbPrivLdefDefault);
			grpPrivDefaultLotusOptions.Location = new System.Drawing.Point(23, 496);
			grpPrivDefaultLotusOptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpPrivDefaultLotusOptions.Name = "grpPrivDefaultLotusOptions";
			grpPrivDefaultLotusOptions.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpPrivDefaultLotusOptions.Size = new System.Drawing.Size(427, 46);
			grpPrivDefaultLotusOptions.TabIndex = 15;
			grpPrivDefaultLotusOptions.TabStop = false;
			grpPrivDefaultLotusOptions.Text = "Default privacy options for events in Lotus Calendar";
			// 
			// rbPrivLdefPublic
			// 
			rbPrivLdefPublic.AutoSize = true;
			rbPrivLdefPublic.Location = new System.Drawing.Point(131, 20);
			rbPrivLdefPublic.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbPrivLdefPublic.Name = "rbPrivLdefPublic";
			rbPrivLdefPublic.Size = new System.Drawing.Size(62, 19);
			rbPrivLdefPublic.TabIndex = 31;
			rbPrivLdefPublic.TabStop = true;
			rbPrivLdefPublic.Text = "Public";
			rbPrivLdefPublic.UseVisualStyleBackColor = true;
			// 
			// rbPrivLdefPrivate
			// 
			rbPrivLdefPrivate.AutoSize = true;
			rbPrivLdefPrivate.Location = new System.Drawing.Point(12, 20);
			rbPrivLdefPrivate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbPrivLdefPrivate.Name = "rbPrivLdefPrivate";
			rbPrivLdefPrivate.Size = new System.Drawing.Size(65, 19);
			rbPrivLdefPrivate.TabIndex = 30;
			rbPrivLdefPrivate.TabStop = true;
			rbPrivLdefPrivate.Text = "Private";
			rbPrivLdefPrivate.UseVisualStyleBackColor = true;
			// 
			// rbPrivLdefDefault
			// 
			rbPrivLdefDefault.AutoSize = true;
			rbPrivLdefDefault.Location = new System.Drawing.Point(275, 20);
			rbPrivLdefDefault.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbPrivLdefDefault.Name = "rbPrivLdefDefault";
			rbPrivLdefDefault.Size = new System.Drawing.Size(108, 19);
			rbPrivLdefDefault.TabIndex = 32;
			rbPrivLdefDefault.TabStop = true;
			rbPrivLdefDefault.Text = "Google default";
			rbPrivLdefDefault.UseVisualStyleBackColor = true;
			// 
			// grpPrivDefaultGoogleOptions
			// 
			grpPrivDefaultGoogleOptions.Controls.Add(cbPrivGdefDefaultVis);
			grpPrivDefaultGoogleOptions.Controls.Add(cbUseSms);
			grpPrivDefaultGoogleOptions.Controls.Add(cbPrivGdefAlarm);
			grpPrivDefaultGoogleOptions.Controls.Add(cbPrivGdefEdit);
			grpPrivDefaultGoogleOptions.Controls.Add(cbPrivGdefInvite);
			grpPrivDefaultGoogleOptions.Controls.Add(cbPrivGdefSee);
			grpPrivDefaultGoogleOptions.Controls.Add(cbPrivGdefPrivate);
			grpPrivDefaultGoogleOptions.Location = new System.Drawing.Point(23, 297);
			grpPrivDefaultGoogleOptions.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpPrivDefaultGoogleOptions.Name = "grpPrivDefaultGoogleOptions";
			grpPrivDefaultGoogleOptions.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpPrivDefaultGoogleOptions.Size = new System.Drawing.Size(427, 192);
			grpPrivDefaultGoogleOptions.TabIndex = 14;
			grpPrivDefaultGoogleOptions.TabStop = false;
			grpPrivDefaultGoogleOptions.Text = "Default options for events in Google Calendar";
			// 
			// cbPrivGdefDefaultVis
			// 
			cbPrivGdefDefaultVis.AutoSize = true;
			cbPrivGdefDefaultVis.Location = new System.Drawing.Point(12, 44);
			cbPrivGdefDefaultVis.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGdefDefaultVis.Name = "cbPrivGdefDefaultVis";
			cbPrivGdefDefaultVis.Size = new System.Drawing.Size(174, 19);
			cbPrivGdefDefaultVis.TabIndex = 21;
			cbPrivGdefDefaultVis.Text = "Use Google default privacy";
			cbPrivGdefDefaultVis.UseVisualStyleBackColor = true;
			cbPrivGdefDefaultVis.CheckedChanged += new System.EventHandler(this.cbPrivGdefDefault_CheckedChanged);
			// 
			// cbUseSms
			// 
			cbUseSms.AutoSize = true;
			cbUseSms.Location = new System.Drawing.Point(12, 167);
			cbUseSms.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbUseSms.Name = "cbUseSms";
			cbUseSms.Size = new System.Drawing.Size(150, 19);
			cbUseSms.TabIndex = 26;
			cbUseSms.Text = "Allow SMS notification";
			cbUseSms.UseVisualStyleBackColor = true;
			// 
			// cbPrivGdefAlarm
			// 
			cbPrivGdefAlarm.AutoSize = true;
			cbPrivGdefAlarm.Location = new System.Drawing.Point(12, 143);
			cbPrivGdefAlarm.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGdefAlarm.Name = "cbPrivGdefAlarm";
			cbPrivGdefAlarm.Size = new System.Drawing.Size(149, 19);
			cbPrivGdefAlarm.TabIndex = 25;
			cbPrivGdefAlarm.Text = "Synchronize reminder";
			cbPrivGdefAlarm.UseVisualStyleBackColor = true;
			cbPrivGdefAlarm.CheckedChanged += new System.EventHandler(this.cbPrivGdefAlarm_CheckedChanged);
			// 
			// cbPrivGdefEdit
			// 
			cbPrivGdefEdit.AutoSize = true;
			cbPrivGdefEdit.Location = new System.Drawing.Point(12, 69);
			cbPrivGdefEdit.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGdefEdit.Name = "cbPrivGdefEdit";
			cbPrivGdefEdit.Size = new System.Drawing.Size(139, 19);
			cbPrivGdefEdit.TabIndex = 22;
			cbPrivGdefEdit.Text = "Guest can edit event";
			cbPrivGdefEdit.UseVisualStyleBackColor = true;
			cbPrivGdefEdit.CheckedChanged += new System.EventHandler(this.cbPrivGdef_CheckedChanged);
			// 
			// cbPrivGdefInvite
			// 
			cbPrivGdefInvite.AutoSize = true;
			cbPrivGdefInvite.Checked = true;
			cbPrivGdefInvite.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivGdefInvite.Location = new System.Drawing.Point(12, 94);
			cbPrivGdefInvite.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGdefInvite.Name = "cbPrivGdefInvite";
			cbPrivGdefInvite.Size = new System.Drawing.Size(152, 19);
			cbPrivGdefInvite.TabIndex = 23;
			cbPrivGdefInvite.Text = "Guest can invite others";
			cbPrivGdefInvite.UseVisualStyleBackColor = true;
			cbPrivGdefInvite.CheckedChanged += new System.EventHandler(this.cbPrivGdef_CheckedChanged);
			// 
			// cbPrivGdefSee
			// 
			cbPrivGdefSee.AutoSize = true;
			cbPrivGdefSee.Checked = true;
			cbPrivGdefSee.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivGdefSee.Location = new System.Drawing.Point(12, 118);
			cbPrivGdefSee.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGdefSee.Name = "cbPrivGdefSee";
			cbPrivGdefSee.Size = new System.Drawing.Size(164, 19);
			cbPrivGdefSee.TabIndex = 24;
			cbPrivGdefSee.Text = "Guest can see guests list";
			cbPrivGdefSee.UseVisualStyleBackColor = true;
			cbPrivGdefSee.CheckedChanged += new System.EventHandler(this.cbPrivGdef_CheckedChanged);
			// 
			// cbPrivGdefPrivate
			// 
			cbPrivGdefPrivate.AutoSize = true;
			cbPrivGdefPrivate.Location = new System.Drawing.Point(12, 20);
			cbPrivGdefPrivate.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGdefPrivate.Name = "cbPrivGdefPrivate";
			cbPrivGdefPrivate.Size = new System.Drawing.Size(156, 19);
			cbPrivGdefPrivate.TabIndex = 20;
			cbPrivGdefPrivate.Text = "Event is marked Private";
			cbPrivGdefPrivate.UseVisualStyleBackColor = true;
			cbPrivGdefPrivate.CheckedChanged += new System.EventHandler(this.cbPrivGdefPrivate_CheckedChanged);
			// 
			// grpGoogleFields
			// 
			grpGoogleFields.Controls.Add(cbPrivGcBody);
			grpGoogleFields.Controls.Add(cbPrivGcParticipants);
			grpGoogleFields.Controls.Add(cbPrivGcWhere);
			grpGoogleFields.Controls.Add(cbPrivGcSubject);
			grpGoogleFields.Location = new System.Drawing.Point(21, 217);
			grpGoogleFields.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpGoogleFields.Name = "grpGoogleFields";
			grpGoogleFields.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpGoogleFields.Size = new System.Drawing.Size(427, 71);
			grpGoogleFields.TabIndex = 13;
			grpGoogleFields.TabStop = false;
			grpGoogleFields.Text = "Lang.PrivacyGrpGoogle";
			// 
			// cbPrivGcBody
			// 
			cbPrivGcBody.AutoSize = true;
			cbPrivGcBody.Checked = true;
			cbPrivGcBody.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivGcBody.Location = new System.Drawing.Point(12, 44);
			cbPrivGcBody.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGcBody.Name = "cbPrivGcBody";
			cbPrivGcBody.Size = new System.Drawing.Size(91, 19);
			cbPrivGcBody.TabIndex = 11;
			cbPrivGcBody.Text = "Description";
			cbPrivGcBody.UseVisualStyleBackColor = true;
			// 
			// cbPrivGcParticipants
			// 
			cbPrivGcParticipants.AutoSize = true;
			cbPrivGcParticipants.Checked = true;
			cbPrivGcParticipants.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivGcParticipants.Location = new System.Drawing.Point(236, 20);
			cbPrivGcParticipants.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGcParticipants.Name = "cbPrivGcParticipants";
			cbPrivGcParticipants.Size = new System.Drawing.Size(119, 19);
			cbPrivGcParticipants.TabIndex = 12;
			cbPrivGcParticipants.Text = "Guests (Invitees)";
			cbPrivGcParticipants.UseVisualStyleBackColor = true;
			// 
			// cbPrivGcWhere
			// 
			cbPrivGcWhere.AutoSize = true;
			cbPrivGcWhere.Checked = true;
			cbPrivGcWhere.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivGcWhere.Location = new System.Drawing.Point(236, 44);
			cbPrivGcWhere.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGcWhere.Name = "cbPrivGcWhere";
			cbPrivGcWhere.Size = new System.Drawing.Size(123, 19);
			cbPrivGcWhere.TabIndex = 13;
			cbPrivGcWhere.Text = "Where (Location)";
			cbPrivGcWhere.UseVisualStyleBackColor = true;
			// 
			// cbPrivGcSubject
			// 
			cbPrivGcSubject.AutoSize = true;
			cbPrivGcSubject.Checked = true;
			cbPrivGcSubject.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivGcSubject.Location = new System.Drawing.Point(12, 20);
			cbPrivGcSubject.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivGcSubject.Name = "cbPrivGcSubject";
			cbPrivGcSubject.Size = new System.Drawing.Size(109, 19);
			cbPrivGcSubject.TabIndex = 10;
			cbPrivGcSubject.Text = "What (Subject)";
			cbPrivGcSubject.UseVisualStyleBackColor = true;
			// 
			// lbPrivacyDescription
			// 
			lbPrivacyDescription.Location = new System.Drawing.Point(19, 69);
			lbPrivacyDescription.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lbPrivacyDescription.Name = "lbPrivacyDescription";
			lbPrivacyDescription.Size = new System.Drawing.Size(432, 43);
			lbPrivacyDescription.TabIndex = 12;
			lbPrivacyDescription.Text = "To disable synchronization of certain fields in the specific direction please dis" +
	"able corresponding check-boxes below.";
			// 
			// grpNotesFields
			// 
			grpNotesFields.Controls.Add(cbPrivLnResources);
			grpNotesFields.Controls.Add(cbPrivLnRooms);
			grpNotesFields.Controls.Add(cbPrivLnLocation);
			grpNotesFields.Controls.Add(cbPrivLnBody);
			grpNotesFields.Controls.Add(cbPrivLnSubject);
			grpNotesFields.Controls.Add(cbPrivLnParticipants);
			grpNotesFields.Location = new System.Drawing.Point(21, 116);
			grpNotesFields.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpNotesFields.Name = "grpNotesFields";
			grpNotesFields.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpNotesFields.Size = new System.Drawing.Size(427, 94);
			grpNotesFields.TabIndex = 11;
			grpNotesFields.TabStop = false;
			grpNotesFields.Text = "Lang.PrivacyGrpNotes";
			// 
			// cbPrivLnResources
			// 
			cbPrivLnResources.AutoSize = true;
			cbPrivLnResources.Checked = true;
			cbPrivLnResources.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivLnResources.Location = new System.Drawing.Point(236, 69);
			cbPrivLnResources.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivLnResources.Name = "cbPrivLnResources";
			cbPrivLnResources.Size = new System.Drawing.Size(88, 19);
			cbPrivLnResources.TabIndex = 6;
			cbPrivLnResources.Text = "Resources";
			cbPrivLnResources.UseVisualStyleBackColor = true;
			// 
			// cbPrivLnRooms
			// 
			cbPrivLnRooms.AutoSize = true;
			cbPrivLnRooms.Checked = true;
			cbPrivLnRooms.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivLnRooms.Location = new System.Drawing.Point(236, 44);
			cbPrivLnRooms.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivLnRooms.Name = "cbPrivLnRooms";
			cbPrivLnRooms.Size = new System.Drawing.Size(69, 19);
			cbPrivLnRooms.TabIndex = 5;
			cbPrivLnRooms.Text = "Rooms";
			cbPrivLnRooms.UseVisualStyleBackColor = true;
			// 
			// cbPrivLnLocation
			// 
			cbPrivLnLocation.AutoSize = true;
			cbPrivLnLocation.Checked = true;
			cbPrivLnLocation.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivLnLocation.Location = new System.Drawing.Point(236, 20);
			cbPrivLnLocation.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivLnLocation.Name = "cbPrivLnLocation";
			cbPrivLnLocation.Size = new System.Drawing.Size(76, 19);
			cbPrivLnLocation.TabIndex = 4;
			cbPrivLnLocation.Text = "Location";
			cbPrivLnLocation.UseVisualStyleBackColor = true;
			cbPrivLnLocation.CheckedChanged += new System.EventHandler(this.cbPrivLnLocation_CheckedChanged);
			// 
			// cbPrivLnBody
			// 
			cbPrivLnBody.AutoSize = true;
			cbPrivLnBody.Checked = true;
			cbPrivLnBody.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivLnBody.Location = new System.Drawing.Point(12, 44);
			cbPrivLnBody.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivLnBody.Name = "cbPrivLnBody";
			cbPrivLnBody.Size = new System.Drawing.Size(91, 19);
			cbPrivLnBody.TabIndex = 2;
			cbPrivLnBody.Text = "Description";
			cbPrivLnBody.UseVisualStyleBackColor = true;
			// 
			// cbPrivLnSubject
			// 
			cbPrivLnSubject.AutoSize = true;
			cbPrivLnSubject.Checked = true;
			cbPrivLnSubject.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivLnSubject.Location = new System.Drawing.Point(12, 20);
			cbPrivLnSubject.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivLnSubject.Name = "cbPrivLnSubject";
			cbPrivLnSubject.Size = new System.Drawing.Size(70, 19);
			cbPrivLnSubject.TabIndex = 1;
			cbPrivLnSubject.Text = "Subject";
			cbPrivLnSubject.UseVisualStyleBackColor = true;
			// 
			// cbPrivLnParticipants
			// 
			cbPrivLnParticipants.AutoSize = true;
			cbPrivLnParticipants.Checked = true;
			cbPrivLnParticipants.CheckState = System.Windows.Forms.CheckState.Checked;
			cbPrivLnParticipants.Location = new System.Drawing.Point(12, 69);
			cbPrivLnParticipants.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbPrivLnParticipants.Name = "cbPrivLnParticipants";
			cbPrivLnParticipants.Size = new System.Drawing.Size(70, 19);
			cbPrivLnParticipants.TabIndex = 3;
			cbPrivLnParticipants.Text = "Invitees";
			cbPrivLnParticipants.UseVisualStyleBackColor = true;
			// 
			// lblPrivacy
			// 
			lblPrivacy.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lblPrivacy.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblPrivacy.ImageKey = "privacy";
			lblPrivacy.ImageList = imgList;
			lblPrivacy.Location = new System.Drawing.Point(17, 12);
			lblPrivacy.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblPrivacy.Name = "lblPrivacy";
			lblPrivacy.Size = new System.Drawing.Size(427, 36);
			lblPrivacy.TabIndex = 9;
			lblPrivacy.Text = "Privacy";
			lblPrivacy.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label17
			// 
			label17.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			label17.Location = new System.Drawing.Point(21, 55);
			label17.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label17.Name = "label17";
			label17.Size = new System.Drawing.Size(427, 2);
			label17.TabIndex = 10;
			// 
			// pnlTasks
			// 
			pnlTasks.Controls.Add(cbTskMarkLotusTaskPrivate);
			pnlTasks.Controls.Add(cbTasksSyncRemovedTasks);
			pnlTasks.Controls.Add(tbTskSkipComplAgo);
			pnlTasks.Controls.Add(cbTskSkipComplAgo);
			pnlTasks.Controls.Add(pnlTasksOneWay);
			pnlTasks.Controls.Add(cbTasksSkipEmpty);
			pnlTasks.Controls.Add(cbTasksEnabled);
			pnlTasks.Controls.Add(grpTasksSyncMode);
			pnlTasks.Controls.Add(lblTasksSyncModeDesc);
			pnlTasks.Controls.Add(lblTasks);
			pnlTasks.Controls.Add(lblTasksLine);
			pnlTasks.Controls.Add(pnlTasksTwoWay);
			pnlTasks.Location = new System.Drawing.Point(7, 10);
			pnlTasks.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			pnlTasks.Name = "pnlTasks";
			pnlTasks.Size = new System.Drawing.Size(459, 580);
			pnlTasks.TabIndex = 25;
			// 
			// cbTskMarkLotusTaskPrivate
			// 
			cbTskMarkLotusTaskPrivate.Location = new System.Drawing.Point(33, 441);
			cbTskMarkLotusTaskPrivate.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			cbTskMarkLotusTaskPrivate.Name = "cbTskMarkLotusTaskPrivate";
			cbTskMarkLotusTaskPrivate.Size = new System.Drawing.Size(415, 21);
			cbTskMarkLotusTaskPrivate.TabIndex = 29;
			cbTskMarkLotusTaskPrivate.Text = "Make tasks from Google private in Lotus Notes";
			cbTskMarkLotusTaskPrivate.UseVisualStyleBackColor = true;
			// 
			// cbTasksSyncRemovedTasks
			// 
			cbTasksSyncRemovedTasks.AutoSize = true;
			cbTasksSyncRemovedTasks.Location = new System.Drawing.Point(33, 320);
			cbTasksSyncRemovedTasks.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbTasksSyncRemovedTasks.Name = "cbTasksSyncRemovedTasks";
			cbTasksSyncRemovedTasks.Size = new System.Drawing.Size(178, 19);
			cbTasksSyncRemovedTasks.TabIndex = 28;
			cbTasksSyncRemovedTasks.Text = "Synchronize removed tasks";
			cbTasksSyncRemovedTasks.UseVisualStyleBackColor = true;
			// 
			// tbTskSkipComplAgo
			// 
			tbTskSkipComplAgo.Location = new System.Drawing.Point(412, 398);
			tbTskSkipComplAgo.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			tbTskSkipComplAgo.Name = "tbTskSkipComplAgo";
			tbTskSkipComplAgo.Size = new System.Drawing.Size(35, 20);
			tbTskSkipComplAgo.TabIndex = 12;
			tbTskSkipComplAgo.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			tbTskSkipComplAgo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbTskSkipComplAgo_KeyPress);
			// 
			// cbTskSkipComplAgo
			// 
			cbTskSkipComplAgo.Anchor = System.Windows.Forms.AnchorStyles.Left;
			cbTskSkipComplAgo.Location = new System.Drawing.Point(33, 390);
			cbTskSkipComplAgo.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbTskSkipComplAgo.Name = "cbTskSkipComplAgo";
			cbTskSkipComplAgo.Size = new System.Drawing.Size(369, 39);
			cbTskSkipComplAgo.TabIndex = 11;
			cbTskSkipComplAgo.Text = "Do not sync task completed earlier (days ago):";
			cbTskSkipComplAgo.UseVisualStyleBackColor = true;
			cbTskSkipComplAgo.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// pnlTasksOneWay
			// 
			pnlTasksOneWay.Controls.Add(cbTasksOneWayRestore);
			pnlTasksOneWay.Controls.Add(grpTasksDirection);
			pnlTasksOneWay.Controls.Add(grpTasksOneWayOnConflict);
			pnlTasksOneWay.Location = new System.Drawing.Point(21, 150);
			pnlTasksOneWay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			pnlTasksOneWay.Name = "pnlTasksOneWay";
			pnlTasksOneWay.Size = new System.Drawing.Size(435, 117);
			pnlTasksOneWay.TabIndex = 21;
			// 
			// cbTasksOneWayRestore
			// 
			cbTasksOneWayRestore.AutoSize = true;
			cbTasksOneWayRestore.Location = new System.Drawing.Point(12, 91);
			cbTasksOneWayRestore.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbTasksOneWayRestore.Name = "cbTasksOneWayRestore";
			cbTasksOneWayRestore.Size = new System.Drawing.Size(163, 19);
			cbTasksOneWayRestore.TabIndex = 8;
			cbTasksOneWayRestore.Text = "Restore Removed Tasks";
			cbTasksOneWayRestore.UseVisualStyleBackColor = true;
			// 
			// grpTasksDirection
			// 
			grpTasksDirection.Controls.Add(rbTasksOneWayGoogle2Lotus);
			grpTasksDirection.Controls.Add(rbTasksOneWayLotus2Google);
			grpTasksDirection.Location = new System.Drawing.Point(0, 0);
			grpTasksDirection.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpTasksDirection.Name = "grpTasksDirection";
			grpTasksDirection.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpTasksDirection.Size = new System.Drawing.Size(200, 84);
			grpTasksDirection.TabIndex = 10;
			grpTasksDirection.TabStop = false;
			grpTasksDirection.Text = "Direction";
			// 
			// rbTasksOneWayGoogle2Lotus
			// 
			rbTasksOneWayGoogle2Lotus.AutoSize = true;
			rbTasksOneWayGoogle2Lotus.Location = new System.Drawing.Point(12, 53);
			rbTasksOneWayGoogle2Lotus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksOneWayGoogle2Lotus.Name = "rbTasksOneWayGoogle2Lotus";
			rbTasksOneWayGoogle2Lotus.Size = new System.Drawing.Size(120, 19);
			rbTasksOneWayGoogle2Lotus.TabIndex = 5;
			rbTasksOneWayGoogle2Lotus.TabStop = true;
			rbTasksOneWayGoogle2Lotus.Text = "Google To Notes";
			rbTasksOneWayGoogle2Lotus.UseVisualStyleBackColor = true;
			rbTasksOneWayGoogle2Lotus.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// rbTasksOneWayLotus2Google
			// 
			rbTasksOneWayLotus2Google.AutoSize = true;
			rbTasksOneWayLotus2Google.Location = new System.Drawing.Point(12, 25);
			rbTasksOneWayLotus2Google.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksOneWayLotus2Google.Name = "rbTasksOneWayLotus2Google";
			rbTasksOneWayLotus2Google.Size = new System.Drawing.Size(120, 19);
			rbTasksOneWayLotus2Google.TabIndex = 4;
			rbTasksOneWayLotus2Google.TabStop = true;
			rbTasksOneWayLotus2Google.Text = "Notes To Google";
			rbTasksOneWayLotus2Google.UseVisualStyleBackColor = true;
			rbTasksOneWayLotus2Google.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// grpTasksOneWayOnConflict
			// 
			grpTasksOneWayOnConflict.Controls.Add(rbTasksOneWayConflictIfOlder);
			grpTasksOneWayOnConflict.Controls.Add(rbTasksOneWayConflictAlways);
			grpTasksOneWayOnConflict.Location = new System.Drawing.Point(208, 0);
			grpTasksOneWayOnConflict.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpTasksOneWayOnConflict.Name = "grpTasksOneWayOnConflict";
			grpTasksOneWayOnConflict.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpTasksOneWayOnConflict.Size = new System.Drawing.Size(219, 84);
			grpTasksOneWayOnConflict.TabIndex = 13;
			grpTasksOneWayOnConflict.TabStop = false;
			grpTasksOneWayOnConflict.Text = "Conflict Handling";
			// 
			// rbTasksOneWayConflictIfOlder
			// 
			rbTasksOneWayConflictIfOlder.AutoSize = true;
			rbTasksOneWayConflictIfOlder.Location = new System.Drawing.Point(12, 53);
			rbTasksOneWayConflictIfOlder.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksOneWayConflictIfOlder.Name = "rbTasksOneWayConflictIfOlder";
			rbTasksOneWayConflictIfOlder.Size = new System.Drawing.Size(90, 19);
			rbTasksOneWayConflictIfOlder.TabIndex = 7;
			rbTasksOneWayConflictIfOlder.TabStop = true;
			rbTasksOneWayConflictIfOlder.Text = "Do Nothing";
			rbTasksOneWayConflictIfOlder.UseVisualStyleBackColor = true;
			rbTasksOneWayConflictIfOlder.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// rbTasksOneWayConflictAlways
			// 
			rbTasksOneWayConflictAlways.AutoSize = true;
			rbTasksOneWayConflictAlways.Location = new System.Drawing.Point(12, 26);
			rbTasksOneWayConflictAlways.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksOneWayConflictAlways.Name = "rbTasksOneWayConflictAlways";
			rbTasksOneWayConflictAlways.Size = new System.Drawing.Size(79, 19);
			rbTasksOneWayConflictAlways.TabIndex = 6;
			rbTasksOneWayConflictAlways.TabStop = true;
			rbTasksOneWayConflictAlways.Text = "Overwrite";
			rbTasksOneWayConflictAlways.UseVisualStyleBackColor = true;
			rbTasksOneWayConflictAlways.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// cbTasksSkipEmpty
			// 
			cbTasksSkipEmpty.AutoSize = true;
			cbTasksSkipEmpty.Location = new System.Drawing.Point(33, 361);
			cbTasksSkipEmpty.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbTasksSkipEmpty.Name = "cbTasksSkipEmpty";
			cbTasksSkipEmpty.Size = new System.Drawing.Size(230, 19);
			cbTasksSkipEmpty.TabIndex = 10;
			cbTasksSkipEmpty.Text = "Skip Google tasks with empty subject";
			cbTasksSkipEmpty.UseVisualStyleBackColor = true;
			// 
			// cbTasksEnabled
			// 
			cbTasksEnabled.AutoSize = true;
			cbTasksEnabled.Location = new System.Drawing.Point(33, 70);
			cbTasksEnabled.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			cbTasksEnabled.Name = "cbTasksEnabled";
			cbTasksEnabled.Size = new System.Drawing.Size(187, 19);
			cbTasksEnabled.TabIndex = 1;
			cbTasksEnabled.Text = "Enable tasks synchronization";
			cbTasksEnabled.UseVisualStyleBackColor = true;
			cbTasksEnabled.CheckedChanged += new System.EventHandler(this.cbTasksEnabled_CheckedChanged);
			// 
			// grpTasksSyncMode
			// 
			grpTasksSyncMode.Controls.Add(rbTasksTwoWay);
			grpTasksSyncMode.Controls.Add(rbTasksOneWay);
			grpTasksSyncMode.Location = new System.Drawing.Point(21, 100);
			grpTasksSyncMode.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpTasksSyncMode.Name = "grpTasksSyncMode";
			grpTasksSyncMode.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpTasksSyncMode.Size = new System.Drawing.Size(427, 47);
			grpTasksSyncMode.TabIndex = 18;
			grpTasksSyncMode.TabStop = false;
			grpTasksSyncMode.Text = "Synchronization Mode";
			// 
			// rbTasksTwoWay
			// 
			rbTasksTwoWay.AutoSize = true;
			rbTasksTwoWay.Location = new System.Drawing.Point(153, 18);
			rbTasksTwoWay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksTwoWay.Name = "rbTasksTwoWay";
			rbTasksTwoWay.Size = new System.Drawing.Size(77, 19);
			rbTasksTwoWay.TabIndex = 3;
			rbTasksTwoWay.TabStop = true;
			rbTasksTwoWay.Text = "Two Way";
			rbTasksTwoWay.UseVisualStyleBackColor = true;
			// 
			// rbTasksOneWay
			// 
			rbTasksOneWay.AutoSize = true;
			rbTasksOneWay.Location = new System.Drawing.Point(12, 18);
			rbTasksOneWay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksOneWay.Name = "rbTasksOneWay";
			rbTasksOneWay.Size = new System.Drawing.Size(77, 19);
			rbTasksOneWay.TabIndex = 2;
			rbTasksOneWay.TabStop = true;
			rbTasksOneWay.Text = "One Way";
			rbTasksOneWay.UseVisualStyleBackColor = true;
			rbTasksOneWay.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// lblTasksSyncModeDesc
			// 
			lblTasksSyncModeDesc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			lblTasksSyncModeDesc.Location = new System.Drawing.Point(21, 274);
			lblTasksSyncModeDesc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblTasksSyncModeDesc.Name = "lblTasksSyncModeDesc";
			lblTasksSyncModeDesc.Size = new System.Drawing.Size(427, 37);
			lblTasksSyncModeDesc.TabIndex = 20;
			lblTasksSyncModeDesc.Text = "Sync Mode Desc";
			// 
			// lblTasks
			// 
			lblTasks.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			lblTasks.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			lblTasks.ImageKey = "tasks";
			lblTasks.ImageList = imgList;
			lblTasks.Location = new System.Drawing.Point(17, 12);
			lblTasks.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblTasks.Name = "lblTasks";
			lblTasks.Size = new System.Drawing.Size(427, 36);
			lblTasks.TabIndex = 9;
			lblTasks.Text = "Tasks";
			lblTasks.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTasksLine
			// 
			lblTasksLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			lblTasksLine.Location = new System.Drawing.Point(21, 55);
			lblTasksLine.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			lblTasksLine.Name = "lblTasksLine";
			lblTasksLine.Size = new System.Drawing.Size(427, 2);
			lblTasksLine.TabIndex = 10;
			// 
			// pnlTasksTwoWay
			// 
			pnlTasksTwoWay.Controls.Add(grpTasksTwoWayOnConflict);
			pnlTasksTwoWay.Location = new System.Drawing.Point(21, 150);
			pnlTasksTwoWay.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			pnlTasksTwoWay.Name = "pnlTasksTwoWay";
			pnlTasksTwoWay.Size = new System.Drawing.Size(435, 117);
			pnlTasksTwoWay.TabIndex = 22;
			// 
			// grpTasksTwoWayOnConflict
			// 
			grpTasksTwoWayOnConflict.Controls.Add(rbTasksTwoWayConflictGoogle);
			grpTasksTwoWayOnConflict.Controls.Add(rbTasksTwoWayConflictLotus);
			grpTasksTwoWayOnConflict.Controls.Add(rbTasksTwoWayConflictNewer);
			grpTasksTwoWayOnConflict.Location = new System.Drawing.Point(0, 0);
			grpTasksTwoWayOnConflict.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpTasksTwoWayOnConflict.Name = "grpTasksTwoWayOnConflict";
			grpTasksTwoWayOnConflict.Padding = new System.Windows.Forms.Padding(4, 4, 4, 4);
			grpTasksTwoWayOnConflict.Size = new System.Drawing.Size(427, 111);
			grpTasksTwoWayOnConflict.TabIndex = 1;
			grpTasksTwoWayOnConflict.TabStop = false;
			grpTasksTwoWayOnConflict.Text = "Conflict Handling";
			// 
			// rbTasksTwoWayConflictGoogle
			// 
			rbTasksTwoWayConflictGoogle.AutoSize = true;
			rbTasksTwoWayConflictGoogle.Location = new System.Drawing.Point(12, 81);
			rbTasksTwoWayConflictGoogle.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksTwoWayConflictGoogle.Name = "rbTasksTwoWayConflictGoogle";
			rbTasksTwoWayConflictGoogle.Size = new System.Drawing.Size(68, 19);
			rbTasksTwoWayConflictGoogle.TabIndex = 12;
			rbTasksTwoWayConflictGoogle.TabStop = true;
			rbTasksTwoWayConflictGoogle.Text = "Google";
			rbTasksTwoWayConflictGoogle.UseVisualStyleBackColor = true;
			rbTasksTwoWayConflictGoogle.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// rbTasksTwoWayConflictLotus
			// 
			rbTasksTwoWayConflictLotus.AutoSize = true;
			rbTasksTwoWayConflictLotus.Location = new System.Drawing.Point(12, 53);
			rbTasksTwoWayConflictLotus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksTwoWayConflictLotus.Name = "rbTasksTwoWayConflictLotus";
			rbTasksTwoWayConflictLotus.Size = new System.Drawing.Size(60, 19);
			rbTasksTwoWayConflictLotus.TabIndex = 11;
			rbTasksTwoWayConflictLotus.TabStop = true;
			rbTasksTwoWayConflictLotus.Text = "Notes";
			rbTasksTwoWayConflictLotus.UseVisualStyleBackColor = true;
			rbTasksTwoWayConflictLotus.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// rbTasksTwoWayConflictNewer
			// 
			rbTasksTwoWayConflictNewer.AutoSize = true;
			rbTasksTwoWayConflictNewer.Location = new System.Drawing.Point(12, 25);
			rbTasksTwoWayConflictNewer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTasksTwoWayConflictNewer.Name = "rbTasksTwoWayConflictNewer";
			rbTasksTwoWayConflictNewer.Size = new System.Drawing.Size(64, 19);
			rbTasksTwoWayConflictNewer.TabIndex = 10;
			rbTasksTwoWayConflictNewer.TabStop = true;
			rbTasksTwoWayConflictNewer.Text = "Newer";
			rbTasksTwoWayConflictNewer.UseVisualStyleBackColor = true;
			rbTasksTwoWayConflictNewer.CheckedChanged += new System.EventHandler(this.rbTasks_CheckedChanged);
			// 
			// pnlTasksLotus
			// 
			pnlTasksLotus.Controls.Add(tbTskLotusLocal);
			pnlTasksLotus.Controls.Add(rbTskLocal);
			pnlTasksLotus.Controls.Add(rbTskServer);
			pnlTasksLotus.Controls.Add(txtTskLotusDatabase);
			pnlTasksLotus.Controls.Add(lblTskLotusDatabase);
			pnlTasksLotus.Controls.Add(txtTskLotusServer);
			pnlTasksLotus.Controls.Add(lblTskLotusServer);
			pnlTasksLotus.Controls.Add(label25);
			pnlTasksLotus.Controls.Add(lblTasksLotusNotes);
			pnlTasksLotus.Controls.Add(lblTskDBLocation);
			pnlTasksLotus.Location = new System.Drawing.Point(7, 10);
			pnlTasksLotus.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			pnlTasksLotus.Name = "pnlTasksLotus";
			pnlTasksLotus.Size = new System.Drawing.Size(459, 580);
			pnlTasksLotus.TabIndex = 26;
			// 
			// tbTskLotusLocal
			// 
			tbTskLotusLocal.Enabled = false;
			tbTskLotusLocal.Location = new System.Drawing.Point(185, 134);
			tbTskLotusLocal.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			tbTskLotusLocal.Name = "tbTskLotusLocal";
			tbTskLotusLocal.ReadOnly = true;
			tbTskLotusLocal.Size = new System.Drawing.Size(261, 20);
			tbTskLotusLocal.TabIndex = 26;
			tbTskLotusLocal.Text = "Local";
			// 
			// rbTskLocal
			// 
			rbTskLocal.AutoSize = true;
			rbTskLocal.Location = new System.Drawing.Point(185, 94);
			rbTskLocal.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTskLocal.Name = "rbTskLocal";
			rbTskLocal.Size = new System.Drawing.Size(125, 19);
			rbTskLocal.TabIndex = 19;
			rbTskLocal.Text = "Local Workstation";
			rbTskLocal.UseVisualStyleBackColor = true;
			rbTskLocal.CheckedChanged += new System.EventHandler(this.rbTskServer_CheckedChanged);
			// 
			// rbTskServer
			// 
			rbTskServer.AutoSize = true;
			rbTskServer.Location = new System.Drawing.Point(185, 69);
			rbTskServer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			rbTskServer.Name = "rbTskServer";
			rbTskServer.Size = new System.Drawing.Size(63, 19);
			rbTskServer.TabIndex = 20;
			rbTskServer.Text = "Server";
			rbTskServer.UseVisualStyleBackColor = true;
			rbTskServer.CheckedChanged += new System.EventHandler(this.rbTskServer_CheckedChanged);
			// 
			// txtTskLotusDatabase
			// 
			txtTskLotusDatabase.Location = new System.Drawing.Point(185, 166);
			txtTskLotusDatabase.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			txtTskLotusDatabase.Name = "txtTskLotusDatabase";
			txtTskLotusDatabase.Size = new System.Drawing.Size(261, 20);
			txtTskLotusDatabase.TabIndex = 22;
			txtTskLotusDatabase.Validating += new System.ComponentModel.CancelEventHandler(this.txtTskLotusDatabase_Validating);
		}
		#endregion
	}
}
