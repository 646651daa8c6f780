/*
 * Type converter for ResourceStringContainer values shown in a property grid. When the raw string
 * is a resource reference, the value expands into one child property per culture resource file
 * that ResourceHelper finds, sorted by culture name. Typed text is turned back into a new
 * container that keeps the current value's default resource file and feature folder. Conversion to
 * text goes through the base converter, after an Expanded flag is set on the grid context for
 * non-resource strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace SPVisualDev.VSAddin.Dialogs.PropertySheets
{
    public class ResourceExpandableObjectConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Orders culture files by culture name with string CompareTo, so the neutral culture,
        /// whose name is empty, sorts ahead of names such as "de-DE" and "en-US".
        /// </summary>
        private class ResourceCultureInfoComparer : IComparer<ResourceHelper.CultureFileInfo>
        {
            #region IComparer<ResourceHelper.CultureFileInfo> Members

            public int Compare(ResourceHelper.CultureFileInfo x, ResourceHelper.CultureFileInfo y)
            {
                return x.Culture.Name.CompareTo(y.Culture.Name);
            }

            #endregion
        }

        public override System.ComponentModel.PropertyDescriptorCollection  GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            ResourceStringContainer resourceStringContainer = value as ResourceStringContainer;
            IPropertySheet propertySheet = context.Instance as IPropertySheet;

            // Returning null gives a plain string no child rows, so only resource references
            // expand.
            if (!ResourceHelper.IsResourceString(resourceStringContainer.RawString))
                return null;

            //gets the list of possible files
            List<ResourceHelper.CultureFileInfo> files = ResourceHelper.GetAllAvailableCultures(resourceStringContainer.RawString, propertySheet.DefaultResourceFile, propertySheet.ParentFeatureFolder);
            ResourcePropertyDescriptor pd;

            // With no file found, a single read-only row whose label is the message shows the
            // problem in place of the culture list.
            if (files.Count == 0)
            {
                pd = new ResourcePropertyDescriptor("No default resource file could be found.", attributes);
                pd.SetReadOnlyFlag(true);
                return new PropertyDescriptorCollection(new ResourcePropertyDescriptor[] { pd });
            }

            
            files.Sort(new ResourceCultureInfoComparer());

            //the default collection
            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
            ArrayList descriptors = new ArrayList();

            //adds each file as a property description
            foreach (ResourceHelper.CultureFileInfo fileInfo in files)
            {
                // The neutral culture is labelled "(Default)"; any other label is the culture code
                // followed by its display name, such as "de-DE" plus the German display name.
                if (fileInfo.Culture.Name == String.Empty)
                    pd = new ResourcePropertyDescriptor("(Default)", attributes);
                else
                    pd = new ResourcePropertyDescriptor(fileInfo.Culture.Name + " " + fileInfo.Culture.DisplayName, attributes);

                // A file with no project item is still listed but cannot be edited.
                if(fileInfo.ProjectItem == null)
                    pd.SetReadOnlyFlag(true);

                descriptors.Add(pd);
            }

            foreach (PropertyDescriptor pd2 in descriptors) pdc.Add(pd2);

            return pdc;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string));
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The current value is read back through the property descriptor so that its
                // DefaultResourceFile and ParentFeatureFolder carry over; only the raw string
                // comes from the typed text.
                ResourceStringContainer container = context.PropertyDescriptor.GetValue(context.Instance) as ResourceStringContainer;
                string val = container.RawString;
                return new ResourceStringContainer(value as string, container.DefaultResourceFile, container.ParentFeatureFolder);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is ResourceStringContainer)
            {
                ResourceStringContainer stringContainer = value as ResourceStringContainer;

                if (!ResourceHelper.IsResourceString(stringContainer.RawString))
                {
                    // The context's concrete type is not known here, so its Expanded property is
                    // looked up and set through reflection.
                    context.GetType().GetProperty("Expanded").SetValue(context, true, null);
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
