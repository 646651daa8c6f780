using System;
using System.ComponentModel;

namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    /// <summary>
    /// One culture row of a resource string in the property grid. The display name is "(Default)"
    /// or begins with the culture name, and the row reads and writes that culture's value of the
    /// ResourceStringContainer it belongs to.
    /// </summary>
    internal class ResourcePropertyDescriptor : PropertyDescriptor
    {
        private bool m_read_only;

        public ResourcePropertyDescriptor(string DisplayName, Attribute[] attributes) : base(DisplayName, attributes)
        {
        }

        public void SetReadOnlyFlag(bool ReadOnly)
        {
            m_read_only = ReadOnly;
        }

        private string Culture
        {
            get { return Name == "(Default)" ? string.Empty : Name.Split(' ')[0]; }
        }

        public override Type ComponentType { get { return typeof(ResourceStringContainer); } }
        public override bool IsReadOnly { get { return m_read_only; } }
        public override Type PropertyType { get { return typeof(string); } }
        public override bool CanResetValue(object component) { return false; }
        public override void ResetValue(object component) { }
        public override bool ShouldSerializeValue(object component) { return false; }

        public override object GetValue(object component)
        {
            return ((ResourceStringContainer)component).GetValue(Culture);
        }

        public override void SetValue(object component, object value)
        {
            ((ResourceStringContainer)component).SetValue(Culture, value as string);
            OnValueChanged(component, EventArgs.Empty);
        }
    }
}
