/*
 * Maps a select statement onto diagram field models and turns diagram edits back into undoable
 * actions. TuneField reads the select list, GROUP BY, ORDER BY and filters for one column and
 * fills a SelectFieldModel. TuneMultiField does the same for the all-columns row that
 * SynchronizeMultiField creates. CreateSelectionAction and CreateRemoveFilterAction build Action
 * objects bound to the query builder. Fields reach their table through their parent's parent, a
 * SelectTableModel whose Identifier is matched against from-list aliases.
 */
using System;

using Devart.Diagram;
using Devart.Shell;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{

	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	using IExpression = Devart.SytaTor.LanguageService.StatementExpressions.Expression;
	internal class SelectFieldAdapter : FieldAdapter
	{
		public SelectFieldAdapter( DiagramAdapter diagramAdapter ) : base( diagramAdapter )
		{
		}

		public override void TuneField( object item, ITableSourceInfo from, IFieldModel field )
		{
			base.TuneField( item, from, field );
			SelectFieldModel selectFieldModel = (SelectFieldModel)field;
			// from.Identifier is expected to match a from-list alias; the fallback lookups below
			// read fromListItem.Links directly.
			FromListItem fromListItem = diagramAdapter.SelectStatement.FromList.GetByAlias( from.Identifier );
			GroupListItem groupItem = null;
			GroupListItem orderItem = null;
			// Derived properties are cleared first, so a column that has lost its select item,
			// aggregate, grouping, sort or filter shows defaults after re-tuning.
			selectFieldModel.Alias = string.Empty;
			selectFieldModel.Aggregate = string.Empty;
			selectFieldModel.Grouped = false;
			selectFieldModel.SortType = OrderType.None;
			selectFieldModel.Filter = null;
			SelectListItem selectListItem = StatementManipulations.FindSelectListItem( item, fromListItem );
			if ( ( object ) selectListItem == null )
				selectFieldModel.Selected = false;
			else
			{
				selectFieldModel.Selected = true;
				selectFieldModel.Alias = selectListItem.Alias;
				// Positions are 1-based: the first select-list item gives OutIndex 1.
				selectFieldModel.OutIndex = diagramAdapter.SelectStatement.SelectList.IndexOf( selectListItem ) + 1;
				// An aggregate call marks the field grouped and stores the function name.
				// GroupIndex -1 stays unless a GROUP BY entry is found below, which overwrites it
				// with its 1-based position. MetaSelect keeps the generated SQL of the whole
				// select item.
				if ( ( object ) ( (CompoundExpression)selectListItem ).Expression is FunctionOperation )
				{
					FunctionOperation functionOperation = ( object ) ( (CompoundExpression)selectListItem ).Expression as FunctionOperation;
					selectFieldModel.Aggregate = functionOperation.Function;
					selectFieldModel.Grouped = true;
					selectFieldModel.GroupIndex = -1;
					selectFieldModel.MetaSelect = diagramAdapter.QueryBuilder.SqlGenerator.Generate( ( IExpression ) selectListItem, false );
				}
				// ORDER BY and GROUP BY entries are first looked up through the select item; the
				// two fallbacks below search by the raw column, limited to this from item's links,
				// which also covers unselected columns.
				orderItem = diagramAdapter.SelectStatement.FindGroupListItem( selectListItem, SelectClauseType.OrderBy, false );
				groupItem = diagramAdapter.SelectStatement.FindGroupListItem( selectListItem, SelectClauseType.GroupBy, false );
			}
			if ( ( object ) groupItem == null )
				groupItem = diagramAdapter.SelectStatement.GroupList.FindReference( item, true, fromListItem.Links ) as GroupListItem;
			if ( ( object ) groupItem != null )
			{
				selectFieldModel.Grouped = true;
				selectFieldModel.GroupIndex = diagramAdapter.SelectStatement.GroupList.IndexOf( groupItem ) + 1;
			}
			if ( ( object ) orderItem == null )
				orderItem = diagramAdapter.SelectStatement.OrderList.FindReference( item, true, fromListItem.Links ) as GroupListItem;
			if ( ( object ) orderItem != null )
			{
				// SortType copies the entry's direction, and OrderIndex is its 1-based place in
				// the ORDER BY list.
				selectFieldModel.SortType = orderItem.Order;
				selectFieldModel.OrderIndex = diagramAdapter.SelectStatement.OrderList.IndexOf( orderItem ) + 1;
			}
			// A selected column takes its filter from its select item; an unselected one from the
			// raw column and table source. No filter leaves Filter null from the reset.
			FilterInfo filter = ( object ) selectListItem != null ? diagramAdapter.SelectStatement.ExtractFilter( selectListItem ) : diagramAdapter.SelectStatement.ExtractFilter( item, from );
			if ( filter == null )
				return;
			selectFieldModel.Filter = diagramAdapter.QueryBuilder.SqlGenerator.Generate( ( IExpression ) filter.Operation, false );
		}

		public override IFieldModel SynchronizeMultiField( SimpleTableModel table, ITableSourceInfo from )
		{
			SelectFieldModel selectFieldModel = (SelectFieldModel)this.CreateModel();
			// Nested statements get no all-columns row, and null is returned.
			if ( ( object ) diagramAdapter.SelectStatement.ParentExpression != null )
				return (IFieldModel)null;
			// The row's Name and Alias both take the all-columns resource text, and the row is
			// synchronized at position 0.
			selectFieldModel.Name = selectFieldModel.Alias = DbStringsRes.AllColumns;
			this.TuneMultiField( selectFieldModel, diagramAdapter.SelectStatement.FromList.GetByAlias( from.Identifier ) );
			return this.SynchronizeField( (IFieldModel)selectFieldModel, table, 0 );
		}

		internal override Expression FindFieldExpression( IFieldModel field )
		{
			// Finds the select item for a field by its source expression and the from item named
			// by its grandparent table model.
			return StatementManipulations.FindSelectListItem( ( Expression ) diagramAdapter.GetSource( field ), diagramAdapter.SelectStatement.FromList.GetByAlias( ( (SelectTableModel)( (TreeItem)field.Parent ).Parent ).Identifier ) );
		}

		private void TuneMultiField( SelectFieldModel fieldModel, FromListItem fromItem )
		{
			fieldModel.Selected = false;
			fieldModel.Aggregate = string.Empty;
			fieldModel.Grouped = false;
			fieldModel.Alias = string.Empty;
			// Every select item is scanned, and each one that is an identifier among the from
			// item's links marks the row selected. A later match overwrites OutIndex, so if items
			// 2 and 5 match, OutIndex ends as 5. Grouped and Aggregate are set only by function
			// items and are not cleared by later non-function matches.
			foreach ( SelectListItem selectListItem in diagramAdapter.SelectStatement.SelectList )
			{
				Expression expression = StatementManipulations.ExtractExpression( ( Expression ) selectListItem, false, true );
				if ( expression.ExpressionType == ExpressionType.IdentifierExpression && fromItem.Links.Contains( ( Expression ) expression ) )
				{
					fieldModel.Selected = true;
					fieldModel.OutIndex = diagramAdapter.SelectStatement.SelectList.IndexOf( selectListItem ) + 1;
					if ( ( object ) ( (CompoundExpression)selectListItem ).Expression is FunctionOperation )
					{
						fieldModel.Grouped = true;
						fieldModel.Aggregate = ( (FunctionOperation)( (CompoundExpression)selectListItem ).Expression ).Function;
						fieldModel.MetaSelect = diagramAdapter.QueryBuilder.SqlGenerator.Generate( ( IExpression ) selectListItem, false );
					}
				}
			}
		}

		public override SimpleTableModel CreateTableModel()
		{
			return ( SimpleTableModel ) new SelectTableModel(true);
		}

		public override IFieldModel CreateModel()
		{
			return ( IFieldModel ) new SelectFieldModel();
		}

		public override ISelectStatementUndoUnit CreateRemoveFilterAction( IFieldModel field )
		{
			FilterInfo filterInfo = ( FilterInfo ) null;
			// The field is expected to carry a filter, because filterInfo.Operation is read
			// without a null check. A selected field takes the filter from its select item. An
			// unselected one uses its raw source and the table resolved from its grandparent
			// model, and any other grandparent throws.
			if ( field.Selected )
				filterInfo = diagramAdapter.SelectStatement.ExtractFilter( ( SelectListItem ) this.FindFieldExpression( field ) );
			else if ( ( object )( (TreeItem)( (TreeItem)field.Parent ).Parent ) is SimpleTableModel )
				filterInfo = diagramAdapter.SelectStatement.ExtractFilter( diagramAdapter.GetSource( field ), diagramAdapter.GetTableByModel( ( SimpleTableModel ) ( (TreeItem)( (TreeItem)field.Parent ).Parent ) ) );
			else
				throw new ArgumentException( "Invalid parent object for field model." );
			return ( ISelectStatementUndoUnit ) new Action<Expression>( ActionType.RemoveFilter, (Expression)filterInfo.Operation, ( Expression ) null, string.Empty, diagramAdapter.QueryBuilder );
		}

		public override ISelectStatementUndoUnit CreateSelectionAction( IFieldModel field, bool select )
		{
			if ( select )
			{
				SelectFieldModel selectFieldModel = (SelectFieldModel)field;
				// The name converter is resolved from the service container of the current
				// connection's provider.
				ISchemaObjectNameConverter  schemaObjectNameConverter = ServiceManager.GetContainer( diagramAdapter.QueryBuilder.ConnectionSupport.Provider ).Resolve<ISchemaObjectNameConverter>();
				// An asterisk field becomes "*"; any other name is validated with double quotes
				// always. It is then joined by Build to the equally quoted table identifier to
				// form the text added to the select list.
				string str = selectFieldModel.IsAsterisk ? "*" : schemaObjectNameConverter.Validate( selectFieldModel.Name, ValidateOptions.DoubleQuoteAlways );
				return ( ISelectStatementUndoUnit ) new Action<string>( ActionType.SetInSelectList, ( Expression ) null, schemaObjectNameConverter.Build( schemaObjectNameConverter.Validate( ( (SelectTableModel)( (TreeItem)( (TreeItem)field.Parent ).Parent ) ).Identifier, ValidateOptions.DoubleQuoteAlways ), str ), string.Empty, diagramAdapter.QueryBuilder );
			}
			// Deselecting passes the from item found by the grandparent table's alias together
			// with the field's source object.
			return ( ISelectStatementUndoUnit ) new Action<object>( ActionType.RemoveFromSelectList, ( Expression ) diagramAdapter.QueryBuilder.CurrentSelectStatement.FromList.GetByAlias( ( (SelectTableModel)( (TreeItem)( (TreeItem)field.Parent ).Parent ) ).Identifier ), diagramAdapter.QueryBuilder.DiagramAdapter.GetSource( field ), string.Empty, diagramAdapter.QueryBuilder );
		}

		protected override void SynchronizeProperties( IFieldModel target, IFieldModel source )
		{
			( (SelectFieldModel)target ).MetaSelect = ( (SelectFieldModel)source ).MetaSelect;
			// MetaSelect is copied in addition to whatever the base class synchronizes.
			base.SynchronizeProperties( target, source );
		}
	}
}
