// The base of 037/038's plan view models (a node of the execution plan tree and diagram: a statement, an operator, a function), written from its subclasses and callers.
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraTreeList;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    internal abstract class BaseInfoViewModel : TreeList.IVirtualTreeListData
    {
        private List<BaseInfoViewModel> childNodes;
        private bool childNodesBuilt;

        public virtual int ImageIndex => 10277;
        public virtual string Description => string.Empty;
        public virtual string ShortDescription => null;
        public virtual object StatementValue => null;
        public virtual object ObjectValue => null;
        public virtual bool HasWarnings => false;

        public virtual double EstCPUPercentCostValue => 0;
        public virtual double EstIOPercentCostValue => 0;
        public virtual double EstOperatorPercentCostValue => 0;
        public virtual double EstSubtreeCostValue => 0;
        public virtual double EstCPUCostValue => 0;
        public virtual double EstIOCostValue => 0;
        public virtual double EstOperatorCostValue => 0;
        public virtual double EstTotalCostValue => 0;
        public virtual ulong EstRows => 0;
        public virtual double EstRowSize => 0;
        public virtual double EstDataSize => 0;

        /// <summary>The node's children, built once from the plan (null or empty for a leaf).</summary>
        public List<BaseInfoViewModel> GetChildNodes()
        {
            if (!childNodesBuilt)
            {
                childNodes = GetChildNodesInternal();
                childNodesBuilt = true;
            }
            return childNodes;
        }

        protected virtual List<BaseInfoViewModel> GetChildNodesInternal()
        {
            return null;
        }

        /// <summary>A child, or a child's child, has warnings.</summary>
        protected bool AnyChildrenHasWarnings()
        {
            var children = GetChildNodes();
            if (children == null)
                return false;
            foreach (var child in children)
                if (child.HasWarnings || child.AnyChildrenHasWarnings())
                    return true;
            return false;
        }

        /// <summary>A query plan has warnings of its own or missing indexes.</summary>
        protected static bool HasWarningsInternal(QueryPlanType plan)
        {
            return plan != null && (plan.Warnings != null || (plan.MissingIndexes != null && plan.MissingIndexes.Length > 0));
        }

        public virtual void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            info.Children = (IList)GetChildNodes();
        }

        public virtual void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            if (info.Column.Name == "Statement")
                info.CellData = StatementValue;
        }

        public virtual void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            info.Cancel = true;
        }
    }
}
