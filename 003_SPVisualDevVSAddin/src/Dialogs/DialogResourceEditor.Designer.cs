namespace SPVisualDev.VSAddin.Dialogs
{
    partial class DialogResourceEditor
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置受控資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器
        /// 修改這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvGridView = new System.Windows.Forms.DataGridView();
            this.lblResourceFileName = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnNewResourceFile = new System.Windows.Forms.Button();
            this.lvwAvailableCultures = new System.Windows.Forms.ListView();
            this.Culture = new System.Windows.Forms.ColumnHeader();
            this.LCID = new System.Windows.Forms.ColumnHeader();
            this.FileName = new System.Windows.Forms.ColumnHeader();
            this.lblAvailableCultures = new System.Windows.Forms.Label();
            this.btnAddNewCulture = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblSelectedResourceTitle = new System.Windows.Forms.Label();
            this.lblSelectedResource = new System.Windows.Forms.Label();
            this.btnChangeResourceFile = new System.Windows.Forms.Button();
            this.btnNewResourceEntry = new System.Windows.Forms.Button();
            this.lblSelectedResourcenadCulture = new System.Windows.Forms.Label();
            this.btnCopyTo = new System.Windows.Forms.Button();
            this.btnDeleteCulture = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvGridView
            // 
            this.dgvGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvGridView.Location = new System.Drawing.Point(12, 270);
            this.dgvGridView.Name = "dgvGridView";
            this.dgvGridView.Size = new System.Drawing.Size(656, 243);
            this.dgvGridView.TabIndex = 0;
            // 
            // lblResourceFileName
            // 
            this.lblResourceFileName.AutoSize = true;
            this.lblResourceFileName.Location = new System.Drawing.Point(9, 250);
            this.lblResourceFileName.Name = "lblResourceFileName";
            this.lblResourceFileName.Size = new System.Drawing.Size(99, 13);
            this.lblResourceFileName.TabIndex = 5;
            this.lblResourceFileName.Text = "(resource file name)";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(593, 521);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "Select";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnNewResourceFile
            // 
            this.btnNewResourceFile.Location = new System.Drawing.Point(126, 45);
            this.btnNewResourceFile.Name = "btnNewResourceFile";
            this.btnNewResourceFile.Size = new System.Drawing.Size(108, 23);
            this.btnNewResourceFile.TabIndex = 8;
            this.btnNewResourceFile.Text = "New resource file";
            this.btnNewResourceFile.UseVisualStyleBackColor = true;
            this.btnNewResourceFile.Click += new System.EventHandler(this.btnNewResourceFile_Click);
            // 
            // lvwAvailableCultures
            // 
            this.lvwAvailableCultures.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Culture,
            this.LCID,
            this.FileName});
            this.lvwAvailableCultures.FullRowSelect = true;
            this.lvwAvailableCultures.GridLines = true;
            this.lvwAvailableCultures.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvwAvailableCultures.Location = new System.Drawing.Point(12, 96);
            this.lvwAvailableCultures.MultiSelect = false;
            this.lvwAvailableCultures.Name = "lvwAvailableCultures";
            this.lvwAvailableCultures.ShowGroups = false;
            this.lvwAvailableCultures.Size = new System.Drawing.Size(656, 106);
            this.lvwAvailableCultures.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvwAvailableCultures.TabIndex = 10;
            this.lvwAvailableCultures.UseCompatibleStateImageBehavior = false;
            this.lvwAvailableCultures.View = System.Windows.Forms.View.Details;
            // 
            // Culture
            // 
            this.Culture.Text = "Culture";
            // 
            // LCID
            // 
            this.LCID.Text = "LCID";
            // 
            // FileName
            // 
            this.FileName.Text = "File name";
            this.FileName.Width = 531;
            // 
            // lblAvailableCultures
            // 
            this.lblAvailableCultures.AutoSize = true;
            this.lblAvailableCultures.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAvailableCultures.Location = new System.Drawing.Point(13, 80);
            this.lblAvailableCultures.Name = "lblAvailableCultures";
            this.lblAvailableCultures.Size = new System.Drawing.Size(108, 13);
            this.lblAvailableCultures.TabIndex = 11;
            this.lblAvailableCultures.Text = "Available cultures";
            // 
            // btnAddNewCulture
            // 
            this.btnAddNewCulture.Location = new System.Drawing.Point(575, 208);
            this.btnAddNewCulture.Name = "btnAddNewCulture";
            this.btnAddNewCulture.Size = new System.Drawing.Size(93, 23);
            this.btnAddNewCulture.TabIndex = 12;
            this.btnAddNewCulture.Text = "Add new culture";
            this.btnAddNewCulture.UseVisualStyleBackColor = true;
            this.btnAddNewCulture.Click += new System.EventHandler(this.btnAddNewCulture_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(12, 521);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lblSelectedResourceTitle
            // 
            this.lblSelectedResourceTitle.AutoSize = true;
            this.lblSelectedResourceTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectedResourceTitle.Location = new System.Drawing.Point(13, 9);
            this.lblSelectedResourceTitle.Name = "lblSelectedResourceTitle";
            this.lblSelectedResourceTitle.Size = new System.Drawing.Size(135, 13);
            this.lblSelectedResourceTitle.TabIndex = 18;
            this.lblSelectedResourceTitle.Text = "Selected resource file:";
            // 
            // lblSelectedResource
            // 
            this.lblSelectedResource.AutoSize = true;
            this.lblSelectedResource.Location = new System.Drawing.Point(13, 22);
            this.lblSelectedResource.Name = "lblSelectedResource";
            this.lblSelectedResource.Size = new System.Drawing.Size(52, 13);
            this.lblSelectedResource.TabIndex = 19;
            this.lblSelectedResource.Text = "(filename)";
            // 
            // btnChangeResourceFile
            // 
            this.btnChangeResourceFile.Location = new System.Drawing.Point(12, 45);
            this.btnChangeResourceFile.Name = "btnChangeResourceFile";
            this.btnChangeResourceFile.Size = new System.Drawing.Size(108, 23);
            this.btnChangeResourceFile.TabIndex = 20;
            this.btnChangeResourceFile.Text = "Change";
            this.btnChangeResourceFile.UseVisualStyleBackColor = true;
            this.btnChangeResourceFile.Click += new System.EventHandler(this.btnChangeResourceFile_Click);
            // 
            // btnNewResourceEntry
            // 
            this.btnNewResourceEntry.Location = new System.Drawing.Point(106, 521);
            this.btnNewResourceEntry.Name = "btnNewResourceEntry";
            this.btnNewResourceEntry.Size = new System.Drawing.Size(128, 23);
            this.btnNewResourceEntry.TabIndex = 21;
            this.btnNewResourceEntry.Text = "Add default entry";
            this.btnNewResourceEntry.UseVisualStyleBackColor = true;
            this.btnNewResourceEntry.Click += new System.EventHandler(this.btnNewResourceEntry_Click);
            // 
            // lblSelectedResourcenadCulture
            // 
            this.lblSelectedResourcenadCulture.AutoSize = true;
            this.lblSelectedResourcenadCulture.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSelectedResourcenadCulture.Location = new System.Drawing.Point(9, 237);
            this.lblSelectedResourcenadCulture.Name = "lblSelectedResourcenadCulture";
            this.lblSelectedResourcenadCulture.Size = new System.Drawing.Size(182, 13);
            this.lblSelectedResourcenadCulture.TabIndex = 22;
            this.lblSelectedResourcenadCulture.Text = "Selected resource and culture:";
            // 
            // btnCopyTo
            // 
            this.btnCopyTo.Location = new System.Drawing.Point(382, 208);
            this.btnCopyTo.Name = "btnCopyTo";
            this.btnCopyTo.Size = new System.Drawing.Size(75, 23);
            this.btnCopyTo.TabIndex = 23;
            this.btnCopyTo.Text = "Copy to";
            this.btnCopyTo.UseVisualStyleBackColor = true;
            this.btnCopyTo.Click += new System.EventHandler(this.btnCopyTo_Click);
            // 
            // btnDeleteCulture
            // 
            this.btnDeleteCulture.Location = new System.Drawing.Point(480, 208);
            this.btnDeleteCulture.Name = "btnDeleteCulture";
            this.btnDeleteCulture.Size = new System.Drawing.Size(89, 23);
            this.btnDeleteCulture.TabIndex = 24;
            this.btnDeleteCulture.Text = "Delete culture";
            this.btnDeleteCulture.UseVisualStyleBackColor = true;
            this.btnDeleteCulture.Click += new System.EventHandler(this.btnDeleteCulture_Click);
            // 
            // DialogResourceEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(680, 553);
            this.Controls.Add(this.btnDeleteCulture);
            this.Controls.Add(this.btnCopyTo);
            this.Controls.Add(this.lblSelectedResourcenadCulture);
            this.Controls.Add(this.btnNewResourceEntry);
            this.Controls.Add(this.btnChangeResourceFile);
            this.Controls.Add(this.lblSelectedResource);
            this.Controls.Add(this.lblSelectedResourceTitle);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnAddNewCulture);
            this.Controls.Add(this.lblAvailableCultures);
            this.Controls.Add(this.lvwAvailableCultures);
            this.Controls.Add(this.btnNewResourceFile);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblResourceFileName);
            this.Controls.Add(this.dgvGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "DialogResourceEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Resource editor";
            this.Load += new System.EventHandler(this.DialogResourceEditor_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dgvGridView;
        private System.Windows.Forms.Label lblResourceFileName;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnNewResourceFile;
        private System.Windows.Forms.ListView lvwAvailableCultures;
        private System.Windows.Forms.ColumnHeader Culture;
        private System.Windows.Forms.ColumnHeader FileName;
        private System.Windows.Forms.ColumnHeader LCID;
        private System.Windows.Forms.Label lblAvailableCultures;
        private System.Windows.Forms.Button btnAddNewCulture;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblSelectedResourceTitle;
        private System.Windows.Forms.Label lblSelectedResource;
        private System.Windows.Forms.Button btnChangeResourceFile;
        private System.Windows.Forms.Button btnNewResourceEntry;
        private System.Windows.Forms.Label lblSelectedResourcenadCulture;
        private System.Windows.Forms.Button btnCopyTo;
        private System.Windows.Forms.Button btnDeleteCulture;
    }
}
