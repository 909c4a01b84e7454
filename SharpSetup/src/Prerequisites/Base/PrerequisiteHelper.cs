/*
 * Turns a file's provider element into a provider object. It looks up the class marked with the
 * matching ProviderIdAttribute, searching this assembly only, and builds it from the file and the
 * element.
 */
using System;
using System.Xml;
using SharpSetup.Prerequisites.Providers;

namespace SharpSetup.Prerequisites.Base
{
    public static class PrerequisiteHelper
    {
        public static IFileRetrieveProvider InstantiateFileRetrieveProvider(PrerequisiteFile file, XmlNode providerNode)
        {
            return (IFileRetrieveProvider)instantiate(typeof(IFileRetrieveProvider), file, providerNode);
        }

        public static IFileStoreProvider InstantiateFileStoreProvider(PrerequisiteFile file, XmlNode providerNode)
        {
            return (IFileStoreProvider)instantiate(typeof(IFileStoreProvider), file, providerNode);
        }

        /// <summary>
        /// Makes the provider class whose ProviderId is the node's name and that implements the
        /// wanted interface.
        /// </summary>
        static object instantiate(Type wanted, PrerequisiteFile file, XmlNode providerNode)
        {
            string name = providerNode.Attributes["name"].Value;
            foreach (Type type in typeof(PrerequisiteHelper).Assembly.GetTypes())
            {
                var attrs = type.GetCustomAttributes(typeof(ProviderIdAttribute), false);
                // One id may serve both directions, as 'local' does; the interface test picks the
                // class that fits, and the first match in GetTypes order wins.
                if (attrs.Length > 0 && ((ProviderIdAttribute)attrs[0]).Id == name && wanted.IsAssignableFrom(type))
                    return Activator.CreateInstance(type, file, providerNode);
            }
            // Reached for a name that no class claims, e.g. 'ftp'; the message carries the name.
            throw new ArgumentException("Unknown " + wanted.Name + " provider: " + name);
        }
    }
}
