/*
 * Shows one grid row per assembly from SpecialProject.GetIncludedAssemblies, with two tick
 * columns. On OK, the ticked names of each column are saved as one semicolon-separated string: the
 * WSP list goes into the project's global config and the build list into the user settings.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// The referenced assemblies of a project and whether each goes into its solution package or is
    /// copied when building (SpecialProject.GetIncludedAssemblies); OK writes the ticks back.
    /// </summary>
    public class DialogIncludedAssemblies : Form
    {
        /// <summary>
        /// One row of the grid: the assembly name and its two flags.
        /// </summary>
        public struct IncludeAssemblyStruct
        {
            public string Name;
            public bool IncludeInWSP;
            public bool IncludeWhenBuilding;
        }

        public DataGridView gridAssemblies = new DataGridView();

        public DialogIncludedAssemblies(SpecialProject specialProject)
        {
            this.Text = "Included assemblies - " + specialProject.Project.Name;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(480, 280);
            gridAssemblies.SetBounds(10, 10, 460, 220);
            // With no blank new row, every row's check cells hold a bool, so the casts on OK
            // succeed.
            gridAssemblies.AllowUserToAddRows = false;
            gridAssemblies.RowHeadersVisible = false;
            gridAssemblies.Columns.Add(new DataGridViewTextBoxColumn() { HeaderText = "Assembly", ReadOnly = true, Width = 220 });
            gridAssemblies.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "Include in WSP", Width = 110 });
            gridAssemblies.Columns.Add(new DataGridViewCheckBoxColumn() { HeaderText = "Include when building", Width = 110 });
            foreach (IncludeAssemblyStruct assembly in specialProject.GetIncludedAssemblies())
                gridAssemblies.Rows.Add(assembly.Name, assembly.IncludeInWSP, assembly.IncludeWhenBuilding);
            this.Controls.Add(gridAssemblies);

            DialogDebug.AddOKCancel(this, 245, delegate
            {
                // This commits a tick that is still being edited, so the last click is counted.
                gridAssemblies.EndEdit();
                List<string> inWSP = new List<string>(), whenBuilding = new List<string>();
                foreach (DataGridViewRow row in gridAssemblies.Rows)
                {
                    if ((bool)row.Cells[1].Value) inWSP.Add((string)row.Cells[0].Value);
                    if ((bool)row.Cells[2].Value) whenBuilding.Add((string)row.Cells[0].Value);
                }
                // For example, ticks on A and C give "A;C", and no ticks give an empty string.
                Common.SetProjectGlobalConfigKey(specialProject.Project, "IncludedAssemblies", string.Join(";", inWSP.ToArray()), true);
                specialProject.SetUserSettingsValue("IncludedReferencedAssemblies", string.Join(";", whenBuilding.ToArray()), true);
            });
        }
    }
}
