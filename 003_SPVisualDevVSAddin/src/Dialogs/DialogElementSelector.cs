namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// The "Add new element" selector as the feature editor uses it: SelectedItem is the kind of
    /// element of the chosen node's category (ListTemplate, ContentType, Module, ListInstance,
    /// CustomAction, WebPart, MasterPage or Field), null when no element node is chosen.
    /// </summary>
    public class DialogElementSelector : DialogElementSelector2
    {
        private string m_selected_item;

        /// <summary>The choice is kept on closing: Mono's tree view forgets its selection then.</summary>
        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            m_selected_item = SelectedItem;
            base.OnFormClosing(e);
        }

        public string SelectedItem
        {
            get
            {
                string[] element = SelectedElement;
                if (element == null) return m_selected_item;
                switch (element[0])
                {
                    case "List templates": return "ListTemplate";
                    case "List instances": return "ListInstance";
                    case "Content types": return "ContentType";
                    case "Fields": return "Field";
                    case "Modules": return "Module";
                    case "Pages": return "MasterPage";
                    case "Web parts": return "WebPart";
                    case "Custom actions": return "CustomAction";
                    default: return null;
                }
            }
        }
    }
}
