using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace SPVisualDev.Services
{
    /// <summary>
    /// Helpers of the service. The add-in has its own, internal SPVisualDev.Common.
    /// </summary>
    internal static class Common
    {
        /// <summary>
        /// Returns the value of an attribute, found by name in a case insensitive manner, or an
        /// empty string when the element has no such attribute.
        /// </summary>
        public static string GetXmlAttribute(XmlElement element, string AttributeName)
        {
            foreach (XmlAttribute att in element.Attributes)
            {
                if (string.Compare(att.Name, AttributeName, true) == 0)
                    return att.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads every public readable property of a SharePoint object into a dictionary of
        /// name and text. A property that throws when read is shown with the error's message.
        /// </summary>
        public static object GetPropertiesFromObject(object spObject)
        {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            foreach (PropertyInfo property in spObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0) continue;
                try
                {
                    object value = property.GetValue(spObject, null);
                    properties[property.Name] = value == null ? string.Empty : value.ToString();
                }
                catch (Exception ex)
                {
                    properties[property.Name] = (ex.InnerException ?? ex).Message;
                }
            }
            return properties;
        }
    }
}
