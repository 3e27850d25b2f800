/*
 * Maps a parsed SELECT statement onto visual field models and turns model edits back into
 * statement actions. FillFieldModel reads the current statement's select, GROUP BY, ORDER BY and
 * filter data to set a field's selection, alias, aggregate, grouping, sort and filter text.
 * GetSelectListItem finds the select entry that matches a field model. The undo-unit factories use
 * that lookup, or the field expression, to build AutoFill, AddNewField or RemoveField actions.
 * Every method reads through QueryStatementHost.GetCurrentStatement, so results follow whichever
 * statement is current when it is called.
 */
using System.Runtime.CompilerServices;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.SytaTor.UI;
using Devart.SytaTor;
using Devart.Shell;

namespace QueryBuilderBridge
{
	/// <summary>
	/// The casts in later methods expect the SelectTableModel and SelectFieldModel instances that
	/// the factory methods below create.
	/// </summary>
	internal class SelectFieldModelBuilder : SelectFieldBase
	{
		#region Constructor
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SelectFieldModelBuilder(ProcessorContext context) : base(context) { }
		#endregion

		#region UpdateQueryModel
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void FillFieldModel(object fieldReference, ITableSourceInfo tableSource, IFieldModel fieldModel)
		{
			// The base fill runs first, so the resets and assignments below take precedence over
			// anything it set for the same properties.
			base.FillFieldModel(fieldReference, tableSource, fieldModel);

			// Throws InvalidCastException if the model was not created as a SelectFieldModel.
			SelectFieldModel selectField = (SelectFieldModel)fieldModel;

			FromListItem fromItem = QueryStatementHost.GetCurrentStatement().FromList.GetByAlias(tableSource.Identifier);
			GroupListItem groupItem = null, orderItem = null;

			//Reset modifiers
			selectField.Alias = string.Empty;
			// Clearing these modifiers stops a field that has left the statement from keeping
			// values from an earlier fill.
			selectField.Aggregate = string.Empty;
			selectField.Grouped = false;
			selectField.SortType = OrderType.None;
			selectField.Filter = null;

			SelectListItem selectItem = StatementManipulations.FindSelectListItem(fieldReference, fromItem);
			FilterInfo filter;

			if (selectItem == null)
			{
				selectField.Selected = false;
			}
			else
			{
				selectField.Selected = true;
				selectField.Alias = selectItem.Alias;
				// OutIndex is 1-based, so the first select entry gives 1.
				selectField.OutIndex = QueryStatementHost.GetCurrentStatement().SelectList.IndexOf(selectItem) + 1;

				// A function call in the select entry becomes the aggregate name. The field is
				// then marked grouped with GroupIndex -1, which a later GROUP BY match replaces.
				// MetaSelect keeps the generated SQL of the whole entry.
				if (selectItem.Expression is FunctionOperation)
				{
					FunctionOperation function = selectItem.Expression as FunctionOperation;
					selectField.Aggregate = function.Function;
					selectField.Grouped = true;
					selectField.GroupIndex = -1;
					selectField.MetaSelect = QueryStatementHost.QueryBuilder.SqlGenerator.Generate(selectItem, false);
				}

				// ORDER BY and GROUP BY are first matched through the select entry. The blocks
				// below fall back to the bare field reference when that lookup finds nothing.
				orderItem = QueryStatementHost.GetCurrentStatement().FindGroupListItem(selectItem, SelectClauseType.OrderBy, false);
				groupItem = QueryStatementHost.GetCurrentStatement().FindGroupListItem(selectItem, SelectClauseType.GroupBy, false);
			}

			if (groupItem == null)
			{
				// The fallback looks for the field reference itself, limited to the links of this
				// field's FROM item.
				groupItem = QueryStatementHost.GetCurrentStatement().GroupList.FindReference(fieldReference, true, fromItem.Links) as GroupListItem;
			}

			if (groupItem != null)
			{
				selectField.Grouped = true;
				// For example, a match on the second GROUP BY entry sets GroupIndex to 2.
				selectField.GroupIndex = QueryStatementHost.GetCurrentStatement().GroupList.IndexOf(groupItem) + 1;
			}

			if (orderItem == null)
			{
				orderItem = QueryStatementHost.GetCurrentStatement().OrderList.FindReference(fieldReference, true, fromItem.Links) as GroupListItem;
			}

			if (orderItem != null)
			{
				selectField.SortType = orderItem.Order;
				selectField.OrderIndex = QueryStatementHost.GetCurrentStatement().OrderList.IndexOf(orderItem) + 1;
			}

			// Selected fields take their filter from their select entry; unselected ones take it
			// from the reference and table source.
			filter = selectItem != null ? QueryStatementHost.GetCurrentStatement().ExtractFilter(selectItem) : QueryStatementHost.GetCurrentStatement().ExtractFilter(fieldReference, tableSource);

			if (filter != null)
			{
				// The filter is stored as generated SQL text. If no filter exists, it stays null
				// from the reset above.
				selectField.Filter = QueryStatementHost.QueryBuilder.SqlGenerator.Generate(filter.Operation, false);
			}
		}
		#endregion

		#region AddNewField
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IFieldModel CreateAllColumnsField(SimpleTableModel tableModel, ITableSourceInfo tableSource)
		{
			// Only a statement with no ParentExpression gets the all-columns row. For a nested
			// statement the method returns null.
			SelectFieldModel fieldModel = (SelectFieldModel)CreateFieldModel();

			//Add asterisk
			if (QueryStatementHost.GetCurrentStatement().ParentExpression == null)
			{
				fieldModel.Name = fieldModel.Alias = DbStringsRes.AllColumns;

				AutoFillField(fieldModel, QueryStatementHost.GetCurrentStatement().FromList.GetByAlias(tableSource.Identifier));

				return AddFieldToTable(fieldModel, tableModel, 0);
			}

			return null;
		}
		#endregion

		#region FindDefinitionFromField
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override Expression GetSelectListItem(IFieldModel fieldModel)
		{
			// The field's grandparent is taken as the table model, and its Identifier is the alias
			// used to find the FROM item.
			SelectTableModel tableModel = (SelectTableModel)fieldModel.Parent.Parent;
			FromListItem fromItem = QueryStatementHost.GetCurrentStatement().FromList.GetByAlias(tableModel.Identifier);

			return StatementManipulations.FindSelectListItem(QueryStatementHost.GetFieldExpression(fieldModel), fromItem);
		}
		#endregion

		#region Helpers

		#region AutoFillField
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AutoFillField(SelectFieldModel fieldModel, FromListItem fromItem)
		{
			// Clears the flags and then scans every select entry without stopping, so the last
			// matching entry decides OutIndex.
			fieldModel.Selected = false;
			fieldModel.Aggregate = string.Empty;
			fieldModel.Grouped = false;
			fieldModel.Alias = string.Empty;

			foreach (SelectListItem selectItem in QueryStatementHost.GetCurrentStatement().SelectList)
			{
				// Only an unwrapped reference that is one of the FROM item's links counts as a
				// match.
				Expression expression = StatementManipulations.ExtractExpression(selectItem, false, true);

				if (expression.ExpressionType == ExpressionType.Reference && fromItem.Links.Contains(expression))
				{
					fieldModel.Selected = true;
					fieldModel.OutIndex = QueryStatementHost.GetCurrentStatement().SelectList.IndexOf(selectItem) + 1;

					// The select entry is cast to CompoundExpression to reach the inner expression
					// that may be a function call.
					FunctionOperation function = ((CompoundExpression)selectItem).Expression as FunctionOperation;

					if (function != null)
					{
						fieldModel.Grouped = true;
						fieldModel.Aggregate = function.Function;
						fieldModel.MetaSelect = QueryStatementHost.QueryBuilder.SqlGenerator.Generate(selectItem, false);
					}
				}
			}
		}
		#endregion

		#endregion

		#region Factory Methods

		/// <summary>
		/// Creates the SelectTableModel that GetSelectListItem and the undo factories cast back to.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override SimpleTableModel CreateTableModel()
		{
			return new SelectTableModel();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IFieldModel CreateFieldModel()
		{
			return new SelectFieldModel();
		}

		#endregion

		#region Command Factory Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ISelectStatementUndoUnit CreateFilterUndoUnit(IFieldModel fieldModel)
		{
			FilterInfo filter = null;

			// Selected fields find their filter through their select entry, while unselected
			// fields use the field expression and the table source.
			if (fieldModel.Selected)
			{
				filter = QueryStatementHost.GetCurrentStatement().ExtractFilter((SelectListItem)GetSelectListItem(fieldModel));
			}
			else
			{
				SimpleTableModel tableModel = fieldModel.Parent.Parent as SimpleTableModel;

				if (tableModel != null)
				{
					filter = QueryStatementHost.GetCurrentStatement().ExtractFilter(QueryStatementHost.GetFieldExpression(fieldModel), QueryStatementHost.GetTableSource(tableModel));
				}
				else
				{
					// Raised when the field's grandparent is not a SimpleTableModel, so no table
					// source can be resolved.
					throw new System.ArgumentException("Invalid parent object for field model.");
				}
			}

			// Wraps the found filter's operation in an AutoFill action bound to the query builder.
			return new Action<Expression>(ActionType.AutoFill, filter.Operation, null, string.Empty, QueryStatementHost.QueryBuilder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ISelectStatementUndoUnit CreateRenameUndoUnit(IFieldModel fieldModel, bool useName)
		{
			// When useName is true, an AddNewField action is built with a qualified "table.field"
			// text. Otherwise a RemoveField action is built for the field's FROM item and
			// expression.
			if (useName)
			{
				SelectFieldModel selectField = (SelectFieldModel)fieldModel;
				// The name converter is resolved from the container for the current connection's
				// provider, so validation and building follow that provider's rules.
				ISchemaObjectNameConverter converter = IocContainerExtentions.Resolve<ISchemaObjectNameConverter>(ServiceManager.GetContainer(QueryStatementHost.QueryBuilder.ConnectionSupport.Provider));
				// Asterisk fields skip validation, so the "*" goes into the built name unchanged.
				string fieldName = selectField.IsAsterisk ? "*" : converter.Validate(selectField.Name, ValidateOptions.OnlyNotEquals | ValidateOptions.OnlyValid);

				return new Action<string>
				(
					ActionType.AddNewField,
					null,
					converter.Build(new string[]
					{
						converter.Validate((fieldModel.Parent.Parent as SelectTableModel).Identifier, ValidateOptions.OnlyNotEquals | ValidateOptions.OnlyValid),
						fieldName
					}),
					string.Empty,
					QueryStatementHost.QueryBuilder
				);
			}

			return new Action<object>
			(
				ActionType.RemoveField,
				QueryStatementHost.QueryBuilder.CurrentSelectStatement.FromList.GetByAlias((fieldModel.Parent.Parent as SelectTableModel).Identifier),
				QueryStatementHost.QueryBuilder.GetStatementHost().GetFieldExpression(fieldModel),
				string.Empty,
				QueryStatementHost.QueryBuilder
			);
		}
		#endregion
		
		#region QueryBuilder Engine Overrides

		///<inheritdoc/>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void CopyMetaSelect(IFieldModel target, IFieldModel source)
		{
			((SelectFieldModel)target).MetaSelect = ((SelectFieldModel)source).MetaSelect;

			// MetaSelect is copied before the base copy runs.
			base.CopyMetaSelect(target, source);
		}
		#endregion
	}
}
