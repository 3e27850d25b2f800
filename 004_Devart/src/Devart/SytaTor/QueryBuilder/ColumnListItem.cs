/*
 * Wraps one entry of a query builder column list and works out the text it shows. The entry can be
 * a select-list item, a raw column object, or, when the data item is null, the group-list item
 * held in Tag. The text comes from the owning control's SQL generator and statement naming
 * services. Items sort by that text through CompareTo, and CreateGliText builds a from-qualified
 * name for the column.
 */
using System;

using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	using IExpression = Devart.SytaTor.LanguageService.StatementExpressions.Expression;
	internal class ColumnListItem : IComparable
	{
		private object dataItem;
		private FromListItem from;
		private QueryBuilderControl owner;
		private GroupListItem innerGroup;
		private GroupEditorStyle editor;
		private bool isSelected;

		public ColumnListItem( object initColumn, FromListItem from, GroupEditorStyle editorStyle, QueryBuilderControl queryBuilder, bool selected )
		{
			dataItem = initColumn;
			this.from = from;
			this.editor = editorStyle;
			this.owner = queryBuilder;
			this.isSelected = selected;
		}

		public GroupListItem Tag
		{
			get
			{
				return innerGroup;
			}
			set
			{
				innerGroup = value;
			}
		}

		public SelectListItem SelectItem
		{
			get
			{
				return dataItem as SelectListItem;
			}
		}

		/// <summary>
		/// Orders items by their ToString text, so obj must be a non-null ColumnListItem.
		/// </summary>
		public int CompareTo( object obj )
		{
			ColumnListItem columnListItem = obj as ColumnListItem;
            return ToString().CompareTo(columnListItem.ToString());
		}

		public string CreateGliText()
		{
			// A missing from item gives an empty prefix and no dot; with from alias "t" the result
			// is "t." followed by the current select statement's name for the column.
			string str = ( object ) from == null ? string.Empty : ( (Expression)from ).GetIdentifier( IdentifierOptions.Simple );
			if ( str.Length > 0 )
				str += ".";
			return str + owner.CurrentSelectStatement.GetName( dataItem, true );
		}

		public override string ToString()
		{
			// With no data item the text is generated SQL for the group item, so Tag must already
			// be set.
			if ( dataItem == null )
				return owner.SqlGenerator.Generate( ( IExpression ) innerGroup, false );
			SelectListItem columnListItem = dataItem as SelectListItem;
			if( columnListItem != null )
			{
				if ( ! string.IsNullOrEmpty( columnListItem.Alias ))
				{
					// An alias is used only in the ORDER BY editor or when there is no from item;
					// otherwise the item falls through to its expression or column name.
					if ( editor == GroupEditorStyle.OrderBy || ( object ) from == null )
						return columnListItem.Alias;
				}

				// Non-column expressions show as their generated SQL; column expressions resolve
				// through their reference to a column name.
				if ((columnListItem).ExpressionType != ExpressionType.ColumnExpression)
					return owner.SqlGenerator.Generate((IExpression)((CompoundExpression)columnListItem).Expression, false);

				return GetColumnName((object)((Expression)columnListItem).Reference);
			}

			return GetColumnName( dataItem );
		}

		private string GetColumnName( object column )
		{
			// Without a from item, the current statement supplies the name; a from item with no
			// statement falls back to the column's own ToString; otherwise the name is reduced to
			// what the script's database needs.
			if ( ( object ) from == null )
				return owner.CurrentStatement.GetName( column, false );
			if ( ( object ) from.Statement == null )
				return column.ToString();
			return ( from.CreateColumnInfo( column ).GetSufficientName( owner.ScriptState.Database, false ) );
		}
	}
}
