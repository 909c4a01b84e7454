/*
 * Carries a question raised for a prerequisite, named by class and id, and a slot where a handler
 * puts its answer. Both are untyped objects.
 */
using System;

namespace SharpSetup.Prerequisites.Base
{
    public class QueryEventArgs : EventArgs
    {
        public string PrerequisiteClass
        {
            get;
            set;
        }

        public string PrerequisiteId
        {
            get;
            set;
        }

        public object Question
        {
            get;
            set;
        }

        public object Answer
        {
            get;
            set;
        }
    }
}
