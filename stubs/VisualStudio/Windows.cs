// Stand-in for Visual Studio's tool windows (EnvDTE80.Windows2.CreateToolWindow2): the add-in's
// control is created from its assembly and shown in a plain window of its own.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace VisualStudio
{
    [Automation(typeof(EnvDTE.Windows), typeof(EnvDTE80.Windows2))]
    public class VsWindows : List<VsWindow>
    {
        public VsWindow CreateToolWindow2(object Addin, string Assembly, string Class, string Caption, string GuidPosition, ref object ControlObject)
        {
            Control control = (Control)System.Reflection.Assembly.LoadFrom(Assembly).CreateInstance(Class, false, BindingFlags.Default, null, null, null, null);
            control.Dock = DockStyle.Fill;
            Form form = new Form { Text = Caption, ClientSize = new System.Drawing.Size(400, 500) };
            form.Controls.Add(control);
            ControlObject = control;
            VsWindow window = new VsWindow { Form = form };
            Add(window);
            return window;
        }
    }

    [Automation(typeof(EnvDTE.Window))]
    public class VsWindow
    {
        public Form Form { get; set; }
        public string Caption { get { return Form.Text; } }
        public bool Visible { get { return Form.Visible; } set { Form.Visible = value; } }
    }
}
