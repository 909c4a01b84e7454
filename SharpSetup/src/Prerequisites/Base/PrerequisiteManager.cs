/*
 * One shared, process-wide registry. The host adds prerequisites to its collection, and
 * prerequisites report file progress through it to whoever subscribes to Progress. Tests clear the
 * collection before and after use because it outlives each run.
 */
using System;
using System.Collections.ObjectModel;

namespace SharpSetup.Prerequisites.Base
{
    /// <summary>
    /// Holds the prerequisites that the host registered and passes on their progress.
    /// </summary>
    public class PrerequisiteManager
    {
        static readonly PrerequisiteManager instance = new PrerequisiteManager();

        /// <summary>
        /// Private, so the static field holds the only instance.
        /// </summary>
        PrerequisiteManager()
        {
            Prerequisites = new Collection<IPrerequisite>();
        }

        public static PrerequisiteManager Instance
        {
            get { return instance; }
        }

        public Collection<IPrerequisite> Prerequisites
        {
            get;
            private set;
        }

        public event EventHandler<PrerequisiteProgressEventArgs> Progress;

        public void ReportProgress(object sender, string filename, int partsPerMillion)
        {
            raise(sender, new PrerequisiteProgressEventArgs() { Filename = filename, PartsPerMillion = partsPerMillion });
        }

        public void ReportProgress(object sender, string filename, string description)
        {
            raise(sender, new PrerequisiteProgressEventArgs() { Filename = filename, Description = description });
        }

        void raise(object sender, PrerequisiteProgressEventArgs e)
        {
            // Copied to a local first, so an unsubscription between the null check and the call
            // cannot leave a null delegate.
            EventHandler<PrerequisiteProgressEventArgs> handler = Progress;
            if (handler != null)
                handler(sender, e);
        }
    }
}
