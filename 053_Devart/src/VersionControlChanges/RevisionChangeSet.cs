/*
 * Holds the details of one revision change in eight independent fields. Each field is read and
 * written through its own Get/Set method pair with no checks, so any mix of values, including
 * null, can be stored. Nothing is derived from the fields, and the order of calls does not matter.
 */
using System.Collections.Generic;
using Devart.SytaTor.VersionControl;

namespace VersionControlChanges
{
    internal class RevisionChangeSet
    {
        #region Accessors
        /// <summary>
        /// Stores the caller's reference rather than a copy, so later changes to that collection
        /// show through GetRevisions. A lazy sequence runs again each time it is enumerated.
        /// </summary>
        private IEnumerable<IRevision> revisions;
        public IEnumerable<IRevision> GetRevisions()
        {
            return this.revisions;
        }
        public void SetRevisions(IEnumerable<IRevision> value)
        {
            this.revisions = value;
        }
        /// <summary>
        /// Until SetChangeType is called, this holds the enum's zero value.
        /// </summary>
        private ChangeType changeType;
        public ChangeType GetChangeType()
        {
            return this.changeType;
        }
        public void SetChangeType(ChangeType value)
        {
            this.changeType = value;
        }
        /// <summary>
        /// Source and target revisions are set separately, and nothing checks that they differ.
        /// </summary>
        private IRevision targetRevision;
        public IRevision GetTargetRevision()
        {
            return this.targetRevision;
        }
        public void SetTargetRevision(IRevision value)
        {
            this.targetRevision = value;
        }
        /// <summary>
        /// Each string field stays null until its setter runs, and empty strings are kept as given.
        /// </summary>
        private string sourcePath;
        public string GetSourcePath()
        {
            return this.sourcePath;
        }
        public void SetSourcePath(string value)
        {
            this.sourcePath = value;
        }
        private string comment;
        public string GetComment()
        {
            return this.comment;
        }
        public void SetComment(string value)
        {
            this.comment = value;
        }
        private IRevision sourceRevision;
        public IRevision GetSourceRevision()
        {
            return this.sourceRevision;
        }
        public void SetSourceRevision(IRevision value)
        {
            this.sourceRevision = value;
        }
        private string branchName;
        public string GetBranchName()
        {
            return this.branchName;
        }
        public void SetBranchName(string value)
        {
            this.branchName = value;
        }
        private string authorName;
        public string GetAuthorName()
        {
            return this.authorName;
        }
        public void SetAuthorName(string value)
        {
            this.authorName = value;
        }
        #endregion
    }
}
