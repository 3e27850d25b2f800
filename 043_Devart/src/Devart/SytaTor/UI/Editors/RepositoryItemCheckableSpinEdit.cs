/*
 * Holds the settings for a CheckableSpinEdit: the check style it inherits, plus the spin range and
 * step that the editor copies into its spin control, and an edit mask. Assign copies the check
 * style, step and range from another item of the same type between BeginUpdate and EndUpdate.
 * GetStateByValue maps a CheckableSpinEditValue to Checked or Unchecked by its check flag and
 * never returns Indeterminate for it.
 */
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using System.Windows.Forms;
using Devart.Shell.Controls;

namespace Devart.SytaTor.UI.Editors
{
	public class RepositoryItemCheckableSpinEdit : RepositoryItemCheckEdit
	{
		private decimal fMaxValue;
		private decimal fMinValue;
		private decimal fIncrement;
		private string fEditMask;

		public override string EditorTypeName { get { return "CheckableSpinEdit"; } }
		public decimal MaxValue { get { return fMaxValue; } set { fMaxValue = value; } }
		public decimal MinValue { get { return fMinValue; } set { fMinValue = value; } }
		public decimal Increment { get { return fIncrement; } set { fIncrement = value; } }
		public string EditMask { get { return fEditMask; } set { fEditMask = value; } }
		protected override EditorClassInfo EditorClassInfo { get { return CustomEditInfo.CheckableSpinEditInfo; } }

		public RepositoryItemCheckableSpinEdit() : base() { }

		public override void Assign(RepositoryItem item)
		{
			BeginUpdate();
			try
			{
				base.Assign(item);
				RepositoryItemCheckableSpinEdit edit = item as RepositoryItemCheckableSpinEdit;
				// Items of any other type supply only the base settings.
				if (edit != null)
				{
					this.CheckStyle = edit.CheckStyle;
					this.Increment = edit.Increment;
					this.MinValue = edit.MinValue;
					this.MaxValue = edit.MaxValue;
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		protected override CheckState GetStateByValue(object val, bool allowGrayed)
		{
			if (val is CheckableSpinEditValue)
			{
				CheckableSpinEditValue rec = (CheckableSpinEditValue)val;
				if (!rec.CheckState)
					return CheckState.Unchecked;
				return CheckState.Checked;
			}
			else
				return base.GetStateByValue(val, allowGrayed);
		}
	}
}
