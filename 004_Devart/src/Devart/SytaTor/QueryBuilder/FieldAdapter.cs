/*
 * Builds and refreshes the field rows shown for a table in the query builder diagram from the
 * statement being edited. TuneField fills a field model's name, filter text, key type and column
 * type. SynchronizeField then either adds that model to the table or pushes its values onto the
 * matching existing field through an undoable command. The base adapter leaves the selection,
 * filter removal and multi-field hooks returning null. DmlFieldAdapter fills them in from the
 * statement's Values clause, so a field's checkbox tracks whether its column is referenced there.
 */
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Shares the DiagramAdapter with subclasses, which reach the statement, the SQL generator and
	/// the diagram controllers through it.
	/// </summary>
	internal class FieldAdapter
	{
		protected DiagramAdapter diagramAdapter;

		public FieldAdapter(DiagramAdapter diagramAdapter)
		{
			this.diagramAdapter = diagramAdapter;
		}
        
		public virtual void TuneField(object item, ITableSourceInfo from, IFieldModel field)
		{
			field.Name = diagramAdapter.Statement.GetName(item);
			// Cleared first so a field whose filter was removed from the statement loses its old
			// text.
			field.Filter = null;
			var evaluatedFilter = diagramAdapter.Statement.ExtractFilter(item, from);
			if (evaluatedFilter != null)
				field.Filter = diagramAdapter.QueryBuilder.SqlGenerator.Generate(evaluatedFilter.Operation);

			// When there are no constraints, KeyType is left as it was.
			if (from.Constraints != null)
				field.KeyType = GetType(from.Constraints, field.Name);

			// Sources that are not IDbColumn get an empty type name.
			field.ColumnType = (item is IDbColumn column ? column.DataType.Name : string.Empty);
		}

		public virtual IFieldModel SynchronizeMultiField(SimpleTableModel table, ITableSourceInfo from)
		{
			return null;
		}

		public virtual SimpleTableModel CreateTableModel()
		{
			return new SimpleTableModel(true);
		}

		public virtual IFieldModel CreateModel()
		{
			return new DmlFieldModel();
		}

		public virtual ISelectStatementUndoUnit CreateSelectionAction(IFieldModel field, bool select)
		{
			return null;
		}

		public virtual ISelectStatementUndoUnit CreateRemoveFilterAction(IFieldModel field)
		{
			return null;
		}

		virtual internal Expression FindFieldExpression(IFieldModel field)
		{
			return null;
		}

		/// <summary>
		/// KeyType is copied directly, so the comparison below sees the same key type on both
		/// models. Other differences go through an UpdateFieldCommand built from a clone of the
		/// source, so the change passes through the target's controller. With no controller,
		/// nothing beyond KeyType is updated.
		/// </summary>
		protected virtual void SynchronizeProperties(IFieldModel target, IFieldModel source)
		{
			target.KeyType = source.KeyType;
			if (!target.IsEqual(source))
			{
				var command = new UpdateFieldCommand(source.Clone());
				var controller = diagramAdapter.Diagram.ControllerService.GetControllerForModel(target);
				controller?.Execute(command);
			}
		}

		/// <summary>
		/// An existing field matches only if its name, runtime type and HasCheck all agree;
		/// otherwise newField itself is added to the table.
		/// </summary>
		internal IFieldModel SynchronizeField(IFieldModel newField, SimpleTableModel table, int index)
		{
			IFieldModel field = null;
			foreach (IFieldModel f in table.FieldsModel.Children)
			{
				if (f.Name == newField.Name && f.GetType() == newField.GetType() && f.HasCheck == newField.HasCheck)
				{
					field = f;
					break;
				}
			}
			if (field == null)
			{
				diagramAdapter.AddChild(table.FieldsModel, newField);
				field = newField;
			}
			else
			{
				SynchronizeProperties(field, newField);
			}
			// Clamps the index to the last position, e.g. index 5 with 3 children gives 2.
			field.Index = (index < table.FieldsModel.Children.Count) ? index : table.FieldsModel.Children.Count - 1;
			return field;
		}

		/// <summary>
		/// Primary wins over Foreign. With constraints [ForeignKey(a), PrimaryKey(a)], column a
		/// becomes Foreign, then Primary. Once Primary is set, the outer loop stops, so later
		/// constraints cannot lower it.
		/// </summary>
		static KeyType GetType(IDbObjectCollection constraints, string name)
		{
			if (constraints == null)
				return KeyType.None;

			var key = KeyType.None;
			foreach (IDbConstraint item in constraints)
			{
				if (key == KeyType.Primary)
					break; //prior

				var isPrimaryKey = item.Type == "Primary" || item.Type == "PrimaryKey";
				if (isPrimaryKey || item.Type == "ForeignKey")
					foreach (IDbColumn col in item.Columns)
						if (col.Name == name)
						{
							if (isPrimaryKey)
								key = KeyType.Primary;
							if (key == KeyType.Primary)
								break;
							key = KeyType.Foreign;
							break;
						}
			}
			return key;
		}
	}

	/// <summary>
	/// Adds checkbox behaviour driven by the statement's Values clause.
	/// </summary>
	internal class DmlFieldAdapter : FieldAdapter
	{
		public DmlFieldAdapter(DiagramAdapter diagramAdapter)
			: base(diagramAdapter)
		{
		}

		public override void TuneField(object item, ITableSourceInfo from, IFieldModel field)
		{
			base.TuneField(item, from, field);

			// With no Values clause, Selected keeps its current value.
			var values = (ValuesPairCollection)diagramAdapter.Statement[SelectClauseType.Values];
			if (values != null)
				field.Selected = values.FindReference(item) != null;
		}

		public override IFieldModel CreateModel()
		{
			var field = base.CreateModel();
			((DmlFieldModel)field).HasCheck = true;
			return field;
		}

		public override ISelectStatementUndoUnit CreateSelectionAction(IFieldModel field, bool select)
		{
			DmlFieldModel dmlField = (DmlFieldModel)field;
			// The multi-field adds with a null name; other fields pass their cleaned name.
			if (select)
				return new Action<string>(ActionType.AddToClause, null, dmlField.IsMultiField ? null : diagramAdapter.Statement.NameConverter.Validate(field.Name, ValidateOptions.Clean | ValidateOptions.RemoveExtraFragment), string.Empty, diagramAdapter.QueryBuilder);

			// Unchecking the multi-field removes the whole Values clause rather than one pair.
			if (dmlField.IsMultiField)
				return new Action<Expression>(ActionType.RemoveFromClause, diagramAdapter.Statement[SelectClauseType.Values], null, string.Empty, diagramAdapter.QueryBuilder);

			var expression = (ValuesPairExpression)FindFieldExpression(field);
			if (expression != null)
				return new Action<Expression>(ActionType.RemoveFromClause, expression, null, string.Empty, diagramAdapter.QueryBuilder);

			// No undo unit when the field has no pair in the clause.
			return null;
		}

		public override IFieldModel SynchronizeMultiField(SimpleTableModel table, ITableSourceInfo from)
		{
			DmlFieldModel field = (DmlFieldModel)CreateModel();
			// Placed at index 0 so it heads the field list.
			field.Name = DbStringsRes.AllColumns.TrimStart(new[] { '*' }); // skip the 'wildcard symbol'
			field.IsMultiField = true;

			FillCheckState(field, from);
			return SynchronizeField(field, table, 0);
		}

		/// <summary>
		/// Here exists means some column is not referenced and allChecked means some column is
		/// referenced. No unreferenced column, including an empty column list, gives Checked; no
		/// referenced column gives Unchecked. 3 columns with 1 referenced gives Indeterminate.
		/// </summary>
		void FillCheckState(DmlFieldModel field, ITableSourceInfo from)
		{
			var allChecked = false;
			var exists = false;
			foreach (IDbColumn c in from.Columns)
			{
				if (diagramAdapter.Statement[SelectClauseType.Values] == null || (diagramAdapter.Statement[SelectClauseType.Values]).FindReference(c) == null)
					exists = true;
				else
					allChecked = true;
				if (allChecked && exists)
					break;
			}
			if (!exists)
			{
				field.CheckState = CheckState.Checked;
				return;
			}
			if (!allChecked)
			{
				field.CheckState = CheckState.Unchecked;
				return;
			}
			field.CheckState = CheckState.Indeterminate;
		}

		internal override Expression FindFieldExpression(IFieldModel field)
		{
			var values = (ValuesPairCollection)diagramAdapter.Statement[SelectClauseType.Values];
			if (values != null)
			{
				// The reference found is a child expression; its parent is the pair that gets
				// removed.
				var expression = values.FindReference(diagramAdapter.GetSource(field));
				if (expression != null)
					return (ValuesPairExpression)expression.ParentExpression;
			}
			return null;
		}

		public override ISelectStatementUndoUnit CreateRemoveFilterAction(IFieldModel field)
		{
			// Looks up the filter for the field's source against the Where clause and removes its
			// operation.
			var filterInfo = diagramAdapter.Statement.ExtractFilter(diagramAdapter.GetSource(field), (ITableSourceInfo)diagramAdapter.Statement[SelectClauseType.Where]);
			return new Action<Expression>(ActionType.RemoveFromClause, filterInfo.Operation, null, string.Empty, diagramAdapter.QueryBuilder);
		}
	}
}
