/*
 * Finds the objects that depend on a task's selected objects by comparing two sets of database
 * objects in the direction set through SetDirection. CreateTasks decides which steps exist. It
 * adds a load step for each of the original schema, the working copy and, in the Development
 * workflow, the calculated state whenever the context does not hold that side yet. When the
 * options include dependencies, it also adds a compare step and a dependencies step. Execute
 * starts one task per created step and waits for all of them, then passes the comparison result to
 * GetCheckedComparisonObjects and appends what it yields to the task's Result. Execute relies on
 * the fields CreateTasks sets, so CreateTasks must run first.
 */
using System;
using Devart.SytaTor.SourceControl;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


using App.Services;
using ComparisonWorkflows;
using EVeaRn4Jgfx3vSSOJa;
using I33iNMhypN2NDABk94J;
using k8RpBxCtcehh2eLlOO;
using Tasks.Runners;
using Tasks.SchemaComparison;
using TaskProgressModel;
using ttX9DIH5oooOY83OgU;
using vD2u6yh5GnpXnA8wecc;
using wtkCdOAcxBsrgdpY8a;

namespace DependencyActions
{
    internal class DependencyComparisonAction : TaskRunnerBase
    {
        private SyncStep compareStep;
        private SyncStep originalSchemaStep;
        private SyncStep workingCopyStep;
        private SyncStep calculatedStep;
        private SyncStep dependenciesStep;
        /// <summary>
        /// This value chooses the comparison order in CreateTasks and again inside the comparison
        /// task in Execute. Only Deleted, New and Changed are handled.
        /// </summary>
        private AlgorithmType direction;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DependencyComparisonAction(TaskContext context, ServiceContext services)
            :
            base(context, services)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AlgorithmType GetDirection()
        {
            return direction;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDirection(AlgorithmType value)
        {
            direction = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override AlgorithmType GetTaskKind()
        {
            return AlgorithmType.Dependencies;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CreateTasks(List<ITaskItem> tasks)
        {
            // Every step is reset first so that steps from an earlier call do not carry over into
            // Execute, where a null field means that step's task is not started.
            compareStep = null;
            originalSchemaStep = workingCopyStep = calculatedStep = null;
            dependenciesStep = null;
            // Each load step is created only for a side the context does not yet hold. A run where
            // all sides are already present adds no load tasks, and Execute's load list is then
            // empty.
            if (GetContext().GetOriginalSchema() == null)
            {
                originalSchemaStep = new SyncStep(
                    ServiceKey.Update,
                    ComparisonSide.ToOriginalSchema,
                    ComparisonSide.CreateScripts,
                    GetProgress());
                tasks.Add(originalSchemaStep);
            }

            if (GetContext().GetWorkingCopy() == null)
            {
                workingCopyStep = new SyncStep(
                    ServiceKey.Update,
                    ComparisonSide.ToWorkingCopy,
                    ComparisonSide.CreateScripts,
                    GetProgress());
                tasks.Add(workingCopyStep);
            }

            // The calculated state is loaded only in the Development workflow, because outside it
            // the Changed comparison uses snapshot objects rather than the writer's.
            if (GetContext().GetSettings().WorkflowType == Devart.SytaTor.SourceControl.DatabaseDevelopmentModelType.Development
                && GetContext().GetCalculatedState() == null)
            {
                calculatedStep = new SyncStep(
                    ServiceKey.Update,
                    ComparisonSide.WorkItemCalculatedRead,
                    ComparisonSide.CreateScripts,
                    GetProgress());
                tasks.Add(calculatedStep);
            }
            

            // compareStep and dependenciesStep are always created together. A non-null
            // dependenciesStep in Execute therefore means the comparison task also ran and, for a
            // direction handled in both switches, assigned comparisonResult.
            if (GetContext().Options.IncludeDependencies)
            {
                var changeType = GetDirection();
                switch (changeType)
                {
                    case AlgorithmType.Deleted:
                    {
                        // Deleted runs from the original schema side to the working copy side.
                        // Execute pairs this with reader objects first and snapshot objects
                        // second.
                        compareStep = new SyncStep(
                            ServiceKey.Checkout,
                            ComparisonSide.ToOriginalSchema,
                            ComparisonSide.ToWorkingCopy,
                            GetProgress());
                        dependenciesStep = new SyncStep(
                            ServiceKey.Import,
                            ComparisonSide.ToOriginalSchema,
                            ComparisonSide.ToWorkingCopy,
                            GetProgress());
                    }
                        break;

                    case AlgorithmType.New:
                    {
                        // New swaps both sides, and Execute accordingly passes snapshot objects
                        // first and reader objects second.
                        compareStep = new SyncStep(
                            ServiceKey.Checkout,
                            ComparisonSide.ToWorkingCopy,
                            ComparisonSide.ToOriginalSchema,
                            GetProgress());
                        dependenciesStep = new SyncStep(
                            ServiceKey.Import,
                            ComparisonSide.ToWorkingCopy,
                            ComparisonSide.ToOriginalSchema,
                            GetProgress());
                    }
                        break;

                    case AlgorithmType.Changed:
                    {
                        // Changed starts from the calculated state in the Development workflow and
                        // from the working copy otherwise. This is the same test Execute uses to
                        // choose writer or snapshot objects as the first set.
                        var fromType = GetContext().GetSettings().WorkflowType == Devart.SytaTor.SourceControl.DatabaseDevelopmentModelType.Development
                                           ? ComparisonSide.WorkItemCalculatedRead
                                           : ComparisonSide.ToWorkingCopy;
                        compareStep = new SyncStep(
                            ServiceKey.Checkout,
                            fromType,
                            ComparisonSide.ToOriginalSchema,
                            GetProgress());
                        dependenciesStep = new SyncStep(
                            ServiceKey.Import,
                            fromType,
                            ComparisonSide.ToOriginalSchema,
                            GetProgress());
                    }
                        break;

                    default:
                        // Any other direction throws here, before any task is started. An unset
                        // field holds default(AlgorithmType), which also ends here unless that
                        // value is one of the three cases above.
                        throw new ArgumentException();
                }

                // These are added after any load steps, so the list holds the loads first, then
                // the compare step, then the dependencies step.
                tasks.Add(compareStep);
                tasks.Add(dependenciesStep);
            }
            
            
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Execute(ActionParameters parameters)
        {
            // The cast throws InvalidCastException unless the parameters are a
            // SchemaComparisonTask. actionParams refers to the same object, so every task reads
            // the same cancellation token.
            var getDependentObjectsParams = (SchemaComparisonTask)parameters;
            // This stays null when no compare step exists. Otherwise the comparison task writes it
            // on another thread, and it is read only after the Task.WaitAll below, which makes
            // that write visible here.
            var comparisonResult = (Devart.SytaTor.Compare.IComparisonResult) null;
            var actionParams = parameters;
            var tasks = new List<Task>();
            // The source is picked before the tasks start, so the Changed comparison does not check
            // the workflow type on a worker thread; its objects are read once the loads finish.
            var useWriterState = GetContext().GetSettings().WorkflowType == Devart.SytaTor.SourceControl.DatabaseDevelopmentModelType.Development;

            // The load tasks and the comparison run at the same time (a Changed comparison first
            // waits for the loads), and all of them share the registry concurrently.
            if (originalSchemaStep != null)
            {
                // Each load runs as its own task and passes the side it loads to ApplyDirection,
                // together with that side's progress step.
                tasks.Add(Task.Factory.StartNew(() =>
                    ComparisonCommands.ApplyDirection(ComparisonSide.ToOriginalSchema,
                        GetOptions().GetRegistry(),
                        getDependentObjectsParams.GetCancellationToken(),
                        originalSchemaStep)));
            }
            if (workingCopyStep != null)
            {
                tasks.Add(Task.Factory.StartNew(() =>
                    ComparisonCommands.ApplyDirection(ComparisonSide.ToWorkingCopy,
                        GetOptions().GetRegistry(),
                        getDependentObjectsParams.GetCancellationToken(),
                        workingCopyStep)));
            }
            if (calculatedStep != null)
            {
                tasks.Add(Task.Factory.StartNew(() => ComparisonCommands.ApplyDirection(
                    ComparisonSide.WorkItemCalculatedRead,
                    GetOptions().GetRegistry(),
                    getDependentObjectsParams.GetCancellationToken(),
                    calculatedStep)));
            }
            // The load tasks are captured before the comparison task is added. A Changed
            // comparison then waits only for the loads and never for its own task, which would
            // block forever.
            var loadTasks = tasks.ToArray();
            if (compareStep != null)
            {
                Action action = () =>
                    {
                        // The direction is read when this task runs, not when the action is built,
                        // so it must not change between CreateTasks and Execute.
                        switch (GetDirection())
                        {
                            case AlgorithmType.New:
                                // New and Deleted start comparing at once, without waiting for the
                                // loads, and run alongside them.
                                comparisonResult = ComparisonCommands.CompareObjects(
                                    GetOptions().GetSnapshot().GetDbObjects(),
                                    GetOptions().GetReader().GetDbObjects(),
                                    GetOptions().GetRegistry(),
                                    actionParams.GetCancellationToken(),
                                    compareStep);
                                break;
                            case AlgorithmType.Deleted:
                                comparisonResult = ComparisonCommands.CompareObjects(
                                    GetOptions().GetReader().GetDbObjects(),
                                    GetOptions().GetSnapshot().GetDbObjects(),
                                    GetOptions().GetRegistry(),
                                    actionParams.GetCancellationToken(),
                                    compareStep);
                                break;
                            case AlgorithmType.Changed:
                                // If any load faulted or was cancelled, WaitAll throws
                                // AggregateException here. The comparison is then skipped, and
                                // this task fails as well.
                                Task.WaitAll(loadTasks);
                                // useWriterState was computed before any task started, so the
                                // worker reads only the captured flag.
                                var previousStateObjects = useWriterState
                                                               ? GetOptions().GetWriter().GetDbObjects()
                                                               : GetOptions().GetSnapshot().GetDbObjects();
                                comparisonResult = ComparisonCommands.CompareObjects(previousStateObjects,
                                                                      GetOptions().GetReader().GetDbObjects(),
                                                                      GetOptions().GetRegistry(),
                                                                      actionParams.GetCancellationToken(),
                                                                      compareStep);
                                break;
                        }
                    };
                tasks.Add(Task.Factory.StartNew(action));
            }

           

            // This waits for the loads and the comparison, and it returns at once when no step was
            // created. If any task faulted, WaitAll throws AggregateException after all tasks
            // finish, so no dependent objects are collected.
            Task.WaitAll(tasks.ToArray());
            

            if (dependenciesStep != null)
            {
                foreach (var dependentObject in ComparisonCommands.GetCheckedComparisonObjects(
                    comparisonResult,
                    getDependentObjectsParams.GetObjects(),
                    dependenciesStep.Finished(),
                    GetOptions().GetRegistry(),
                    getDependentObjectsParams.GetCancellationToken(),
                    dependenciesStep))
                {
                    // Results are appended to the task's Result without clearing it, so entries
                    // already there are kept.
                    getDependentObjectsParams.Result.Add(dependentObject);
                }
            }
            
        }
    }
}
