/*
 * A memo-edit repository item that reports the editor type name SqlEdit, takes its class info from
 * SqlEditInfo and starts at three lines.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SqlEdit
{
	internal class SqlEditRepositoryItem : DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit
	{
		public SqlEditRepositoryItem()
		{
			LinesCount = 3;
		}

		protected override DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
		{
			get { return Devart.SytaTor.SqlEditInfo.ClassInfo; }
		}

		public override string EditorTypeName
		{
			get { return "SqlEdit"; }
		}
	}
}
