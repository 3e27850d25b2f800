/*
 * Defines a progress bar repository item that makes its inherited value-to-integer conversion
 * public and reports its own editor type name.
 */
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace ProgressBarEditors
{
	#region ProgressBarRepositoryItem
	internal class ProgressBarRepositoryItem : DevExpress.XtraEditors.Repository.RepositoryItemProgressBar 
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ProgressBarRepositoryItem()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int ConvertToInt(object value)
		{
			// Uses the inherited ConvertValue, so callers get the same integer the progress bar
			// itself derives from a value.
			return ConvertValue(value);
		}

		/// <summary>
		/// DevExpress matches this name against registered editors, pairing this item with the
		/// editor of the same name.
		/// </summary>
		public override string EditorTypeName
		{[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get{ return "SytaTorProgressBarControl";}}
	}
	#endregion // ProgressBarRepositoryItem
}
