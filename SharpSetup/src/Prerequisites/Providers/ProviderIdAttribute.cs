using System;

namespace SharpSetup.Prerequisites.Providers
{
    /// <summary>
    /// The name by which a file's provider node refers to the provider class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ProviderIdAttribute : Attribute
    {
        public string Id
        {
            get;
            set;
        }

        public ProviderIdAttribute(string id)
        {
            Id = id;
        }
    }
}
