/*
 * Presents the ELSE branch of a conditional statement as a tree node with a fixed label and icon.
 * Each item of the branch's statement list becomes a child through ViewModelBuider, keyed by the
 * item's runtime type.
 */
namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    using System;
    using System.Collections.Generic;

    using DevExpress.XtraTreeList;

    internal class StmtCondElseViewModel : BaseInfoViewModel
    {
        private StmtCondTypeElse conditionElse;

        public StmtCondElseViewModel(StmtCondTypeElse statement)
        {
            this.conditionElse = statement;
        }

        public override int ImageIndex => 10262;

        public override object StatementValue => MsSqlProfilerSR.Else;

        public override void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // Only the Statement column gets a value; other columns keep whatever CellData they
            // had.
            switch (info.Column.Name)
            {
                case "Statement":
                    info.CellData = StatementValue;
                    break;
            }
        }

        public override void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info)
        {
            throw new NotSupportedException();
        }

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            // Only the item array is checked; a null array yields null, so the branch shows no
            // children, while the Statements container itself is read directly.
            if (conditionElse.Statements.Items == null)
                return null;

            List<BaseInfoViewModel> result = new List<BaseInfoViewModel>();

            for (int i = 0; i < conditionElse.Statements.Items.Length; i++)
                result.Add(ViewModelBuider.CreateViewModel(conditionElse.Statements.Items[i].GetType(), conditionElse.Statements.Items[i]));

            return result;
        }
    }
}
