/*
 * A node view model for a USE database statement in a profiled plan; it always shows the same icon
 * and has no child nodes.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.SqlServer.Profiler.Models
{
    internal class StmtUseDbVewModel : StmtInfoViewModel
    {
        public StmtUseDbVewModel(StmtUseDbType statement) : base(statement)
        {
        }

        public override int ImageIndex
        {
            get { return 10259; }
        }

        protected override List<BaseInfoViewModel> GetChildNodesInternal()
        {
            // Reports having no children with null rather than an empty list.
            return null;
        }
    }
}
