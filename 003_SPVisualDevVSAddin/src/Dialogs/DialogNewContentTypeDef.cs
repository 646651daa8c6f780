/*
 * Shows a fixed-size dialog with three unnamed-group radio buttons and an OK button. OK closes the
 * form with DialogResult.OK, and callers read the internal radio fields afterwards to see which
 * option was picked. No radio button is set as checked here, so a caller may find none selected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Lets the user choose how a new content type definition is based: inheriting from a
    /// built-in content type, inheriting from a content type on a site, or appending a GUID.
    /// </summary>
    public class DialogNewContentTypeDef : Form
    {
        private Button btnOK;
        internal RadioButton rdoInheritFromBuiltin;
        internal RadioButton rdoAppendGUID;
        /// <summary>
        /// Internal rather than private so the calling code can read each option's Checked state
        /// once the dialog returns.
        /// </summary>
        internal RadioButton rdoInheritFromExistent;
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.rdoInheritFromBuiltin = new System.Windows.Forms.RadioButton();
            this.btnOK = new System.Windows.Forms.Button();
            this.rdoAppendGUID = new System.Windows.Forms.RadioButton();
            this.rdoInheritFromExistent = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // rdoInheritFromBuiltin
            // 
            this.rdoInheritFromBuiltin.AutoSize = true;
            this.rdoInheritFromBuiltin.Location = new System.Drawing.Point(12, 12);
            this.rdoInheritFromBuiltin.Name = "rdoInheritFromBuiltin";
            this.rdoInheritFromBuiltin.Size = new System.Drawing.Size(172, 17);
            this.rdoInheritFromBuiltin.TabIndex = 1;
            this.rdoInheritFromBuiltin.TabStop = true;
            this.rdoInheritFromBuiltin.Text = "Inherit from built-in content type";
            this.rdoInheritFromBuiltin.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(89, 90);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // rdoAppendGUID
            // 
            this.rdoAppendGUID.AutoSize = true;
            this.rdoAppendGUID.Location = new System.Drawing.Point(12, 58);
            this.rdoAppendGUID.Name = "rdoAppendGUID";
            this.rdoAppendGUID.Size = new System.Drawing.Size(101, 17);
            this.rdoAppendGUID.TabIndex = 4;
            this.rdoAppendGUID.TabStop = true;
            this.rdoAppendGUID.Text = "Append a GUID";
            this.rdoAppendGUID.UseVisualStyleBackColor = true;
            // 
            // rdoInheritFromExistent
            // 
            this.rdoInheritFromExistent.AutoSize = true;
            this.rdoInheritFromExistent.Location = new System.Drawing.Point(12, 35);
            this.rdoInheritFromExistent.Name = "rdoInheritFromExistent";
            this.rdoInheritFromExistent.Size = new System.Drawing.Size(191, 17);
            this.rdoInheritFromExistent.TabIndex = 2;
            this.rdoInheritFromExistent.TabStop = true;
            this.rdoInheritFromExistent.Text = "Inherit from a content type on a site";
            this.rdoInheritFromExistent.UseVisualStyleBackColor = true;
            // 
            // DialogNewContentTypeDef
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(247, 125);
            this.Controls.Add(this.rdoInheritFromExistent);
            this.Controls.Add(this.rdoAppendGUID);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.rdoInheritFromBuiltin);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "DialogNewContentTypeDef";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "New content type definition";
            this.Load += new System.EventHandler(this.DialogNewContentTypeDef_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public DialogNewContentTypeDef()
        {
            InitializeComponent();
        }

        private void DialogNewContentTypeDef_Load(object sender, EventArgs e)
        {

        }
    }
}
