/*
 * Attribute that holds a type plus either a path string or a node index. The two shorter
 * constructors pass on to the three-argument one, filling the missing part with null or -1. All
 * three values are read-only afterwards.
 */
namespace Devart.SytaTor
{
    using System;

    public class GroupAttribute : Attribute
    {
        private string path;
        private Type resourceClassType;
        private int index;

        /// <summary>
        /// A path-only attribute gets index -1, meaning no index was given.
        /// </summary>
        public GroupAttribute(Type srClassType, string path) : this(srClassType, path, -1)
        {
        }

        public GroupAttribute(Type srClassType, int index) : this(srClassType, null, index)
        {
        }

        public GroupAttribute(Type srClassType, string path, int nodeIndex)
        {
            this.index = -1;
            this.path = path;
            this.index = nodeIndex;
            this.resourceClassType = srClassType;
        }

        public string Path
        {
            get
            {
                return this.path;
            }
        }

        public int Index
        {
            get
            {
                return this.index;
            }
        }

        public Type ResourceClassType
        {
            get
            {
                return this.resourceClassType;
            }
        }
    }
}
