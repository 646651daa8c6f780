/*
 * Reads content type metadata from a SharePoint site, or from the farm's built-in content type
 * feature, and returns it as XML strings. Each method builds an element tree on a private
 * XmlDocument without attaching it, and returns the root element's OuterXml. The site-based
 * methods open the site and its web inside using blocks, so both are disposed before the method
 * returns. GetContentTypesData is the most involved: it gathers the field IDs of ancestor content
 * types so that only the content type's own fields come out as FieldRef and Field elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Globalization;

namespace SPVisualDev.Services
{
    public class ContentTypes
    {

        /// <summary>
        /// Namespace given to the ContentType, FieldRefs, FieldRef and Field elements in
        /// GetContentTypesData, matching the SharePoint feature element schema.
        /// </summary>
        public const string C_MS_SHAREPOINT_XMLNS = "http://schemas.microsoft.com/sharepoint/";
        public const string C_MS_SHAREPOINT_EVENTS_NS = "http://schemas.microsoft.com/sharepoint/events";

        public static string GetContentTypeGroups(string Url)
        {
            XmlDocument xd = new XmlDocument();
            XmlElement xo = xd.CreateElement("ContentTypeGroups");

            using (SPSite ss = new SPSite(Url))
            {
                using (SPWeb sw = ss.OpenWeb())
                {
                    SPContentTypeCollection ct = sw.ContentTypes;
                    List<string> strGroups = new List<string>();
                    // Collects distinct group names in the order they first appear, so three
                    // content types sharing one group still yield a single Group element.
                    foreach (SPContentType ctx in ct)
                    {
                        if (!strGroups.Contains(ctx.Group))
                            strGroups.Add(ctx.Group);
                    }

                    foreach (string grp in strGroups)
                    {
                        XmlElement xctg = xd.CreateElement("Group");
                        xctg.SetAttribute("Name", grp);
                        xo.AppendChild(xctg);
                    }

                }
            }

            return xo.OuterXml;
        }

        public static string GetContentTypesByGroup(string Url,string Group)
        {
            XmlDocument xd = new XmlDocument();
            XmlElement xo = xd.CreateElement("ContentTypes");

            using (SPSite ss = new SPSite(Url))
            {
                using (SPWeb sw = ss.OpenWeb())
                {
                    SPContentTypeCollection ct = sw.ContentTypes;
                    List<SPContentType> strGroups = new List<SPContentType>();
                    foreach (SPContentType ctx in ct)
                    {
                        // The match is exact and case-sensitive through string equality, so an
                        // unknown group yields an empty ContentTypes element.
                        if (ctx.Group == Group && !strGroups.Contains(ctx))
                            strGroups.Add(ctx);
                    }

                    foreach (SPContentType ctt in strGroups)
                    {
                        XmlElement xct = xd.CreateElement("ContentType");
                        xct.SetAttribute("Id", ctt.Id.ToString());
                        xct.SetAttribute("Name", ctt.Name);
                        xo.AppendChild(xct);
                    }

                }
            }

            return xo.OuterXml;
        }



        public static string GetContentTypesData(string Url, string Name)
        {
            XmlDocument xd = new XmlDocument();
            XmlElement xo = xd.CreateElement("ContentTypeData");


            using (SPSite ss = new SPSite(Url))
            {
                using (SPWeb sw = ss.OpenWeb())
                {
                    SPContentType ctx = sw.ContentTypes[Name];

                   
                    XmlElement xct = xd.CreateElement("ContentType", C_MS_SHAREPOINT_XMLNS);
                    xct.SetAttribute("ID", ctx.Id.ToString());
                    xct.SetAttribute("Name", ctx.Name);
                    xct.SetAttribute("Description", ctx.Description);
                    xct.SetAttribute("Group", ctx.Group);


                    // Walks up the parent chain and records each ancestor field ID once. The walk
                    // stops at the content type named System without reading its fields, so fields
                    // defined by System itself are not excluded below.
                    SPContentType psx = ctx.Parent;
                    Hashtable Ids = new Hashtable();
                    if (psx != null)
                    {
                        while (psx.Name != "System")
                        {
                            foreach (SPField sf in psx.Fields)
                                if (!Ids.ContainsKey(sf.Id)) Ids.Add(sf.Id, true);
                            psx = psx.Parent;
                        }

                    }


                    
                    List<XmlElement> fsf = new List<XmlElement>();




                    XmlElement frefs = xd.CreateElement("FieldRefs", C_MS_SHAREPOINT_XMLNS);
                    
                    foreach (SPField sf in ctx.Fields)
                    {
                            // psx is non-null here only when ctx had a parent, since the loop
                            // above ends on the System type, and in that case any field found in
                            // an ancestor is skipped. Example: if ctx has fields A, B and C and
                            // its parent chain defines A, only B and C are written.
                            if (psx!= null && Ids.ContainsKey(sf.Id))
                            {
                                continue;
                            }
                            else
                            {
                                XmlElement fref = xd.CreateElement("FieldRef", C_MS_SHAREPOINT_XMLNS);
                                fref.SetAttribute("ID", sf.Id.ToString());
                                fref.SetAttribute("Name", sf.InternalName);
                                frefs.AppendChild(fref);

                                // Copies every attribute of the root of the field's schema onto a
                                // new Field element, except Customization and Version. Child
                                // elements of the schema are not copied.
                                XmlDocument xsf = new XmlDocument();
                                xsf.LoadXml(sf.SchemaXml);
                                XmlElement fsfx = xd.CreateElement("Field", C_MS_SHAREPOINT_XMLNS);

                                foreach (XmlAttribute xa in xsf.DocumentElement.Attributes)
                                {
                                    if (xa.Name == "Customization" || xa.Name == "Version")
                                        continue;
                                    fsfx.SetAttribute(xa.Name, xa.Value);
                                }
                                fsf.Add(fsfx);
                            }
                    }

                    xct.AppendChild(frefs);
                    xo.AppendChild(xct);

                    // Field definitions gathered in fsf are appended only now, so the output holds
                    // ContentType followed by a sibling Fields element. Fields itself is created
                    // without the SharePoint namespace.
                    XmlElement fields = xd.CreateElement("Fields");
                    foreach (XmlElement fx in fsf)
                    {
                        fields.AppendChild(fx);
                    }
                    xo.AppendChild(fields);
                }
            }

            return xo.OuterXml;
        }



        public static string GetAllBuiltInContentTypes()
        {
            XmlDocument xd = new XmlDocument();
            XmlElement xo = xd.CreateElement("ContentTypes");


            // Reads the farm-wide definition of the feature named ctypes and lists only its
            // ContentType elements for the current culture. The XML attribute ID is written out as
            // Id.
            SPFeatureDefinition fdf = SPFarm.Local.FeatureDefinitions["ctypes"];

            foreach (SPElementDefinition spx in fdf.GetElementDefinitions(CultureInfo.CurrentCulture))
            {
                if (spx.ElementType == "ContentType")
                {
                    XmlElement xe0 = xd.CreateElement("ContentType");
                    xe0.SetAttribute("Name", Common.GetXmlAttribute(spx.XmlDefinition as XmlElement, "Name"));
                    xe0.SetAttribute("Id", Common.GetXmlAttribute(spx.XmlDefinition as XmlElement, "ID"));
                    xo.AppendChild(xe0);
                }
            }





            return xo.OuterXml;
        }
    }
}
