/*
 * Holds one display string that is either literal text or a reference to a .resx resource, and
 * gives per-culture access to its value. GetValue resolves a reference through ResourceHelper,
 * reads the matching culture file beside the resolved default file and caches the result per
 * culture. SetValue writes into the same cache and marks that culture as changed. The change map
 * drives HasUnsavedChanges and GetAllCultureValues(true), so a caller can write back only the
 * edited cultures. Assigning RawString throws away both the cache and the change marks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;

namespace SPVisualDev
{

    class ResourceStringContainer
    {

        //Persistet vars
        private EnvDTE.ProjectItem m_parent_feature_folder;
        private string m_default_resource_file;

        //Cached vars
        Dictionary<string, bool> m_culture_strings_changes_map = new Dictionary<string, bool>();
        /// <summary>
        /// Maps a culture name to its cached value; entries come from resource files read by
        /// GetValue or from SetValue.
        /// </summary>
        Dictionary<string, string> m_culture_to_string_map = new Dictionary<string, string>();

        private string m_raw_string = null;

        public ResourceStringContainer(string RawString, string DefaultResourceFile, EnvDTE.ProjectItem ParentFeatureFolder)
        {
            // Assigned through the property so the caches start out empty.
            this.RawString = RawString;
            m_default_resource_file = DefaultResourceFile;
            m_parent_feature_folder = ParentFeatureFolder;
        }

        public string RawString
        {
            get { return m_raw_string; }
            set
            {
                m_raw_string = value;
                InvalidateCahe();
            }
        }

        public string DefaultResourceFile
        {
            get { return m_default_resource_file; }
            set { m_default_resource_file = value; }
        }

        public bool IsResourceReadOnly { get; private set; }

        public EnvDTE.ProjectItem ParentFeatureFolder
        {
            get { return m_parent_feature_folder; }
        }

        public bool HasUnsavedChanges
        {
            get { return m_culture_strings_changes_map.ContainsValue(true); }
            // Setting false forgets every change mark. Setting true marks each culture currently
            // in the value cache as changed, so a later GetAllCultureValues(true) returns all
            // cached cultures.
            set { if (!value)
            {
                m_culture_strings_changes_map = new Dictionary<string, bool>();
            } else
                {
                    m_culture_strings_changes_map = new Dictionary<string, bool>();
                    foreach (string key in m_culture_to_string_map.Keys)
                    {
                        m_culture_strings_changes_map.Add(key, true);}
                }

            }
        }

        public IDictionary<string, string> GetAllCultureValues(bool ChangesOnly)
        {
            Dictionary<string, string> _ret = new Dictionary<string, string>();

            foreach ( KeyValuePair<string, string> kvp in m_culture_to_string_map )
            {
                if (ChangesOnly)
                {
                    // A culture with no entry in the change map counts as unchanged and is
                    // skipped.
                    if (!m_culture_strings_changes_map.ContainsKey(kvp.Key) || !m_culture_strings_changes_map[kvp.Key])
                        continue;
                }

                _ret.Add(kvp.Key, kvp.Value);
            }

            return _ret;
        }

        public string GetValue(string Culture)
        {
            string Value = null;

            if (Culture == null)
                Culture = String.Empty;

            // Literal text has no cultures, so the raw string is returned whatever culture is
            // asked for.
            if (!ResourceHelper.IsResourceString(RawString))
                return RawString;
            else
            {

                if ( ! m_culture_to_string_map.ContainsKey(Culture))
                {
                    ResourceKeyInfo rki = ResourceHelper.ResolveRawStringDefinition(RawString, m_default_resource_file, m_parent_feature_folder);

                    // A reference that resolves to no project item is marked read-only; this flag
                    // is refreshed only on a cache miss.
                    if ( rki.ProjectItem == null )
                        this.IsResourceReadOnly = true;
                    else
                        this.IsResourceReadOnly = false;

                    if (!String.IsNullOrEmpty(rki.Path))
                    {
                        string _resource_base = System.IO.Path.GetDirectoryName(rki.Path);
                        string _resource_filename = System.IO.Path.GetFileNameWithoutExtension(rki.Path);

                        // Culture files sit beside the default file. For a resolved Feature.resx
                        // and culture "de-DE", the file read is Feature.de-DE.resx in the same
                        // folder, and the neutral culture reads Feature.resx itself.
                        if (Culture != String.Empty)
                            _resource_filename = _resource_filename + "." + Culture + ".resx";
                        else
                            _resource_filename = _resource_filename + ".resx";

                        if (System.IO.File.Exists(_resource_base + "\\" + _resource_filename))
                        {
                            using (ResXResourceSet rs = new ResXResourceSet(_resource_base + "\\" + _resource_filename))
                            {
                                Value = rs.GetString(rki.ResourceKey);
                            }

                            // A culture is cached only when its file exists, even if the key is
                            // absent and the value is null. When the path or file is missing
                            // nothing is cached, so the next call resolves again and still returns
                            // null.
                            m_culture_to_string_map.Add(Culture, Value);
                        }
                    }
                }
                else
                {
                    Value = m_culture_to_string_map[Culture];
                }

                return Value;

            }

        }

        public void SetValue(string Culture, string Value)
        {
            if (Culture == null)
                Culture = String.Empty;

            // No literal check is made here: the value is cached and marked changed, though
            // GetValue keeps returning RawString for literal text.
            if (!m_culture_to_string_map.ContainsKey(Culture))
                m_culture_to_string_map.Add(Culture, Value);
            else
                m_culture_to_string_map[Culture] = Value;

            if (!m_culture_strings_changes_map.ContainsKey(Culture))
            {
                m_culture_strings_changes_map.Add(Culture, true);
            }
            else
            {
                m_culture_strings_changes_map[Culture] = true;
            }
        }

        public override string ToString()
        {
            return RawString;
        }

        /// <summary>
        /// Clearing the change marks as well means edits made with SetValue are dropped whenever
        /// RawString is reassigned.
        /// </summary>
        public void InvalidateCahe()
        {
            m_culture_to_string_map = new Dictionary<string, string>();
            HasUnsavedChanges = false;
        }
    }
}
