using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using System.Collections.Generic;

namespace QueryBuilderSupport
{
    /// <summary>
    /// Popup editor for expressions that can also offer a subquery button.
    /// </summary>
    internal class CustomRepositoryItemPopupContainerEdit : RepositoryItemPopupContainerEdit
    {
        private readonly f8B expressionPopup;
        private readonly bool editorOption;
        private EditorButton subqueryButton;

        /// <summary>
        /// Parameterless constructor used when the repository item is copied; it leaves the popup
        /// unset, which is why the setters below use null checks.
        /// </summary>
        public CustomRepositoryItemPopupContainerEdit() => Cloned = true;

        public CustomRepositoryItemPopupContainerEdit(StatementBase statement, bool editorOption, bool popupOption)
        {
            // For SELECT statements, or statements without an InSelect clause, the database is
            // taken from the script state; otherwise the owner of the DML target table's object is
            // used.
            string str = statement is SelectStatement || statement[SelectClauseType.InSelect] == null ? statement.Analyzer.ScriptState.Database : ((DmlStatement)statement).TargetTable.DbObject.Owner;
            this.editorOption = editorOption;
            expressionPopup = new f8B(statement.Functions, statement.Operators, str, popupOption);
            PopupControl = (PopupContainerControl)expressionPopup;
            // The popup stays open on outside clicks and focus stays in the text box, so the user
            // can keep typing while it is shown.
            CloseOnOuterMouseClick = false;
            ShowPopupShadow = false;
            HideSelection = false;
            // The subquery button is added only when that feature is available, so
            // GetSubqueryButton returns null otherwise.
            if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
            {
                SetSubqueryButton(new EditorButton(ButtonPredefines.Glyph)
                {
                    Image = ServiceManager.Images.GetImage(1912),
                    ToolTip = QueryBuilderSR.CreateSubqueryCmdToolTip
                });
                Buttons.Add(GetSubqueryButton());
            }
            TextEditStyle = TextEditStyles.Standard;
            FocusPopupControl = false;
        }

        public EditorButton GetSubqueryButton() => subqueryButton;

        private void SetSubqueryButton(EditorButton value) => subqueryButton = value;

        public override BaseEdit CreateEditor() => new v83(editorOption);

        public void SetColumns(Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> columns, string text) => expressionPopup?.c86(columns, text);

        public void SetClauseType(SelectClauseType clauseType) => expressionPopup?.s8j(clauseType);

        public void SetSelectItems(SelectItemCollection items, SqlGenerator generator) => expressionPopup?.m8i(items, generator);
    }
}
