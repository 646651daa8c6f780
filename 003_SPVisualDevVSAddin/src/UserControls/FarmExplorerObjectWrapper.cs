/*
 * Shows a farm object in a property grid as read-only Type and URL fields plus an expandable list
 * of its string properties. The constructor stores a string-to-string dictionary as
 * ObjectProperties. The nested converter turns each dictionary key into a property descriptor.
 * Each descriptor then reads its value back from the same dictionary by key, with no editing,
 * resetting or serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace SPVisualDev.VSAddin.UserControls
{
    public class FarmExplorerObjectWrapper
    {
        /// <summary>
        /// Only ObjectProperties is set here; Type and URL stay null until assigned.
        /// </summary>
        public FarmExplorerObjectWrapper(IDictionary<string, string> Properties)
        {
            ObjectProperties = Properties;
        }

        private string type;
        [Category("Properties")]
        [ReadOnly(true)]
        [Description("Object type")]
        [RefreshProperties(RefreshProperties.None)]
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        private string url;
        [Category("Properties")]
        [RefreshProperties(RefreshProperties.None)]
        [ReadOnly(true)]
        [Description("URL")]
        public string URL
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Typed as object, but ExpandablePropertyCollection and ExpandablePropertyDescriptor cast
        /// it back to IDictionary&lt;string, string&gt;.
        /// </summary>
        private object objectProps;
        [Description("Object properties")]
        [RefreshProperties(RefreshProperties.None)]
        [TypeConverter(typeof(ExpandablePropertyCollection))]
        [DisplayName("Object properties")]
        [Category("Properties")]
        public object ObjectProperties
        {
            get { return objectProps; }
            set { objectProps = value; }
        }

        #region Nested Classes

        // this class is the type converter for the properties grid
        public class ExpandablePropertyCollection : ExpandableObjectConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            /// <summary>
            /// The value must be an IDictionary&lt;string, string&gt;, because the cast result is
            /// enumerated without a null check. A dictionary with keys "Name" and "Id" yields two
            /// descriptors named "Name" and "Id", in enumeration order. The grid's attributes are
            /// passed through to each descriptor.
            /// </summary>
            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                IDictionary<string, string> propTable = value as IDictionary<string, string>;

                List<PropertyDescriptor> propertyDescriptors = new List<PropertyDescriptor>();

                ExpandablePropertyDescriptor prop;
                foreach (KeyValuePair<string, string> prp in propTable)
                {
                    prop = new ExpandablePropertyDescriptor(prp.Key, attributes);
                    propertyDescriptors.Add(prop);
                }

                return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
            }

            public override string ToString()
            {
                return "(expand)";
            }
        }


        public class ExpandablePropertyDescriptor : PropertyDescriptor
        {
            public ExpandablePropertyDescriptor(string Name, Attribute[] attributes) : base(Name, attributes) { }
            public override bool CanResetValue(object component)
            {
                return false;
            }

            /// <summary>
            /// Matches the object GetValue receives: the dictionary itself, not the wrapper.
            /// </summary>
            public override Type ComponentType
            {
                get { return typeof(IDictionary<string, string>); }
            }

            /// <summary>
            /// Looks up the descriptor's Name as a key, so a key missing from the dictionary shows
            /// as null rather than throwing.
            /// </summary>
            public override object GetValue(object component)
            {
                IDictionary<string, string> itable = component as IDictionary<string, string>;
                if (itable.ContainsKey(this.Name))
                    return itable[this.Name];
                return null;
            }

            /// <summary>
            /// Together with CanResetValue false and the empty SetValue and ResetValue, this keeps
            /// every entry display-only in the grid.
            /// </summary>
            public override bool IsReadOnly
            {
                get { return true; }
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }

            public override void ResetValue(object component)
            {}

            public override void SetValue(object component, object value)
            {}

            /// <summary>
            /// Returning false means no entry is ever reported as changed from a default.
            /// </summary>
            public override bool ShouldSerializeValue(object component)
            {
                return false;
            }
        }

        #endregion
    }
}
