/*
 * Holds the archive and output directories and a collection of suggested file locations. The
 * constructor creates that collection empty rather than leaving it null.
 */
using System.Collections.Generic;

namespace SharpSetup.Prerequisites.Base
{
    public class RuntimeContext
    {
        public RuntimeContext()
        {
            SuggestedLocations = new List<SuggestedFileLocation>();
        }

        public string ArchiveDirectory
        {
            get;
            set;
        }

        public string OutputDirectory
        {
            get;
            set;
        }

        public ICollection<SuggestedFileLocation> SuggestedLocations
        {
            get;
            set;
        }
    }
}
