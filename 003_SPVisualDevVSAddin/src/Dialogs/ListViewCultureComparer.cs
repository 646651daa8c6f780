/*
 * Orders ListView rows by first-column text, ignoring case, keeping a row whose text is exactly
 * "Default" ahead of all others. For example: Default, de-DE, en-US.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>Sorts culture rows by culture name, the "Default" row first.</summary>
    public class ListViewCultureComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            string a = ((ListViewItem)x).SubItems[0].Text;
            string b = ((ListViewItem)y).SubItems[0].Text;
            // Equality is checked first, so two "Default" rows give 0 rather than -1.
            if (a == b) return 0;
            if (a == "Default") return -1;
            if (b == "Default") return 1;
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
