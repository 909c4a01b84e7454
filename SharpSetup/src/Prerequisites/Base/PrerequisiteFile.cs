/*
 * Wraps one file element of a prerequisite XML definition. The constructor turns its provider
 * child elements into retrieve and store providers, chosen by run mode. Retrieve then asks each
 * retrieve provider in turn for a local file, and Store hands a file to every store provider.
 * RemoveBuildTimeProviders removes build-only provider elements from the XML; providers already
 * built stay in the collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using SharpSetup.Prerequisites.Providers;

namespace SharpSetup.Prerequisites.Base
{
    public class PrerequisiteFile
    {
        XmlNode fileNode;

        public PrerequisiteConfiguration Configuration
        {
            get;
            set;
        }

        /// <summary>
        /// Build mode takes only providers marked executeOn='build', both retrieve and store.
        /// Install mode takes every retrieve provider whatever its executeOn, and no store
        /// providers. Configure takes none. Any other mode throws.
        /// </summary>
        public PrerequisiteFile(XmlNode fileNode, PrerequisiteConfiguration config)
        {
            RetrieveProviders = new Collection<IFileRetrieveProvider>();
            StoreProviders = new Collection<IFileStoreProvider>();
            Configuration = config;
            this.fileNode = fileNode;
            var nm = new XmlNamespaceManager(fileNode.OwnerDocument.NameTable);
            nm.AddNamespace("prereq", "http://sharpsetup.eu/schemas/prerequisite/2011");
            // A file element without a name attribute makes this throw a NullReferenceException.
            Name = fileNode.Attributes["name"].Value;
            if (config.RunMode == PrerequisiteRunMode.Build)
            {
                foreach (XmlNode providerNode in fileNode.SelectNodes("prereq:provider[@executeOn='build' and @type='retrieve']", nm))
                    RetrieveProviders.Add(PrerequisiteHelper.InstantiateFileRetrieveProvider(this, providerNode));
                foreach (XmlNode providerNode in fileNode.SelectNodes("prereq:provider[@executeOn='build' and @type='store']", nm))
                    StoreProviders.Add(PrerequisiteHelper.InstantiateFileStoreProvider(this, providerNode));
            }
            else if (config.RunMode == PrerequisiteRunMode.Install)
            {
                foreach (XmlNode providerNode in fileNode.SelectNodes("prereq:provider[@type='retrieve']", nm))
                    RetrieveProviders.Add(PrerequisiteHelper.InstantiateFileRetrieveProvider(this, providerNode));
            }
            else if (config.RunMode != PrerequisiteRunMode.Configure)
                throw new Exception("PrerequisiteRunMode unknown");
        }

        public string Name
        {
            get;
            set;
        }

        public Collection<IFileRetrieveProvider> RetrieveProviders
        {
            get;
            set;
        }

        public Collection<IFileStoreProvider> StoreProviders
        {
            get;
            set;
        }

        /// <summary>
        /// Lazy: a provider is called only when the caller advances the enumeration, in collection
        /// order. Null results are skipped, so a caller taking First() stops at the first provider
        /// that delivers.
        /// </summary>
        public IEnumerable<FileDescriptor> Retrieve()
        {
            foreach (IFileRetrieveProvider provider in RetrieveProviders)
            {
                FileDescriptor path = provider.Get();
                if (path != null)
                    yield return path;
            }
        }

        public void Store(string subFileId, string path)
        {
            foreach (IFileStoreProvider provider in StoreProviders)
                provider.StoreFile(subFileId, path);
        }

        public void RemoveBuildTimeProviders()
        {
            var nm = new XmlNamespaceManager(fileNode.OwnerDocument.NameTable);
            nm.AddNamespace("prereq", "http://sharpsetup.eu/schemas/prerequisite/2011");
            // The selection is copied to a list first so that removing nodes does not disturb
            // iteration over the query result.
            foreach (XmlNode providerNode in fileNode.SelectNodes("prereq:provider[@executeOn='build']", nm).Cast<XmlNode>().ToList())
                providerNode.ParentNode.RemoveChild(providerNode);
        }
    }
}
