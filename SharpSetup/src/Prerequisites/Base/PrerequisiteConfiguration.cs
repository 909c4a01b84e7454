/*
 * Wraps a prerequisite's XML document together with the run mode and context it was given, and
 * answers XPath queries under a 'prereq' prefix bound to the schema namespace. Files parses the
 * document's file elements once and caches them. Translations come from the document first, then
 * from the prerequisite's built-in defaults.
 */
using System.Collections.Generic;
using System.Xml;

namespace SharpSetup.Prerequisites.Base
{
    /// <summary>
    /// A prerequisite's configuration document (root "prerequisite" holding the serialized
    /// prerequisite, its "files" and "translation" elements) with the mode and context it runs in.
    /// </summary>
    public class PrerequisiteConfiguration
    {
        /// <summary>
        /// In this class it is used only to reach the default texts when the document has no
        /// translation.
        /// </summary>
        PrerequisiteBase prerequisite;
        Dictionary<string, PrerequisiteFile> files;

        public PrerequisiteConfiguration(PrerequisiteBase prerequisite, string name, XmlDocument xml,
            PrerequisiteRunMode runMode, RuntimeContext context)
        {
            this.prerequisite = prerequisite;
            Name = name;
            Xml = xml;
            RunMode = runMode;
            Context = context;
        }

        public string Name
        {
            get;
            private set;
        }

        public XmlDocument Xml
        {
            get;
            private set;
        }

        public PrerequisiteRunMode RunMode
        {
            get;
            private set;
        }

        public RuntimeContext Context
        {
            get;
            private set;
        }

        /// <summary>
        /// The document's files by name, made on first use: PrerequisiteFile refuses the Extract
        /// mode, in which they are never read.
        /// </summary>
        public IDictionary<string, PrerequisiteFile> Files
        {
            get
            {
                // Built on first read and never refreshed, so file elements added to Xml
                // afterwards are not seen.
                if (files == null)
                {
                    files = new Dictionary<string, PrerequisiteFile>();
                    foreach (XmlNode fileNode in Xml.SelectNodes("/prereq:prerequisite/prereq:files/prereq:file", namespaces()))
                    {
                        var file = new PrerequisiteFile(fileNode, this);
                        // A later file element with the same name replaces the earlier one.
                        files[file.Name] = file;
                    }
                }
                return files;
            }
        }

        public string GetTranslation(string key)
        {
            // The first translation element whose key attribute matches wins; null when none does.
            foreach (XmlElement node in Xml.SelectNodes("/prereq:prerequisite/prereq:translation", namespaces()))
                if (node.GetAttribute("key") == key)
                    return node.InnerText;
            return null;
        }

        public string GetTranslationOrDefault(string key)
        {
            return GetTranslation(key) ?? prerequisite.TranslatableStrings[key];
        }

        XmlNamespaceManager namespaces()
        {
            // The document puts its elements in the schema namespace, so unprefixed XPath names
            // would match nothing; the prefix binds that namespace for every query.
            var nm = new XmlNamespaceManager(Xml.NameTable);
            nm.AddNamespace("prereq", "http://sharpsetup.eu/schemas/prerequisite/2011");
            return nm;
        }
    }
}
