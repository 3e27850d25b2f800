/*
 * Acts as the top node for one or more showplan XML documents, delegating its children and
 * warnings to a statement view model held as RootModel. The params constructor appends every batch
 * of each plan, in order, into the first plan's BatchSequence and then builds RootModel from the
 * first statement of the first batch. The other constructor takes an existing statement model
 * instead. Warnings are computed once and then cached.
 */
using System;
using System.Collections.Generic;

using DevExpress.XtraTreeList;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    internal class ShowPlanXmlViewModel : BaseInfoViewModel
    {
        private ShowPlanXML plan;

        private bool? hasWarnings;

        #region Constructors

        public ShowPlanXmlViewModel(ShowPlanXML plan, BaseInfoViewModel viewModel)
        {
            this.plan = plan;

            RootModel = viewModel as StmtInfoViewModel;
            if (RootModel == null)
                throw new ArgumentNullException("viewModel", "Unexpected the type of view model.");
        }

        public ShowPlanXmlViewModel(params ShowPlanXML[] plans)
        {
            if (plans == null)
                throw new ArgumentNullException(nameof(plans));

            if (plans.Length == 0)
                throw new InvalidOperationException("The argument 'plans' does not contain any item.");

            // Merging example: plans holding 2 and 1 batches leave plans[0] with a BatchSequence
            // of 3, modified in place and exposed as Plan.
            if (plans.Length > 1)
            {
                List<StmtBlockType[]> batches = new List<StmtBlockType[]>();
                for (int i = 0; i < plans.Length; i++)
                {
                    StmtBlockType[][] batchSequence = plans[i].BatchSequence;

                    for (int k = 0; k < batchSequence.Length; k++)
                        batches.Add(batchSequence[k]);  //get plan result
                }
                plan = plans[0];
                plan.BatchSequence = new StmtBlockType[batches.Count][];

                for (int i = 0; i < batches.Count; i++)
                    plan.BatchSequence[i] = batches[i];  //set plan result
            }
            else
                plan = plans[0];

            // The root is the first statement of the (merged) plan.
            BaseStmtInfoType statement = plan.BatchSequence[0][0].Items[0];
            // The cast throws InvalidCastException unless the model registered for the statement's
            // type derives from StmtInfoViewModel.
            RootModel = (StmtInfoViewModel)ViewModelBuider.CreateViewModel(statement.GetType(), statement);
        }

        #endregion

        #region Properties

        public ShowPlanXML Plan => plan;

        public StmtInfoViewModel RootModel { get; private set; }

        public override bool HasWarnings
        {
            get
            {
                // Once computed, the value is reused, so later changes to the tree are not
                // reflected.
                if (!hasWarnings.HasValue)
                    hasWarnings = RootModel.HasWarnings || AnyChildrenHasWarnings();

                return hasWarnings.Value;
            }
        }

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            return RootModel.GetChildNodes();
        }

        #endregion
    }
}
