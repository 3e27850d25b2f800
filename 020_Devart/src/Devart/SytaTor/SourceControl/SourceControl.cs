/*
 * Implements the public source control operations. Commit, Undo, GetLatest, GetDependentObjects
 * and Refresh each pack their arguments into a parameter object and run the matching Internal
 * method through DoAction. That makes them run one at a time, lets them be cancelled, and sends
 * their errors to ErrorProvider. Subclasses supply GetLatest, Refresh and Commit, while Undo and
 * the dependency lookup use the algorithms built in the constructor. The ResolveConflict methods
 * call their Internal methods directly, outside that gate.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.Compare;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    internal abstract partial class SourceControl : ISourceControl, IDisposable //тут интерфейсные методы
    {
        /// <summary>
        /// Both properties are stored on Properties, the same object the undo and dependent-objects
        /// algorithms receive.
        /// </summary>
        public IProgressListener ProgressListener { get { return this.Properties.ProgressListener; } set { this.Properties.ProgressListener = value; } }
        public IErrorProvider ErrorProvider { get { return this.Properties.ErrorProvider; } set { this.Properties.ErrorProvider = value; } }


        public void Commit(IEnumerable<ComparisonObject> objects, string comment)
        {
            DoAction(CommitInternal, new CommitParams(objects, comment));
        }
        public void Undo(IEnumerable<ComparisonObject> objects)
        {
            DoAction(UndoInternal, new UndoParams(objects));
        }
        public void GetLatest(IEnumerable<ComparisonObject> objects)
        {
            DoAction(GetLatestInternal, new GetLatestParams(objects));
        }
        public ICollection<ISchemaComparisonObject> GetDependentObjects(IEnumerable<ComparisonObject> includedObjects, AlgorithmType algorithmType)
        {
            // The algorithm object is shared between calls, so its type is set before each run.
            // After a cancel, DoAction returns without throwing, so the caller gets whatever the
            // run left in Result.
            this.dependentObjects.ParentAlgorithmType = algorithmType;
            var actionParams = new GetDependentObjectsParams(includedObjects, new List<ISchemaComparisonObject>());
            DoAction(GetDependentObjectsInternal, actionParams);
            return actionParams.Result;
        }
        public void Refresh()
        {
            this.DoAction(RefreshInternal, new RefreshParams());
        }

        public void CancelIfRunning()
        {
            // Unlike Cancel, this does nothing when idle instead of throwing
            // InvalidOperationException.
            if (IsRunning) this.Cancel();
        }

        public void Cancel()
        {
            if (!IsRunning) throw new InvalidOperationException();
            CancelInternal();
        }


        protected abstract void GetLatestInternal(ActionParams actionParams);
        protected abstract void RefreshInternal(ActionParams actionParams);
        protected abstract void CommitInternal(ActionParams actionParams);

        protected void UndoInternal(ActionParams actionParams)
        {
            // Undo is described as a task from the database folder source to the database.
            this.undo.Execute(actionParams, new TaskInfo(AlgorithmType.Undo, DataSourceType.DatabaseFolder, DataSourceType.Database));
        }

        #region ResolveConflict*

        public void ResolveConflictMine(IEnumerable<ComparisonObject> objects)
        {
            // Runs without DoAction, so there is no busy check, no cancellation token and no
            // clearing of earlier errors.
            ResolveConflictMineInternal(objects);
        }

        public void ResolveConflictTheirs(IEnumerable<ComparisonObject> objects)
        {
            ResolveConflictTheirsInternal(objects);
        }

        public void ResolveConflictMerge(IEnumerable<ComparisonObject> objects)
        {
            throw new NotSupportedException();
        }
        
        protected abstract void ResolveConflictMineInternal(IEnumerable<ComparisonObject> objects);
        protected abstract void ResolveConflictTheirsInternal(IEnumerable<ComparisonObject> objects);
        #endregion


        #region GetDependentObjects
        private void GetDependentObjectsInternal(ActionParams a)
        {
            this.dependentObjects.Execute(a, new TaskInfo(AlgorithmType.GetDependencies, DataSourceType.None, DataSourceType.None));
        }
        #endregion


    }
}
