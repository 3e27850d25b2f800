/*
 * Fills field models for a query-builder table diagram from database columns, and merges them into
 * a table's existing field list. FillFieldModel sets the name, the filter text, the key type from
 * the table's constraints, and the column's data type name. MergeField reuses a child with the
 * same name, runtime type and check state, or adds the new field through the controller. It then
 * clamps the field's index. The factory methods, undo-unit hooks and UpdateField are virtual so a
 * derived provider can change them; the undo and expression hooks return null here.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.Diagram;
using Devart.Shell;

namespace QueryBuilderSupport
{
	internal class PropertyModelProvider
	{
		/// <summary>
		/// Shared with derived providers, which use it to reach the statement, the SQL generator
		/// and the diagram.
		/// </summary>
		protected mBg controller;
		public PropertyModelProvider(mBg controller)
		{
			this.controller = controller;
		}

		public virtual void FillFieldModel(object column, ITableSourceInfo tableSource, IFieldModel fieldModel)
		{
			fieldModel.Name = controller.rjm().GetName(column, false);
			// Reset first so a filter from an earlier fill does not remain when the column no
			// longer has one.
			fieldModel.Filter = null;
			FilterInfo filterInfo = controller.rjm().ExtractFilter(column, tableSource);
			if (filterInfo != null)
			{
				fieldModel.Filter = controller.QueryBuilder.SqlGenerator.Generate(filterInfo.Operation, false);
			}
			// KeyType is left unchanged when the table source has no constraints.
			if (tableSource.Constraints != null)
			{
				fieldModel.KeyType = GetKeyType(tableSource.Constraints, fieldModel.Name);
			}
			IFieldModel obj = fieldModel;
			IDbColumn dbColumn = column as IDbColumn;
			// Columns that are not IDbColumn get an empty type name rather than null.
			obj.ColumnType = ((dbColumn != null) ? dbColumn.DataType.Name : string.Empty);
		}

		public virtual IFieldModel CreateAllColumnsField(SimpleTableModel table, ITableSourceInfo tableSource)
		{
			return null;
		}

		public virtual SimpleTableModel CreateTableModel()
		{
			return new SimpleTableModel(true);
		}

		public virtual IFieldModel CreateFieldModel()
		{
			return new DmlFieldModel();
		}

		public virtual ISelectStatementUndoUnit CreateSelectUndoUnit(IFieldModel field, bool selected)
		{
			return null;
		}

		public virtual ISelectStatementUndoUnit CreateFilterUndoUnit(IFieldModel field)
		{
			return null;
		}

		internal virtual Expression FindFieldExpression(IFieldModel field)
		{
			return null;
		}

		/// <summary>
		/// KeyType is copied directly; any other difference is sent as a command on a clone of the
		/// source, through the controller found for the target. If no controller is found, only
		/// KeyType changes.
		/// </summary>
		protected virtual void UpdateField(IFieldModel target, IFieldModel source)
		{
			target.KeyType = source.KeyType;
			if (!target.IsEqual(source))
			{
				nip command = new nip(source.Clone());
				controller.Diagram.ControllerService.GetControllerForModel(target)?.Execute(command);
			}
		}

		internal IFieldModel MergeField(IFieldModel field, SimpleTableModel table, int index)
		{
			IFieldModel fieldModel = null;
			// A field matches only when name, runtime type and HasCheck all agree; the first match
			// wins.
			foreach (IFieldModel child in table.FieldsModel.Children)
			{
				if (child.Name == field.Name && child.GetType() == field.GetType() && child.HasCheck == field.HasCheck)
				{
					fieldModel = child;
					break;
				}
			}
			if (fieldModel == null)
			{
				controller.D6b(table.FieldsModel, field);
				fieldModel = field;
			}
			else
			{
				UpdateField(fieldModel, field);
			}
			// Indexes past the end are clamped to the last slot, e.g. 3 children and index 5 gives
			// 2. Negative indexes pass through unchanged.
			fieldModel.Index = ((index >= table.FieldsModel.Children.Count) ? (table.FieldsModel.Children.Count - 1) : index);
			return fieldModel;
		}

		/// <summary>
		/// Primary outranks Foreign, and only constraints of type "Primary" or "ForeignKey" are
		/// checked. If a column is in a foreign key and later in a primary key, the result becomes
		/// Primary.
		/// </summary>
		private static KeyType GetKeyType(IDbObjectCollection constraints, string columnName)
		{
			if (constraints == null)
			{
				return KeyType.None;
			}
			KeyType result = KeyType.None;
			foreach (IDbConstraint item in constraints)
			{
				// Once Primary is found no later constraint can change it, so the scan stops.
				if (result == KeyType.Primary)
				{
					break;
				}
				bool flag = item.Type == "Primary";
				if (!flag && item.Type != "ForeignKey")
				{
					continue;
				}
				foreach (IDbColumn column in item.Columns)
				{
					if (column.Name == columnName)
					{
						if (flag)
						{
							result = KeyType.Primary;
						}
						if (result == KeyType.Primary)
						{
							break;
						}
						result = KeyType.Foreign;
						break;
					}
				}
			}
			return result;
		}
	}
}
