/*
 * Retrieves a file from local folders, or stores it into them, using either the provider's own
 * location elements or the context's suggestions. Retrieval returns the first path that exists.
 * Storing copies into every folder under the configured file's name.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SharpSetup.Prerequisites.Base;

namespace SharpSetup.Prerequisites.Providers
{
    /// <summary>
    /// Finds files in, and stores them into, local folders; %internal% stands for the archive
    /// directory.
    /// </summary>
    [ProviderId("local")]
    public class LocalFileProvider : IFileRetrieveProvider, IFileStoreProvider
    {
        PrerequisiteFile file;
        List<string> locations = new List<string>();
        string logicalFileName = "";

        public LocalFileProvider(PrerequisiteFile file, XmlNode providerNode)
        {
            var nm = new XmlNamespaceManager(providerNode.OwnerDocument.NameTable);
            nm.AddNamespace("prereq", "http://sharpsetup.eu/schemas/prerequisite/2011");
            if (providerNode.Attributes["logicalFilename"] != null)
                logicalFileName = providerNode.Attributes["logicalFilename"].Value;
            // The XPath is relative to the provider element, so only its direct location children
            // count.
            foreach (XmlNode locationNode in providerNode.SelectNodes("prereq:location", nm))
                locations.Add(locationNode.Attributes["path"].Value);
            this.file = file;
        }

        public FileDescriptor Get()
        {
            // Here each location is a file path; null when none exists.
            foreach (string location in getLocations(ProviderType.Retrieve))
                if (File.Exists(location))
                    return new FileDescriptor() { LocalPath = location, LogicalName = logicalFileName };
            return null;
        }

        public void StoreFile(string subFileId, string path)
        {
            foreach (string location in getLocations(ProviderType.Store))
            {
                // For storing, each location is a folder, created as needed, and an existing copy
                // is overwritten. The target name is the file's name, not the source's, so source
                // 'a' lands as 'setup.exe'.
                Directory.CreateDirectory(location);
                File.Copy(path, Path.Combine(location, file.Name), true);
            }
        }

        /// <summary>
        /// The node's locations, else the context's suggested ones for this file, as full paths;
        /// both '\' and '/' separate folders.
        /// </summary>
        IEnumerable<string> getLocations(ProviderType type)
        {
            // A copy, so the rewriting below leaves the parsed locations untouched; suggestions
            // are consulted only when the element listed none.
            var result = new List<string>(locations);
            if (result.Count == 0)
            {
                foreach (SuggestedFileLocation loc in file.Configuration.Context.SuggestedLocations)
                    if (loc.ProviderName == "local" && loc.LogicalFilename == file.Name && loc.ProviderType == type)
                        result.Add(loc.Location);
            }

            for (int i = 0; i < result.Count; i++)
            {
                // E.g. with archive '/tmp/ar', '%internal%\setup.exe' becomes '/tmp/ar\setup.exe',
                // then '/tmp/ar/setup.exe' where '/' separates folders. GetFullPath also resolves
                // relative paths against the current directory.
                string location = result[i].Replace("%internal%", file.Configuration.Context.ArchiveDirectory);
                result[i] = Path.GetFullPath(location.Replace('\\', Path.DirectorySeparatorChar));
            }
            return result;
        }
    }
}
