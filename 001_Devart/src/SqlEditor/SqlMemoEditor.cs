/*
 * A DevExpress MemoEdit subclass whose only change is the editor class info it reports, taken from
 * SqlEditInfo.
 */
using System.Drawing.Design;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using Devart.SytaTor;

namespace SqlEditor
{
    internal class SqlMemoEditor : MemoEdit
    {
        protected override EditorClassInfo EditorClassInfo
        {
            // Replaces the base MemoEdit class info with the shared SqlEditInfo.ClassInfo value.
            get { return SqlEditInfo.ClassInfo; }
        }
    }
}
