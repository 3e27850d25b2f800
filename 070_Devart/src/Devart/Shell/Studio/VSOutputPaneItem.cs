/*
 * Output pane item whose text is kept in a StringBuilder that VSOutputPane fills, trims and
 * clears. Clearing also empties the base item, and emptiness is judged by that buffer alone.
 */
using System.Text;
using System.Windows.Forms;
using Devart.Shell.Common.Resources;

namespace Devart.Shell.Studio
{
	sealed internal partial class VSOutputPaneItem : OutputPaneItem
	{
		private StringBuilder text = new StringBuilder();

		public VSOutputPaneItem(OutputPane owner, string paneName, string caption, 
			int imageIndex, int imageReadOnlyIndex, bool showTime, bool isReadOnly) :
			base(owner, paneName, caption, imageIndex, imageReadOnlyIndex, showTime, isReadOnly)
		{
		}

		/// <summary>
		/// The live buffer that VSOutputPane appends to, trims and empties directly.
		/// </summary>
		internal StringBuilder Text
		{
			get { return this.text; }
		}

		public override void Clear()
		{
			base.Clear();
			this.text.Length = 0;
		}

		/// <summary>
		/// Text still waiting in the owner's pending buffer does not count here.
		/// </summary>
		public override bool IsEmpty
		{
			get { return Text.Length == 0; }
		}
	}
}
