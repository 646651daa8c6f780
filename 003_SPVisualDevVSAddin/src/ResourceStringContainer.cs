/*
 * Caches the per-culture text of one raw string that may point to a resource entry, reading values
 * lazily from .resx files located through ResourceHelper and tracking which cultures were edited.
 * GetValue resolves the raw string, reads the matching culture file once and stores the result in
 * a culture-keyed map. SetValue writes into that same map and flags the culture as changed.
 * Assigning RawString clears both maps, so cached values and change flags belong to the current
 * raw string. GetAllCultureValues and HasUnsavedChanges read the change flags so callers can find
 * what needs saving.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Resources.Tools;
using System.CodeDom;
using System.IO;
using System.Collections;
using EnvDTE;
using EnvDTE80;

namespace SPVisualDev.VSAddin
{
    /// <summary>
    /// Container for resource string, used to cache values and monitor changes
    /// </summary>
    internal class ResourceStringContainer
    {
        #region private members
        private ProjectItem m_parent_feature_folder;
        private string m_default_resource_file;
        private bool m_is_resource_read_only;

        /// <summary>
        /// Culture name to changed flag. An entry set to true marks a value written by SetValue or
        /// forced by the HasUnsavedChanges setter. The empty string is the neutral culture.
        /// </summary>
        Dictionary<string, bool> m_culture_strings_changes_map = new Dictionary<string, bool>();
        /// <summary>
        /// Cached value per culture. An entry can be null when the .resx file exists but has no
        /// such key.
        /// </summary>
        Dictionary<string, string> m_culture_to_string_map = new Dictionary<string, string>();
        private string m_raw_string = null;
        #endregion private members

        #region Constructor
        /// <summary>
        /// IsResourceReadOnly stays false until the first uncached GetValue call resolves the
        /// resource.
        /// </summary>
        public ResourceStringContainer(string RawString, string DefaultResourceFile, ProjectItem ParentFeatureFolder)
        {
            m_raw_string = RawString;
            m_default_resource_file = DefaultResourceFile;
            m_parent_feature_folder = ParentFeatureFolder;
        }
        #endregion Constructor

        #region public members
        /// <summary>
        /// Raw string
        /// </summary>
        public string RawString
        {
            get
            {
                return m_raw_string;
            }
            set
            {
                m_raw_string = value;
                // Cached values belonged to the previous key, so both values and change flags are
                // dropped.
                InvalidateCahe();
            }
        }

        /// <summary>
        /// Default resource file
        /// </summary>
        public string DefaultResourceFile
        {
            get
            {
                return m_default_resource_file;
            }
            set
            {
                // The cache is not cleared here, so values already cached still come from the
                // previous file.
                m_default_resource_file = value;
            }
        }

        /// <summary>
        /// Resource file read-only property
        /// </summary>
        public bool IsResourceReadOnly
        {
            get { return m_is_resource_read_only; }
            private set { m_is_resource_read_only = value; }
        }

        /// <summary>
        /// Parent feature folder
        /// </summary>
        public ProjectItem ParentFeatureFolder
        {
            get
            {
                return m_parent_feature_folder;
            }
        }

        /// <summary>
        /// Indicator, that this container has unsaved changes
        /// </summary>
        public bool HasUnsavedChanges
        {
            get
            {
                // An empty map gives false.
                return m_culture_strings_changes_map.ContainsValue(true);
            }
            set
            {
                if (value == false)
                {
                    m_culture_strings_changes_map = new Dictionary<string, bool>();
                }
                else
                {
                    // Marks every culture currently cached, including ones only loaded by
                    // GetValue. Cultures never cached stay unflagged.
                    m_culture_strings_changes_map = new Dictionary<string, bool>();
                    foreach (string culture in m_culture_to_string_map.Keys)
                    {
                        m_culture_strings_changes_map.Add(culture, true);
                    }
                }
            }
        }

        /// <summary>
        /// Gets all cached values
        /// </summary>
        /// <param name="ChangesOnly"></param>
        /// <returns></returns>
        public IDictionary<string, string> GetAllCultureValues(bool ChangesOnly)
        {
            Dictionary<string, string> ResultMap = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> _pair in m_culture_to_string_map)
            {
                // With ChangesOnly, a culture missing from the change map or flagged false is
                // skipped. For example, cached {"", "de"} with flags {"de": true} returns only
                // "de".
                if (ChangesOnly)
                {
                    if (m_culture_strings_changes_map.ContainsKey(_pair.Key))
                    {
                        if (m_culture_strings_changes_map[_pair.Key] == false)
                            continue;
                    }
                    else
                        continue;
                }
                ResultMap.Add(_pair.Key, _pair.Value);
            }
            return ResultMap;
        }

        /// <summary>
        /// Gets string value for the given culture
        /// </summary>
        /// <param name="Culture"></param>
        /// <returns></returns>
        public string GetValue(string Culture)
        {
            string ResultString = null;
            // Null is mapped to the neutral key, as in SetValue, so both methods reach the same
            // cache entry.
            if (Culture == null) Culture = string.Empty;

            #region Not a resource string - RETURN early
            // Plain text is returned as it is and is never cached.
            if (!ResourceHelper.IsResourceString(m_raw_string))
                return m_raw_string;
            #endregion Not a resource string - RETURN early

            #region Map already contains that culture
            if (!m_culture_to_string_map.ContainsKey(Culture))
            {
                bool isCultureFormatWasUsed = false;
                // Resolution is first tried without the culture. If it gives no path, it is
                // retried with the culture, and the flag records this so the culture suffix is not
                // added a second time below.
                var key_info = ResourceHelper.ResolveRawStringDefinition(m_raw_string, m_default_resource_file, m_parent_feature_folder);
                if (key_info.Path == null)
                {
                    key_info = ResourceHelper.ResolveRawStringDefinition(m_raw_string, m_default_resource_file, m_parent_feature_folder, Culture);
                    isCultureFormatWasUsed = true;
                }
                //if we have project folder (of resource file), it means that resource file is local project file, and readable
                //if we do not have folder this resource file is SharePoint resource file, and we are not able to talk to it
                //they are read-only
                IsResourceReadOnly = (key_info.ProjectItem == null) ? true : false;
                if (!String.IsNullOrEmpty(key_info.Path))
                {
                    string RawStringDefinitionFolder = Path.GetDirectoryName(key_info.Path);
                    string RawStringDefinitionFileName = Path.GetFileNameWithoutExtension(key_info.Path);
                    // The file name is rebuilt from the resolved path. For example,
                    // "C:\F\Res.resx" with culture "de" gives "Res.de.resx", and with the neutral
                    // culture gives "Res.resx". After a culture-specific resolution, only the
                    // extension is restored.
                    if (Culture != string.Empty && !isCultureFormatWasUsed)
                        RawStringDefinitionFileName = RawStringDefinitionFileName + "." + Culture + ".resx";
                    else
                        RawStringDefinitionFileName += ".resx";

                    // If the file is missing, nothing is cached and null is returned, so a later
                    // call repeats the resolution and the disk check.
                    if (File.Exists(RawStringDefinitionFolder + "\\" + RawStringDefinitionFileName))
                    {
                        using (ResXResourceSet resxCustom = new ResXResourceSet(RawStringDefinitionFolder + "\\" + RawStringDefinitionFileName))
                        {
                            ResultString = resxCustom.GetString(key_info.ResourceKey);
                        }
                        // This is reached only on a cache miss, so Add cannot hit a duplicate key.
                        // A null value is cached as well.
                        m_culture_to_string_map.Add(Culture, ResultString);
                    }
                }
            }
            else
            {
                // Values set through SetValue but not yet saved are returned from here, so edits
                // take priority over the file contents.
                ResultString = m_culture_to_string_map[Culture];
            }
            return ResultString;
            #endregion Map already contains that culture
        }

        /// <summary>
        /// Sets value for the given culture
        /// </summary>
        /// <param name="Culture"></param>
        /// <param name="Value"></param>
        public void SetValue(string Culture, string Value)
        {
            if (Culture == null) Culture = string.Empty;

            #region Save in cache
            // Overwrites any value that GetValue loaded from disk for this culture.
            if (!m_culture_to_string_map.ContainsKey(Culture))
                m_culture_to_string_map.Add(Culture, Value);
            else
                m_culture_to_string_map[Culture] = Value;

            // The culture is flagged even when the new value equals the old one.
            if (!m_culture_strings_changes_map.ContainsKey(Culture))
            {
                m_culture_strings_changes_map.Add(Culture, true);
            }
            else
            {
                m_culture_strings_changes_map[Culture] = true;
            }
            #endregion Save in cache
        }

        public override string ToString()
        {
            // Gives the unresolved raw string, not a culture value.
            return m_raw_string;
        }

        /// <summary>
        /// Invalidates cache of the current container
        /// </summary>
        public void InvalidateCahe()
        {
            // Values are cleared first; the HasUnsavedChanges setter then empties the change
            // flags, whose false branch does not depend on the cached values.
            m_culture_to_string_map = new Dictionary<string, string>();
            HasUnsavedChanges = false;
        }
        #endregion public members
    }
}
