/*
 * Compares a previous state with the reader's current database objects and generates revision
 * items from the filtered result. The previous state is the writer's objects in the Development
 * workflow and the snapshot's otherwise, and the first side given to the generation follows the
 * same choice. CreateTasks must run before Execute, which passes the two stored steps to the
 * matching calls.
 */
using System.Collections.Generic;
using Devart.SytaTor.SourceControl;
using System.Runtime.CompilerServices;


using App.Services;
using ComparisonWorkflows;
using EVeaRn4Jgfx3vSSOJa;
using I33iNMhypN2NDABk94J;
using k8RpBxCtcehh2eLlOO;
using MetadataFactories;
using Tasks.Core;
using Tasks.Runners;
using TaskProgressModel;
using ttX9DIH5oooOY83OgU;
using vD2u6yh5GnpXnA8wecc;
using wtkCdOAcxBsrgdpY8a;

namespace ObjectActions
{
    internal class ObjectComparisonAction : TaskRunnerBase
    {
        private SyncStep compareStep;
        private SyncStep generateStep;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ObjectComparisonAction(TaskContext context, ServiceContext services)
            :
            base(context, services)
        {
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override AlgorithmType GetTaskKind()
        {
            return AlgorithmType.Changed;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CreateTasks(List<ITaskItem> tasks)
        {
            // Both steps are built from the calculated state to the original schema in every
            // workflow type; only Execute switches on the workflow.
            compareStep = new SyncStep(
                ServiceKey.Checkout,
                ComparisonSide.WorkItemCalculatedRead,
                ComparisonSide.ToOriginalSchema,
                GetProgress());
            generateStep = new SyncStep(
                ServiceKey.Remove,
                ComparisonSide.WorkItemCalculatedRead,
                ComparisonSide.ToOriginalSchema,
                GetProgress());
            tasks.Add(compareStep);
            tasks.Add(generateStep);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Execute(ActionParameters parameters)
        {
            var comparisonResult = ComparisonCommands.CompareObjects(
                GetContext().GetSettings().WorkflowType == Devart.SytaTor.SourceControl.DatabaseDevelopmentModelType.Development
                    ? GetOptions().GetWriter().GetDbObjects()
                    : GetOptions().GetSnapshot().GetDbObjects(),
                GetOptions().GetReader().GetDbObjects(),
                GetOptions().GetRegistry(),
                parameters.GetCancellationToken(),
                compareStep);

            var filteredComparisonResult = comparisonResult;

            // The task's own object list takes precedence, and the context's comparison pairs are
            // used only when GetObjects returns null. The cast throws InvalidCastException unless
            // the parameters derive from TaskBase.
            MetadataProviderFactory.FilterComparisonResult(filteredComparisonResult,
                ((TaskBase)parameters).GetObjects() ?? GetContext().GetComparisonPairs());

            // The side named first mirrors the object set passed first to CompareObjects: the
            // calculated state goes with writer objects, and the working copy goes with snapshot
            // objects.
            ComparisonCommands.GenerateRevisionItems(comparisonResult,
                GetContext().GetSettings().WorkflowType == Devart.SytaTor.SourceControl.DatabaseDevelopmentModelType.Development
                    ? ComparisonSide.WorkItemCalculatedRead
                    : ComparisonSide.ToWorkingCopy,
                ComparisonSide.ToOriginalSchema,
                GetOptions().GetRegistry(),
                parameters.GetCancellationToken(),
                generateStep);
        }

    }
}
