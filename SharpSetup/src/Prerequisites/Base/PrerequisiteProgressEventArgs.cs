/*
 * Reports progress of prerequisite work: a description, a filename and parts per million. The
 * constructor sets progress to -1 and leaves both strings null.
 */
using System;

namespace SharpSetup.Prerequisites.Base
{
    public class PrerequisiteProgressEventArgs : EventArgs
    {
        public PrerequisiteProgressEventArgs()
        {
            PartsPerMillion = -1;
            Description = null;
            Filename = null;
        }

        public string Description
        {
            get;
            set;
        }

        public string Filename
        {
            get;
            set;
        }

        public int PartsPerMillion
        {
            get;
            set;
        }
    }
}
