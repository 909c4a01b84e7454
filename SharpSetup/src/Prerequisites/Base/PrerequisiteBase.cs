using System.Collections.Generic;

namespace SharpSetup.Prerequisites.Base
{
    /// <summary>
    /// Base of every prerequisite: the host configures it, prepares it into a package at build
    /// time, and at install time checks, downloads and installs it.
    /// </summary>
    public abstract class PrerequisiteBase : IPrerequisite
    {
        protected PrerequisiteConfiguration configuration;

        public abstract void Download();

        public abstract void Install();

        public abstract void Prepare();

        public abstract string Name
        {
            get;
        }

        public abstract PrerequisiteStatus Status
        {
            get;
        }

        public string Id
        {
            get
            {
                var attrs = GetType().GetCustomAttributes(typeof(PrerequisiteIdAttribute), true);
                return ((PrerequisiteIdAttribute)attrs[0]).Id;
            }
        }

        public virtual void Initialize(PrerequisiteConfiguration pc)
        {
            configuration = pc;
        }

        public virtual string NameToInstall
        {
            get { return Name; }
        }

        public virtual string DefaultFileConfiguration
        {
            get { return "<files xmlns=\"http://sharpsetup.eu/schemas/prerequisite/2011\" />"; }
        }

        public virtual bool InitializationStatus
        {
            get { return true; }
        }

        /// <summary>
        /// Default texts by key; a new dictionary on each call, so derived classes add theirs.
        /// </summary>
        public virtual IDictionary<string, string> TranslatableStrings
        {
            get { return new Dictionary<string, string>(); }
        }
    }
}
