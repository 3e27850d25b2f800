/*
 * Contract for objects that add their content to a flow layout panel.
 */
using System.Windows.Forms;

namespace SytaTor.UI
{
	internal interface IFlowLayoutScheme
	{
		void AddToLayout(FlowLayoutPanel panel);
	}
}
