/*
 * Shows text in a window whose docked, multiline, non-wrapping IndexBox fills the whole client
 * area; IndexBox is public so the caller can fill it. The caption comes from Lang, and Escape
 * closes the form.
 */
using System;
using System.Windows.Forms;
using ValbeRix;

namespace AldeMex
{
    public class IndexViewer : Form
    {
        public TextBox IndexBox;
        private System.ComponentModel.IContainer components = null;

        public IndexViewer()
		{
            InitializeComponent();
            // Set after InitializeComponent so it replaces the designer caption "Index Viewer".
            this.Text = Lang.F9_Ind_WindowCaption;
        }

        private void IndexViewer_Load(object sender, EventArgs e)
        {
            // Focus then deselect, so the loaded text is not shown fully highlighted.
            IndexBox.Focus();
            IndexBox.DeselectAll();
        }

        private void IndexViewer_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so this sees Escape even while IndexBox has focus.
            if (e.KeyCode == Keys.Escape) Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.IndexBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // IndexBox
            // 
            this.IndexBox.CausesValidation = false;
            this.IndexBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IndexBox.Location = new System.Drawing.Point(0, 0);
            this.IndexBox.Multiline = true;
            this.IndexBox.Name = "IndexBox";
            this.IndexBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.IndexBox.Size = new System.Drawing.Size(592, 666);
            this.IndexBox.TabIndex = 0;
            this.IndexBox.WordWrap = false;
            // 
            // IndexViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 666);
            this.Controls.Add(this.IndexBox);
            this.KeyPreview = true;
            this.Name = "IndexViewer";
            this.ShowInTaskbar = false;
            this.Text = "Index Viewer";
            this.Load += new System.EventHandler(this.IndexViewer_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IndexViewer_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
