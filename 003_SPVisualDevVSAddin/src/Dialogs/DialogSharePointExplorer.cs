/*
 * Hosts UCSPExplorer on the local location with context menus turned off. CurrentProject must be
 * set before the form is shown, because Load hands its DTE and connection to the explorer. OK
 * closes with OK for any node or none; only for a content type node does it first fetch the XML
 * through CurrentProject.ServiceProxy. Callers read SelectedContentType, or SPExplorer's selected
 * node for other kinds.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using EnvDTE80;
using SPVisualDev.Services;
using SPVisualDev.VSAddin.UserControls;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// Picks an object of the farm in UCSPExplorer over CurrentProject's connection. OK on a
    /// content type sets SelectedContentType to the service's content type XML: the ContentType
    /// element first, then its Fields.
    /// </summary>
    public class DialogSharePointExplorer : Form
    {
        private UCSPExplorer ucSPExplorer = new UCSPExplorer();
        private Label lblMessage = new Label();

        public DialogSharePointExplorer()
        {
            this.Text = "SharePoint explorer";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new System.Drawing.Size(420, 480);
            lblMessage.SetBounds(10, 8, 400, 20);
            ucSPExplorer.SetBounds(10, 30, 400, 405);
            // Anchored on all sides, the explorer grows with the form while the buttons stay at
            // the bottom right.
            ucSPExplorer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            ucSPExplorer.DisableContextMenus = true;
            Button btnOK = new Button();
            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.SetBounds(255, 445, 75, 25);
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Click += new EventHandler(btnOK_Click);
            Button btnCancel = new Button();
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(335, 445, 75, 25);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Controls.AddRange(new Control[] { lblMessage, ucSPExplorer, btnOK, btnCancel });
            // No AcceptButton is set, so Enter does not press OK; Escape cancels.
            this.CancelButton = btnCancel;
            this.Load += new EventHandler(DialogSharePointExplorer_Load);
        }

        public UCSPExplorer SPExplorer
        {
            get { return ucSPExplorer; }
        }

        public string Message
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public SpecialProject CurrentProject { get; set; }

        /// <summary>
        /// This is an XmlElement when set, and null after OK on a node that is not a content type.
        /// </summary>
        public object SelectedContentType { get; private set; }

        void DialogSharePointExplorer_Load(object sender, EventArgs e)
        {
            // This runs on Load rather than in the constructor because CurrentProject can only be
            // assigned after construction.
            ucSPExplorer.InitExplorer(CurrentProject.Project.DTE as DTE2, CurrentProject, VSAddin.SPExplorer.eLocation.Local);
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                TreeNode node = ucSPExplorer.TreeView.SelectedNode;
                // Tag is cast with as, so a node of another kind gives null and skips the fetch.
                ExContentType contentType = node == null ? null : node.Tag as ExContentType;
                if (contentType != null)
                {
                    XmlDocument data = new XmlDocument();
                    // The content type is looked up by its parent URL and title.
                    data.LoadXml(CurrentProject.ServiceProxy.GetContentTypesData(contentType.ParentUrl, contentType.Title));
                    SelectedContentType = data.DocumentElement;
                }
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // A failed fetch or bad XML shows the error and keeps the dialog open.
                DialogError.ShowError(ex);
            }
        }
    }
}
