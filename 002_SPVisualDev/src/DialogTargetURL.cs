/*
 * Shows a dialog that asks for a target URL, either typed into a combo box or picked from a site
 * browser, and keeps a most-recent-first list of up to 15 URLs. A caller can assign RecentUrls
 * before showing the dialog. Load fills the combo box from that list. Each accepted URL goes
 * through SetTargetURL, which reorders the list, refills the combo box and sets TargetURL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SPVisualDev
{
    public class DialogTargetURL : Form
    {
        const int C_MAX_RECENT_URLS = 15;
        private System.Collections.Generic.List<string> m_recent_urls = new System.Collections.Generic.List<string>();
        private System.ComponentModel.IContainer components = null;
        private ComboBox cboTargetURL;
        private Button btnPick;
        private Button btnOK;
        private Label lblMessage;

        public DialogTargetURL()
            : this("Select URL")
        {
        }

        public DialogTargetURL(string DialogTitle)
        {
            InitializeComponent();
            this.FormClosing += new FormClosingEventHandler(DialogTargetURL_FormClosing);
            cboTargetURL.KeyDown += new KeyEventHandler(cboTargetURL_KeyDown);
            this.Text = DialogTitle;
            lblMessage.Text = DialogTitle;
        }

        /// <summary>
        /// The setter keeps the caller's list object itself, so later changes made by SetTargetURL
        /// show up in the caller's list.
        /// </summary>
        public List<string> RecentUrls
        {
            get { return m_recent_urls; }
            set { m_recent_urls = value; }
        }

        void cboTargetURL_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return) //get "ding!"-sound of annoyance without this..
                {
                    SetTargetURL(cboTargetURL.Text);
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

       
        void DialogTargetURL_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        string strBlah;
        public string TargetURL
        {
            get { return strBlah; }
            private set { strBlah = value; }
        }

        public void SetTargetURL(string targetUrl)
        {
            if (String.IsNullOrEmpty(targetUrl)) return;
            if (!targetUrl.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase)) return;
            // Removing an existing copy first moves a repeated URL to the front rather than adding
            // a duplicate.
            if (m_recent_urls.Contains(targetUrl))
                m_recent_urls.Remove(targetUrl);
            // Example: with 15 entries and a new URL, index 14 (the oldest) is dropped and the new
            // URL goes in at index 0, so the count stays at 15.
            if (m_recent_urls.Count >= C_MAX_RECENT_URLS)
                m_recent_urls.RemoveAt(C_MAX_RECENT_URLS - 1);
            m_recent_urls.Insert(0, targetUrl);

            // The combo box is rebuilt from the list so its order matches the new
            // most-recent-first order.
            cboTargetURL.Items.Clear();
            foreach (string s in m_recent_urls)
                cboTargetURL.Items.Add(s);

            cboTargetURL.Text = targetUrl;
            this.TargetURL = targetUrl;
        }

        private void btnPick_Click(object sender, EventArgs e)
        {
            try
            {
                using (DialogSharePointExplorer dsp = new DialogSharePointExplorer())
                {
                    dsp.RootUrl = "http://localhost";
                    dsp.Message = "Choose a site to use as target.";
                    dsp.ShowLists = false;
                    dsp.UseWOW64BitCompatibleMode = Common.CheckIf32bitOn64();

                    DialogResult dr = dsp.ShowDialog();
                    if (dr != DialogResult.OK)
                        return;

                    // Unlike SetTargetURL, this prefix check warns the user when a picked address
                    // is rejected.
                    if (!String.IsNullOrEmpty(dsp.SelectedUrl))
                        if (dsp.SelectedUrl.ToLower().StartsWith("http://"))
                            SetTargetURL(dsp.SelectedUrl);
                        else
                            MessageBox.Show("No valid location selected.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }

        }

        private void DialogTargetURL_Load(object sender, EventArgs e)
        {
            foreach (string s in m_recent_urls)
                cboTargetURL.Items.Add(s);

            if (cboTargetURL.Items.Count > 0)
                cboTargetURL.SelectedIndex = 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // This follows the same accept path as pressing Enter in the combo box.
                SetTargetURL(cboTargetURL.Text);
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                DialogError.ShowError(ex);
            }
        }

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
            this.cboTargetURL = new System.Windows.Forms.ComboBox();
            this.btnPick = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cboTargetURL
            // 
            this.cboTargetURL.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.cboTargetURL.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cboTargetURL.FormattingEnabled = true;
            this.cboTargetURL.Location = new System.Drawing.Point(90, 32);
            this.cboTargetURL.Name = "cboTargetURL";
            this.cboTargetURL.Size = new System.Drawing.Size(661, 21);
            this.cboTargetURL.TabIndex = 2;
            this.cboTargetURL.Text = "http://";
            // 
            // btnPick
            // 
            this.btnPick.Location = new System.Drawing.Point(9, 32);
            this.btnPick.Name = "btnPick";
            this.btnPick.Size = new System.Drawing.Size(75, 21);
            this.btnPick.TabIndex = 1;
            this.btnPick.Text = "Pick";
            this.btnPick.UseVisualStyleBackColor = true;
            this.btnPick.Click += new System.EventHandler(this.btnPick_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(676, 69);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.Location = new System.Drawing.Point(12, 9);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(81, 13);
            this.lblMessage.TabIndex = 3;
            this.lblMessage.Text = "Select target url";
            // 
            // DialogTargetURL
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(763, 100);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnPick);
            this.Controls.Add(this.cboTargetURL);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "DialogTargetURL";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select target url";
            this.Load += new System.EventHandler(this.DialogTargetURL_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
