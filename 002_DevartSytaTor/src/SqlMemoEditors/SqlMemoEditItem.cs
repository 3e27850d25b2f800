/*
 * A DevExpress memo repository item whose editor type name is SqlEdit and whose class info comes
 * from SqlEditInfo.ClassInfo.
 */
namespace SqlMemoEditors {
    internal class SqlMemoEditItem : DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit {
        public SqlMemoEditItem() {
            // Sets the memo's default visible height to three lines.
            base.LinesCount = 3;
        }
        protected override DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo { 
            get { 
                return Devart.SytaTor.SqlEditInfo.ClassInfo;  
            } 
        }
        public override string EditorTypeName { 
            get { 
                return "SqlEdit"; 
            } 
        }
    }
}
