/*
 * Exposes three fixed query identifiers. Each getter builds a new Guid from the same literal on
 * every call, so the values compare equal across calls.
 */
using System;

namespace SharpSetup.Prerequisites.Base
{
    public class StandardQueries
    {
        public static Guid Instantiate
        {
            get { return new Guid("{1A7AEB1E-254D-47EA-A4D7-47CE868D548F}"); }
        }

        public static Guid Download
        {
            get { return new Guid("{A358BEF6-68D8-4C29-B89E-2F27D09A61DC}"); }
        }

        public static Guid Install
        {
            get { return new Guid("{E4282D27-A0A0-4385-BBBE-58C532120EDC}"); }
        }
    }
}
