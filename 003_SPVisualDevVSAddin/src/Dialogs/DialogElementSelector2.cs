/*
 * Exposes the selected tree node as its path of node texts, root category first.
 */
using System;
using System.Windows.Forms;

namespace SPVisualDev.VSAddin.Dialogs
{
    public partial class DialogElementSelector2 : Form
    {
        public DialogElementSelector2()
        {
            InitializeComponent();
        }

        public string[] SelectedElement
        {
            get
            {
                if(treeView.SelectedNode==null)
                    return null;

                string sFullPath = treeView.SelectedNode.FullPath;
                if (string.IsNullOrEmpty(sFullPath))
                    return null;

                string[] tabElements = sFullPath.Split('\\');
                // A root category such as "List templates" splits into one item and counts as no
                // selection, while "Survey" gives {"List templates", "Survey"}.
                if (tabElements.Length < 2)
                    return null;
                 return tabElements;
            }
        }
    }
}
