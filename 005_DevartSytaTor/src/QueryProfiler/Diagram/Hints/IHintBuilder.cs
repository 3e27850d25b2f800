/*
 * Fills a DevExpress SuperToolTip with content taken from one plan node.
 */
using DevExpress.Utils;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
	public interface IHintBuilder
	{
		void Build(IPlanViewModel planModel, SuperToolTip toolTip);
	}
}
