/*
 * Lets the user choose a local or remote deploy target and tick the web applications to deploy to.
 * On Load the default port is set, then LoadConfig reads the saved target from the project's user
 * settings (or the solution's when there is no project), decrypts stored credentials, picks the
 * Local or Remote radio button and calls PopulateWebApplicationsList. That method fills
 * m_connection_details, asks a MainServiceWrapper proxy for the farm's web applications and lists
 * them, ticking the URLs saved last time. The Deploy button persists the choices through
 * SaveConfig before closing with OK, after which the caller reads ConnectionDetails, RemoteUse and
 * GetTargetWebApplications.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SPVisualDev.Services;
using SPVisualDev.VSAddin.Services;
using EnvDTE80;
using EnvDTE;

namespace SPVisualDev.VSAddin.Dialogs
{
	public partial class DialogDeployTargetSelector : Form
	{
		/// <summary>
		/// When null, LoadConfig and SaveConfig use the solution-level user settings instead of the
		/// project's.
		/// </summary>
		private SpecialProject m_project;
		private SpecialSolution m_solution;
		private DTE2 m_dte;
		/// <summary>
		/// Saved target URLs, used only to pre-tick list rows; it starts as an empty array so a
		/// list load that happens before LoadConfig splits the setting still has something to
		/// search.
		/// </summary>
		private string[] m_targets;
		/// <summary>
		/// Shared by LoadConfig (credentials), PopulateWebApplicationsList (address, port, in-proc
		/// flag, credentials returned by the proxy) and the caller through ConnectionDetails.
		/// </summary>
		private ConnectionDetailsStruct m_connection_details;		

		public DialogDeployTargetSelector(DTE2 Dte2, SpecialSolution specialSolution, EnvDTE.Project project)
		{
			InitializeComponent();
			m_dte = Dte2;
			m_solution = specialSolution;
			
			// If this yields null, settings are read and written at solution level.
			m_project = specialSolution.GetSpecialProject(project);
			m_targets = new string[0];

			this.Load += new EventHandler(DialogDeployTargetSelector_Load);
			this.txtRemoteServerPort.GotFocus += new EventHandler(txtRemoteServerPort_GotFocus);
			this.rdoLocal.CheckedChanged += new EventHandler(rdoLocal_CheckedChanged);
		}

		//*********************************************
		private void rdoLocal_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				// CheckedChanged fires on both checking and unchecking, so this handles switching
				// either way; choosing Remote clears the list until Connect is pressed.
				if (this.rdoLocal.Checked == true)
				{
					this.txtRemoteServerAddress.Enabled = false;
					this.txtRemoteServerPort.Enabled = false;
					this.btnConnect.Enabled = false;

					PopulateWebApplicationsList();
				}
				else
				{
					this.txtRemoteServerAddress.Enabled = true;
					this.txtRemoteServerPort.Enabled = true;
					this.btnConnect.Enabled = true;

					lstTargets.Items.Clear();			
				}
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}


		}
		//---------------------------------------------

		//*********************************************
		private void txtRemoteServerPort_GotFocus(object sender, EventArgs e)
		{
			if (String.IsNullOrEmpty(txtRemoteServerPort.Text) == true)
			{
				// Fills the default port only when the box is empty, so a typed port is kept.
				this.txtRemoteServerPort.Text = 5667.ToString();
			}
		}

		//*********************************************
		public ConnectionDetailsStruct ConnectionDetails
		{
			// Holds the last connection used, including any credentials the proxy reported back.
			get { return m_connection_details;}
		}
		//---------------------------------------------

		//*********************************************
		public string RemoteServerAddress
		{
			get { return txtRemoteServerAddress.Text; }
			set { txtRemoteServerAddress.Text = value; }
		}
		//---------------------------------------------

		//*********************************************
		public string RemoteServerPort
		{
			get { return txtRemoteServerPort.Text; }
			set { txtRemoteServerPort.Text = value; }
		}
		//---------------------------------------------

		//*********************************************
		public bool RemoteUse
		{
			get
			{
				return this.rdoRemote.Checked;
			}
		}
		//---------------------------------------------

		//*********************************************
		public List<string> GetTargetWebApplications()
		{
			// Collects the URL column of each ticked row, in the list's ascending title order;
			// returns an empty list when nothing is ticked.
			List<string> addressesCollection = new List<string>();
			foreach (ListViewItem listViewItem in lstTargets.Items)
			{
				if (listViewItem.Checked == true)
				{
					addressesCollection.Add(listViewItem.SubItems[1].Text);
				}
			}
			return addressesCollection;			
		}
		//---------------------------------------------

		//*********************************************
		public string InfoMessage
		{
			get { return lblInfo.Text; }
			set { lblInfo.Text = value; }
		}
		//---------------------------------------------


		#region helper methods
		//*********************************************
		void DialogDeployTargetSelector_Load(object sender, EventArgs e)
		{
            // Set before LoadConfig, which replaces it with the saved port when one exists.
            this.txtRemoteServerPort.Text = 5667.ToString();

			LoadConfig();

			// when a client build is installed no local install is possible, enforce this
            if (Connect.S_Client_Install == true && this.rdoRemote.Checked == false)
			{
				// Checking Remote unchecks Local, which fires rdoLocal_CheckedChanged and enables
				// the remote inputs.
				this.rdoRemote.Checked = true;
				this.rdoLocal.Checked = false;
				this.rdoLocal.Enabled = false;
			}

		}
		//---------------------------------------------

		//*********************************************
		private void LoadConfig()
		{
			String targetServerAddress = "";
			String targetServerPort = "";
			String targetServerUserName = "";
			String targetServerPassword = "";
			String strTargetWebApplications = string.Empty;

			m_connection_details = new ConnectionDetailsStruct();

			// A project's own settings take the place of the solution's whenever a project was
			// found.
			if (m_project == null)
			{
				targetServerAddress = m_solution.GetUserSettingsValue("DeployTargetServerAddress");
				targetServerPort = m_solution.GetUserSettingsValue("DeployTargetServerPort");
				targetServerUserName = m_solution.GetUserSettingsValue("DeployTargetServerUserName");
				targetServerPassword = m_solution.GetUserSettingsValue("DeployTargetServerPassword");
				strTargetWebApplications = m_solution.GetUserSettingsValue("DeployTargetWebApplications");
			}
			else
			{
				targetServerAddress = m_project.GetUserSettingsValue("DeployTargetServerAddress");
				targetServerPort = m_project.GetUserSettingsValue("DeployTargetServerPort");
				targetServerUserName = m_project.GetUserSettingsValue("DeployTargetServerUserName");
				targetServerPassword = m_project.GetUserSettingsValue("DeployTargetServerPassword");
				strTargetWebApplications = m_project.GetUserSettingsValue("DeployTargetWebApplications");
			}
			
			// Remote address
			RemoteServerAddress = targetServerAddress;
			
			// Default port
			RemoteServerPort = String.IsNullOrEmpty(targetServerPort) ? 5667.ToString() : targetServerPort;

			// Credentials are stored encrypted; empty values are skipped so the new details object
			// keeps its defaults.
			if (String.IsNullOrEmpty(targetServerUserName) == false)
				m_connection_details.UserName = Common.DecryptUsingKeyContainer(targetServerUserName);

			if (String.IsNullOrEmpty(targetServerPassword) == false)
				m_connection_details.Password = Common.DecryptUsingKeyContainer(targetServerPassword);


			// Local or remote
			if (String.IsNullOrEmpty(RemoteServerAddress))
			{
				// Normalises a null address to empty; checking Local here fires
				// rdoLocal_CheckedChanged, which loads the list once before the saved targets are
				// split below, and the list is then loaded again with ticks.
				RemoteServerAddress = "";
				this.rdoLocal.Checked = true;
			}
			else
			{
				this.rdoRemote.Checked = true;
			}

			// Guards Split, which cannot be called on null.
			if (strTargetWebApplications == null)
				strTargetWebApplications = "";

			try
			{
				// For example "A;B" becomes two entries; an empty setting gives a single empty
				// entry that matches no URL, so nothing is ticked.
				m_targets = strTargetWebApplications.Split(';');	

				PopulateWebApplicationsList();				
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}
		}
		//---------------------------------------------

		//*********************************************
		private void SaveConfig()
		{
			// Joins ticked URLs with ';' in the same form LoadConfig splits, e.g. ticked rows A
			// and C give "A;C".
			string strTargetWebApplications = string.Empty;
			foreach (ListViewItem webAppListViewItem in lstTargets.Items)
			{
				if (webAppListViewItem.Checked == true)
				{
					if (strTargetWebApplications != "")
						strTargetWebApplications += ";";
					strTargetWebApplications += webAppListViewItem.SubItems[1].Text;
				}
			}

			if (m_project == null)
			{
				// Storing an empty address in local mode makes the next LoadConfig select Local
				// again.
				m_solution.SetUserSettingsValue("DeployTargetServerAddress", (rdoLocal.Checked == true) ? "" : RemoteServerAddress);
				m_solution.SetUserSettingsValue("DeployTargetServerPort", RemoteServerPort);
				m_solution.SetUserSettingsValue("DeployTargetWebApplications", strTargetWebApplications);


				// Credentials are kept only for a remote target with a user name; otherwise both
				// stored values are blanked.
				if ((this.RemoteUse == true) && (String.IsNullOrEmpty(m_connection_details.UserName) == false))
				{
					m_solution.SetUserSettingsValue("DeployTargetServerUserName", Common.EncryptUsingKeyContainer(this.m_connection_details.UserName));
					m_solution.SetUserSettingsValue("DeployTargetServerPassword", Common.EncryptUsingKeyContainer(this.m_connection_details.Password));
				}
				else
				{
					m_solution.SetUserSettingsValue("DeployTargetServerUserName", "");
					m_solution.SetUserSettingsValue("DeployTargetServerPassword", "", true);
				}
			}
			else
			{
				m_project.SetUserSettingsValue("DeployTargetServerAddress", (rdoLocal.Checked == true) ? "" : RemoteServerAddress);
				m_project.SetUserSettingsValue("DeployTargetServerPort", RemoteServerPort);
				m_project.SetUserSettingsValue("DeployTargetWebApplications", strTargetWebApplications);

				if ((this.RemoteUse == true) && (String.IsNullOrEmpty(m_connection_details.UserName) == false))
				{
					m_project.SetUserSettingsValue("DeployTargetServerUserName", Common.EncryptUsingKeyContainer(this.m_connection_details.UserName));
					m_project.SetUserSettingsValue("DeployTargetServerPassword", Common.EncryptUsingKeyContainer(this.m_connection_details.Password));
				}
				else
				{
					m_project.SetUserSettingsValue("DeployTargetServerUserName", "");
					m_project.SetUserSettingsValue("DeployTargetServerPassword", "", true);
				}
			}

		}
		//---------------------------------------------

		//*********************************************
		private void PopulateWebApplicationsList()
		{
			List<IExplorerObjectContainer> explorerObjects = new List<IExplorerObjectContainer>();

			// Cleared first so each call rebuilds the list from scratch.
			lstTargets.Items.Clear();
			if (rdoLocal.Checked == true)
			{
				// Local mode always targets localhost on port 5667, whatever the port box holds.
				m_connection_details.Address = "localhost";
				m_connection_details.Port = 5667;

                if (Connect.S_Client_Install == false)
				{
					// In-process access is used unless SharePointLibrary.CheckIf32bitOn64 returns
					// true.
					m_connection_details.UseInProc = !SharePointLibrary.CheckIf32bitOn64();
				}
				else
				{
					// With a client install no local query is made, so the list stays empty.
					return;
				}
			}
			else
			{
				m_connection_details.Address = RemoteServerAddress;
				// int.Parse throws on an empty or non-numeric port; the callers' catch blocks show
				// that error.
				m_connection_details.Port = int.Parse(RemoteServerPort);
				m_connection_details.UseInProc = false;
			}

            // The proxy is disposed after the query; credentials it ends up with are copied back
            // so SaveConfig can persist them and the caller can reuse them.
            using (MainServiceWrapper proxy = new MainServiceWrapper(m_connection_details, true))
            {
                m_connection_details.UserName = proxy.ConnectionDetails.UserName;
                m_connection_details.Password = proxy.ConnectionDetails.Password;

                explorerObjects = proxy.ServiceProxy.GetChildren(new ExFarm(), "Web applications");
            }

			foreach (IExplorerObjectContainer objectContainer in explorerObjects)
			{
				// The cast assumes each child returned under "Web applications" is an
				// ExWebApplication and throws InvalidCastException otherwise.
				ExWebApplication webApp = (ExWebApplication)objectContainer;
				ListViewItem item = new ListViewItem(new string[] { webApp.Title, webApp.Url });
				// A row is ticked only when its URL exactly equals one of the saved targets.
				item.Checked = (Array.IndexOf(m_targets, webApp.Url) != -1);
				lstTargets.Items.Add(item);
			}
		}
		//---------------------------------------------


		#endregion

		#region events
		//*********************************************
		private void btnConnect_Click(object sender, EventArgs e)
		{
			try
			{
				// Without an address there is nothing to connect to, so the error is raised and
				// shown instead of querying.
				if (String.IsNullOrEmpty(RemoteServerAddress))
				{
					throw new Exception ("No address specified.");
				}

				// An empty port falls back to 5667 so the parse below succeeds.
				if (String.IsNullOrEmpty(txtRemoteServerPort.Text))
				{
					this.RemoteServerPort = 5667.ToString();
				}

				m_connection_details.Address = RemoteServerAddress;
				m_connection_details.Port = int.Parse(RemoteServerPort);

				PopulateWebApplicationsList();
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}
		}
		//---------------------------------------------

		//*********************************************
		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				// Saved before the result is set, so a failed save leaves the dialog open and not
				// OK.
				SaveConfig();

				DialogResult = DialogResult.OK;
				// Hidden rather than disposed, so the caller can still read the selections
				// afterwards.
				this.Hide();
			}
			catch (Exception ex)
			{
				DialogError.ShowError(ex);
			}
		}
		//---------------------------------------------

		#endregion
	}
}
