/*
 * Holds the settings for one schema copy: source and target connections, copy options, and the
 * list of items to copy. Its properties and accessors only store and return references, without
 * validating them or running the copy.
 */
using System.Collections.Generic;
using CopyModel;

namespace DatabaseCopy
{
    internal class SchemaCopyJob
    {
        #region Private

        private Devart.SytaTor.IDataConnectionSupport mSourceConnection;
        private Devart.SytaTor.IDataConnectionSupport mTargetConnection;
        private Devart.SytaTor.SchemaTools.CopyDatabase.CopyDatabaseOptions mOptions;
        private List<CopyItem> mCopyItems;

        #endregion Private

        public SchemaCopyJob()
        {
            // Starts with an empty list, so GetCopyItems returns null only after SetCopyItems is
            // given null.
            SetCopyItems(new List<CopyItem>());
        }

        #region Public

        public Devart.SytaTor.IDataConnectionSupport SourceConnection
        {
            get
            {
                return mSourceConnection;
            }
            set
            {
                mSourceConnection = value;
            }

        }

        public Devart.SytaTor.IDataConnectionSupport TargetConnection
        {
            get
            {
                return mTargetConnection;
            }
            set
            {
                mTargetConnection = value;
            }

        }

        public Devart.SytaTor.SchemaTools.CopyDatabase.CopyDatabaseOptions Options
        {
            get
            {
                return mOptions;
            }
            set
            {
                mOptions = value;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so callers that add or remove items change this job's
        /// items.
        /// </summary>
        public List<CopyItem> GetCopyItems()
        {
            return mCopyItems;
        }

        public void SetCopyItems(List<CopyItem> c)
        {
            // Keeps the caller's list, not a copy.
            this.mCopyItems = c;
        }

        #endregion Public


    }
}
