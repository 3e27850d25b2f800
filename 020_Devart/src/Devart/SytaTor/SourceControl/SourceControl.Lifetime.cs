/*
 * Holds the state shared by the SourceControl parts and manages its lifetime. The constructor
 * builds one SourceControlProperties and registers two algorithm item types on it, then gives that
 * same instance to both the dependent-objects and undo algorithms. Dispose marks the object
 * disposed and releases Properties under lockObject, the lock DoAction takes when it finishes, so
 * disposal during a running action is put off until that action ends.
 */
using System;
using System.Threading;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
    partial class SourceControl
    {
        private CancellationTokenSource cancellationTokenSource;
        private bool isDisposed;
        private GetDependentObjectsAlgorithm dependentObjects;
        private UndoAlgorithm undo;
        /// <summary>
        /// Serialises the isDisposed flag and the release of Properties between Dispose and the
        /// finally block of DoAction.
        /// </summary>
        private readonly object lockObject = new object();

        protected SourceControl(IIocContainer container, SourceControlModel sourceControlModel)
        {
            this.Container = container;
            this.Model = sourceControlModel;
            this.Properties = new SourceControlProperties(container, sourceControlModel);
            this.Properties.AlgorithmItems.Register(AlgorithmItemType.BuildDependencies, typeof(BuildDependenciesAlgorithmItem), 3);
            this.Properties.AlgorithmItems.Register(AlgorithmItemType.GetAdditionalDependencies, typeof(GetAdditionalDependenciesAlgorithmItem), 1);
            this.dependentObjects = new GetDependentObjectsAlgorithm(sourceControlModel, this.Properties);
            this.undo = new UndoAlgorithm(this.Model, this.Properties);
        }

        private bool IsRunning { get; set; }

        protected IIocContainer Container { get; private set; }
        protected SourceControlModel Model { get; private set; }
        protected SourceControlProperties Properties { get; private set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (this.lockObject)
                {
                    // While an action runs this does nothing; DoAction then releases Properties
                    // once it sees isDisposed.
                    this.ReleaseProperties();
                    this.isDisposed = true;
                }
            }
            else
            {
                // When called with disposing false, only the flag is set and Properties are left
                // alone.
                this.isDisposed = true;
            }
        }
    }
}
