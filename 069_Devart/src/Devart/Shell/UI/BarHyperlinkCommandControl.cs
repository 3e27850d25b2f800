/*
 * A menu command control that reports a highlight change on button press only while its bar item
 * is enabled.
 */
using DevExpress.XtraBars;

namespace Devart.Shell.UI
{
	/// <summary>
	/// Hyperlink menu editor
	/// </summary>
	internal sealed class BarHyperlinkCommandControl : BarMenuCommandControl
	{
		public BarHyperlinkCommandControl(IBarManager manager, CommandBarControlType controlType, ICommand command, int position)
			: base(manager, controlType, command, position)
		{
		}

		protected override void OnButtonDown(BarCustomContainerItem editor, ref bool highlightChanged)
		{
			highlightChanged = this.BarItem.Enabled;
		}
	}
}
