/*
 * Plain data holders for dependency sorting. DependencySortEntry pairs an IDependencySortProvider
 * with a list of reference names and a processed flag, and SortGroup holds a group name and
 * whether that group needs internal sorting.
 */
using System.Collections;
using System.Collections.Generic;

namespace Devart.SytaTor
{
    #region DependencySortEntry
    /// <summary>
    /// Contains information about a sort entry
    /// </summary>
    public class DependencySortEntry
    {
        #region Declaration

        private IDependencySortProvider sortableObject;
        /// <summary>
        /// Starts empty; callers add names through the mutable References list.
        /// </summary>
        private List<string> references;
        /// <summary>
        /// A plain flag that callers set and read; it starts false.
        /// </summary>
        private bool processed;

        #endregion

        #region Construction

        public DependencySortEntry(IDependencySortProvider sortableObject)
        {
            this.sortableObject = sortableObject;
            this.references = new List<string>();
        }

        #endregion

        #region Public Properties

        public IDependencySortProvider SortProvider
        {
            get { return this.sortableObject; }
        }

        public IList<string> References
        {
            get { return references; }
        }

        public bool Processed
        {
            get { return this.processed; }
            set { this.processed = value; }
        }

        #endregion
    }
    #endregion
    #region SortGroup
    public class SortGroup
    {
        private string groupName;

        public string Name
        {
            get { return groupName; }
        }

        /// <summary>
        /// The name is fixed at construction, but this flag stays settable afterwards.
        /// </summary>
        private bool needInternalSort;

        public bool NeedInternalSort
        {
            get { return needInternalSort; }
            set { needInternalSort = value; }
        }

        public SortGroup(string name, bool needInternalSort)
        {
            groupName = name;
            this.needInternalSort = needInternalSort;
        }
        
    }
	#endregion
}
