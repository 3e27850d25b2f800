/*
 * Presents a RECEIVE statement as a tree node with a fixed icon; each entry of its receive plan
 * becomes a child built through ViewModelBuider, and a missing receive plan yields null, so the
 * node has no children.
 */
using System.Collections.Generic;

using DevExpress.XtraTreeList;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    internal class StmtReceiveViewModel : StmtInfoViewModel
    {
        private StmtReceiveType statement;

        public StmtReceiveViewModel(StmtReceiveType statement)
            : base(statement)
        {
            this.statement = statement;
        }

        public override int ImageIndex => 10276;

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            if (statement.ReceivePlan == null)
                return null;

            List<BaseInfoViewModel> nodes = new List<BaseInfoViewModel>();

            for (int i = 0; i < statement.ReceivePlan.Length; i++)
                nodes.Add(ViewModelBuider.CreateViewModel(statement.ReceivePlan[i].GetType(), statement.ReceivePlan[i]));

            return nodes;
        }
    }
}
