/*
 * Supplies an MRU combo editor whose dropdown ignores what is typed. CreatePopupForm builds a
 * FindReplacePopupMRUForm, and that form overrides SetMruFilter with an empty body, so the text it
 * receives is never passed to the base PopupMRUForm.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Factories;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common.Attributes;

#pragma warning disable 1591

namespace Devart.Shell
{
	/// <summary>
	/// Summary description for FindReplaceMRUEdit.
	/// </summary>
	internal class FindReplaceMRUEdit : MRUEdit
	{
		protected override DevExpress.XtraEditors.Popup.PopupBaseForm CreatePopupForm()
		{
			return new FindReplacePopupMRUForm(this);
		}
	}

	/// <summary>
	/// Summary description for PopupMRUForm.
	/// </summary>
	internal class FindReplacePopupMRUForm : DevExpress.XtraEditors.Popup.PopupMRUForm
	{
		public FindReplacePopupMRUForm(DevExpress.XtraEditors.ComboBoxEdit ownerEdit) :
			base(ownerEdit)
		{
		}

		public override void SetMruFilter(string text)
		{
		}
	}
}
#pragma warning restore 1591
