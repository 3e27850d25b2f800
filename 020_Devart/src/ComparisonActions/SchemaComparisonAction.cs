/*
 * Compares the reader's database objects against the snapshot's, narrows the result to the
 * requested objects, builds revision items from it and commits them under the task's name.
 * CreateTasks must run first: it creates the five progress steps, adds them to the task list in
 * the order Execute uses them, and keeps them in fields that Execute passes to each
 * ComparisonCommands call. If the commit throws a version control error or is cancelled, the
 * revision items go to UpdateRevisionItems before the exception is rethrown. On success the items
 * are refreshed and the comparison mode is set to the working copy side.
 */
using System;
using Devart.SytaTor.SourceControl;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using App.Services;
using ComparisonWorkflows;
using EVeaRn4Jgfx3vSSOJa;
using I33iNMhypN2NDABk94J;
using k8RpBxCtcehh2eLlOO;
using MetadataFactories;
using Tasks.Named;
using Tasks.Runners;
using TaskProgressModel;
using ttX9DIH5oooOY83OgU;
using vD2u6yh5GnpXnA8wecc;
using wtkCdOAcxBsrgdpY8a;

namespace ComparisonActions
{
    internal class SchemaComparisonAction : TaskRunnerBase
    {
        /// <summary>
        /// These are null until CreateTasks runs. updateStep is shared by the undo path, which runs
        /// only when the commit throws, and by the refresh after a successful commit.
        /// </summary>
        private SyncStep compareStep;
        private SyncStep generateStep;
        private SyncStep commitStep;
        private SyncStep updateStep;
        private SyncStep modeStep;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SchemaComparisonAction(TaskContext context, ServiceContext services)
            :
            base(context, services)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override AlgorithmType GetTaskKind()
        {
            return AlgorithmType.Deleted;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CreateTasks(List<ITaskItem> tasks)
        {
            // The compare and generate steps run from the original schema side to the working copy
            // side, matching the reader-then-snapshot order of the objects passed to
            // CompareObjects. The last three steps run from the working copy side to the scripts
            // side.
            compareStep = new SyncStep(
                ServiceKey.Checkout,
                ComparisonSide.ToOriginalSchema,
                ComparisonSide.ToWorkingCopy,
                GetProgress());
            generateStep = new SyncStep(
                ServiceKey.Remove,
                ComparisonSide.ToOriginalSchema,
                ComparisonSide.ToWorkingCopy,
                GetProgress());
            commitStep = new SyncStep(
                ServiceKey.Export,
                ComparisonSide.ToWorkingCopy,
                ComparisonSide.CreateScripts,
                GetProgress());
            updateStep = new SyncStep(
                ServiceKey.Add,
                ComparisonSide.ToWorkingCopy,
                ComparisonSide.CreateScripts,
                GetProgress());
            modeStep = new SyncStep(
                ServiceKey.Commit,
                ComparisonSide.ToWorkingCopy,
                ComparisonSide.CreateScripts,
                GetProgress());
            tasks.Add(compareStep);
            tasks.Add(generateStep);
            tasks.Add(commitStep);
            tasks.Add(updateStep);
            tasks.Add(modeStep);
            
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Execute(ActionParameters parameters)
        {
            var comparisonResult = ComparisonCommands.CompareObjects(GetOptions().GetReader().GetDbObjects(),
                GetOptions().GetSnapshot().GetDbObjects(),
                GetOptions().GetRegistry(),
                parameters.GetCancellationToken(),
                compareStep);

            var filteredComparisonResult = comparisonResult;

            // The object list on the task parameters takes precedence, and the context's
            // comparison pairs are used only when GetObjects returns null. The cast throws
            // InvalidCastException unless the parameters are a NamedObjectTask.
            MetadataProviderFactory.FilterComparisonResult(filteredComparisonResult,
                ((NamedObjectTask)parameters).GetObjects() ?? GetContext().GetComparisonPairs());

            var changes = ComparisonCommands.GenerateRevisionItems(comparisonResult,
                ComparisonSide.ToOriginalSchema,
                ComparisonSide.ToWorkingCopy,
                GetOptions().GetRegistry(),
                parameters.GetCancellationToken(),
                generateStep);

            try
            {
                ComparisonCommands.CommitRevision(changes,
                    ((NamedObjectTask)parameters).GetName(),
                    GetOptions().GetRegistry(),
                    parameters.GetCancellationToken(),
                    commitStep);
            }
            catch (Devart.SytaTor.VersionControl.VersionControlException) // to undo changes when exception occurs
            {
                // Only these two exception types trigger UpdateRevisionItems. Any other exception
                // propagates without it. The bare throw keeps the original stack trace.
                ComparisonCommands.UpdateRevisionItems(changes, GetOptions().GetRegistry(), parameters.GetCancellationToken(), updateStep);
                throw;
            }
            catch (OperationCanceledException) // undo changes if the operation was cancelled
            {
                ComparisonCommands.UpdateRevisionItems(changes, GetOptions().GetRegistry(), parameters.GetCancellationToken(), updateStep);
                throw;
            }

            // This runs only after CommitRevision returned normally, and it reuses updateStep,
            // which the undo path would otherwise have used.
            ComparisonCommands.RefreshItems(GetOptions().GetRegistry(), parameters.GetCancellationToken(), updateStep);
            ComparisonCommands.SetComparisonMode(ComparisonSide.ToWorkingCopy, GetOptions().GetRegistry(), parameters.GetCancellationToken(), modeStep);
        }
    }


}
