/*
 * Builds field models for the tables shown in a visual query builder and keeps them in step with
 * the current statement. There is one strategy per statement kind. The base strategy fills a
 * field's name, filter text, key type and column type. The DML variant reads check marks from the
 * statement's values list. The SELECT variant reads selection, aliases, aggregates, grouping,
 * ordering and filters from the select, group and order lists. MergeField either adds a freshly
 * filled field to the table or pushes its differences onto a matching existing field through a
 * controller command. Check and filter changes become undo-unit actions bound to the owner's query
 * builder. ColumnListItem wraps a column, select item or group item and derives the text it shows
 * and sorts by.
 */
#pragma warning disable CS0168 // Variable is declared but never used
#pragma warning disable CS0169 // Field is never used
#pragma warning disable CS0414 // Field is assigned but never used
#pragma warning disable CS0436 // Type conflicts with imported type
#pragma warning disable CS0465 // Introducing a 'Finalize' method can interfere with destructor invocation.

using System;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;

namespace AkRO
{
    /// <summary>
    /// Default behaviour shared by both strategies; the hooks that return null mean that this
    /// statement kind has no all-columns field, check action, filter action or backing expression.
    /// </summary>
    internal class FieldModelStrategy
    {
        /// <summary>
        /// Shared by every strategy method: it gives access to the statement (ukk1, Rkkt), the
        /// query builder, the diagram and the helper akTw that inserts a field into a table.
        /// </summary>
        protected SkVz Owner;
        public FieldModelStrategy(SkVz owner)
        {
            Owner = owner;
        }
        /// <summary>
        /// Filter text is not kept from the statement's own objects: it is regenerated as SQL from
        /// the extracted filter's operation. Overrides call this first and then refine the field.
        /// </summary>
        public virtual void FillFieldModel(object column, Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo tableSource, Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            field.Name = Owner.ukk1().GetName(column, false);
            // Cleared first so that a field whose filter has gone from the statement does not keep
            // stale text when ExtractFilter returns null.
            field.Filter = null;
            Devart.SytaTor.LanguageService.StatementExpressions.FilterInfo filterInfo = Owner.ukk1().ExtractFilter(column, tableSource);
            if ((filterInfo != null))
            {
                field.Filter = Owner.QueryBuilder.SqlGenerator.Generate(filterInfo.Operation, false);
            }
            // Without constraints KeyType is left as it was rather than reset to None.
            if ((tableSource.Constraints != null))
            {
                field.KeyType = GetKeyType(tableSource.Constraints, field.Name);
            }
            // Non-database columns, such as expressions, get an empty type name.
            field.ColumnType = (column is Devart.SytaTor.IDbColumn) ? ((Devart.SytaTor.IDbColumn)column).DataType.Name : string.Empty;
        }
        /// <summary>
        /// The base has no all-columns entry, so callers receive null.
        /// </summary>
        public virtual Devart.SytaTor.QueryBuilder.IFieldModel CreateAllColumnsField(Devart.SytaTor.QueryBuilder.SimpleTableModel table, Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo tableSource)
        {
            return null;
        }
        public virtual Devart.SytaTor.QueryBuilder.SimpleTableModel CreateTableModel()
        {
            return new Devart.SytaTor.QueryBuilder.SimpleTableModel(true);
        }
        public virtual Devart.SytaTor.QueryBuilder.IFieldModel CreateFieldModel()
        {
            return new Devart.SytaTor.QueryBuilder.DmlFieldModel();
        }
        /// <summary>
        /// The base offers no undo unit for checking or unchecking a field.
        /// </summary>
        public virtual Devart.SytaTor.LanguageService.StatementExpressions.ISelectStatementUndoUnit CreateCheckAction(Devart.SytaTor.QueryBuilder.IFieldModel field, bool isChecked)
        {
            return null;
        }
        public virtual Devart.SytaTor.LanguageService.StatementExpressions.ISelectStatementUndoUnit CreateFilterAction(Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            return null;
        }
        internal virtual Devart.SytaTor.LanguageService.StatementExpressions.Expression FindExpression(Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            return null;
        }
        /// <summary>
        /// KeyType is copied straight onto the target. Any remaining difference goes through a
        /// command sent to the target's controller, so the change flows through the diagram's
        /// command path. If no controller is registered the change is skipped.
        /// </summary>
        protected virtual void UpdateField(Devart.SytaTor.QueryBuilder.IFieldModel target, Devart.SytaTor.QueryBuilder.IFieldModel source)
        {
            target.KeyType = source.KeyType;
            if ((target.IsEqual(source) == false))
            {
                // The command receives source.Clone() rather than the source instance itself.
                SkNT command = new SkNT(source.Clone());
                Owner.Diagram.ControllerService.GetControllerForModel(target)?.Execute(command);
            }
        }
        /// <summary>
        /// Returns the field that ends up in the table, which is not necessarily the argument. A
        /// match needs the same name, runtime type and HasCheck, and the first match wins. When
        /// nothing matches, the new field is inserted through akTw. Otherwise the existing field is
        /// updated and the argument is left unused.
        /// </summary>
        internal Devart.SytaTor.QueryBuilder.IFieldModel MergeField(Devart.SytaTor.QueryBuilder.IFieldModel field, Devart.SytaTor.QueryBuilder.SimpleTableModel table, int index)
        {
            Devart.SytaTor.QueryBuilder.IFieldModel existing;
            existing = null;
            foreach (Devart.SytaTor.QueryBuilder.IFieldModel child in table.FieldsModel.Children)
            {
                if ((child.Name == field.Name) && (child.GetType() == field.GetType()) && (child.HasCheck == field.HasCheck))
                {
                    existing = child;
                    break;
                }
            }
            if ((existing == null))
            {
                Owner.akTw(table.FieldsModel, field);
                existing = field;
            }
            else
            {
                UpdateField(existing, field);
            }
            // Index is capped at the last position. With 3 children and index 5, Index becomes 2;
            // index 0 stays 0. After an insert, Count already includes the new field, so the cap
            // is at least 0.
            existing.Index = (index < table.FieldsModel.Children.Count) ? index : (table.FieldsModel.Children.Count - 1);
            return existing;
        }
        /// <summary>
        /// Primary outranks Foreign. Only constraints whose Type string is "Primary" or
        /// "ForeignKey" are considered. Example: a column in a foreign key and later in a primary
        /// key first gets Foreign, then Primary on the later constraint.
        /// </summary>
        private static Devart.SytaTor.QueryBuilder.KeyType GetKeyType(Devart.SytaTor.IDbObjectCollection constraints, string columnName)
        {
            // FillFieldModel only calls this with constraints present, but a null collection still
            // yields None.
            if ((constraints == null))
            {
                return Devart.SytaTor.QueryBuilder.KeyType.None;
            }
            Devart.SytaTor.QueryBuilder.KeyType keyType;
            keyType = Devart.SytaTor.QueryBuilder.KeyType.None;
            foreach (Devart.SytaTor.IDbConstraint constraint in constraints)
            {
                // Once Primary is found no later constraint can change the result, so scanning
                // stops; Foreign alone keeps scanning in case a primary key follows.
                if ((keyType == Devart.SytaTor.QueryBuilder.KeyType.Primary))
                {
                    break;
                }
                bool isPrimary = constraint.Type == "Primary";
                if ((isPrimary || (constraint.Type == "ForeignKey")))
                {
                    foreach (Devart.SytaTor.IDbColumn columnInfo in constraint.Columns)
                    {
                        // Column names are compared with ordinary string equality, so case
                        // differences do not match.
                        if ((columnInfo.Name == columnName))
                        {
                            if (isPrimary)
                            {
                                keyType = Devart.SytaTor.QueryBuilder.KeyType.Primary;
                            }
                            if ((keyType == Devart.SytaTor.QueryBuilder.KeyType.Primary))
                            {
                                break;
                            }
                            keyType = Devart.SytaTor.QueryBuilder.KeyType.Foreign;
                            break;
                        }
                    }
                }
            }
            return keyType;
        }
    }

    /// <summary>
    /// Fields for data-modification statements; every field carries a check box whose state mirrors
    /// whether the column is referenced in the statement's values list.
    /// </summary>
    internal class DmlFieldModelStrategy : FieldModelStrategy
    {
        public DmlFieldModelStrategy(SkVz owner) :
            base(owner)
        {
        }

        /// <summary>
        /// Selected changes only when the statement has a values list; otherwise the field keeps
        /// its previous selection.
        /// </summary>
        public override void FillFieldModel(object column, Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo tableSource, Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            base.FillFieldModel(column, tableSource, field);
            Devart.SytaTor.LanguageService.StatementExpressions.ValuesPairCollection values = (Devart.SytaTor.LanguageService.StatementExpressions.ValuesPairCollection)Owner.ukk1()[Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.ValuesList];
            if ((values != null))
            {
                field.Selected = (values.FindReference(column, true) != null);
            }
        }
        /// <summary>
        /// HasCheck is true for every field this strategy creates, which matters because MergeField
        /// matches on HasCheck.
        /// </summary>
        public override Devart.SytaTor.QueryBuilder.IFieldModel CreateFieldModel()
        {
            Devart.SytaTor.QueryBuilder.IFieldModel fld;
            fld = base.CreateFieldModel();
            ((Devart.SytaTor.QueryBuilder.DmlFieldModel)(fld)).HasCheck = true;
            return fld;
        }

        /// <summary>
        /// Checking yields a CreateReferenceExpression action that carries the validated column
        /// name, or null for the all-columns field. Unchecking yields an AddChild action: for the
        /// all-columns field it targets the whole values list, otherwise the values pair holding
        /// the field's reference. If no such pair exists the result is null.
        /// </summary>
        public override Devart.SytaTor.LanguageService.StatementExpressions.ISelectStatementUndoUnit CreateCheckAction(Devart.SytaTor.QueryBuilder.IFieldModel field, bool isChecked)
        {
            Devart.SytaTor.QueryBuilder.DmlFieldModel dmlField = (Devart.SytaTor.QueryBuilder.DmlFieldModel)(field);
            if (isChecked)
            {
                return new Devart.SytaTor.QueryBuilder.Action<string>(Devart.SytaTor.LanguageService.StatementExpressions.ActionType.CreateReferenceExpression, null, dmlField.IsMultiField ? null : Owner.ukk1().NameConverter.Validate(field.Name, ValidateOptions.ReplaceSymbols | ValidateOptions.NormalizeWhiteSpaces, null), Owner.QueryBuilder);
            }
            else
            {
                if ((dmlField.IsMultiField))
                {
                    return new Devart.SytaTor.QueryBuilder.Action<Devart.SytaTor.LanguageService.StatementExpressions.Expression>(Devart.SytaTor.LanguageService.StatementExpressions.ActionType.AddChild, Owner.ukk1()[Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.ValuesList], null, Owner.QueryBuilder);
                }
                else
                {
                    Devart.SytaTor.LanguageService.StatementExpressions.ValuesPairExpression vpe = (Devart.SytaTor.LanguageService.StatementExpressions.ValuesPairExpression)FindExpression(field);
                    if ((vpe != null))
                    {
                        return new Devart.SytaTor.QueryBuilder.Action<Devart.SytaTor.LanguageService.StatementExpressions.Expression>(Devart.SytaTor.LanguageService.StatementExpressions.ActionType.AddChild, vpe, null, Owner.QueryBuilder);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The name is the all-columns resource string with leading '*' characters trimmed. The
        /// field is always merged at position 0, so it stays first in the table.
        /// </summary>
        public override Devart.SytaTor.QueryBuilder.IFieldModel CreateAllColumnsField(Devart.SytaTor.QueryBuilder.SimpleTableModel table, Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo tableSource)
        {
            Devart.SytaTor.QueryBuilder.DmlFieldModel field = (Devart.SytaTor.QueryBuilder.DmlFieldModel)(CreateFieldModel());
            field.Name = Devart.SytaTor.DbStringsRes.AllColumns.TrimStart('*');
            field.IsMultiField = true;
            UpdateCheckState(field, tableSource);
            return MergeField(field, table, 0);
        }
        /// <summary>
        /// Sets a three-way state from how many of the table's columns the values list references.
        /// Example: 3 columns with 2 referenced gives Indeterminate, all 3 gives Checked, none
        /// gives Unchecked. A table with no columns comes out Checked.
        /// </summary>
        private void UpdateCheckState(Devart.SytaTor.QueryBuilder.DmlFieldModel field, Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo tableSource)
        {
            bool hasChecked;
            hasChecked = false;
            bool hasUnchecked;
            hasUnchecked = false;
            foreach (Devart.SytaTor.IDbColumn column in tableSource.Columns)
            {
                // Without a values list every column counts as unreferenced, as in FillFieldModel
                // and FindExpression.
                if ((Owner.ukk1()[Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.ValuesList]?.FindReference(column, true) == null))
                {
                    hasUnchecked = true;
                }
                else
                {
                    hasChecked = true;
                }
                // Once both kinds have been seen the result is fixed as Indeterminate, so the scan
                // ends early.
                if ((hasChecked & hasUnchecked))
                {
                    break;
                }
            }
            field.CheckState = hasUnchecked ? (hasChecked ? CheckState.Indeterminate : CheckState.Unchecked) : CheckState.Checked;
        }

        /// <summary>
        /// Finds the reference to the field's column (resolved through NkTd) in the values list and
        /// returns the values pair that contains it. Returns null when there is no values list or
        /// no reference.
        /// </summary>
        internal override Devart.SytaTor.LanguageService.StatementExpressions.Expression FindExpression(Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            Devart.SytaTor.LanguageService.StatementExpressions.ValuesPairCollection vpc = (Devart.SytaTor.LanguageService.StatementExpressions.ValuesPairCollection)Owner.ukk1()[Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.ValuesList];
            if ((vpc != null))
            {
                Devart.SytaTor.LanguageService.StatementExpressions.Expression reference = vpc.FindReference(Owner.NkTd(field), true);
                if ((reference != null))
                {
                    return (Devart.SytaTor.LanguageService.StatementExpressions.ValuesPairExpression)reference.ParentExpression;
                }
            }
            return null;
        }

        /// <summary>
        /// The filter is looked up against the statement's FromList clause, used here as the table
        /// source.
        /// </summary>
        public override Devart.SytaTor.LanguageService.StatementExpressions.ISelectStatementUndoUnit CreateFilterAction(Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            Devart.SytaTor.LanguageService.StatementExpressions.FilterInfo fi = Owner.ukk1().ExtractFilter(Owner.NkTd(field), (Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo)Owner.ukk1()[Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.FromList]);
            return new Devart.SytaTor.QueryBuilder.Action<Devart.SytaTor.LanguageService.StatementExpressions.Expression>(Devart.SytaTor.LanguageService.StatementExpressions.ActionType.AddChild, fi.Operation, null, Owner.QueryBuilder);
        }
    }

    /// <summary>
    /// Fields for SELECT statements. Check state follows membership in the select list, and
    /// grouping, sort order and filters are read from the matching clause items.
    /// </summary>
    internal class SelectFieldModelStrategy : FieldModelStrategy
    {
        public SelectFieldModelStrategy(SkVz owner) :
            base(owner)
        {
        }
        /// <summary>
        /// All derived properties are reset before lookup, so a field reused through MergeField
        /// drops old alias, grouping, sort and filter values. Positions written here (OutIndex,
        /// GroupIndex, OrderIndex) are 1-based list indexes.
        /// </summary>
        public override void FillFieldModel(object column, Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo tableSource, Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            base.FillFieldModel(column, tableSource, field);
            Devart.SytaTor.QueryBuilder.SelectFieldModel selectField = (Devart.SytaTor.QueryBuilder.SelectFieldModel)(field);
            // Looked up by the table source's identifier; its Links are used below to find group
            // and order entries by column reference.
            Devart.SytaTor.LanguageService.StatementExpressions.FromListItem fli = Owner.Rkkt().FromList.GetByAlias(tableSource.Identifier);
            Devart.SytaTor.LanguageService.StatementExpressions.GroupListItem rgi = null;
            Devart.SytaTor.LanguageService.StatementExpressions.GroupListItem ogi = null;
            selectField.Alias = string.Empty;
            selectField.Grouped = false;
            selectField.SortType = Devart.SytaTor.OrderType.None;
            // Discards the filter the base call produced; it is recomputed at the end from the
            // select item when there is one.
            selectField.Filter = null;
            Devart.SytaTor.LanguageService.StatementExpressions.SelectListItem sli = Devart.SytaTor.LanguageService.StatementExpressions.StatementManipulations.FindSelectListItem(column, fli);
            if ((sli == null))
            {
                selectField.Selected = false;
            }
            else
            {
                selectField.Selected = true;
                selectField.Alias = sli.Alias;
                // IndexOf is zero-based, so the first select item gives OutIndex 1.
                selectField.OutIndex = Owner.Rkkt().SelectList.IndexOf(sli) + 1;
                // An aggregate such as a function call marks the field grouped and stores the
                // generated SQL of the whole select item in MetaSelect.
                if ((sli.Expression is Devart.SytaTor.LanguageService.StatementExpressions.FunctionOperation))
                {
                    Devart.SytaTor.LanguageService.StatementExpressions.FunctionOperation fo = sli.Expression as Devart.SytaTor.LanguageService.StatementExpressions.FunctionOperation;
                    selectField.Aggregate = fo.Function;
                    selectField.Grouped = true;
                    // -1 marks grouping by aggregate; a real GROUP BY entry found below replaces
                    // it with its 1-based position.
                    selectField.GroupIndex = -1;
                    selectField.MetaSelect = Owner.QueryBuilder.SqlGenerator.Generate(sli, false);
                }
                ogi = Owner.Rkkt().FindGroupListItem(sli, Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.OrderBy, false);
                rgi = Owner.Rkkt().FindGroupListItem(sli, Devart.SytaTor.LanguageService.StatementExpressions.SelectClauseType.GroupBy, false);
            }
            // When no group entry is tied to the select item, or the column is not selected, the
            // group list is searched directly for a reference to the column through the from
            // item's links.
            if ((rgi == null))
            {
                rgi = Owner.Rkkt().GroupList.FindReference(column, true, fli.Links) as Devart.SytaTor.LanguageService.StatementExpressions.GroupListItem;
            }
            if ((rgi != null))
            {
                selectField.Grouped = true;
                selectField.GroupIndex = Owner.Rkkt().GroupList.IndexOf(rgi) + 1;
            }
            // Same fallback for ORDER BY: a column can be sorted without being selected.
            if ((ogi == null))
            {
                ogi = Owner.Rkkt().OrderList.FindReference(column, true, fli.Links) as Devart.SytaTor.LanguageService.StatementExpressions.GroupListItem;
            }
            if ((ogi != null))
            {
                selectField.SortType = ogi.Order;
                selectField.OrderIndex = Owner.Rkkt().OrderList.IndexOf(ogi) + 1;
            }
            // A selected column's filter comes from its select item; an unselected one's comes
            // from the column and its table source.
            Devart.SytaTor.LanguageService.StatementExpressions.FilterInfo fi = (sli == null) ? Owner.Rkkt().ExtractFilter(column, tableSource) : Owner.Rkkt().ExtractFilter(sli);
            if ((fi != null))
            {
                selectField.Filter = Owner.QueryBuilder.SqlGenerator.Generate(fi.Operation, false);
            }
        }
        /// <summary>
        /// Only the top-level statement (no parent expression) gets an all-columns field; nested
        /// statements get null.
        /// </summary>
        public override Devart.SytaTor.QueryBuilder.IFieldModel CreateAllColumnsField(Devart.SytaTor.QueryBuilder.SimpleTableModel table, Devart.SytaTor.LanguageService.StatementExpressions.ITableSourceInfo tableSource)
        {
            Devart.SytaTor.QueryBuilder.SelectFieldModel field = (Devart.SytaTor.QueryBuilder.SelectFieldModel)(CreateFieldModel());
            if ((Owner.Rkkt().ParentExpression == null))
            {
                // FillAsteriskField then resets Alias to empty, so only the name keeps the
                // all-columns text.
                field.Name = field.Alias = Devart.SytaTor.DbStringsRes.AllColumns;
                FillAsteriskField(field, Owner.Rkkt().FromList.GetByAlias(tableSource.Identifier));
                return MergeField(field, table, 0);
            }
            return null;
        }

        /// <summary>
        /// The field's grandparent is taken to be its table model, whose identifier selects the
        /// from item; the select item for the field's column is returned, or whatever
        /// FindSelectListItem yields when none matches.
        /// </summary>
        internal override Devart.SytaTor.LanguageService.StatementExpressions.Expression FindExpression(Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            Devart.SytaTor.QueryBuilder.SelectTableModel tmo = (Devart.SytaTor.QueryBuilder.SelectTableModel)(field.Parent.Parent);
            Devart.SytaTor.LanguageService.StatementExpressions.FromListItem fli = Owner.Rkkt().FromList.GetByAlias(tmo.Identifier);
            return Devart.SytaTor.LanguageService.StatementExpressions.StatementManipulations.FindSelectListItem(Owner.NkTd(field), fli);
        }
        /// <summary>
        /// Marks the asterisk field selected when any select item reduces to a reference among the
        /// from item's links. Each later match overwrites OutIndex, so the last one wins. Aggregate
        /// data is set only when the select item itself is a function call.
        /// </summary>
        private void FillAsteriskField(Devart.SytaTor.QueryBuilder.SelectFieldModel field, Devart.SytaTor.LanguageService.StatementExpressions.FromListItem fromItem)
        {
            field.Selected = false;
            field.Aggregate = string.Empty;
            field.Grouped = false;
            field.Alias = string.Empty;
            foreach (Devart.SytaTor.LanguageService.StatementExpressions.SelectListItem sli in Owner.Rkkt().SelectList)
            {
                Devart.SytaTor.LanguageService.StatementExpressions.Expression e1 = Devart.SytaTor.LanguageService.StatementExpressions.StatementManipulations.ExtractExpression(sli, false, true);
                if (((e1.ExpressionType == Devart.SytaTor.ExpressionType.Reference) && (fromItem.Links.Contains(e1))))
                {
                    field.Selected = true;
                    field.OutIndex = Owner.Rkkt().SelectList.IndexOf(sli) + 1;
                    Devart.SytaTor.LanguageService.StatementExpressions.FunctionOperation fo = sli.Expression as Devart.SytaTor.LanguageService.StatementExpressions.FunctionOperation;
                    if ((fo != null))
                    {
                        field.Grouped = true;
                        field.Aggregate = fo.Function;
                        field.MetaSelect = Owner.QueryBuilder.SqlGenerator.Generate(sli, false);
                    }
                }
            }
        }
        /// <summary>
        /// Select tables need the SelectTableModel type, whose Identifier FindExpression and
        /// CreateCheckAction read.
        /// </summary>
        public override Devart.SytaTor.QueryBuilder.SimpleTableModel CreateTableModel()
        {
            return new Devart.SytaTor.QueryBuilder.SelectTableModel(true);
        }
        public override Devart.SytaTor.QueryBuilder.IFieldModel CreateFieldModel()
        {
            return new Devart.SytaTor.QueryBuilder.SelectFieldModel();
        }

        /// <summary>
        /// An unselected field is filtered by its column within the table source obtained through
        /// nkTB, and throws ArgumentException if the grandparent is not a table model. A selected
        /// field is filtered through its select list item.
        /// </summary>
        public override Devart.SytaTor.LanguageService.StatementExpressions.ISelectStatementUndoUnit CreateFilterAction(Devart.SytaTor.QueryBuilder.IFieldModel field)
        {
            Devart.SytaTor.LanguageService.StatementExpressions.FilterInfo fi;
            if (((Devart.SytaTor.QueryBuilder.SelectFieldModel)(field)).Selected == false)
            {
                Devart.SytaTor.QueryBuilder.SimpleTableModel stm = (field.Parent.Parent as Devart.SytaTor.QueryBuilder.SimpleTableModel);
                if (stm == null)
                {
                    throw new System.ArgumentException("Invalid parent object for field model.");
                }
                fi = Owner.Rkkt().ExtractFilter(Owner.NkTd(field), Owner.nkTB(stm));
            }
            else
            {
                fi = Owner.Rkkt().ExtractFilter((Devart.SytaTor.LanguageService.StatementExpressions.SelectListItem)FindExpression(field));
            }
            return new Devart.SytaTor.QueryBuilder.Action<Devart.SytaTor.LanguageService.StatementExpressions.Expression>(Devart.SytaTor.LanguageService.StatementExpressions.ActionType.AddChild, fi.Operation, null, Owner.QueryBuilder);
        }

        /// <summary>
        /// The field's table must still have a from item in the current select statement, or a
        /// MessageException naming the identifier is thrown. Checking builds an AddSelectListItem
        /// action with a qualified name from the validated table identifier and column name, using
        /// "*" for the asterisk field. Unchecking builds an AssignItems action with the from item
        /// and the object that PkIs().NkTd gives for the field.
        /// </summary>
        public override Devart.SytaTor.LanguageService.StatementExpressions.ISelectStatementUndoUnit CreateCheckAction(Devart.SytaTor.QueryBuilder.IFieldModel field, bool isChecked)
        {
            Devart.SytaTor.LanguageService.StatementExpressions.FromListItem fromItem = null;
            Devart.SytaTor.QueryBuilder.SelectTableModel tm = (field.Parent.Parent as Devart.SytaTor.QueryBuilder.SelectTableModel);
            fromItem = Owner.QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(tm.Identifier);
            if ((fromItem == null))
            {
                throw new MessageException(string.Format(Devart.SytaTor.DbErrorsRes.ObjectNotExists, tm.Identifier));
            }
            if (isChecked)
            {
                Devart.SytaTor.QueryBuilder.SelectFieldModel sfm = (Devart.SytaTor.QueryBuilder.SelectFieldModel)(field);
                // The name converter is resolved from the provider's service container here,
                // whereas the DML strategy takes it from the statement.
                Devart.SytaTor.ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(Owner.QueryBuilder.ConnectionSupport.Provider)
        .Resolve<Devart.SytaTor.ISchemaObjectNameConverter>();
                string colName = sfm.IsAsterisk ? "*" : nameConverter.Validate(sfm.Name, ValidateOptions.ReplaceSymbols | ValidateOptions.NormalizeWhiteSpaces, null);
                return new Devart.SytaTor.QueryBuilder.Action<string>(Devart.SytaTor.LanguageService.StatementExpressions.ActionType.AddSelectListItem, null, nameConverter.Build(nameConverter.Validate(tm.Identifier, ValidateOptions.ReplaceSymbols | ValidateOptions.NormalizeWhiteSpaces, null), colName), Owner.QueryBuilder);
            }
            else
            {
                return new Devart.SytaTor.QueryBuilder.Action<object>(Devart.SytaTor.LanguageService.StatementExpressions.ActionType.AssignItems, fromItem, Owner.QueryBuilder.PkIs().NkTd(field), Owner.QueryBuilder);
            }
        }

        /// <summary>
        /// MetaSelect is copied onto the target directly, like KeyType, before the base compares
        /// the two fields and issues a command for any other difference.
        /// </summary>
        protected override void UpdateField(Devart.SytaTor.QueryBuilder.IFieldModel target, Devart.SytaTor.QueryBuilder.IFieldModel source)
        {
            ((Devart.SytaTor.QueryBuilder.SelectFieldModel)target).MetaSelect = ((Devart.SytaTor.QueryBuilder.SelectFieldModel)source).MetaSelect;
            base.UpdateField(target, source);
        }
    }

    /// <summary>
    /// One entry in a column list: a column object, a select list item, or, when item is null, only
    /// a group item. It orders by the text of the wrapped item.
    /// </summary>
    internal class ColumnListItem : System.IComparable
    {
        /// <summary>
        /// Either a select list item, some other column object, or null when the entry stands for
        /// groupItem alone.
        /// </summary>
        private object item;
        private Devart.SytaTor.LanguageService.StatementExpressions.FromListItem fromListItem;
        private Devart.SytaTor.QueryBuilder.QueryBuilderControl queryBuilder;
        private Devart.SytaTor.LanguageService.StatementExpressions.GroupListItem groupItem;
        /// <summary>
        /// With OksI.ByOrder, a select item's alias is shown even when a from item is present.
        /// </summary>
        private OksI listKind;
        private bool flag;
        public ColumnListItem(object item, Devart.SytaTor.LanguageService.StatementExpressions.FromListItem fromListItem, OksI listKind, Devart.SytaTor.QueryBuilder.QueryBuilderControl queryBuilder, bool flag)
        {
            this.item = item;
            this.fromListItem = fromListItem;
            this.listKind = listKind;
            this.queryBuilder = queryBuilder;
            this.flag = flag;
        }
        public Devart.SytaTor.LanguageService.StatementExpressions.GroupListItem GroupItem
        {
            get
            {
                return groupItem;
            }
            set
            {
                groupItem = value;
            }
        }
        public Devart.SytaTor.LanguageService.StatementExpressions.SelectListItem SelectItem
        {
            get
            {
                return item as Devart.SytaTor.LanguageService.StatementExpressions.SelectListItem;
            }
        }

        /// <summary>
        /// Sorting compares the wrapped items' own ToString text using the culture-aware string
        /// comparison, not this class's display text.
        /// </summary>
        public int CompareTo(object obj)
        {
            ColumnListItem other = obj as ColumnListItem;
            return item.ToString().CompareTo(other.item.ToString());
        }

        /// <summary>
        /// Prefixes the from item's identifier and a dot when there is one. Example: identifier "t"
        /// and column name "id" give "t.id"; with no from item the result is just "id".
        /// </summary>
        public string GetFullName()
        {
            string name = (fromListItem == null) ? string.Empty : fromListItem.GetIdentifier(Devart.SytaTor.LanguageService.StatementExpressions.IdentifierOptions.Default);
            if ((name.Length > 0))
            {
                name += ".";
            }
            name += queryBuilder.CurrentSelectStatement.GetName(item, true);
            return name;
        }
        /// <summary>
        /// Display precedence: for an entry with no item, the SQL of its group item. For a select
        /// item, its alias if the list is ByOrder or has no from item; else generated SQL for
        /// non-column expressions; else the name of the referenced column. For any other item, its
        /// column name.
        /// </summary>
        public override string ToString()
        {
            if ((item == null))
            {
                return queryBuilder.SqlGenerator.Generate(groupItem, false);
            }
            Devart.SytaTor.LanguageService.StatementExpressions.SelectListItem sli = item as Devart.SytaTor.LanguageService.StatementExpressions.SelectListItem;
            if ((sli != null))
            {
                if ((string.IsNullOrEmpty(sli.Alias) == false))
                {
                    if (listKind == OksI.ByOrder || fromListItem == null)
                    {
                        return sli.Alias;
                    }
                }
                if ((sli.ExpressionType != Devart.SytaTor.ExpressionType.Column))
                {
                    return queryBuilder.SqlGenerator.Generate(sli.Expression, false);
                }
                else
                {
                    return GetColumnName(sli.Reference);
                }
            }
            return GetColumnName(item);
        }

        /// <summary>
        /// With no from item the name comes from the current statement. When the from item has no
        /// statement, the wrapped item's own text is used. Otherwise the name is the shortest
        /// sufficient one from the column info, resolved against the current database.
        /// </summary>
        private string GetColumnName(object column)
        {
            if ((fromListItem == null))
            {
                return queryBuilder.CurrentStatement.GetName(item, false);
            }
            if ((fromListItem.Statement == null))
            {
                return item.ToString();
            }
            else
            {
                return (fromListItem.CreateColumnInfo(column)).GetSufficientName(queryBuilder.ScriptState.Database, false);
            }
        }
    }
}
