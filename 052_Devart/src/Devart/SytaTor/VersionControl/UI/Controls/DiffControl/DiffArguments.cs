/*
 * Carries the inputs for a diff: a source and a target, each given as a revision, path and name,
 * plus a revision sequence and a change type. Every property just stores or returns its field with
 * no checks, so null or mismatched values reach readers unchanged.
 */
using System.Collections.Generic;
using Devart.SytaTor.VersionControl;

namespace Devart.SytaTor.VersionControl.UI.Controls.DiffControl
{
    internal class DiffArguments
    {
        /// <summary>
        /// Keeps the reference it is given, not a copy, so later changes to that collection show
        /// through.
        /// </summary>
        private IEnumerable<IRevision> revisions;
        private ChangeType changeType;
        private IRevision sourceRevision;
        private string sourcePath;
        private string sourceName;
        private IRevision targetRevision;
        private string targetPath;
        private string targetName;

        public IEnumerable<IRevision> Revisions
        {
            get { return revisions; }
            set { revisions = value; }
        }

        public ChangeType ChangeType
        {
            get { return changeType; }
            set { changeType = value; }
        }

        public IRevision SourceRevision
        {
            get { return sourceRevision; }
            set { sourceRevision = value; }
        }

        public string SourcePath
        {
            get { return sourcePath; }
            set { sourcePath = value; }
        }

        public string SourceName
        {
            get { return sourceName; }
            set { sourceName = value; }
        }

        /// <summary>
        /// Target members mirror the source ones, and nothing here fills in a missing side or
        /// derives one value from another.
        /// </summary>
        public IRevision TargetRevision
        {
            get { return targetRevision; }
            set { targetRevision = value; }
        }

        public string TargetPath
        {
            get { return targetPath; }
            set { targetPath = value; }
        }

        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }
    }
}
