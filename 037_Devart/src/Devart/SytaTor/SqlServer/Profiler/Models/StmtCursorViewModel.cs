/*
 * Presents a cursor statement as a tree node, taking its icon and description from the actual
 * cursor type recorded in its cursor plan. Each operation of the cursor plan becomes a child
 * through ViewModelBuider.
 */
namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    using System.Collections.Generic;

    using DevExpress.XtraTreeList;

    internal class StmtCursorViewModel : StmtInfoViewModel
    {
        private StmtCursorType cursor;

        public StmtCursorViewModel(StmtCursorType cursor)
            : base(cursor)
        {
            this.cursor = cursor;
        }

        /// <summary>
        /// The resource key is the CursorActualType enum name followed by Description;
        /// ResourceManager.GetString returns null when no such entry exists.
        /// </summary>
        public override string Description => MsSqlProfilerSR.ResourceManager.GetString($"{cursor.CursorPlan.CursorActualType.ToString()}Description");

        public override int ImageIndex
        {
            get
            {
                // Dynamic, keyset and snapshot cursors get icons of their own, while fast-forward
                // and every other type share one index.
                switch (cursor.CursorPlan.CursorActualType)
                {
                    case CursorType.Dynamic:
                        return 10269;
                    case CursorType.FastForward:
                        return 10200;
                    case CursorType.Keyset:
                        return 10271;
                    case CursorType.SnapShot:
                        return 10274;
                    default:
                        return 10200;
                }
            }
        }

        public override object StatementValue => BasePropertyDescriptor.GetDisplayName(cursor.StatementType, false);

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            CursorPlanType plan = cursor.CursorPlan;

            // A plan without an operation array yields null, so the node shows no children.
            if (plan.Operation == null)
                return null;

            List<BaseInfoViewModel> nodes = new List<BaseInfoViewModel>();

            for (int i = 0; i < plan.Operation.Length; i++)
                nodes.Add(ViewModelBuider.CreateViewModel(plan.Operation[i].GetType(), plan.Operation[i]));

            return nodes;
        }

        public override void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            switch (info.Column.Name)
            {
                case "Statement":
                    // Computes the same display name as StatementValue rather than reading that
                    // property.
                    info.CellData = BasePropertyDescriptor.GetDisplayName(cursor.StatementType, false);
                    break;
            }
        }
    }
}
