/*
 * Tab page whose first child control is treated as its StatementControl.
 */
using System.Windows.Forms;
using DevExpress.XtraTab;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.QueryBuilder
{
	internal class QueryPage : XtraTabPage
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
        public QueryPage()
        {
        }

		public StatementControl SelectStatementControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
				// Returns null when the page has no children or the first child is not a
				// StatementControl.
				if (Controls.Count == 0)
				{
					return null;
                }

				return Controls[0] as StatementControl;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
			{
				// Assigning the current control does nothing; any other value removes all children
				// before being added.
				if (value != SelectStatementControl)
				{
					this.Controls.Clear();
					this.Controls.Add(value);
				}
			}
		}
	}
}
