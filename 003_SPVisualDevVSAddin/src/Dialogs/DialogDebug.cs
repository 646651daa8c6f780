/*
 * Three dialogs for setting up debugging share the AddOKCancel helper. For DialogDebug, the caller
 * fills WebApplicationsList, shows the form, and then reads the public controls; its OK only
 * writes the new-window choice back. DialogDebugWatcher shows status text that the caller can
 * update through InfoMessage, and Stop closes it. DialogDebugTransportSelector lists the
 * debugger's transports, and its OK stores the chosen name. Because AddOKCancel closes the form
 * only after the OK step succeeds, a failing OK step shows its error and leaves the form open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE80;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Picks what DebugHelper attaches to: a page URL, or a web application of the farm. The choice
    /// to open a new browser window is kept in the user's registry (DebugOpenInNewBrowserWindow).
    /// </summary>
    public class DialogDebug : Form
    {
        /// <summary>
        /// These controls are public so the caller can read the chosen target directly once the
        /// dialog returns. Both radio buttons sit in this form as their container, so checking one
        /// clears the other.
        /// </summary>
        public TextBox txtByPage = new TextBox();
        public ListView WebApplicationsListView = new ListView();
        public CheckBox chkOpenNewBrowser = new CheckBox();
        public RadioButton rdoByPageUrl = new RadioButton();
        public RadioButton rdoByWebApplications = new RadioButton();

        public DialogDebug(SpecialProject specialProject)
        {
            this.Text = "Debug target - " + specialProject.Project.Name;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(480, 330);

            rdoByPageUrl.Text = "By page URL";
            rdoByPageUrl.Checked = true;
            rdoByPageUrl.SetBounds(10, 10, 200, 20);
            txtByPage.SetBounds(30, 35, 440, 20);
            rdoByWebApplications.Text = "By web application";
            rdoByWebApplications.SetBounds(10, 65, 200, 20);
            WebApplicationsListView.View = View.Details;
            WebApplicationsListView.FullRowSelect = true;
            WebApplicationsListView.Columns.Add("Title", 160);
            WebApplicationsListView.Columns.Add("URL", 270);
            WebApplicationsListView.SetBounds(30, 90, 440, 160);
            // Clicking a row also switches the choice to web applications, so picking a row is not
            // left under the page URL option.
            WebApplicationsListView.SelectedIndexChanged += delegate { rdoByWebApplications.Checked = true; };
            chkOpenNewBrowser.Text = "Open in a new browser window";
            // Any stored value other than exactly "False" ticks the box, so a missing setting
            // means a new window. On OK, bool.ToString writes "True" or "False", which this line
            // reads back.
            chkOpenNewBrowser.Checked = Common.GetUserRegistryParam("DebugOpenInNewBrowserWindow", true) != "False";
            chkOpenNewBrowser.SetBounds(10, 260, 300, 20);
            this.Controls.AddRange(new Control[] { rdoByPageUrl, txtByPage, rdoByWebApplications, WebApplicationsListView, chkOpenNewBrowser });
            AddOKCancel(this, 290, delegate
            {
                // The choice is saved only while the box is shown, so a caller that hides it
                // leaves the stored choice as it was.
                if (chkOpenNewBrowser.Visible) Common.SetUserRegistryParam("DebugOpenInNewBrowserWindow", chkOpenNewBrowser.Checked.ToString());
            });
        }

        /// <summary>Rows of title, URL and "True"/"False" for the check box.</summary>
        public List<string[]> WebApplicationsList
        {
            // This property is write-only and replaces all earlier rows. Each row needs at least
            // three entries, and row[2] goes through bool.Parse, which accepts "True" or "False"
            // in any case and throws on anything else.
            set
            {
                WebApplicationsListView.Items.Clear();
                foreach (string[] row in value)
                    WebApplicationsListView.Items.Add(new ListViewItem(new string[] { row[0], row[1] }) { Checked = bool.Parse(row[2]) });
            }
        }

        /// <summary>Adds OK, which runs onOK and closes with OK, and Cancel at the given height.</summary>
        internal static void AddOKCancel(Form form, int top, Action onOK)
        {
            Button btnOK = new Button();
            btnOK.Text = "OK";
            // Buttons are placed from the right edge of the client width. At 480 wide, OK is at x
            // 310 and Cancel at x 395, each 75 wide with a 10 gap.
            btnOK.SetBounds(form.ClientSize.Width - 170, top, 75, 25);
            btnOK.Click += delegate
            {
                // OK has no DialogResult of its own, so the form gets OK only after onOK returns.
                // When onOK throws, the error is shown and the dialog stays open with the user's
                // input.
                try
                {
                    onOK();
                    form.DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    DialogError.ShowError(ex);
                }
            };
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            // Cancel closes the form through its DialogResult alone and never runs onOK.
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(form.ClientSize.Width - 85, top, 75, 25);
            form.Controls.AddRange(new Control[] { btnOK, btnCancel });
            // Enter clicks OK, so it goes through the same onOK path, and Escape acts as Cancel.
            form.AcceptButton = btnOK;
            form.CancelButton = btnCancel;
        }
    }

    /// <summary>Shown while DebugHelper waits for the worker process; closing it stops the wait.</summary>
    public class DialogDebugWatcher : Form
    {
        private Label lblInfo = new Label();

        public DialogDebugWatcher()
        {
            this.Text = "Waiting for the worker process";
            this.TopMost = true;
            this.ClientSize = new Size(400, 110);
            // The label is 55 high, which leaves room for a few lines of InfoMessage text.
            lblInfo.SetBounds(10, 10, 380, 55);
            Button btnStop = new Button();
            btnStop.Text = "Stop";
            btnStop.SetBounds(315, 75, 75, 25);
            btnStop.Click += delegate { this.Close(); };
            this.Controls.AddRange(new Control[] { lblInfo, btnStop });
        }

        /// <summary>
        /// This can be set again while the form is shown, to update the status text.
        /// </summary>
        public string InfoMessage
        {
            get { return lblInfo.Text; }
            set { lblInfo.Text = value; }
        }
    }

    /// <summary>Picks the debugger transport that DebugHelper uses; kept as DefaultDebugTransport in the user's registry.</summary>
    public class DialogDebugTransportSelector : Form
    {
        public DialogDebugTransportSelector(DTE2 dte)
        {
            this.Text = "Debug transport";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(300, 85);
            ComboBox cboTransports = new ComboBox();
            cboTransports.DropDownStyle = ComboBoxStyle.DropDownList;
            cboTransports.SetBounds(10, 10, 280, 20);
            // The cast to Debugger2 is needed because Transports belongs to that interface, not to
            // the base Debugger.
            EnvDTE80.Transports transports = ((Debugger2)dte.Debugger).Transports;
            // The automation collection is indexed from 1, so the loop runs from 1 through Count.
            for (int i = 1; i <= transports.Count; i++) cboTransports.Items.Add(transports.Item(i).Name);
            // With no transports nothing is selected, and the combo's Text is stored as it stands.
            if (cboTransports.Items.Count > 0) cboTransports.SelectedIndex = 0;
            this.Controls.Add(cboTransports);
            // The transport's name, not its index, is what gets stored.
            DialogDebug.AddOKCancel(this, 50, delegate { Common.SetUserRegistryParam("DefaultDebugTransport", cboTransports.Text); });
        }
    }
}
