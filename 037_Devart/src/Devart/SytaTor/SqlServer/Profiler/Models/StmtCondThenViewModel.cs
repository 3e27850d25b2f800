/*
 * Presents the THEN branch of a conditional statement as a tree node with a fixed label and icon.
 * Each item of the branch's statement list becomes a child through ViewModelBuider, keyed by the
 * item's runtime type.
 */
namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    using System;
    using System.Collections.Generic;

    using DevExpress.XtraTreeList;

    internal class StmtCondThenViewModel : BaseInfoViewModel
    {
        private StmtCondTypeThen conditionThen;

        public StmtCondThenViewModel(StmtCondTypeThen statement)
        {
            conditionThen = statement;
        }

        public override int ImageIndex => 10261;

        public override object StatementValue => MsSqlProfilerSR.Then;

        public override void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // Only the Statement column is filled; other columns are left unchanged.
            switch (info.Column.Name)
            {
                case "Statement":
                    info.CellData = StatementValue;
                    break;
            }
        }

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            // This method always returns a list, which is empty when the item array is empty,
            // never null.
            List<BaseInfoViewModel> result = new List<BaseInfoViewModel>();
            for (int i = 0; i < conditionThen.Statements.Items.Length; i++)
                result.Add(ViewModelBuider.CreateViewModel(conditionThen.Statements.Items[i].GetType(), conditionThen.Statements.Items[i]));

            return result;
        }

        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            throw new NotSupportedException();
        }
    }
}
