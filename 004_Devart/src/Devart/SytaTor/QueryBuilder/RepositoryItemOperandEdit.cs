/*
 * Sets up a popup-container editor whose popup is an operand editor listing the statement's
 * functions and operators, and its columns when they are available. The full constructor picks a
 * database name, builds the popup and adds a subquery button if that feature is available. The
 * Update methods then pass new columns, functions or aggregates on to that popup. Each editor it
 * creates is an OperandEdit that receives the size-fixed flag.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.SytaTor.Diagramming;

namespace Devart.SytaTor.QueryBuilder
{
	internal class RepositoryItemOperandEdit : RepositoryItemPopupContainerEdit
	{
		#region Private members
		private EditorButton buttonSubquery;
		public const int CreateSubqueryButtonIndex = 1;
		OperandEditorContainerControl operandEditor;
		bool editorSizeFixed;

		#endregion

		public RepositoryItemOperandEdit()
		{
			// The parameterless constructor builds no operand editor, so the Update methods check
			// it for null.
			Cloned = true;
		}

		public RepositoryItemOperandEdit(StatementBase selectStatement, LanguageServiceBase languageService, bool editorSizeFixed, bool columnsAvailable)
		{
			string dbName;

			// Select statements and statements with no INSERT INTO clause use the script's current
			// database; any other statement uses the owner of its target table.
			if (selectStatement is SelectStatement || selectStatement[SelectClauseType.InsertInto] == null)
				dbName = selectStatement.Analyzer.ScriptState.Database;
			else
				dbName = ((DmlStatement)selectStatement).TargetTable.DbObject.Owner;

			this.editorSizeFixed = editorSizeFixed;
			this.operandEditor = new OperandEditorContainerControl(selectStatement.Functions, selectStatement.Operators, languageService, dbName, columnsAvailable);
			this.PopupControl = this.operandEditor;
			// The minimum popup size adds 10 to the editor's width and 30 to its height, so a
			// 400x250 editor gives 410x280.
			this.PopupFormMinSize = new System.Drawing.Size(this.operandEditor.Size.Width + 10, this.operandEditor.Size.Height + 30);
			// The popup stays open when the user clicks outside it.
			this.CloseOnOuterMouseClick = false;
			this.ShowPopupShadow = false;
			this.HideSelection = false;
			// When this feature is unavailable, no button is added and SubqueryButton returns
			// null.
			if (Devart.Shell.ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				this.buttonSubquery = new EditorButton(ButtonPredefines.Glyph);
				this.buttonSubquery.Image = ServiceManager.Images.GetImage(1912);
				this.buttonSubquery.ToolTip = QueryBuilderSR.CreateSubqueryCmdToolTip;
				this.Buttons.Add(this.buttonSubquery);
			}

			this.TextEditStyle = TextEditStyles.Standard;
		}

		public EditorButton SubqueryButton
		{
			get { return buttonSubquery; }
		}

		public override DevExpress.XtraEditors.BaseEdit CreateEditor()
		{
			// After the parameterless constructor, editorSizeFixed is still false.
			return new OperandEdit(editorSizeFixed);
		}

		/// <summary>
		/// Update columns in operand editor
		/// </summary>
		public void UpdateColumns(Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> items, string activeTable)
		{
			if (operandEditor != null)
				operandEditor.UpdateColumns(items, activeTable);
		}

		/// <summary>
		/// Update functions in operand editor
		/// </summary>
		public void UpdateFunctions(SelectClauseType clauseType)
		{
			if (operandEditor != null)
				operandEditor.UpdateFunctions(clauseType);
		}

		/// <summary>
		/// Update aggregate functions in operand editor
		/// </summary>
		public void UpdateAggregates(SelectItemCollection selectItems, SqlGenerator generator)
		{
			if (operandEditor != null)
				operandEditor.UpdateAggregates(selectItems, generator);
		}
	}
}
