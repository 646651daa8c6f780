using System.Windows.Forms;

namespace SPVisualDev.VSAddin.Dialogs
{
    /// <summary>
    /// The referenced assemblies of a project and whether each goes into its solution package or is
    /// copied when building (SpecialProject.GetIncludedAssemblies).
    /// </summary>
    public class DialogIncludedAssemblies : Form
    {
        public struct IncludeAssemblyStruct
        {
            public string Name;
            public bool IncludeInWSP;
            public bool IncludeWhenBuilding;
        }
    }
}
