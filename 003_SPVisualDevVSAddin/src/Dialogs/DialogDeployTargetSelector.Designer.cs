namespace SPVisualDev.VSAddin.Dialogs
{
	partial class DialogDeployTargetSelector
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblTargetWebApplications = new System.Windows.Forms.Label();
			this.lstTargets = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.txtRemoteServerAddress = new System.Windows.Forms.TextBox();
			this.txtRemoteServerPort = new System.Windows.Forms.TextBox();
			this.lblRemoteServerAddress = new System.Windows.Forms.Label();
			this.lblRemoteServerPort = new System.Windows.Forms.Label();
			this.btnConnect = new System.Windows.Forms.Button();
			this.rdoRemote = new System.Windows.Forms.RadioButton();
			this.rdoLocal = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// lblInfo
			// 
			this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblInfo.Location = new System.Drawing.Point(12, 9);
			this.lblInfo.Name = "lblInfo";
			this.lblInfo.Size = new System.Drawing.Size(477, 21);
			this.lblInfo.TabIndex = 0;
			this.lblInfo.Text = "(info)";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(399, 301);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(90, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "Deploy";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(12, 301);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(85, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblTargetWebApplications
			// 
			this.lblTargetWebApplications.AutoSize = true;
			this.lblTargetWebApplications.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTargetWebApplications.Location = new System.Drawing.Point(15, 125);
			this.lblTargetWebApplications.Name = "lblTargetWebApplications";
			this.lblTargetWebApplications.Size = new System.Drawing.Size(418, 13);
			this.lblTargetWebApplications.TabIndex = 6;
			this.lblTargetWebApplications.Text = "Target web applications (for solutions that have web application targets)";
			// 
			// lstTargets
			// 
			this.lstTargets.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.lstTargets.CheckBoxes = true;
			this.lstTargets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2});
			this.lstTargets.FullRowSelect = true;
			this.lstTargets.GridLines = true;
			this.lstTargets.LabelEdit = true;
			this.lstTargets.Location = new System.Drawing.Point(15, 144);
			this.lstTargets.Name = "lstTargets";
			this.lstTargets.ShowGroups = false;
			this.lstTargets.Size = new System.Drawing.Size(474, 151);
			this.lstTargets.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lstTargets.TabIndex = 7;
			this.lstTargets.UseCompatibleStateImageBehavior = false;
			this.lstTargets.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Title";
			this.columnHeader1.Width = 214;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "URL";
			this.columnHeader2.Width = 253;
			// 
			// txtRemoteServerAddress
			// 
			this.txtRemoteServerAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtRemoteServerAddress.Location = new System.Drawing.Point(40, 92);
			this.txtRemoteServerAddress.Name = "txtRemoteServerAddress";
			this.txtRemoteServerAddress.Size = new System.Drawing.Size(251, 20);
			this.txtRemoteServerAddress.TabIndex = 8;
			// 
			// txtRemoteServerPort
			// 
			this.txtRemoteServerPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtRemoteServerPort.Location = new System.Drawing.Point(297, 92);
			this.txtRemoteServerPort.Name = "txtRemoteServerPort";
			this.txtRemoteServerPort.Size = new System.Drawing.Size(99, 20);
			this.txtRemoteServerPort.TabIndex = 9;
			// 
			// lblRemoteServerAddress
			// 
			this.lblRemoteServerAddress.AutoSize = true;
			this.lblRemoteServerAddress.Location = new System.Drawing.Point(37, 76);
			this.lblRemoteServerAddress.Name = "lblRemoteServerAddress";
			this.lblRemoteServerAddress.Size = new System.Drawing.Size(89, 13);
			this.lblRemoteServerAddress.TabIndex = 10;
			this.lblRemoteServerAddress.Text = "Server (name, IP)";
			// 
			// lblRemoteServerPort
			// 
			this.lblRemoteServerPort.AutoSize = true;
			this.lblRemoteServerPort.Location = new System.Drawing.Point(294, 76);
			this.lblRemoteServerPort.Name = "lblRemoteServerPort";
			this.lblRemoteServerPort.Size = new System.Drawing.Size(26, 13);
			this.lblRemoteServerPort.TabIndex = 11;
			this.lblRemoteServerPort.Text = "Port";
			// 
			// btnConnect
			// 
			this.btnConnect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnConnect.Location = new System.Drawing.Point(402, 92);
			this.btnConnect.Name = "btnConnect";
			this.btnConnect.Size = new System.Drawing.Size(90, 22);
			this.btnConnect.TabIndex = 12;
			this.btnConnect.Text = "Connect";
			this.btnConnect.UseVisualStyleBackColor = true;
			this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
			// 
			// rdoRemote
			// 
			this.rdoRemote.AutoSize = true;
			this.rdoRemote.Location = new System.Drawing.Point(15, 56);
			this.rdoRemote.Name = "rdoRemote";
			this.rdoRemote.Size = new System.Drawing.Size(62, 17);
			this.rdoRemote.TabIndex = 13;
			this.rdoRemote.TabStop = true;
			this.rdoRemote.Text = "Remote";
			this.rdoRemote.UseVisualStyleBackColor = true;
			// 
			// rdoLocal
			// 
			this.rdoLocal.AutoSize = true;
			this.rdoLocal.Location = new System.Drawing.Point(15, 33);
			this.rdoLocal.Name = "rdoLocal";
			this.rdoLocal.Size = new System.Drawing.Size(51, 17);
			this.rdoLocal.TabIndex = 14;
			this.rdoLocal.TabStop = true;
			this.rdoLocal.Text = "Local";
			this.rdoLocal.UseVisualStyleBackColor = true;
			// 
			// DialogDeployTargetSelector
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(501, 336);
			this.Controls.Add(this.rdoLocal);
			this.Controls.Add(this.rdoRemote);
			this.Controls.Add(this.btnConnect);
			this.Controls.Add(this.lblRemoteServerPort);
			this.Controls.Add(this.lblRemoteServerAddress);
			this.Controls.Add(this.txtRemoteServerPort);
			this.Controls.Add(this.txtRemoteServerAddress);
			this.Controls.Add(this.lstTargets);
			this.Controls.Add(this.lblTargetWebApplications);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblInfo);
			this.MaximizeBox = false;
			this.Name = "DialogDeployTargetSelector";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Deploy target";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblInfo;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblTargetWebApplications;
		private System.Windows.Forms.ListView lstTargets;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.TextBox txtRemoteServerAddress;
		private System.Windows.Forms.TextBox txtRemoteServerPort;
		private System.Windows.Forms.Label lblRemoteServerAddress;
		private System.Windows.Forms.Label lblRemoteServerPort;
		private System.Windows.Forms.Button btnConnect;
		private System.Windows.Forms.RadioButton rdoRemote;
		private System.Windows.Forms.RadioButton rdoLocal;
	}
}
