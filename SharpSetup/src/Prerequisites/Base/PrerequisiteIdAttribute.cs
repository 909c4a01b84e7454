/*
 * Attribute for classes that carries an id and a display name. By default it can appear at most
 * once on a class.
 */
using System;

namespace SharpSetup.Prerequisites.Base
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PrerequisiteIdAttribute : Attribute
    {
        public string Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public PrerequisiteIdAttribute(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
