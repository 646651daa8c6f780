namespace SPVisualDev.VSAddin.Dialogs
{
    partial class DialogElementSelector2
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogElementSelector2));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Generic list");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Document library");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Survey");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Links");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Contacts");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("Events");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Tasks");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("Discussion board");
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("Picture library");
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("Data sources");
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("Web Part gallery");
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("XML Form library");
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("Wiki Page library");
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("Custom grid for a list");
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("Data Connection library");
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("Workflow History");
            System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("Gantt Tasks list");
            System.Windows.Forms.TreeNode treeNode18 = new System.Windows.Forms.TreeNode("Meeting Agenda list");
            System.Windows.Forms.TreeNode treeNode19 = new System.Windows.Forms.TreeNode("Meeting Attendees list");
            System.Windows.Forms.TreeNode treeNode20 = new System.Windows.Forms.TreeNode("Meeting Decisions list");
            System.Windows.Forms.TreeNode treeNode21 = new System.Windows.Forms.TreeNode("Meeting Objectives list");
            System.Windows.Forms.TreeNode treeNode22 = new System.Windows.Forms.TreeNode("Meeting text box");
            System.Windows.Forms.TreeNode treeNode23 = new System.Windows.Forms.TreeNode("Meeting Things To Bring list");
            System.Windows.Forms.TreeNode treeNode24 = new System.Windows.Forms.TreeNode("Meeting Workspace Pages list");
            System.Windows.Forms.TreeNode treeNode25 = new System.Windows.Forms.TreeNode("Blog Posts list");
            System.Windows.Forms.TreeNode treeNode26 = new System.Windows.Forms.TreeNode("Blog Comments list");
            System.Windows.Forms.TreeNode treeNode27 = new System.Windows.Forms.TreeNode("Blog Categories list");
            System.Windows.Forms.TreeNode treeNode28 = new System.Windows.Forms.TreeNode("Issue tracking");
            System.Windows.Forms.TreeNode treeNode29 = new System.Windows.Forms.TreeNode("Administrator tasks list");
            System.Windows.Forms.TreeNode treeNode30 = new System.Windows.Forms.TreeNode("List templates", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8,
            treeNode9,
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode13,
            treeNode14,
            treeNode15,
            treeNode16,
            treeNode17,
            treeNode18,
            treeNode19,
            treeNode20,
            treeNode21,
            treeNode22,
            treeNode23,
            treeNode24,
            treeNode25,
            treeNode26,
            treeNode27,
            treeNode28,
            treeNode29});
            System.Windows.Forms.TreeNode treeNode31 = new System.Windows.Forms.TreeNode("Custom type");
            System.Windows.Forms.TreeNode treeNode32 = new System.Windows.Forms.TreeNode("Built-in");
            System.Windows.Forms.TreeNode treeNode33 = new System.Windows.Forms.TreeNode("List instances", new System.Windows.Forms.TreeNode[] {
            treeNode31,
            treeNode32});
            System.Windows.Forms.TreeNode treeNode34 = new System.Windows.Forms.TreeNode("Inherit from built-in types");
            System.Windows.Forms.TreeNode treeNode35 = new System.Windows.Forms.TreeNode("Inherit from site content types");
            System.Windows.Forms.TreeNode treeNode36 = new System.Windows.Forms.TreeNode("Import a content type");
            System.Windows.Forms.TreeNode treeNode37 = new System.Windows.Forms.TreeNode("Custom");
            System.Windows.Forms.TreeNode treeNode38 = new System.Windows.Forms.TreeNode("Content types", new System.Windows.Forms.TreeNode[] {
            treeNode34,
            treeNode35,
            treeNode36,
            treeNode37});
            System.Windows.Forms.TreeNode treeNode39 = new System.Windows.Forms.TreeNode("Custom field");
            System.Windows.Forms.TreeNode treeNode40 = new System.Windows.Forms.TreeNode("Fields", new System.Windows.Forms.TreeNode[] {
            treeNode39});
            System.Windows.Forms.TreeNode treeNode41 = new System.Windows.Forms.TreeNode("Custom module");
            System.Windows.Forms.TreeNode treeNode42 = new System.Windows.Forms.TreeNode("Modules", new System.Windows.Forms.TreeNode[] {
            treeNode41});
            System.Windows.Forms.TreeNode treeNode43 = new System.Windows.Forms.TreeNode("Master page minimal");
            System.Windows.Forms.TreeNode treeNode44 = new System.Windows.Forms.TreeNode("Pages", new System.Windows.Forms.TreeNode[] {
            treeNode43});
            System.Windows.Forms.TreeNode treeNode45 = new System.Windows.Forms.TreeNode("Custom web part");
            System.Windows.Forms.TreeNode treeNode46 = new System.Windows.Forms.TreeNode("Custom web part with feature activation");
            System.Windows.Forms.TreeNode treeNode47 = new System.Windows.Forms.TreeNode("Web parts", new System.Windows.Forms.TreeNode[] {
            treeNode45,
            treeNode46});
            System.Windows.Forms.TreeNode treeNode48 = new System.Windows.Forms.TreeNode("Custom action group");
            System.Windows.Forms.TreeNode treeNode49 = new System.Windows.Forms.TreeNode("Custom action");
            System.Windows.Forms.TreeNode treeNode50 = new System.Windows.Forms.TreeNode("Hide custom action");
            System.Windows.Forms.TreeNode treeNode51 = new System.Windows.Forms.TreeNode("Custom actions", new System.Windows.Forms.TreeNode[] {
            treeNode48,
            treeNode49,
            treeNode50});
            this.treeView = new System.Windows.Forms.TreeView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeView.ImageIndex = 0;
            this.treeView.ImageList = this.imageList;
            this.treeView.ItemHeight = 20;
            this.treeView.Location = new System.Drawing.Point(12, 12);
            this.treeView.Name = "treeView";
            treeNode1.Name = "100";
            treeNode1.Text = "Generic list";
            treeNode2.Name = "101";
            treeNode2.Text = "Document library";
            treeNode3.Name = "102";
            treeNode3.Text = "Survey";
            treeNode4.Name = "103";
            treeNode4.Text = "Links";
            treeNode5.Name = "105";
            treeNode5.Text = "Contacts";
            treeNode6.Name = "106";
            treeNode6.Text = "Events";
            treeNode7.Name = "107";
            treeNode7.Text = "Tasks";
            treeNode8.Name = "108";
            treeNode8.Text = "Discussion board";
            treeNode9.Name = "109";
            treeNode9.Text = "Picture library";
            treeNode10.Name = "110";
            treeNode10.Text = "Data sources";
            treeNode11.Name = "113";
            treeNode11.Text = "Web Part gallery";
            treeNode12.Name = "115";
            treeNode12.Text = "XML Form library";
            treeNode13.Name = "119";
            treeNode13.Text = "Wiki Page library";
            treeNode14.Name = "120";
            treeNode14.Text = "Custom grid for a list";
            treeNode15.Name = "130";
            treeNode15.Text = "Data Connection library";
            treeNode16.Name = "140";
            treeNode16.Text = "Workflow History";
            treeNode17.Name = "150";
            treeNode17.Text = "Gantt Tasks list";
            treeNode18.Name = "201";
            treeNode18.Text = "Meeting Agenda list";
            treeNode19.Name = "202";
            treeNode19.Text = "Meeting Attendees list";
            treeNode20.Name = "204";
            treeNode20.Text = "Meeting Decisions list";
            treeNode21.Name = "207";
            treeNode21.Text = "Meeting Objectives list";
            treeNode22.Name = "210";
            treeNode22.Text = "Meeting text box";
            treeNode23.Name = "211";
            treeNode23.Text = "Meeting Things To Bring list";
            treeNode24.Name = "212";
            treeNode24.Text = "Meeting Workspace Pages list";
            treeNode25.Name = "301";
            treeNode25.Text = "Blog Posts list";
            treeNode26.Name = "302";
            treeNode26.Text = "Blog Comments list";
            treeNode27.Name = "303";
            treeNode27.Text = "Blog Categories list";
            treeNode28.Name = "1100";
            treeNode28.Text = "Issue tracking";
            treeNode29.Name = "1200";
            treeNode29.Text = "Administrator tasks list";
            treeNode30.ImageKey = "ListTemplate.gif";
            treeNode30.Name = "ListTemplates";
            treeNode30.Text = "List templates";
            treeNode31.Name = "Custom";
            treeNode31.Text = "Custom type";
            treeNode32.Name = "Built-in";
            treeNode32.Text = "Built-in";
            treeNode33.ImageKey = "DATA.GIF";
            treeNode33.Name = "ListInstances";
            treeNode33.Text = "List instances";
            treeNode34.Name = "1";
            treeNode34.Text = "Inherit from built-in types";
            treeNode35.Name = "2";
            treeNode35.Text = "Inherit from site content types";
            treeNode36.Name = "Import";
            treeNode36.Text = "Import a content type";
            treeNode37.Name = "3";
            treeNode37.Text = "Custom";
            treeNode38.ImageKey = "ContentType.GIF";
            treeNode38.Name = "ContentTypes";
            treeNode38.Text = "Content types";
            treeNode39.Name = "CustomField";
            treeNode39.Text = "Custom field";
            treeNode40.ImageKey = "Field.GIF";
            treeNode40.Name = "Fields";
            treeNode40.Text = "Fields";
            treeNode41.Name = "CustomModule";
            treeNode41.Text = "Custom module";
            treeNode42.Name = "Modules";
            treeNode42.Text = "Modules";
            treeNode43.Name = "MasterPageMinimal";
            treeNode43.Text = "Master page minimal";
            treeNode44.ImageKey = "MasterPage.gif";
            treeNode44.Name = "Pages";
            treeNode44.Text = "Pages";
            treeNode45.Name = "CustomWP";
            treeNode45.Text = "Custom web part";
            treeNode46.Name = "CustomWPWithActivator";
            treeNode46.Text = "Custom web part with feature activation";
            treeNode47.ImageKey = "WebPart.GIF";
            treeNode47.Name = "WebParts";
            treeNode47.Text = "Web parts";
            treeNode48.Name = "CustomActionGroup";
            treeNode48.Text = "Custom action group";
            treeNode49.Name = "CustomAction";
            treeNode49.Text = "Custom action";
            treeNode50.Name = "HideCustomActions";
            treeNode50.Text = "Hide custom action";
            treeNode51.ImageKey = "CustomAction.GIF";
            treeNode51.Name = "CustomActions";
            treeNode51.Text = "Custom actions";
            this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode30,
            treeNode33,
            treeNode38,
            treeNode40,
            treeNode42,
            treeNode44,
            treeNode47,
            treeNode51});
            this.treeView.SelectedImageIndex = 0;
            this.treeView.ShowLines = false;
            this.treeView.Size = new System.Drawing.Size(433, 292);
            this.treeView.TabIndex = 1;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "categories.png");
            this.imageList.Images.SetKeyName(1, "ContentType.GIF");
            this.imageList.Images.SetKeyName(2, "CustomAction.GIF");
            this.imageList.Images.SetKeyName(3, "DATA.GIF");
            this.imageList.Images.SetKeyName(4, "Field.GIF");
            this.imageList.Images.SetKeyName(5, "ListTemplate.gif");
            this.imageList.Images.SetKeyName(6, "MasterPage.gif");
            this.imageList.Images.SetKeyName(7, "Module.GIF");
            this.imageList.Images.SetKeyName(8, "WebPart.GIF");
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(370, 323);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "Select";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(12, 323);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // DialogElementSelector2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(457, 358);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.treeView);
            this.MinimumSize = new System.Drawing.Size(465, 385);
            this.Name = "DialogElementSelector2";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add new element";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TreeView treeView;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
