using System;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace QueryBuilderSupport
{
	/// <summary>
	/// A list entry for grouping that wraps a column, a select item, or, when the value is null, a
	/// group item.
	/// </summary>
	internal class UngroupedListBoxItem : IComparable
	{
		private object value;
		private FromListItem fromItem;
		private Devart.SytaTor.QueryBuilder.QueryBuilderControl queryBuilder;
		private GroupListItem groupItem;
		private EX3 displayMode;
		private bool isChecked;

		public GroupListItem GetGroupItem()
		{
			return groupItem;
		}

		public void SetGroupItem(GroupListItem item)
		{
			groupItem = item;
		}

		public SelectListItem GetSelectListItem()
		{
			return value as SelectListItem;
		}

		public UngroupedListBoxItem(object value, FromListItem fromItem, EX3 displayMode, Devart.SytaTor.QueryBuilder.QueryBuilderControl queryBuilder, bool isChecked)
		{
			this.value = value;
			this.fromItem = fromItem;
			this.displayMode = displayMode;
			this.queryBuilder = queryBuilder;
			this.isChecked = isChecked;
		}

		public int CompareTo(object other)
		{
			UngroupedListBoxItem obj = other as UngroupedListBoxItem;
			// Orders by display text; other must be an UngroupedListBoxItem with a non-null value.
			return value.ToString().CompareTo(obj.value.ToString());
		}

		public string GetFullName()
		{
			string text = ((fromItem == null) ? string.Empty : fromItem.GetIdentifier(IdentifierOptions.FullName));
			// The dot is added only when there is a table prefix, so items without a FROM item
			// show a bare name.
			if (text.Length > 0)
			{
				text += ".";
			}
			return text + queryBuilder.CurrentSelectStatement.GetName(value, true);
		}

		private string GetColumnName(object column)
		{
			if (fromItem == null)
			{
				return queryBuilder.CurrentStatement.GetName(value, false);
			}
			// A FROM item without a statement gives the raw value text.
			if (fromItem.Statement == null)
			{
				return value.ToString();
			}
			return fromItem.CreateColumnInfo(column).GetSufficientName(queryBuilder.ScriptState.Database, false);
		}

		public override string ToString()
		{
			if (value == null)
			{
				return queryBuilder.SqlGenerator.Generate(groupItem, false);
			}
			if (value is SelectListItem)
			{
				SelectListItem selectListItem = value as SelectListItem;
				// The alias is shown in alias mode, or always when there is no FROM item to
				// qualify the name.
				if (!string.IsNullOrEmpty(selectListItem.Alias) && (displayMode == EX3.Alias || fromItem == null))
				{
					return selectListItem.Alias;
				}
				// Anything other than a plain column is shown as generated SQL.
				if (selectListItem.ExpressionType != ExpressionType.DbObject)
				{
					return queryBuilder.SqlGenerator.Generate(selectListItem.Expression, false);
				}
				return GetColumnName(selectListItem.Reference);
			}
			return GetColumnName(value);
		}
	}
}
