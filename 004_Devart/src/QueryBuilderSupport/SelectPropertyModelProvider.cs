/*
 * Provides the select-statement variant of field models. It fills selection, alias, aggregate,
 * grouping, sort order and filter by looking the column up in the current statement's select,
 * group and order lists. Each lookup goes through the from-list entry whose alias is the table
 * identifier. It also builds a field for the table's asterisk column. It creates undo actions for
 * selecting, deselecting and filtering a field.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.Shell;

namespace QueryBuilderSupport
{
	internal class SelectPropertyModelProvider : PropertyModelProvider
	{
		public SelectPropertyModelProvider(mBg controller)
			: base(controller)
		{
		}

		/// <summary>
		/// The base fill runs first, then every select-specific property is reset so nothing
		/// carries over from a previous fill. The filter set by the base is replaced below.
		/// </summary>
		public override void FillFieldModel(object column, ITableSourceInfo tableSource, IFieldModel fieldModel)
		{
			base.FillFieldModel(column, tableSource, fieldModel);
			SelectFieldModel selectFieldModel = (SelectFieldModel)fieldModel;
			FromListItem byAlias = controller.jjc().FromList.GetByAlias(tableSource.Identifier);
			GroupListItem groupListItem = null;
			GroupListItem groupListItem2 = null;
			selectFieldModel.Alias = string.Empty;
			selectFieldModel.Aggregate = string.Empty;
			selectFieldModel.Grouped = false;
			selectFieldModel.SortType = OrderType.None;
			selectFieldModel.Filter = null;
			SelectListItem selectListItem = StatementManipulations.FindSelectListItem(column, byAlias);
			FilterInfo filterInfo;
			if (selectListItem == null)
			{
				selectFieldModel.Selected = false;
			}
			else
			{
				selectFieldModel.Selected = true;
				selectFieldModel.Alias = selectListItem.Alias;
				// Positions are 1-based: a column that is the third select item gets OutIndex 3.
				selectFieldModel.OutIndex = controller.jjc().SelectList.IndexOf(selectListItem) + 1;
				// A function expression is treated as an aggregate. GroupIndex stays -1 unless a
				// group list item is found below, which overwrites it.
				if (selectListItem.Expression is FunctionOperation)
				{
					FunctionOperation functionOperation = selectListItem.Expression as FunctionOperation;
					selectFieldModel.Aggregate = functionOperation.Function;
					selectFieldModel.Grouped = true;
					selectFieldModel.GroupIndex = -1;
					selectFieldModel.MetaSelect = controller.QueryBuilder.SqlGenerator.Generate(selectListItem, false);
				}
				// The sort and group items are looked up from the select item first. When there is
				// no select item, or no match, the search falls back to a column reference among
				// the from item's links.
				groupListItem2 = controller.jjc().FindGroupListItem(selectListItem, SelectClauseType.SortList, false);
				groupListItem = controller.jjc().FindGroupListItem(selectListItem, SelectClauseType.GroupList, false);
			}
			if (groupListItem == null)
			{
				groupListItem = controller.jjc().GroupList.FindReference(column, true, byAlias.Links) as GroupListItem;
			}
			if (groupListItem != null)
			{
				selectFieldModel.Grouped = true;
				selectFieldModel.GroupIndex = controller.jjc().GroupList.IndexOf(groupListItem) + 1;
			}
			if (groupListItem2 == null)
			{
				groupListItem2 = controller.jjc().OrderList.FindReference(column, true, byAlias.Links) as GroupListItem;
			}
			if (groupListItem2 != null)
			{
				selectFieldModel.SortType = groupListItem2.Order;
				selectFieldModel.OrderIndex = controller.jjc().OrderList.IndexOf(groupListItem2) + 1;
			}
			// A selected column takes its filter from its select item; an unselected one takes it
			// from the column within the table source.
			filterInfo = ((selectListItem == null) ? controller.jjc().ExtractFilter(column, tableSource) : controller.jjc().ExtractFilter(selectListItem));
			if (filterInfo != null)
			{
				selectFieldModel.Filter = controller.QueryBuilder.SqlGenerator.Generate(filterInfo.Operation, false);
			}
		}

		/// <summary>
		/// Returns null for a statement nested in a parent expression. Otherwise the asterisk field
		/// is merged at index 0. The alias set here is cleared again by FillAllColumnsField, so
		/// only Name keeps the all-columns text.
		/// </summary>
		public override IFieldModel CreateAllColumnsField(SimpleTableModel table, ITableSourceInfo tableSource)
		{
			SelectFieldModel selectFieldModel = (SelectFieldModel)CreateFieldModel();
			if (controller.jjc().ParentExpression == null)
			{
				selectFieldModel.Name = (selectFieldModel.Alias = DbStringsRes.AllColumns);
				FillAllColumnsField(selectFieldModel, controller.jjc().FromList.GetByAlias(tableSource.Identifier));
				return MergeField(selectFieldModel, table, 0);
			}
			return null;
		}

		internal override Expression FindFieldExpression(IFieldModel field)
		{
			SelectTableModel selectTableModel = (SelectTableModel)field.Parent.Parent;
			FromListItem byAlias = controller.jjc().FromList.GetByAlias(selectTableModel.Identifier);
			return StatementManipulations.FindSelectListItem(controller.NBJ(field), byAlias);
		}

		private void FillAllColumnsField(SelectFieldModel field, FromListItem fromItem)
		{
			field.Selected = false;
			field.Aggregate = string.Empty;
			field.Grouped = false;
			field.Alias = string.Empty;
			// Every select item is scanned. An asterisk linked to this from item marks the field
			// as selected, and if several match, the last one sets OutIndex. The aggregate check
			// reads the select item's own expression, not the extracted one.
			foreach (SelectListItem selectListItem in controller.jjc().SelectList)
			{
				Expression expression = StatementManipulations.ExtractExpression(selectListItem, false, true);
				if (expression.ExpressionType == ExpressionType.Asterisk && fromItem.Links.Contains(expression))
				{
					field.Selected = true;
					field.OutIndex = controller.jjc().SelectList.IndexOf(selectListItem) + 1;
					FunctionOperation functionOperation = selectListItem.Expression as FunctionOperation;
					if (functionOperation != null)
					{
						field.Grouped = true;
						field.Aggregate = functionOperation.Function;
						field.MetaSelect = controller.QueryBuilder.SqlGenerator.Generate(selectListItem, false);
					}
				}
			}
		}

		public override SimpleTableModel CreateTableModel()
		{
			return new SelectTableModel(true);
		}

		public override IFieldModel CreateFieldModel()
		{
			return new SelectFieldModel();
		}

		public override ISelectStatementUndoUnit CreateFilterUndoUnit(IFieldModel field)
		{
			FilterInfo filterInfo = null;
			// An unselected field has no select item, so its filter is found from the column and
			// its table. A grandparent that is not a SimpleTableModel throws ArgumentException.
			if (!field.Selected)
			{
				SimpleTableModel simpleTableModel = field.Parent.Parent as SimpleTableModel;
				if (simpleTableModel == null)
				{
					throw new ArgumentException("Invalid parent object for field model.");
				}
				filterInfo = controller.jjc().ExtractFilter(controller.NBJ(field), controller.RBw(simpleTableModel));
			}
			else
			{
				filterInfo = controller.jjc().ExtractFilter((SelectListItem)FindFieldExpression(field));
			}
			return new Devart.SytaTor.QueryBuilder.Action<Expression>(ActionType.WhereCondition, filterInfo.Operation, null, controller.QueryBuilder);
		}

		public override ISelectStatementUndoUnit CreateSelectUndoUnit(IFieldModel field, bool selected)
		{
			SelectTableModel selectTableModel = field.Parent.Parent as SelectTableModel;
			// Throws MessageException when the table identifier is not in the current from list.
			FromListItem byAlias = controller.QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(selectTableModel.Identifier) ?? throw new MessageException(string.Format(DbErrorsRes.ObjectNotExists, selectTableModel.Identifier));
			if (selected)
			{
				SelectFieldModel selectFieldModel = (SelectFieldModel)field;
				ISchemaObjectNameConverter schemaObjectNameConverter = ServiceManager.GetContainer(controller.QueryBuilder.ConnectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();
				// The asterisk field uses "*" as its name. Other names are trimmed and lowercased,
				// then joined with the table identifier into one qualified name for the ChangeName
				// action.
				string text = (selectFieldModel.IsAsterisk ? "*" : schemaObjectNameConverter.Validate(selectFieldModel.Name, ValidateOptions.Trim | ValidateOptions.Lower, null));
				return new Devart.SytaTor.QueryBuilder.Action<string>(ActionType.ChangeName, null, schemaObjectNameConverter.Build(new string[2]
				{
					schemaObjectNameConverter.Validate(selectTableModel.Identifier, ValidateOptions.Trim | ValidateOptions.Lower, null),
					text
				}), controller.QueryBuilder);
			}
			// Deselecting yields a Delete action against the from item for the field's expression.
			return new Devart.SytaTor.QueryBuilder.Action<object>(ActionType.Delete, byAlias, controller.QueryBuilder.Sqe().NBJ(field), controller.QueryBuilder);
		}

		protected override void UpdateField(IFieldModel target, IFieldModel source)
		{
			((SelectFieldModel)target).MetaSelect = ((SelectFieldModel)source).MetaSelect;
			base.UpdateField(target, source);
		}
	}
}
