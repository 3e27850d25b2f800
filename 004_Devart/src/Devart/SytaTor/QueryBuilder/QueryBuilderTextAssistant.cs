using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Devart.Licensing;
using Devart.Shell;
using Devart.Shell.UI;
using Devart.Shell.UI.Docking;
using Devart.Shell.Integration;
using Devart.Shell.Integration.Documents;
using Devart.Shell.Integration.Documents.Persistence;
using Devart.Shell.Integration.Settings;
using Devart.SytaTor.Core;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Diagramming;
using Devart.SytaTor.Data.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder.Resources;
using Devart.SytaTor.QueryBuilder.DiagramArea.Content;

namespace Devart.SytaTor.QueryBuilder
{
    internal class QueryBuilderModelAssistant
    {
        protected QueryBuilderTextAssistant BuilderAssistant;

        public QueryBuilderModelAssistant(QueryBuilderTextAssistant builderAssistant)
        {
            this.BuilderAssistant = builderAssistant;
        }

        public virtual void UpdateDbModel(object dbObject, ITableSourceInfo tableSource, IFieldModel fieldModel)
        {
            // Resets the filter before extraction so a column whose filter was removed from the
            // statement does not keep the old text.
            fieldModel.Name = this.BuilderAssistant.Statement.GetName(dbObject, false);
            fieldModel.Filter = null;

            FilterInfo filter = BuilderAssistant.Statement.ExtractFilter(dbObject, tableSource);
            if (filter != null)
                fieldModel.Filter = BuilderAssistant.QueryBuilder.SqlGenerator.Generate(filter.Operation, false);

            // Key type is only refreshed when constraints are known; otherwise the previous value
            // stays.
            if ((tableSource.Constraints != null))
                fieldModel.KeyType = GetKeyTypeInConstraints(tableSource.Constraints, fieldModel.Name);

            // Non-column objects, such as expressions, get an empty column type.
            fieldModel.ColumnType = dbObject is Devart.SytaTor.IDbColumn ? ((Devart.SytaTor.IDbColumn)dbObject).DataType.Name : String.Empty;
        }

        /// <summary>
        /// Creates table column FieldModel for table source.
        /// </summary>
        public virtual IFieldModel GetColumnForTableSource(SimpleTableModel tableModel, ITableSourceInfo tableSource)
        {
	        return null;
        }

        public virtual SimpleTableModel CreateTableModel()
        {
            return new SimpleTableModel();
        }

        public virtual IFieldModel CreateColumnModel()
        {
            return new DmlFieldModel();
        }

        public virtual ISelectStatementUndoUnit CreateAddColumnStatementAction(IFieldModel fieldModel, bool isOutColumn)
        {
            return null;
        }

        public virtual ISelectStatementUndoUnit CreateDeleteColumnStatementAction(IFieldModel fieldModel)
        {
            return null;
        }

        internal virtual Expression GetColumnDefinition(IFieldModel fieldModel)
        {
            return null;
        }


        protected virtual void SimpleUpdateFieldModel(IFieldModel fieldModel, IFieldModel fieldModelSample)
        {
            // Key type is copied directly and is left out of the equality check below, so a key
            // change alone never produces a command.
            fieldModel.KeyType = fieldModelSample.KeyType;
            if (!fieldModel.IsEqual(fieldModelSample))
            {
                // The command receives a clone, so later edits to the sample do not leak into the
                // applied state.
                UpdateFieldModelCommand command = new UpdateFieldModelCommand(fieldModelSample.Clone());
                Devart.Diagram.Controller controller = BuilderAssistant.Diagram.ControllerService.GetControllerForModel(fieldModel);
                // A model with no controller is left unchanged apart from its key type.
                if (controller != null)
                    controller.Execute(command);
            }
        }

        internal IFieldModel CreateTableColumn(IFieldModel fieldModel, SimpleTableModel tableModel, int index)
        {
            IFieldModel column = null;
            // Reuses an existing child only when name, concrete model type and check state all
            // match, so a checked and an unchecked column of the same name are kept as separate
            // children.
            foreach (IFieldModel tmp in tableModel.FieldsModel.Children)
            {
                if (tmp.Name == fieldModel.Name && tmp.GetType() == fieldModel.GetType() &&
                    tmp.HasCheck == fieldModel.HasCheck)
                {
                    column = tmp;
                    break;
                }
            }

            // No match: the sample itself is attached to the tree and becomes the column, rather
            // than a copy.
            if (column == null)
            {
                BuilderAssistant.CreateTreeModel(tableModel.FieldsModel, fieldModel);
                column = fieldModel;
            }
            else
            {
                // Match found: the existing column is updated in place through the diagram
                // controller, so the change goes through a command instead of a direct field
                // write.
                SimpleUpdateFieldModel(column, fieldModel);
            }

            // Clamps to the last position when the requested index is past the end, e.g. index 5
            // with 3 children gives 2. When the list is empty this yields -1, so callers are
            // expected to pass a table that already holds at least the column just added.
            column.Index = index < tableModel.FieldsModel.Children.Count ? index : tableModel.FieldsModel.Children.Count - 1;
            return column;
        }

        private static KeyType GetKeyTypeInConstraints(IDbObjectCollection constraints, string columnName)
        {
            if (constraints == null)
                return KeyType.None;

            KeyType keyType = KeyType.None;
            foreach (IDbConstraint constraint in (IEnumerable)constraints)
            {
                // A primary key wins over a foreign key: once a constraint marks the column
                // primary the scan stops, but a foreign match can still be overwritten by a later
                // primary constraint.
                if (keyType == KeyType.Primary)
                    break;

                // Constraint kinds are matched by exact, case-sensitive type strings; any other
                // kind (unique, check) is skipped and leaves the column as KeyType.None.
                bool isPrimary = constraint.Type == "Primary";
                if (!isPrimary && constraint.Type != "ForeignKey")
                    continue;

                foreach (Devart.SytaTor.IDbColumn column in (IEnumerable)constraint.Columns)
                {
                    if (column.Name == columnName)
                    {
                        // Only the first matching column within one constraint matters, so the
                        // inner loop stops there.
                        keyType = isPrimary ? KeyType.Primary : KeyType.Foreign;
                        break;
                    }
                }
            }

            return keyType;
        }
    }

    internal class QueryBuilderSelectModelAssistant : QueryBuilderModelAssistant
    {
        public QueryBuilderSelectModelAssistant(QueryBuilderTextAssistant builderAssistant) : base(builderAssistant) { }

        public override void UpdateDbModel(object dbObject, ITableSourceInfo tableSource, IFieldModel fieldModel)
        {
            base.UpdateDbModel(dbObject, tableSource, fieldModel);

            // The select variant requires a SelectFieldModel; any other model type throws an
            // InvalidCastException here.
            SelectFieldModel selectFieldModel = (SelectFieldModel)fieldModel;
            FromListItem tableItem = BuilderAssistant.SelectStatement.FromList.GetByAlias(tableSource.Identifier);
            GroupListItem groupListItem = null;
            GroupListItem orderListItem = null;

            // All select-specific state is cleared first so values left from an earlier statement
            // never survive a refresh.
            selectFieldModel.Alias = string.Empty;
            selectFieldModel.Grouped = false;
            selectFieldModel.SortType = OrderType.NoOrder;
            selectFieldModel.Filter = null;

            SelectListItem selectListItem = StatementManipulations.FindSelectListItem(dbObject, tableItem);
            if (selectListItem == null)
            {
                selectFieldModel.Selected = false;
            }
            else
            {
                selectFieldModel.Selected = true;
                selectFieldModel.Alias = selectListItem.Alias;
                // Output, group and order indexes are 1-based: the first select item gives
                // OutIndex 1.
                selectFieldModel.OutIndex = BuilderAssistant.SelectStatement.SelectList.IndexOf(selectListItem) + 1;

                // An aggregate in the select list counts as grouped, but with GroupIndex -1
                // because it has no GROUP BY position of its own.
                if (selectListItem.Expression is FunctionOperation)
                {
                    FunctionOperation funcOper = selectListItem.Expression as FunctionOperation;
                    selectFieldModel.Aggregate = funcOper.Function;
                    selectFieldModel.Grouped = true;
                    selectFieldModel.GroupIndex = -1;
                    selectFieldModel.MetaSelect = BuilderAssistant.QueryBuilder.SqlGenerator.Generate(selectListItem, false);
                }

                // Order and group entries are looked up through the select item first, so a clause
                // that refers to the alias or output position is still found.
                orderListItem = BuilderAssistant.SelectStatement.FindGroupListItem(selectListItem, SelectClauseType.OrderBy, false);
                groupListItem = BuilderAssistant.SelectStatement.FindGroupListItem(selectListItem, SelectClauseType.GroupBy, false);
            }

            // Falls back to a direct reference to the column through the table's links, which
            // covers columns grouped or sorted without being selected.
            if (groupListItem == null)
                groupListItem = BuilderAssistant.SelectStatement.GroupList.FindReference(dbObject, true, tableItem.Links) as GroupListItem;
            if (groupListItem != null)
            {
                selectFieldModel.Grouped = true;
                selectFieldModel.GroupIndex = BuilderAssistant.SelectStatement.GroupList.IndexOf(groupListItem) + 1;
            }

            if (orderListItem == null)
                orderListItem = BuilderAssistant.SelectStatement.OrderList.FindReference(dbObject, true, tableItem.Links) as GroupListItem;
            if (orderListItem != null)
            {
                selectFieldModel.SortType = orderListItem.Order;
                selectFieldModel.OrderIndex = BuilderAssistant.SelectStatement.OrderList.IndexOf(orderListItem) + 1;
            }

            // A selected column takes its filter from its select item; an unselected one takes it
            // from the column and table source.
            FilterInfo filterInfo = selectListItem != null ?
                this.BuilderAssistant.SelectStatement.ExtractFilter(selectListItem) : BuilderAssistant.SelectStatement.ExtractFilter(dbObject, tableSource);
            if (filterInfo != null)
                selectFieldModel.Filter = BuilderAssistant.QueryBuilder.SqlGenerator.Generate(filterInfo.Operation, false);
        }

        /// <summary>
        /// Creates fake table column for asterisk column.
        /// </summary>
        public override IFieldModel GetColumnForTableSource(SimpleTableModel tableModel, ITableSourceInfo tableSource)
        {
            SelectFieldModel selectFieldModel = (SelectFieldModel)CreateColumnModel();
            // The asterisk column is only offered for the outermost statement; nested statements
            // return null and get no such column.
            if (BuilderAssistant.SelectStatement.ParentExpression == null)
            {
                // Name and alias are both set to the all-columns text so it is matched as one
                // column by CreateTableColumn.
                selectFieldModel.Name = selectFieldModel.Alias = DbStringsRes.AllColumns;
                SetSelectableFields(selectFieldModel, BuilderAssistant.SelectStatement.FromList.GetByAlias(tableSource.Identifier));
                // The asterisk column is always placed first.
                return CreateTableColumn(selectFieldModel, tableModel, 0);
            }

            return null;
         }

        /// <summary>
        /// Marks the asterisk column selected when any select item is a qualified identifier linked
        /// to this table. When several match, the last one decides OutIndex.
        /// </summary>
        private void SetSelectableFields(SelectFieldModel fieldModel, FromListItem tableItem)
        {
            fieldModel.Selected = false;
            fieldModel.Aggregate = String.Empty;
            fieldModel.Grouped = false;
            fieldModel.Alias = String.Empty;
            foreach (SelectListItem selectListItem in BuilderAssistant.SelectStatement.SelectList)
            {
                Expression expression = StatementManipulations.ExtractExpression(selectListItem, false, true);
                // Only qualified identifiers count, so computed expressions over the table do not
                // select the asterisk.
                if (expression.ExpressionType == ExpressionType.QualifiedIdentifier && tableItem.Links.Contains(expression))
                {
                    fieldModel.Selected = true;
                    fieldModel.OutIndex = BuilderAssistant.SelectStatement.SelectList.IndexOf(selectListItem) + 1;

                    FunctionOperation funcOper = selectListItem.Expression as FunctionOperation;
                    // An aggregate over the identifier marks the column grouped and records its
                    // generated select text.
                    if (funcOper != null)
                    {
                        fieldModel.Grouped = true;
                        fieldModel.Aggregate = funcOper.Function;
                        fieldModel.MetaSelect = BuilderAssistant.QueryBuilder.SqlGenerator.Generate(selectListItem, false);
                    }
                }
            }
        }

        public override SimpleTableModel CreateTableModel()
        {
            return new SelectTableModel();
        }

        public override IFieldModel CreateColumnModel()
        {
            return new SelectFieldModel();
        }

        public override ISelectStatementUndoUnit CreateDeleteColumnStatementAction(IFieldModel fieldModel)
        {
            FilterInfo filter = null;
            // A selected column's filter lives on its select item; an unselected one's is found
            // from the column within its table source.
            if (fieldModel.Selected)
            {
                SelectListItem selectListItem = (SelectListItem)this.GetColumnDefinition(fieldModel);
                filter = BuilderAssistant.SelectStatement.ExtractFilter(selectListItem);
            }
            else
            {
                // Field models sit two levels below the table model, with the fields collection in
                // between.
                SimpleTableModel tableModel = fieldModel.Parent.Parent as SimpleTableModel;
                if (tableModel != null)
                    filter = BuilderAssistant.SelectStatement.ExtractFilter(BuilderAssistant.GetColumn(fieldModel), BuilderAssistant.GetTableSource(tableModel));
                else
                    throw new ArgumentException("Invalid parent object for field model.");
            }

            if (filter == null)
                return null;

            // Builds an undo unit that sets the filter to null, starting from the filter's current
            // operation.
            return new Action<Expression>(ActionType.SetFilterInfo, filter.Operation, null, BuilderAssistant.QueryBuilder);   
        }

        public override ISelectStatementUndoUnit CreateAddColumnStatementAction(IFieldModel fieldModel, bool isOutColumn)
        {
            SelectTableModel tableModel = fieldModel.Parent.Parent as SelectTableModel;
            // The table is looked up by the model's identifier in the current statement; a stale
            // identifier raises a user-facing message.
            FromListItem tableItem = BuilderAssistant.QueryBuilder.CurrentSelectStatement.FromList.GetByAlias(tableModel.Identifier);
            if (tableItem == null)
                throw new MessageException(String.Format(DbErrorsRes.ObjectNotExists, tableModel.Identifier));

            if (isOutColumn)
            {
                SelectFieldModel field = (SelectFieldModel)fieldModel;
                ISchemaObjectNameConverter schemaConverter = IocContainerExtentions.Resolve<ISchemaObjectNameConverter>(
                      ServiceManager.GetContainer(this.BuilderAssistant.QueryBuilder.ConnectionSupport.Provider));
                // The asterisk is used as it is; real column names are validated for the current
                // database and schema before being qualified with the table identifier.
                string name = field.IsAsterisk ? "*" : schemaConverter.Validate(field.Name, ValidateOptions.SameDatabase | ValidateOptions.SameSchema, null);
                return new Action<string>(ActionType.AddSimpleExpression, null,
                  schemaConverter.Build(schemaConverter.Validate(tableModel.Identifier, ValidateOptions.SameDatabase | ValidateOptions.SameSchema, null), name),
                  BuilderAssistant.QueryBuilder);
            }
            else
                return new Action<object>(ActionType.AddQualifiedIdentifier, tableItem,
                  BuilderAssistant.QueryBuilder.QueryBuilderTextAssistant.GetColumn(fieldModel), BuilderAssistant.QueryBuilder);
        }

        protected override void SimpleUpdateFieldModel(IFieldModel fieldModel, IFieldModel fieldModelSample)
        {
            ((SelectFieldModel)fieldModel).MetaSelect = ((SelectFieldModel)fieldModelSample).MetaSelect;
            base.SimpleUpdateFieldModel(fieldModel, fieldModelSample);
        }

        internal override Expression GetColumnDefinition(IFieldModel fieldModel)
        {
            // Returns null when the column is not in the select list.
            SelectTableModel tableModel = (SelectTableModel)fieldModel.Parent.Parent;
            FromListItem tableItem = BuilderAssistant.SelectStatement.FromList.GetByAlias(tableModel.Identifier);
            return StatementManipulations.FindSelectListItem(BuilderAssistant.GetColumn(fieldModel), tableItem);
        }
    }

    internal abstract class QueryDiagramStyle
    {
        /// <summary>
        /// Shared by every style instance; these fonts are never disposed here.
        /// </summary>
        private static readonly Font DefaultTitleFont = new Font(VisualStyleConstants.FontUI.FontFamily, 10f, FontStyle.Bold);
        private static readonly Font DefaultTextFont = new Font(VisualStyleConstants.FontUI.FontFamily, 10f, FontStyle.Regular);

        public QueryDiagramStyle()
        {
            // Subtitle font stays null unless a subclass sets it, which is what HasSubtitleFont
            // reports.
            TitleFont = DefaultTitleFont;
            TextFont = DefaultTextFont;
        }

        /// <summary>
        /// Subclasses fill in colours, padding and border values here; until then those members
        /// keep their default values.
        /// </summary>
        internal abstract void Update();

        public Font TitleFont { get; protected set; }

        public Font SubtitleFont { get; protected set; }

        public Font TextFont { get; protected set; }

        public bool HasSubtitleFont
        {
            get { return SubtitleFont != null; }
        }

        public Color TitleBackColor { get; protected set; }

        public Color TitleForeColor { get; protected set; }

        public Color BackColor { get; protected set; }

        public Color ForeColor { get; protected set; }

        public Devart.Diagram.Dimension Padding { get; protected set; }

        public Color BorderColor { get; protected set; }

        public Color SelectedBorderColor { get; protected set; }

        public Color SelectedBackColor { get; protected set; }

        public Color HotTrackColor { get; protected set; }

        public float BorderWidth { get; protected set; }
    }

#if NUMBERED_QUERY_BUILDER_IMAGES // another version of QueryBuilderImages; QueryBuilderImages.cs holds the named icons its callers read
    /// <summary>
    /// Static holder only; the private constructor prevents instances.
    /// </summary>
    internal sealed class QueryBuilderImages
    {
        private static XamlImageDiagram diagram1009;
        private static XamlImageDiagram diagram1019;
        private static XamlImageDiagram diagram1025;
        private static XamlImageDiagram diagram1903;
        private static XamlImageDiagram diagram1033;
        private static XamlImageDiagram diagram1014;
        private static XamlImageDiagram diagram1015;
        private static XamlImageDiagram diagram1042;
        private static XamlImageDiagram diagram827;
        private static XamlImageDiagram diagram1101;
        private static XamlImageDiagram diagram1100;
        private static XamlImageDiagram diagram1910;
        private static XamlImageDiagram diagram1700;

        private QueryBuilderImages()
        {
        }

        public static Image Image1009
        {
            get { return ServiceManager.Images.GetImage(1009); }
        }

        public static Image Image1025
        {
            get { return ServiceManager.Images.GetImage(1025); }
        }

        public static Image Image1042
        {
            get { return ServiceManager.Images.GetImage(1042); }
        }

        /// <summary>
        /// Drops every cached diagram so the next access rebuilds it, for example after the images
        /// or colours change.
        /// </summary>
        public static void ResetDiagrams()
        {
            diagram1700 = null;
            diagram1910 = null;
            diagram1100 = null;
            diagram1101 = null;
            diagram827 = null;
            diagram1042 = null;
            diagram1015 = null;
            diagram1014 = null;
            diagram1033 = null;
            diagram1903 = null;
            diagram1025 = null;
            diagram1019 = null;
            diagram1009 = null;
        }

        public static XamlImageDiagram Diagram1009
        {
            get
            {
                // Built lazily and cached. The check-then-set is not synchronized, so concurrent
                // first access can build it twice.
                if (diagram1009 == null)
                    diagram1009 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1009, false), default(SkinColors));
                return diagram1009;
            }
        }

        public static XamlImageDiagram Diagram1019
        {
            get
            {
                if (diagram1019 == null)
                    diagram1019 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1019, false), default(SkinColors));
                return diagram1019;
            }
        }

        public static XamlImageDiagram Diagram1025
        {
            get
            {
                if (diagram1025 == null)
                    diagram1025 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1025, false), default(SkinColors));
                return diagram1025;
            }
        }

        public static XamlImageDiagram Diagram1903
        {
            get
            {
                if (diagram1903 == null)
                    diagram1903 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1903, false), default(SkinColors));
                return diagram1903;
            }
        }

        public static XamlImageDiagram Diagram1033
        {
            get
            {
                if (diagram1033 == null)
                    diagram1033 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1033, false), default(SkinColors));
                return diagram1033;
            }
        }

        public static XamlImageDiagram Diagram1014
        {
            get
            {
                if (diagram1014 == null)
                    diagram1014 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1014, false), default(SkinColors));
                return diagram1014;
            }
        }

        public static XamlImageDiagram Diagram1015
        {
            get
            {
                if (diagram1015 == null)
                    diagram1015 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1015, false), default(SkinColors));
                return diagram1015;
            }
        }

        public static XamlImageDiagram Diagram1042
        {
            get
            {
                if (diagram1042 == null)
                    diagram1042 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1042, false), default(SkinColors));
                return diagram1042;
            }
        }

        public static XamlImageDiagram Diagram827
        {
            get
            {
                if (diagram827 == null)
                    diagram827 = new XamlImageDiagram(ServiceManager.Images.GetXaml(827, false), default(SkinColors));
                return diagram827;
            }
        }

        public static XamlImageDiagram Diagram1101
        {
            get
            {
                if (diagram1101 == null)
                    diagram1101 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1101, false), default(SkinColors));
                return diagram1101;
            }
        }

        public static XamlImageDiagram Diagram1100
        {
            get
            {
                if (diagram1100 == null)
                    diagram1100 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1100, false), default(SkinColors));
                return diagram1100;
            }
        }

        public static XamlImageDiagram Diagram1910
        {
            get
            {
                if (diagram1910 == null)
                    diagram1910 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1910, false), default(SkinColors));
                return diagram1910;
            }
        }

        public static XamlImageDiagram Diagram1700
        {
            get
            {
                if (diagram1700 == null)
                    diagram1700 = new XamlImageDiagram(ServiceManager.Images.GetXaml(1700, false), default(SkinColors));
                return diagram1700;
            }
        }
    }
#endif
}
