using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using jHgcU7XOA7WPorIDYf;

namespace QueryBuilderEditors
{
	/// <summary>
	/// This class inherits <see cref="RepositoryItemPopupContainerEdit"/> and displays operand graphic editor.
	/// </summary>
	internal class OperandPopupEdit : RepositoryItemPopupContainerEdit
	{
		#region Fields

		private DevExpress.XtraEditors.Controls.EditorButton button;

		private OperandEditorContainerControl popupControl;

		private bool columnsMode;

		#endregion Fields

		/// <summary>
		/// Initialize a new instance of the <see cref="OperandPopupEdit"/> class. 
		/// </summary>
		public OperandPopupEdit()
		{
			// Marks this item as a clone. This constructor leaves popupControl null, so the
			// Refresh methods do nothing on such an instance.
			Cloned = true;
		}

		/// <summary>
		/// Initialize a new instance of the <see cref="OperandPopupEdit"/> class. 
		/// </summary>
		public OperandPopupEdit(StatementBase statement, LanguageServiceBase languageService, bool columnsMode, bool allowSubquery)
		{
			string database;
			// SELECT statements, and statements with no target clause, resolve names against the
			// script's current database. Other statements are cast to DmlStatement and use the
			// owner of their target table; a non-DML statement here would throw on the cast.
			if (statement is SelectStatement || statement[SelectClauseType.Target] == null)
				database = statement.Analyzer.ScriptState.Database;
			else
				database = ((DmlStatement)statement).TargetTable.DbObject.Owner;

			this.columnsMode = columnsMode;
			popupControl = new OperandEditorContainerControl(statement.Functions, statement.Operators, languageService, database, columnsMode, allowSubquery);
			
			PopupControl = popupControl;

			// The popup form gets 10 pixels of width and 30 of height beyond the editor control,
			// for example 300x200 becomes 310x230.
			PopupFormMinSize = new Size(popupControl.Size.Width + 10, popupControl.Size.Height + 30);
			// Keeps the popup open when the user clicks outside it.
			CloseOnOuterMouseClick = false;

			ShowPopupShadow = false;
			HideSelection = false;

			// The glyph button is added to the editor's buttons and exposed through
			// CreateSubqueryButton, so callers can react to the subquery command.
			button = new EditorButton(ButtonPredefines.Glyph);
			button.Image = Devart.Shell.ServiceManager.Images.GetImage(1335);
			button.ToolTip = Devart.SytaTor.QueryBuilderSR.CreateSubqueryCmdToolTip;
			Buttons.Add(button);

			TextEditStyle = TextEditStyles.Standard;
		}

		/// <summary>
		/// Returns the editor button that creates a subquery.
		/// </summary>
		public DevExpress.XtraEditors.Controls.EditorButton CreateSubqueryButton()
		{
			return button;
		}

		/// <summary>
		/// Creates the editor for this repository item.
		/// </summary>
		public override DevExpress.XtraEditors.BaseEdit CreateEditor()
		{
			// Editors created from this item receive the same columnsMode that was used to build
			// the popup control.
			return new PopupOperandEditor(columnsMode);
		}

		#region Methods

		/// <summary>
		/// Sets the columns from which to select.
		/// </summary>
		/// <param name="items">The items from which allow columns to select.</param>
		/// <param name="currentTable">Name of current table.</param>
		public void RefreshColumns(Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> items, string currentTable)
		{
			if (popupControl != null)
				popupControl.UpdateColumns(items, currentTable);
		}

		/// <summary>
		/// Sets the functions for grid.
		/// </summary>
		/// <param name="clauseType">Current clause Type</param>
		public void RefreshFunctions(SelectClauseType clauseType)
		{
			if (popupControl != null)
				popupControl.UpdateFunctions(clauseType);
		}

		/// <summary>
		/// Sets the aggregates data to grid.
		/// </summary>
		/// <param name="selectItemCollection">Colllection of select Items</param>
		/// <param name="sqlGenerator">Sql Generator</param>
		public void RefreshAggregates(SelectItemCollection selectItemCollection, SqlGenerator sqlGenerator)
		{
			if (popupControl != null)
				popupControl.UpdateAggregates(selectItemCollection, sqlGenerator);
		}

		#endregion Methods
	}
}
